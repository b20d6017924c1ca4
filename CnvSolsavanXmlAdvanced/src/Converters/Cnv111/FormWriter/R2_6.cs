/*
 * Writes one "О" row per entry of Voc.totalVolumes, taken from the UsedData element whose
 * НомСтроки equals the key, or left blank when none matches. Each row has its Примечание passed
 * through Left(254). At the entry with key "2", it first writes an "ОИ" header row. It then writes
 * a "ДИ" row for every element with a КодИнРиска, all sharing the header's number. Dates come from
 * СлДата of UsedData and ОтчДата of the input root, both read in the constructor.
 */
using System.Linq;
using System.Xml.Linq;
using CnvSolsavanXmlAdvanced.CommonReverseConverter;
using CnvSolsavanXmlAdvanced.Converters.Cnv111.Data;
using CnvSolsavanXmlAdvanced.Extensions;
using CnvSolsavanXmlAdvanced.Services.IOService;
using CnvSolsavanXmlAdvanced.Services.XsdService;

namespace CnvSolsavanXmlAdvanced.Converters.Cnv111.FormWriter
{
    internal sealed class R2_6 : FormWriterBase
    {
        private readonly string nextDate, reportDate;
        /// <summary>
        /// Number of the next "О" or "ОИ" row. The header takes a number of its own, so entries
        /// from key "2" onward are one higher than their position. Not reset between WriteForm
        /// calls.
        /// </summary>
        private int qNumber = 1;

        internal R2_6(XElement usingData, Writer writer, AXsd xsdService)
            : base(usingData, writer, xsdService)
        {
            nextDate = UsedData.GetAttrDateValue("СлДата");
            reportDate = XElementExtension.GetAttrDateValue(ConverterReverse.InputXml.Root, "ОтчДата");
        }

        internal override void WriteForm(string formName)
        {
            Writer.WriteForm(UsedData, formName, () =>
            {
                foreach (var totalVolume in Voc.totalVolumes)
                {
                    if (totalVolume.Key == "2")
                    {
                        Writer.WriteLineData(
                            new[] {"иного значимого риска (указать какого)"},
                            new string[16],
                            new[] {"ОИ", "1", qNumber.ToString(), ""}
                        );
                        qNumber++;

                        foreach (XElement elem in UsedData.Elements().Where(x => !string.IsNullOrEmpty(x.GetAttrValue("КодИнРиска"))))
                        {
                            // This decrement, together with the increment after the write, gives
                            // each "ДИ" row the header's number. A header written as 2 leaves
                            // qNumber at 3; each row drops it to 2, writes 2 and restores 3.
                            qNumber--;
                            Writer.WriteLineData(
                                new[] {"иного значимого риска (указать какого)", elem.GetAttrValue("НомСтроки"), Cnv111_Reverse.otherRisk[elem.GetAttrValue("КодИнРиска")], reportDate, elem.GetAttrValue("ФактОтчДатаБезСТ"),
                                    reportDate, elem.GetAttrValue("ФактОтчДатаССТ"), reportDate, elem.GetAttrValue("ПланОтчДатаБезСТ"), reportDate, elem.GetAttrValue("ПланОтчДатаССТ"), nextDate,
                                    elem.GetAttrValue("ПланСлДатаБезСТ"), nextDate, elem.GetAttrValue("ПланСлДатаССТ"), elem.GetAttrValue("Примечание").Left(254), ""},
                                new[] {"ДИ", "1", "0", qNumber.ToString()}
                            );
                            qNumber++;
                        }
                    }

                    XElement chapter = UsedData.Elements().FirstOrDefault(x => x.GetAttrValue("НомСтроки") == totalVolume.Key);

                    if (chapter != null)
                    {
                        Writer.WriteLineData(
                            new[] {totalVolume.Value, totalVolume.Key, "", reportDate, chapter.GetAttrValue("ФактОтчДатаБезСТ"), reportDate, chapter.GetAttrValue("ФактОтчДатаССТ"), reportDate, chapter.GetAttrValue("ПланОтчДатаБезСТ"), reportDate, chapter.GetAttrValue("ПланОтчДатаССТ"), nextDate,
                                chapter.GetAttrValue("ПланСлДатаБезСТ"), nextDate, chapter.GetAttrValue("ПланСлДатаССТ"), chapter.GetAttrValue("Примечание").Left(254), ""},
                            new[] {"О", "1", qNumber.ToString(), ""}
                        );
                    }
                    else
                    {
                        // Name and key plus fifteen empty cells, the same seventeen cells as the
                        // filled row.
                        Writer.WriteLineData(
                            new[] {totalVolume.Value, totalVolume.Key},
                            new string[15],
                            new[] {"О", "1", qNumber.ToString(), ""}
                        );
                    }

                    // Advances once per dictionary entry whether or not a matching element was
                    // found.
                    qNumber++;
                }
            });
        }
    }
}
