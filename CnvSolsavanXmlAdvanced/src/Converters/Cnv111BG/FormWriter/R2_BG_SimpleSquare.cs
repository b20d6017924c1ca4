/*
 * Writes a fixed grid form by walking the row codes listed for the form and looking each one up in
 * ConverterReverse.Data rather than in UsedData. A row that is found gives six Знач values padded
 * to six cells, plus Коммент. A row that is missing gives its code followed by empty cells.
 */
using System.Linq;
using System.Xml.Linq;
using CnvSolsavanXmlAdvanced.CommonReverseConverter;
using CnvSolsavanXmlAdvanced.Converters.Cnv111BG.Data.Reverse.Part2;
using CnvSolsavanXmlAdvanced.Extensions;
using CnvSolsavanXmlAdvanced.Services.IOService;
using CnvSolsavanXmlAdvanced.Services.XsdService;

namespace CnvSolsavanXmlAdvanced.Converters.Cnv111BG.FormWriter
{
	internal sealed class R2_BG_SimpleSquare : FormWriterBase
	{
		internal R2_BG_SimpleSquare(XElement usingData, Writer writer, AXsd xsdService) : base(usingData, writer, xsdService)
		{
		}

		internal override void WriteForm(string formName) 
		{
			Writer.WriteForm(UsedData, formName, () =>
			{
				// The element name is built from the last two characters of formName. For example,
				// a name ending in "34" gives ПР2.3.4. formName must have at least two characters.
				var firstNumbers = $"ПР2.{formName[formName.Length - 2]}.{formName[formName.Length - 1]}";

				foreach (var rowCode in CodesForSquareFormList.codesByForms[formName])
				{
					// The null-conditional chain gives null when Data, Раздел2 or the section
					// element is absent, and the row is then written as empty.
					var data = ConverterReverse.Data?.Element(ConverterReverse.Ns + "Раздел2")?.Element(ConverterReverse.Ns + firstNumbers)?.Elements()
						.FirstOrDefault(x => x.GetAttrValue("НомСтроки") == rowCode);

					if (data != null)
					{
						Writer.WriteLineData(new[] { rowCode }, data.Elements().Select(x => x.GetAttrValue("Знач")).ToList().Pad(6), new[] { data.GetAttrValue("Коммент") });
					}
					else
					{
						// This is the row code plus seven empty cells, the same width as six
						// values and Коммент.
						Writer.WriteLineData(new[] { rowCode, "", "", "", "", "", "", "" });
					}
				}
			});
		}
	}
}
