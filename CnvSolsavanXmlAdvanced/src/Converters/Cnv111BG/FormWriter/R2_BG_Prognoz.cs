/*
 * Writes a forecast-style form in two passes: first the main rows through RowAndSubRowWriter with
 * WriteRow as the callback, then the risk sub-blocks through WriteSubBlocks. The formName field is
 * set inside the write callback and switches the layout for R2_BG_4. That form gets twelve date
 * columns instead of six, 18 empty elements instead of 13, and only Коммент instead of ЗначЛим and
 * Коммент. Sub-block lines take their names and codes from subBlockInfo and from one
 * RowCodesProducerInSubBlock shared by the whole form.
 */
using System;
using System.Collections.Generic;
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
	internal sealed class R2_BG_Prognoz : FormWriterBase
	{
		/// <summary>
		/// This is set at the start of the WriteForm callback and read by WriteRow,
		/// GetVolumeByDates and WriteSubBlocks, so it must be assigned before any of them run.
		/// </summary>
		private string formName;
		private readonly IProducable riskProducer;
		private readonly RowAndSubRowWriter rowAndSubRowWriter;
		/// <summary>
		/// A single instance serves every sub-block of the form, so any state it keeps carries over
		/// from one risk to the next.
		/// </summary>
		private readonly RowCodesProducerInSubBlock rowCodesProducerInSubBlock;

		internal R2_BG_Prognoz(XElement usingData, Writer writer, AXsd xsdService) : base(usingData, writer, xsdService) 
		{
			rowCodesProducerInSubBlock = new RowCodesProducerInSubBlock();
			riskProducer = new RiskProducer();
			rowAndSubRowWriter = new RowAndSubRowWriter(13, usingData, writer, WriteRow);
		}

		internal override void WriteForm(string formName)
		{
			rowAndSubRowWriter.RowsAndCodes = RowAndSubRowWriterData.rowsAndCodes[formName];

			Writer.WriteForm(UsedData, formName, () =>
			{
				this.formName = formName;
				// The count is chosen per form: 18 for R2_BG_4 and 13 for every other form.
				rowAndSubRowWriter.CountEmptyElements = formName == "R2_BG_4" ? 18 : 13;
				rowAndSubRowWriter.Write();
				// This runs after the main rows, so all sub-blocks come last in the output.
				WriteSubBlocks();
			});
		}

		private void WriteRow(Tuple<string, RowInfo> rowAndNumber, XElement strData, RowCodesProducer rowCodesProducer)
		{
			string nameOfBase = strData.GetAttrValue("НаимПок");

			Writer.WriteLineData(
				new[] { strData.GetAttrValue("НомСтроки"), rowAndNumber.Item2.Name, strData.GetAttrValue("НаимПок"), "", "" },
				strData.GetAttrValues("ТипЛим", "ЕдИзм"),
				GetVolumeByDates(strData),
				formName == "R2_BG_4" ? new[] { strData.GetAttrValue("Коммент") } : strData.GetAttrValues("ЗначЛим", "Коммент"),
				rowCodesProducer.ProduceCodes(string.IsNullOrEmpty(nameOfBase), rowAndNumber));
		}

		/// <summary>
		/// Takes from each child element the value of its first attribute not named Дата, or null
		/// if it has no other attribute. The list is then padded to 12 cells for R2_BG_4 or 6
		/// otherwise. A row with no children gives that many null cells.
		/// </summary>
		private IEnumerable<string> GetVolumeByDates(XElement strData)
		{
			// заполняем нулейвыми колонки, если это не запись, а пустая строка
			if (!strData.HasElements)
				return new List<string>(new string[formName == "R2_BG_4" ? 12 : 6]);

			return strData.Elements()
				.Select(x => x.Attributes().FirstOrDefault(y => y.Name.LocalName != "Дата")?.Value)
				.ToList()
				.Pad(formName == "R2_BG_4" ? 12 : 6);
		}

		private void WriteSubBlocks()
		{
			// Each element with a non-empty КодРиска opens a sub-block and is written as its
			// header line.
			foreach (var str in UsedData.Elements().Where(x => x.GetAttrValue("КодРиска") != ""))
			{
				var numberOfRisk = str.GetAttrValue("КодРиска");

				// The header line adds the risk code and its produced name and leaves out ТипЛим
				// and ЕдИзм, unlike the sub-row lines.
				Writer.WriteLineData(
					new[] { str.GetAttrValue("НомСтроки"), RowAndSubRowWriterData.subBlockInfo["Row"].Name, str.GetAttrValue("НаимПок"), numberOfRisk, riskProducer.ProduceName(numberOfRisk), "", "" },
					GetVolumeByDates(str),
					formName == "R2_BG_4" ? new[] { str.GetAttrValue("Коммент") } : str.GetAttrValues("ЗначЛим", "Коммент"),
					rowCodesProducerInSubBlock.ProduceRowCodesInSubBlock(RowAndSubRowWriterData.subBlockInfo["Row"].RowCode));

				// TakeWhile stops at the next sibling that has a КодРиска. For example, siblings
				// A(risk 1), B, C, D(risk 2), E give B and C as A's sub-rows and E as D's. If no
				// risk follows, all remaining siblings are taken.
				foreach (var _str in str.ElementsAfterSelf().TakeWhile(x => x.GetAttrValue("КодРиска") == ""))
				{
					Writer.WriteLineData(
						new[] { _str.GetAttrValue("НомСтроки"), RowAndSubRowWriterData.subBlockInfo["SubRow"].Name, _str.GetAttrValue("НаимПок"), "", "" },
						_str.GetAttrValues("ТипЛим", "ЕдИзм"),
						GetVolumeByDates(_str),
						formName == "R2_BG_4" ? new[] { _str.GetAttrValue("Коммент") } : _str.GetAttrValues("ЗначЛим", "Коммент"),
						rowCodesProducerInSubBlock.ProduceSubRowCodesInSubBlock(RowAndSubRowWriterData.subBlockInfo["SubRow"].RowCode));
				}
			}
		}
	}
}
