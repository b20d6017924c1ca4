/*
 * Writes a block of rows for each entry under the first child of the first "Дата" element. Each
 * block opens with an "ND" header line naming the matching "НапрДеят" element. For every block,
 * WriteForm rewinds dateElements and runs the switch-data writer. The writer's NextStep event
 * moves to the next "Дата" element and sets the data, formatted date and default sub-row code that
 * WriteRow uses. After the first block, the row-code producer switches to its second block and
 * firstBlock is cleared, which changes the header codes and drops comments from later blocks.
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
	internal sealed class R2_BG_33 : FormWriterBase
	{
		private readonly Part2.DateFormatterXXX dataFormatterXXX;
		private readonly Part2.RiskProducer riskProducer;
        private readonly RowAndSubRowSwitchDataWriter rowAndSubRowWriter;
		private bool firstBlock = true;
		private string formattedData;
        private string actionOrientatinoNumber;
        private IEnumerator<XElement> dateElements;
        /// <summary>
        /// Codes ending each header line: "3","1","1","" for the first block and "4","2","1",""
        /// after it.
        /// </summary>
        private string[] LastRowCodesForAction
		{
			get
			{
				if (firstBlock)
					return new[] { "3", "1", "1", "" };
				return new[] { "4", "2", "1", "" };
			}
		}

		internal R2_BG_33(XElement usingData, Writer writer, AXsd xsdService)
			: base(usingData, writer, xsdService)
		{
			dataFormatterXXX = new Part2.DateFormatterXXX();
			riskProducer = new Part2.RiskProducer();
            // NextStep is subscribed once here and reads dateElements, so WriteForm must assign
            // that enumerator before each Write call.
            rowAndSubRowWriter = new RowAndSubRowSwitchDataWriter(6, usingData, writer, WriteRow, x => x.Length == 1, startRowNumber: 2);
			rowAndSubRowWriter.NextStep += NextStep;
		}

		internal override void WriteForm(string formName)
		{
			Writer.WriteForm(UsedData, formName, () =>
			{
                rowAndSubRowWriter.RowsAndCodes = RowAndSubRowWriterData.rowsAndCodes[formName];
				// Needs at least one "Дата" element with a child. Otherwise FirstOrDefault gives
				// null and the chained calls throw.
				using (var aboutActionDirectionEnumerator = UsedData.Elements().FirstOrDefault(x => x.Name.LocalName == "Дата").Elements().FirstOrDefault().Elements().GetEnumerator())
				{
					while (aboutActionDirectionEnumerator.MoveNext())
					{
						var aboutActionDirection = aboutActionDirectionEnumerator.Current;
                        actionOrientatinoNumber = aboutActionDirection.GetAttrValue("NппНапрДеят");
                        Writer.WriteLineData(
                            new[] { "", "ND", "Направление деятельности", "", "" },
                            new[] {
                                actionOrientatinoNumber,
                                UsedData.Elements().FirstOrDefault(x => x.Name.LocalName == "НапрДеят" && x.GetAttrValue("NппНапрДеят") == aboutActionDirection.GetAttrValue("NппНапрДеят")).GetAttrValue("НаимНапрДеят"),
                                "",
                                ""},
                            LastRowCodesForAction);

						// A fresh enumerator per block, so every block walks all "Дата" elements
						// from the first.
						dateElements = UsedData.Elements().Where(x => x.Name.LocalName == "Дата").GetEnumerator();
						rowAndSubRowWriter.Write();
                        rowAndSubRowWriter.RowCodesProducer.ToSecondBlock();
                        firstBlock = false;
					}
				}
			});
		}

        /// <summary>
        /// The volume comes from the child whose "NппНапрДеят" matches the current block; when none
        /// matches, the column is null.
        /// </summary>
        private void WriteRow(Tuple<string, RowInfo> rowAndNumber, XElement strData, RowCodesProducer rowCodesProducer)
		{
            var kodRisk = strData.GetAttrValue("КодРиска");
			Writer.WriteLineData(
				new[]
				{
					new[] { formattedData, strData.GetAttrValue("НомСтроки"), rowAndNumber.Item2.Name },
					new[] { kodRisk, riskProducer.ProduceName(kodRisk), "", "" },
					new[] { strData.Elements().FirstOrDefault(x => x.GetAttrValue("NппНапрДеят") == actionOrientatinoNumber)?.GetAttrValue("Объем"), firstBlock ? strData.GetAttrValue("Коммент") : "" },
					rowCodesProducer.ProduceCodes(string.IsNullOrEmpty(kodRisk), rowAndNumber)
				});
		}

		private void NextStep()
		{
			// MoveNext runs before Current, so the first NextStep of a block lands on the first
			// "Дата" element.
			dateElements.MoveNext();
            rowAndSubRowWriter.UsingData = dateElements.Current;
			formattedData = dataFormatterXXX.GetDateXXX(dateElements.Current.GetAttrValue("Дата"));
            rowAndSubRowWriter.DefaultSubRowCode = new string[] { formattedData, "" };
		}
	}
}
