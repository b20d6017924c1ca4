/*
 * Writes the documents form: each child element of UsedData becomes one level-one row, then one
 * level-two row per nested code element, all inside one Writer.WriteForm call. The stored file
 * name is split by SplittingDocFileName, and nested codes become cells through one DocCodes
 * instance kept for the writer's lifetime.
 */
using System;
using System.Xml.Linq;
using CnvSolsavanXmlAdvanced.CommonReverseConverter;
using CnvSolsavanXmlAdvanced.Services.IOService;
using CnvSolsavanXmlAdvanced.Services.XsdService;
using CnvSolsavanXmlAdvanced.Converters.Cnv111BG.FormWriter.FileCode;
using CnvSolsavanXmlAdvanced.Extensions;

namespace CnvSolsavanXmlAdvanced.Converters.Cnv111BG.FormWriter
{
    internal sealed class GLOSS_BG : FormWriterBase
    {
        private readonly DocCodes docCodes;
        
        internal GLOSS_BG(XElement usingData, Writer writer, AXsd xsdService)
            :base(usingData, writer, xsdService)
        {
            docCodes = new DocCodes();
        }

        internal override void WriteForm(string formName)
        {
            Writer.WriteForm(UsedData, formName, () =>
            {
                foreach(var doc in UsedData.Elements())
                {
                    // Level-one row: seven document attributes, two empty cells, the two file-name
                    // parts, then the technical number joined to the file name with a hyphen and
                    // two date fields, ahead of the flags "1","1","1","".
                    Writer.WriteLineData(doc.GetAttrValues("NТехнДок", "ДатаДок", "NДок", "НаимДок", "ДатаУтвДок", "КодОргана", "НаимИнОргана"),
                                         new[]{ "" ,
                                                ""},
                                         SplittingDocFileName(doc.GetAttrValue("ИмяФайлаДок")),
                                         new string[]{doc.GetAttrValue("NТехнДок") + "-" +doc.GetAttrValue("ИмяФайлаДок") , 
                                                      doc.GetAttrValue("ПризПредОтчДата"), 
                                                      doc.GetAttrDateValue("ПредОтчДата") },
                                         new[]{ "1", "1", "1", ""});

                    foreach (var code in doc.Elements())
                    {
                        // Each code row repeats only NТехнДок, with six empty cells before the
                        // code cells and five after.
                        Writer.WriteLineData(new[] { doc.GetAttrValue("NТехнДок") },
                                    new string[6],
                                    docCodes.GetInCodeDoc(code),
                                    new string[5],
                                    new[] { "2", "1", "0", "1" });
                    }
                }
            });
        }
        /// <summary>
        /// Splits at the last underscore only if it follows the last dot: "scan.pdf_2" gives
        /// "scan.pdf" and "2", while "scan_01.pdf" (underscore 4, dot 7) or a name with no
        /// underscore gives the whole name and "".
        /// </summary>
        private string[] SplittingDocFileName(string fileName)
        {
            var underscorePosition = fileName.LastIndexOf('_');
            var dotPosition = fileName.LastIndexOf('.');
            return IsUnderscoreAfterLastDot(underscorePosition, dotPosition) ? new[] { fileName.Substring(0, underscorePosition), fileName.Substring(underscorePosition + 1) } : new[] { fileName, "" };
        }

        private bool IsUnderscoreAfterLastDot(int underscorePos, int dotPos)
        {
            return underscorePos > dotPos;
        }
    }
}
