/*
 * Writes an opening "ГКО" block, then one block per participant listed under the first child of
 * the first "Дата" element. Each block starts with a "BG" header line and is filled by the
 * switch-data writer. For each block WriteForm rewinds dateElements, and the writer's NextStep
 * event moves to the next "Дата" element. NextStep also sets the data, formatted date and default
 * sub-row code used by WriteRow. IsGKO and participantNumber tell GetDataVolumeGKO which values to
 * read for the current block.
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
    internal sealed class R2_BG_34 : FormWriterBase
	{
		private readonly Part2.DateFormatterXXX dataFormatterXXX;
        private readonly Part2.IProducable riskProducer;
        private readonly Part2.IProducable participantProducer;
        private readonly RowAndSubRowSwitchDataWriter rowAndSubRowWriter;
        private string formattedData;
        private IEnumerator<XElement> dateElements;
        private string participantNumber;
		private bool IsGKO;

		internal R2_BG_34(XElement usingData, Writer writer, AXsd xsdService)
			: base(usingData, writer, xsdService)
		{
			dataFormatterXXX = new Part2.DateFormatterXXX();
            riskProducer = new Part2.RiskProducer();
            participantProducer = new Part2.ParticipantProducer();
            rowAndSubRowWriter = new RowAndSubRowSwitchDataWriter(6, usingData, writer, WriteRow, x => x.Length == 1, startRowNumber: 2);
            rowAndSubRowWriter.NextStep += NextStep;
		}

		internal override void WriteForm(string formName)
		{
			Writer.WriteForm(UsedData, formName, () =>
			{
                rowAndSubRowWriter.RowsAndCodes = RowAndSubRowWriterData.rowsAndCodes[formName];
				// The ГКО header ends with codes "3","1","1",""; participant headers use
				// "4","2","1","".
				Writer.WriteLineData(new[] { "", "BG", "ГКО", "", "", "", "", "", "", "3", "1", "1", "" });
				IsGKO = true;
                dateElements = UsedData.Elements().Where(x => x.Name.LocalName == "Дата").GetEnumerator();
                rowAndSubRowWriter.Write();
                // The producer moves to its second block only once, after the ГКО block, so all
                // participant blocks share that state.
                rowAndSubRowWriter.RowCodesProducer.ToSecondBlock();

                // Needs at least one "Дата" element with a child. Otherwise FirstOrDefault gives
                // null and the chained Elements call throws.
                foreach (var participant in UsedData.Elements().FirstOrDefault(x => x.Name.LocalName == "Дата").Elements().FirstOrDefault().Elements())
				{
					participantNumber = participant.GetAttrValue("NппУч");
					Writer.WriteLineData(new[] { "", "BG", "Участник банковской группы", "", "", participantNumber, participantProducer.ProduceName(participantNumber), "", "", "4", "2", "1", "" });
					IsGKO = false;
					dateElements = UsedData.Elements().Where(x => x.Name.LocalName == "Дата").GetEnumerator();
					rowAndSubRowWriter.Write();
				}
			});
		}

        private void WriteRow(Tuple<string, RowInfo> rowAndNumber, XElement strData, RowCodesProducer rowCodesProducer)
		{
            var kodRisk = strData.GetAttrValue("КодРиска");
			Writer.WriteLineData(
				new[]
				{
					new[] { formattedData, strData.GetAttrValue("НомСтроки"), rowAndNumber.Item2.Name },
					new[] { kodRisk, riskProducer.ProduceName(kodRisk), "", "" },
					GetDataVolumeGKO(strData),
					rowCodesProducer.ProduceCodes(string.IsNullOrEmpty(kodRisk), rowAndNumber)
				});
		}

		/// <summary>
		/// In the ГКО block the row's own "ГКО" and "Коммент" values are used. Otherwise it takes
		/// the "Объем" of the child whose "NппУч" matches the current participant, with an empty
		/// comment; the volume is null when no child matches.
		/// </summary>
		private string[] GetDataVolumeGKO(XElement strData)
		{
			if (!IsGKO)
				return new[] { strData.Elements().FirstOrDefault(x => x.GetAttrValue("NппУч") == participantNumber)?.GetAttrValue("Объем"), "" };
			return new[] { strData.GetAttrValue("ГКО"), strData.GetAttrValue("Коммент") };
		}

        private void NextStep()
        {
            // MoveNext before Current means the first NextStep of each block lands on the first
            // "Дата" element.
            dateElements.MoveNext();
            rowAndSubRowWriter.UsingData = dateElements.Current;
            formattedData = dataFormatterXXX.GetDateXXX(dateElements.Current.GetAttrValue("Дата"));
            rowAndSubRowWriter.DefaultSubRowCode = new string[] { formattedData, "" };
        }
    }
}
