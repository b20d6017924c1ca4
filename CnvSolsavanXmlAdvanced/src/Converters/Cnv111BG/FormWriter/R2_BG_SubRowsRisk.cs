/*
 * Writes a risk form through RowAndSubRowWriter. Its WriteRow callback outputs the row number, the
 * row name, the risk code КодРиска and the name that RiskProducer gives for it. These are followed
 * by the row's child Знач values padded to six cells, then Коммент and the row codes. WriteForm
 * sets RowsAndCodes for the form before Writer.WriteForm invokes the callback.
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
	internal sealed class R2_BG_SubRowsRisk : FormWriterBase
	{
		private readonly IProducable riskProducer;
		private readonly RowAndSubRowWriter rowAndSubRowWriter;
		internal R2_BG_SubRowsRisk(XElement usingData, Writer writer, AXsd xsdService) : base(usingData, writer, xsdService)
		{
			// One producer turns the risk code of every row into its name.
			riskProducer = new RiskProducer();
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
			var typeOfRisk = strData.GetAttrValue("КодРиска");

			// The risk code drives both the name column and the code choice: ProduceCodes gets
			// true when КодРиска is null or empty, and the producer still gets that empty code for
			// the name cell.
			Writer.WriteLineData(
					new[] { strData.GetAttrValue("НомСтроки"), rowAndNumber.Item2.Name, typeOfRisk, riskProducer.ProduceName(typeOfRisk) },
					strData.Elements().Select(x => x.GetAttrValue("Знач")).ToList().Pad(6),
					new[] { strData.GetAttrValue("Коммент") },
					rowCodesProducer.ProduceCodes(string.IsNullOrEmpty(typeOfRisk), rowAndNumber));
		}
	}
}
