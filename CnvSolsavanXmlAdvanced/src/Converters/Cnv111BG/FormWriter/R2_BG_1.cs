/*
 * Writes the participants form: each Участники child of UsedData gives a level-one row, then
 * level-two rows for its КолКрит children and level-three rows for its КачКрит children. All
 * quantity rows come before all quality rows, whatever their order in the data. Criterion names
 * are not stored on the participant but are looked up by number among the top-level КолКритерии
 * and КачКритерии elements.
 */
using System.Linq;
using System.Xml.Linq;
using CnvSolsavanXmlAdvanced.CommonReverseConverter;
using CnvSolsavanXmlAdvanced.Extensions;
using CnvSolsavanXmlAdvanced.Services.IOService;
using CnvSolsavanXmlAdvanced.Services.XsdService;

namespace CnvSolsavanXmlAdvanced.Converters.Cnv111BG.FormWriter
{
    internal sealed class R2_BG_1 : FormWriterBase
    {
        internal R2_BG_1(XElement usingData, Writer writer, AXsd xsdService)
            :base(usingData, writer, xsdService)
        {

        }

        internal override void WriteForm(string formName)
        {
            Writer.WriteForm(UsedData, formName, () =>
            {
                foreach (var participant in UsedData.Elements().Where(x => x.Name.LocalName == "Участники"))
                {
                    // Every row passes 14 data cells before its four flag values: 8+6 here,
                    // 1+7+3+3 for quantity rows and 1+10+3 for quality rows, which keeps the
                    // criterion cells in their own columns.
                    Writer.WriteLineData(GetParticipantInfo(participant),
                                         new string[6],
                                         new[] { "1", "1", "1", ""});

                    foreach (var critAmount in participant.Elements().Where(x => x.Name.LocalName == "КолКрит"))
                    {
                        Writer.WriteLineData(new[] { participant.GetAttrValue("NппУч") },
                                             new string[7],
                                             GetCritAmountInfo(critAmount),
                                             new string[3],
                                             new[] { "2", "2", "1", ""});
                    }
                    foreach (var critQuality in participant.Elements().Where(x => x.Name.LocalName == "КачКрит"))
                    {
                        Writer.WriteLineData(new[] { participant.GetAttrValue("NппУч") },
                                             new string[10],
                                             GetCritQualityInfo(critQuality),
                                             new[] { "3", "3", "1", "" });
                    }
                }
            });
        }
        private string[] GetParticipantInfo(XElement participant)
        {
            var result = new string[8];
            result[0] = participant.GetAttrValue("NппУч");
            result[1] = participant.GetAttrValue("ТипЮл");
            var nr = participant.GetAttrValue("Наим");
            // The marker "НР" is written in lower case as "нр"; any other name passes through
            // unchanged.
            nr = nr == "НР" ? "нр": nr;
            result[2] = nr;
            // For ТипЮл "3" the number is split after 8 characters and must be at least that long:
            // "123456789012" gives "12345678" and "9012". Other types keep the whole number and an
            // empty fifth cell.
            result[3] = (result[1] == "3") ? participant.GetAttrValue("НомерЮЛ").Substring(0, 8) : participant.GetAttrValue("НомерЮЛ");
            result[4] = (result[1] == "3") ? participant.GetAttrValue("НомерЮЛ").Substring(8) : "";
            result[5] = participant.GetAttrValue("Статус");
            result[6] = participant.GetAttrValue("ВидДеят");
            result[7] = participant.GetAttrValue("Коммент");
            return result;
        }
        private string[] GetCritAmountInfo(XElement critAmount)
        {
            // The name comes from the first КолКритерии element with the same НомКолКрит; any
            // later duplicates are ignored.
            return new[] { critAmount.GetAttrValue("НомКолКрит"), 
                UsedData.Elements().FirstOrDefault(x => x.Name.LocalName == "КолКритерии" &&
                                               x.GetAttrValue("НомКолКрит") == critAmount.GetAttrValue("НомКолКрит")).GetAttrValue("НаимКолКрит"), 
                critAmount.GetAttrValue("ЗначКолКрит")};
        }
        private string[] GetCritQualityInfo(XElement critAmount)
        {
            // Same lookup as GetCritAmountInfo, but the element passed in is a КачКрит and the
            // name comes from КачКритерии.
            return new[] {critAmount.GetAttrValue("НомКачКрит"),
                UsedData.Elements().FirstOrDefault(x => x.Name.LocalName == "КачКритерии" &&
                                               x.GetAttrValue("НомКачКрит") == critAmount.GetAttrValue("НомКачКрит")).GetAttrValue("НаимКачКрит"),
                critAmount.GetAttrValue("ЗначКачКрит") };
        }
    }
}
