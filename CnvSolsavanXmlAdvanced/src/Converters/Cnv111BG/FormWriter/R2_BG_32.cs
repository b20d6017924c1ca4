/*
 * Writes the form through a RowAndSubRowWriter built with 12 and the row-code table for the form
 * name, which calls WriteRow for the rows. Each line carries the row number and name, "НаимМет",
 * the risk code and the name RiskProducer gives for it. It also carries one volume per child, the
 * comment and the row codes.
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
	internal sealed class R2_BG_32 : FormWriterBase
	{
		private readonly Part2.IProducable riskProducer = new Part2.RiskProducer();

		internal R2_BG_32(XElement usingData, Writer writer, AXsd xsdService) : base(usingData, writer, xsdService)
		{
			riskProducer = new Part2.RiskProducer();
		}

		internal override void WriteForm(string formName)
		{
			var rowAndSubRowWriter = new RowAndSubRowWriter(12, UsedData, Writer, WriteRow, RowAndSubRowWriterData.rowsAndCodes[formName]);
			Writer.WriteForm(UsedData, formName, () =>
			{
				rowAndSubRowWriter.Write();
			});
		}

		private void WriteRow(Tuple<string, RowInfo> rowAndNumber, XElement strData, RowCodesProducer rowCodesProducer)
		{
			// The risk code fills two columns and, when empty, sets the flag ProduceCodes
			// receives, so it decides which codes the row gets.
			var kodRisk = strData.GetAttrValue("КодРиска");
			Writer.WriteLineData(
				new IEnumerable<string>[]
				{
					new[] { strData.GetAttrValue("НомСтроки"), rowAndNumber.Item2.Name, strData.GetAttrValue("НаимМет"), kodRisk, riskProducer.ProduceName(kodRisk) },
					strData.Elements().Select(x => x.GetAttrValue("ФактОбъем") != "" ? x.GetAttrValue("ФактОбъем") : x.GetAttrValue("ПланОбъем")).ToList().Pad(8),
					new[] { strData.GetAttrValue("Коммент") },
					rowCodesProducer.ProduceCodes(string.IsNullOrEmpty(kodRisk), rowAndNumber)
				});
		}
	}
}
