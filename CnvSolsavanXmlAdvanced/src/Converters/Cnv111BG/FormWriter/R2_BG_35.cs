/*
 * Writes the form through a RowAndSubRowWriter built with 18 and the row-code table for the form
 * name. WriteRow stores the row's risk code, direction name and participant number in fields
 * before writing. IsRowNotSubRow reads those fields to choose the flag passed to ProduceCodes.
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
	internal sealed class R2_BG_35 : FormWriterBase
	{
		private readonly Part2.IProducable riskProducer;
		private readonly Part2.IProducable participantProducer;
		private RowAndSubRowWriter rowAndSubRowWriter;
		private string riskCode;
		private string actionOrientation;
		private string participantNumber;

		internal R2_BG_35(XElement usingData, Writer writer, AXsd xsdService) : base(usingData, writer, xsdService)
		{
			riskProducer = new Part2.RiskProducer();
			participantProducer = new Part2.ParticipantProducer();
		}

		internal override void WriteForm(string formName)
		{
			rowAndSubRowWriter = new RowAndSubRowWriter(18, UsedData, Writer, WriteRow, RowAndSubRowWriterData.rowsAndCodes[formName]);
			Writer.WriteForm(UsedData, formName, () =>
			{
				rowAndSubRowWriter.Write();
			});
		}

        /// <summary>
        /// The fields are assigned before the array is built, so IsRowNotSubRow, called inside it,
        /// sees this row's values and not the previous row's.
        /// </summary>
        private void WriteRow(Tuple<string, RowInfo> rowAndNumber, XElement strData, RowCodesProducer rowCodesProducer)
		{
			riskCode = strData.GetAttrValue("КодРиска");
			actionOrientation = strData.GetAttrValue("НаимНапрДеят");
			participantNumber = strData.GetAttrValue("NппУч");
			Writer.WriteLineData(
				new IEnumerable<string>[]
				{
					new[]{ strData.GetAttrValue("НомСтроки"), rowAndNumber.Item2.Name, actionOrientation, riskCode, riskProducer.ProduceName(riskCode),participantNumber, participantProducer.ProduceName(participantNumber) },
					GetVolumeByDates(strData),
					new[] { strData.GetAttrValue("Коммент") },
                    rowCodesProducer.ProduceCodes(IsRowNotSubRow(), rowAndNumber)
				});
		}

		/// <summary>
		/// A row with no children gives a list of 12 nulls. Otherwise each child contributes its
		/// first attribute not named "Дата", in document order; a child with "Дата" and one other
		/// attribute valued "5" yields "5". A child with no other attribute yields null. The list
		/// then goes through Pad(12).
		/// </summary>
		private IEnumerable<string> GetVolumeByDates(XElement strData)
		{
			if (!strData.HasElements)
			{
				return new List<string>(new string[12]);
			}
			return strData.Elements().Select(x => x.Attributes().FirstOrDefault(y => y.Name.LocalName != "Дата")?.Value).ToList().Pad(12);
		}

		/// <summary>
		/// True only when all three stored values are null or empty.
		/// </summary>
		private bool IsRowNotSubRow()
		{
			return
				String.IsNullOrEmpty(riskCode) &&
				String.IsNullOrEmpty(actionOrientation) &&
				String.IsNullOrEmpty(participantNumber);
		}
	}
}
