/*
 * Writes a header line for each key of Voc.indicators, followed by one line per child of the first
 * data element whose row number matches that key. Just before key "6" it inserts the other-risk
 * block. WriteForm raises the shared indicatorNumber once per indicator, and WriteOtherRisks
 * raises it once for its block.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using CnvSolsavanXmlAdvanced.CommonReverseConverter;
using CnvSolsavanXmlAdvanced.Converters.Cnv111.Data;
using CnvSolsavanXmlAdvanced.Extensions;
using CnvSolsavanXmlAdvanced.Services.IOService;
using CnvSolsavanXmlAdvanced.Services.XsdService;
using static CnvSolsavanXmlAdvanced.CommonData.SolsavanAttributeInfo;

namespace CnvSolsavanXmlAdvanced.Converters.Cnv111.FormWriter
{
	internal sealed class R2_14 : FormWriterBase
	{
		private readonly List<CommonData.AttributeInfo> organAttrs;
		private int indicatorNumber = 1;

		internal R2_14(XElement usingData, Writer writer, AXsd xsdService) : base(usingData, writer, xsdService) =>
			organAttrs = xsdService.GetAttrsByName("Ф0409111Данные111Раздел2Подраздел2_14ДатаПериодСоветДиректор").Where(x => x.Name != "ПорНом").ToList();

		internal override void WriteForm(string formName)
		{
			Writer.WriteForm(UsedData, formName, () =>
			{
				foreach(var indicator in Voc.indicators.Keys)
				{
					// The other-risk block takes its own number, so indicator "6" gets the next
					// one after it.
					if(indicator == "6")
					{
						WriteOtherRisks();
					}
					Writer.WriteLineData(
						new[] { new[] { Voc.indicators[indicator], indicator },
								new string[6],
								new[] { "О", "1", indicatorNumber.ToString(), string.Empty }
					});

					// This is a prefix match on НомСтроки and only the first match is used. For
					// key "6", a row numbered "6.1" is found.
					var organsGrid = UsedData.Elements().Where(x => x.GetAttrValue("НомСтроки").StartsWith(indicator)).FirstOrDefault();
					if(organsGrid != null)
					{
						foreach(var organ in organsGrid.Elements())
						{
							Writer.WriteLineData(new IEnumerable<string>[]
							{
								new[] { string.Empty, organ.Parent.GetAttrValue("НомСтроки"), string.Empty, Voc.organCodes[organ.Name.LocalName] },
								GetOrganInfo(organ),
								new[] { "Д", "1", "0", indicatorNumber.ToString() }
							});
						}
					}

					++indicatorNumber;
				}
			});
		}

		private void WriteOtherRisks()
		{
			// When no element carries an other-risk code, one placeholder line is written with no
			// organ rows. Otherwise each such element gets a header line and then one line per
			// child.
			if(UsedData.Elements().Where(x => x.GetAttrValue("КодИнРиска") != string.Empty).Count() == 0)
			{
				Writer.WriteLineData(new[]
				{
					new[] { "Об ином значимом риске (указать каком)" },
					new string[7],
					new[] { "О1", "1", indicatorNumber.ToString(), string.Empty },
				});
			}
			else
			{
				foreach(var otherrisk in UsedData.Elements().Where(x => x.GetAttrValue("КодИнРиска") != string.Empty))
				{
					Writer.WriteLineData(new IEnumerable<string>[]
					{
						new[] { "Об ином значимом риске (указать каком)", GetOtherRiskRowNumber(otherrisk.GetAttrValue("НомСтроки")), Cnv111_Reverse.otherRisk[otherrisk.GetAttrValue("КодИнРиска")] },
						new string[5],
						new[] { "О1", "1", indicatorNumber.ToString(), string.Empty }
					});

					foreach(var organ in otherrisk.Elements())
					{
						Writer.WriteLineData(new IEnumerable<string>[]
						{
							new[] { "Об ином значимом риске (указать каком)", organ.Parent.GetAttrValue("НомСтроки"), string.Empty, Voc.organCodes[organ.Name.LocalName] },
							GetOrganInfo(organ),
							new[] { "Д1", "1", "0", indicatorNumber.ToString() }
						});
					}
				}
			}

			++indicatorNumber;
		}

		/// <summary>
		/// Drops the text from the last dot onward, so "6.1" gives "6". A value with no dot makes
		/// LastIndexOf return -1, and Substring then throws ArgumentOutOfRangeException.
		/// </summary>
		private string GetOtherRiskRowNumber(string rowNumber) => rowNumber.Substring(0, rowNumber.LastIndexOf('.'));

		private string[] GetOrganInfo(XElement organ)
		{
			// Cell 1 holds a period code. Cell 2 is then overwritten with that code's text from
			// Voc.periods.
			var values = organ.GetAttrValues(organAttrs, 4, Build.NumberSolsavanPos(0, 1, 3));
			values[2] = Voc.periods[values[1]];
			return values;
		}
	}
}
