/*
 * Writes one row marked "О" per entry of Voc.capitalAdequacies, in its order. Each row is filled
 * from the UsedData element whose НомСтроки equals the entry key, or left blank when none matches.
 * Just before the entry with key "2", every element with a non-empty НаимДрИсточ is written as a
 * "Д" row. Each figure follows the date it refers to: ПрДата, ОтчДата of the input root, or
 * СлДата.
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
    internal sealed class R2_4 : FormWriterBase
    {
        /// <summary>
        /// Read once in the constructor. reportDate comes from the root of
        /// ConverterReverse.InputXml, so that document must be loaded before this writer is built.
        /// </summary>
        private readonly string beforeDate, nextDate, reportDate;
        /// <summary>
        /// Number of the next "О" row. It is not reset in WriteForm, so numbering starts at 1 only
        /// on an instance's first call.
        /// </summary>
        private int qNumber = 1;

        internal R2_4(XElement usingData, Writer writer, AXsd xsdService)
            : base(usingData, writer, xsdService)
        {
            beforeDate = UsedData.GetAttrDateValue("ПрДата");
            nextDate = UsedData.GetAttrDateValue("СлДата");
            reportDate = XElementExtension.GetAttrDateValue(ConverterReverse.InputXml.Root, "ОтчДата");
        }

        internal override void WriteForm(string formName)
        {
            Writer.WriteForm(UsedData, formName, () =>
            {
                foreach (var capitalAdequacy in Voc.capitalAdequacies)
                {
                    if (capitalAdequacy.Key == "2")
                    {
                        foreach (XElement elem in UsedData.Elements().Where(x => !string.IsNullOrEmpty(x.GetAttrValue("НаимДрИсточ"))))
                        {
                            Writer.WriteLineData(
                                new[] {"другие источники (указать какие)", elem.GetAttrValue("НомСтроки"), elem.GetAttrValue("НаимДрИсточ"), beforeDate, elem.GetAttrValue("ФактПрДата"), reportDate, elem.GetAttrValue("ФактОтчДата"), reportDate, elem.GetAttrValue("ПланОтчДата"), nextDate, elem.GetAttrValue("ПланСлДата")},
                                new[] {"Д", "1", "0", (qNumber - 1).ToString()}
                            );
                        }
                    }

                    XElement chapter = UsedData.Elements().FirstOrDefault(x => x.GetAttrValue("НомСтроки") == capitalAdequacy.Key);
                    if (chapter != null)
                    {
                        Writer.WriteLineData(
                            new[] {capitalAdequacy.Value, capitalAdequacy.Key, "", beforeDate, chapter.GetAttrValue("ФактПрДата"), reportDate, chapter.GetAttrValue("ФактОтчДата"), reportDate, chapter.GetAttrValue("ПланОтчДата"), nextDate, chapter.GetAttrValue("ПланСлДата")},
                            new[] {"О", "1", qNumber.ToString(), ""}
                        );
                    }
                    else
                    {
                        // Name and key followed by nine empty cells, giving the same eleven cells
                        // as the filled row.
                        Writer.WriteLineData(
                            new[] {capitalAdequacy.Value, capitalAdequacy.Key},
                            new string[9],
                            new[] {"О", "1", qNumber.ToString(), ""}
                        );
                    }

                    qNumber++;
                }
            });
        }
    }
}
