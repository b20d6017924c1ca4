/*
 * Writes one "О" row per entry of Voc.levelAndStructureRisks, taking figures from the UsedData
 * element whose НомСтроки matches the key. It then appends a "Д" row for every element that
 * carries a КодИнРиска. Each figure is paired with ОтчДата from the input root or СлДата, both
 * read once in the constructor. The qNumber field carries the numbering from the first loop into
 * the second.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using CnvSolsavanXmlAdvanced.CommonReverseConverter;
using CnvSolsavanXmlAdvanced.Converters.Cnv111.Data;
using CnvSolsavanXmlAdvanced.Extensions;
using CnvSolsavanXmlAdvanced.Services.IOService;
using CnvSolsavanXmlAdvanced.Services.XsdService;

namespace CnvSolsavanXmlAdvanced.Converters.Cnv111.FormWriter
{
    internal sealed class R2_5 : FormWriterBase
    {
        private readonly string nextDate, reportDate;
        /// <summary>
        /// Not reset in WriteForm, so numbering starts at 1 only on an instance's first call.
        /// </summary>
        private int qNumber = 1;

        internal R2_5(XElement usingData, Writer writer, AXsd xsdService)
            : base(usingData, writer, xsdService)
        {
            nextDate = UsedData.GetAttrDateValue("СлДата");
            reportDate = XElementExtension.GetAttrDateValue(ConverterReverse.InputXml.Root, "ОтчДата");
        }

        internal override void WriteForm(string formName)
        {
            Writer.WriteForm(UsedData, formName, () =>
            {
                foreach (var levelAndStructureRisk in Voc.levelAndStructureRisks)
                {
                    XElement chapter = UsedData.Elements().FirstOrDefault(x => x.GetAttrValue("НомСтроки") == levelAndStructureRisk.Key);

                    if (chapter != null)
                    {
                        Writer.WriteLineData(
                            new[] {levelAndStructureRisk.Value, levelAndStructureRisk.Key, "", reportDate, chapter.GetAttrValue("ФактОтчДатаБезСТ"), reportDate, chapter.GetAttrValue("ФактОтчДатаССТ"), reportDate, chapter.GetAttrValue("ПланОтчДатаБезСТ"), reportDate, chapter.GetAttrValue("ПланОтчДатаССТ"),
                                nextDate, chapter.GetAttrValue("ПланСлДатаБезСТ"), nextDate, chapter.GetAttrValue("ПланСлДатаССТ")},
                            new[] {"О", "1", qNumber.ToString(), ""}
                        );
                    }
                    else
                    {
                        // Name and key plus thirteen empty cells, matching the fifteen cells of
                        // the filled row.
                        Writer.WriteLineData(
                            new[] {levelAndStructureRisk.Value, levelAndStructureRisk.Key},
                            new string[13],
                            new[] {"О", "1", qNumber.ToString(), ""}
                        );
                    }

                    qNumber++;
                }

                // After the loop, qNumber is one past the last item row. Stepping back makes every
                // extra row carry that row's number; with five entries it goes from 6 to 5.
                qNumber--;
                foreach (XElement elem in UsedData.Elements().Where(x => !String.IsNullOrEmpty(x.GetAttrValue("КодИнРиска"))))
                {
                    // Code "6" gets fixed text; any other code is looked up in
                    // Cnv111_Reverse.otherRisk.
                    string risk = (elem.GetAttrValue("КодИнРиска") == "6") ? "риск ликвидности" : Cnv111_Reverse.otherRisk[elem.GetAttrValue("КодИнРиска")];

                    // Fifteen cells like the item rows, with the risk name in the third cell.
                    Writer.WriteLineData(
                        new[] {"уровень иного значимого риска (указать какого)", elem.GetAttrValue("НомСтроки"), risk, reportDate, elem.GetAttrValue("ФактОтчДатаБезСТ"), reportDate, elem.GetAttrValue("ФактОтчДатаССТ"), reportDate,
                            elem.GetAttrValue("ПланОтчДатаБезСТ"), reportDate, elem.GetAttrValue("ПланОтчДатаССТ"), nextDate, elem.GetAttrValue("ПланСлДатаБезСТ"), nextDate, elem.GetAttrValue("ПланСлДатаССТ")},
                        new[] {"Д", "1", "0", qNumber.ToString()}
                    );
                }
            });
        }
    }
}
