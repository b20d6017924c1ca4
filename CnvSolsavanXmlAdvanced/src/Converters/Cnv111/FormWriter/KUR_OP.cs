/*
 * Writes the file list as one row per child of Файлы, holding number, combined number and name,
 * type and byte count.
 */
using System.Xml.Linq;
using CnvSolsavanXmlAdvanced.Extensions;
using CnvSolsavanXmlAdvanced.Services.IOService;
using CnvSolsavanXmlAdvanced.Services.XsdService;

namespace CnvSolsavanXmlAdvanced.Converters.Cnv111.FormWriter
{
    internal sealed class KUR_OP : CommonReverseConverter.FormWriterBase
    {
        internal KUR_OP(XElement usingData, Writer writer, AXsd xsdService) : base(usingData, writer, xsdService) {}

        internal override void WriteForm(string formName)
        {
            Writer.WriteForm(UsedData, formName, delegate
            {
                foreach (XElement fileInfo in UsedData.Elements())
                {
                    Writer.WriteLineData(GetFileInfo(fileInfo));
                }
            });
        }

        private string[] GetFileInfo(XElement file)
        {
            // Five columns, but index 4 is never assigned, so the last column is always null.
            var info = new string[5];
            info[0] = file.GetAttrValue("НомерФайла");
            // Number and name are joined by a hyphen: НомерФайла 2 and ИмяФайла x.xml give
            // 2-x.xml.
            info[1] = info[0] + "-" + file.GetAttrValue("ИмяФайла");
            info[2] = file.GetAttrValue("ТипФайла");
            info[3] = file.GetAttrValue("КолБайт");
            return info;
        }
    }
}
