/*
 * Writes a form that repeats the same block of rows once for each risk in the data. For each child
 * of the first element of UsedData, WriteForm stores its КодРиска in riskCode, writes a ZR header
 * line with the risk's produced name, and then runs the row writer. The WriteRow callback reads
 * riskCode to pick each row's value, so riskCode is shared state that must be set before each
 * Write call.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using CnvSolsavanXmlAdvanced.CommonReverseConverter;
using CnvSolsavanXmlAdvanced.Converters.Cnv111BG.FormWriter.Part2;
using CnvSolsavanXmlAdvanced.Converters.Cnv111BG.Data.Reverse.Part2;
using CnvSolsavanXmlAdvanced.Extensions;
using CnvSolsavanXmlAdvanced.Services.IOService;
using CnvSolsavanXmlAdvanced.Services.XsdService;

namespace CnvSolsavanXmlAdvanced.Converters.Cnv111BG.FormWriter
{
	internal sealed class R2_BG_5D : FormWriterBase
	{
		/// <summary>
		/// This holds the risk whose block is being written. It is changed before each
		/// rowAndSubRowWriter.Write call, and GetZnach reads it.
		/// </summary>
		private string riskCode;
		private RowAndSubRowWriter rowAndSubRowWriter;

		internal R2_BG_5D(XElement usingData, Writer writer, AXsd xsdService) : base(usingData, writer, xsdService) { }

		internal override void WriteForm(string formName) 
		{
			// This is built here rather than in the constructor because the rows-and-codes table
			// depends on formName, so the field stays null until WriteForm runs.
			rowAndSubRowWriter = new RowAndSubRowWriter(4, UsedData, Writer, WriteRow, RowAndSubRowWriterData.rowsAndCodes[formName], 2);

			Writer.WriteForm(UsedData, formName, () =>
			{
				var riskProd = (IProducable) new RiskProducer();

				// Each child is one risk. Its header line and its whole block of rows are written
				// before the next risk starts.
				foreach (var str in UsedData.Elements().FirstOrDefault().Elements())
				{
					riskCode = str.GetAttrValue("КодРиска");
					Writer.WriteLineData(
						new[] { "ZR", "Иной значимый риск", riskCode, riskProd.ProduceName(riskCode), "", "", "2", "1", "1", "" });
					rowAndSubRowWriter.Write();
				}
			});
		}

		private void WriteRow(Tuple<string, RowInfo> rowAndNumber, XElement str, RowCodesProducer rowCodesProducer)
		{
			Writer.WriteLineData(
				new[] { rowAndNumber.Item1, rowAndNumber.Item2.Name },
				new string[2],
				GetZnach(str, rowAndNumber.Item1),
				rowCodesProducer.ProduceRowCodesInBlock(rowAndNumber));
		}

		/// <summary>
		/// Takes Знач from the first child of the row whose КодРиска equals the current riskCode,
		/// or "" if no child matches. Rows 1 and 3 put that value in the first of the two cells,
		/// and other rows put it in the second.
		/// </summary>
		private string[] GetZnach(XElement str, string rowNumber)
		{
			if (rowNumber != "1" && rowNumber != "3")
				return new[]
				{
					"",
					str.Elements().FirstOrDefault(x => x.GetAttrValue("КодРиска") == riskCode)?.GetAttrValue("Знач") ?? ""
				};

			return new[]
			{
				str.Elements().FirstOrDefault(x => x.GetAttrValue("КодРиска") == riskCode)?.GetAttrValue("Знач") ?? "",
				""
			};
		}
	}
}
