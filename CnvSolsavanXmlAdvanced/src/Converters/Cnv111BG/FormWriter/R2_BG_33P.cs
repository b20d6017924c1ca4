/*
 * Writes one line per "НапрДеят" element in the form data, holding its "NппНапрДеят" and
 * "НаимНапрДеят" values followed by the fixed codes "1","1","".
 */
using System.Linq;
using CnvSolsavanXmlAdvanced.CommonReverseConverter;
using CnvSolsavanXmlAdvanced.Services.IOService;
using System.Xml.Linq;
using CnvSolsavanXmlAdvanced.Services.XsdService;
using CnvSolsavanXmlAdvanced.Extensions;
using CnvSolsavanXmlAdvanced.Converters.Cnv111BG.Data.Reverse.Part2;

namespace CnvSolsavanXmlAdvanced.Converters.Cnv111BG.FormWriter
{
	internal sealed class R2_BG_33P : FormWriterBase
	{
        internal R2_BG_33P(XElement usingData, Writer writer, AXsd xsdService) : base(usingData, writer, xsdService)
        {
        }

        internal override void WriteForm(string formName)
        {
            Writer.WriteForm(UsedData, formName, () =>
            {
                // Elements with other names, such as "Дата", are skipped, and lines follow
                // document order.
                foreach (var line in UsedData.Elements().Where(x => x.Name.LocalName == "НапрДеят"))
                {
                    Writer.WriteLineData(
                        line.GetAttrValues("NппНапрДеят", "НаимНапрДеят"),
                        new[] { "1", "1", "" });
                }
            });
        }

	}
}
