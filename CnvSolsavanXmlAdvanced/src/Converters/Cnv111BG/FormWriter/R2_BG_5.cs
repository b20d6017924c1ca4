/*
 * Writes one form by giving the data rows to a RowAndSubRowWriter, which calls WriteRow back for
 * each row it outputs. WriteForm must set RowsAndCodes from the per-form table before
 * Writer.WriteForm runs the write callback. Each output line holds the row number, the row name,
 * seven value cells built from Гр3 to Гр5 and Коммент, and the row codes for the block.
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
	internal sealed class R2_BG_5 : FormWriterBase
	{
		private readonly RowAndSubRowWriter rowAndSubRowWriter;
		internal R2_BG_5(XElement usingData, Writer writer, AXsd xsdService) : base(usingData, writer, xsdService)
		{
			// The row writer is built once, with WriteRow as its callback, so every row it handles
			// comes back through this class.
			rowAndSubRowWriter = new RowAndSubRowWriter(7, usingData, writer, WriteRow);
		}

		internal override void WriteForm(string formName)
		{
			// Indexing the dictionary throws if formName has no entry. It is set here so that
			// Write sees this form's rows.
			rowAndSubRowWriter.RowsAndCodes = RowAndSubRowWriterData.rowsAndCodes[formName];

			Writer.WriteForm(UsedData, formName, () =>
			{
				rowAndSubRowWriter.Write();
			});
		}

		private void WriteRow(Tuple<string, RowInfo> rowAndNumber, XElement str, RowCodesProducer rowCodesProducer)
		{
			var strNumber = str.GetAttrValue("НомСтроки");

			Writer.WriteLineData(
				new[] { strNumber, rowAndNumber.Item2.Name },
				GetGrInfo(strNumber, str),
				rowCodesProducer.ProduceRowCodesInBlock(rowAndNumber));
		}

		private string[] GetGrInfo(string rowNumber, XElement str)
		{
			// Rows 1 and 3 put each of Гр3, Гр4 and Гр5 in the first cell of its pair, and other
			// rows use the second cell. For example, Гр3=10 gives 10,"" for row 1 and "",10 for
			// row 2. Коммент is always the seventh cell.
			if (rowNumber != "1" && rowNumber != "3")
				return new[] { "", str.GetAttrValue("Гр3"), "", str.GetAttrValue("Гр4"), "", str.GetAttrValue("Гр5"), str.GetAttrValue("Коммент") };

			return new[] { str.GetAttrValue("Гр3"), "", str.GetAttrValue("Гр4"), "", str.GetAttrValue("Гр5"), "", str.GetAttrValue("Коммент") };
		}
	}
}
