/*
 * Writes the file list form: one row per child element of UsedData with a running number, the
 * file's order number and name, its type, its byte count and a trailing empty cell.
 */
using System.Xml.Linq;
using CnvSolsavanXmlAdvanced.CommonReverseConverter;
using CnvSolsavanXmlAdvanced.Extensions;
using CnvSolsavanXmlAdvanced.Services.IOService;
using CnvSolsavanXmlAdvanced.Services.XsdService;

namespace CnvSolsavanXmlAdvanced.Converters.Cnv111BG.FormWriter
{
    internal sealed class KHT_OP : FormWriterBase
    {
        internal KHT_OP(XElement usingData, Writer writer, AXsd xsdService) :
            base(usingData, writer, xsdService)
        {
        }

        internal override void WriteForm(string formName)
        {
            Writer.WriteForm(UsedData, formName, () =>
            {
                // Starts at 1 and rises per element in document order, independent of
                // ПорНомерФайла; for ПорНомерФайла "3" and ИмяФайла "a.pdf" the second cell is
                // "3-a.pdf".
                var counter = 1;
                foreach (var file in UsedData.Elements())
                {
                    Writer.WriteLineData(new[] { counter.ToString(),
                                         file.GetAttrValue("ПорНомерФайла") + "-" + file.GetAttrValue("ИмяФайла"),
                                         file.GetAttrValue("ТипФайла"),
                                         file.GetAttrValue("КолБайт"),
                                         "" });
                    counter++;
                }
            });
        }
    }
}
