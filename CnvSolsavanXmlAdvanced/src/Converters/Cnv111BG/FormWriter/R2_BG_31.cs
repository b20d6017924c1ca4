/*
 * Writes the form through a RowAndSubRowWriter built with 10 and the row-code table for the form
 * name, which calls WriteRow for the rows. Each line holds the row number, row name and
 * "НаимКорр", one volume per child, the comment and the row codes. Each volume is "ФактОбъем", or
 * "ПланОбъем" when "ФактОбъем" is empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CnvSolsavanXmlAdvanced.CommonReverseConverter;
using CnvSolsavanXmlAdvanced.Services.IOService;
using System.Xml.Linq;
using CnvSolsavanXmlAdvanced.Services.XsdService;
using CnvSolsavanXmlAdvanced.Extensions;
using CnvSolsavanXmlAdvanced.Converters.Cnv111BG.Data.Reverse.Part2;

namespace CnvSolsavanXmlAdvanced.Converters.Cnv111BG.FormWriter
{
	internal sealed class R2_BG_31 : FormWriterBase
	{
        private RowAndSubRowWriter rowAndSubRowWriter;

		internal R2_BG_31(XElement usingData, Writer writer, AXsd xsdService) : base(usingData, writer, xsdService)
		{

		}

		internal override void WriteForm(string formName)
		{
            // Built here rather than in the constructor because the row-code table depends on
            // formName, so the field is set only once WriteForm runs.
            rowAndSubRowWriter = new RowAndSubRowWriter(10, UsedData, Writer, WriteRow, RowAndSubRowWriterData.rowsAndCodes[formName]);
			Writer.WriteForm(UsedData, formName, () =>
			{
				rowAndSubRowWriter.Write();
			});
		}

		private void WriteRow(Tuple<string, RowInfo> rowAndNumber, XElement strData, RowCodesProducer rowCodesProducer)
		{
			var comm = strData.GetAttrValue("НаимКорр");
			Writer.WriteLineData(new IEnumerable<string>[]
			{
				new[] { strData.GetAttrValue("НомСтроки"), rowAndNumber.Item2.Name, comm },
				strData.Elements().Select(x => x.GetAttrValue("ФактОбъем") != "" ? x.GetAttrValue("ФактОбъем") : x.GetAttrValue("ПланОбъем")).ToList().Pad(8),
				new[] { strData.GetAttrValue("Коммент") },
                rowCodesProducer.ProduceCodes(string.IsNullOrEmpty(comm), rowAndNumber)
			});
		}
	}
}
