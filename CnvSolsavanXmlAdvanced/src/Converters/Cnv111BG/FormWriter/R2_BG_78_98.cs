/*
 * Writes a form through RowAndSubRowWriter, with WriteRow as the callback for each row. Each line
 * holds the row number, the row name and НаимИнойПредп, then ЕдИзм, the values for 5 to 30 days
 * and Коммент, then the row codes. WriteForm assigns RowsAndCodes for the form before the write
 * callback runs.
 */
using System;
using System.Xml.Linq;
using CnvSolsavanXmlAdvanced.CommonReverseConverter;
using CnvSolsavanXmlAdvanced.Converters.Cnv111BG.Data.Reverse.Part2;
using CnvSolsavanXmlAdvanced.Extensions;
using CnvSolsavanXmlAdvanced.Services.IOService;
using CnvSolsavanXmlAdvanced.Services.XsdService;

namespace CnvSolsavanXmlAdvanced.Converters.Cnv111BG.FormWriter
{
	internal sealed class R2_BG_78_98 : FormWriterBase
	{
		private readonly RowAndSubRowWriter rowAndSubRowWriter;
		internal R2_BG_78_98(XElement usingData, Writer writer, AXsd xsdService) : base(usingData, writer, xsdService)
		{
			rowAndSubRowWriter = new RowAndSubRowWriter(9, usingData, writer, WriteRow);
		}

		internal override void WriteForm(string formName)
		{
			rowAndSubRowWriter.RowsAndCodes = RowAndSubRowWriterData.rowsAndCodes[formName];

			Writer.WriteForm(UsedData, formName, () =>
			{
				rowAndSubRowWriter.Write();
			});
		}

		private void WriteRow(Tuple<string, RowInfo> rowAndNumber, XElement strData, RowCodesProducer rowCodesProducer)
		{
			string nameOfOff = strData.GetAttrValue("НаимИнойПредп");

			// ProduceCodes gets true when НаимИнойПредп is null or empty, so rows with and without
			// that name can be coded differently.
			Writer.WriteLineData(
					new[] { strData.GetAttrValue("НомСтроки"), rowAndNumber.Item2.Name, nameOfOff },
					strData.GetAttrValues("ЕдИзм", "_5Дней", "_10Дней", "_15Дней", "_20Дней", "_25Дней", "_30Дней", "Коммент"),
					rowCodesProducer.ProduceCodes(string.IsNullOrEmpty(nameOfOff), rowAndNumber));
		}
	}
}
