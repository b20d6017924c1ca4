/*
 * Writes one row per child element of UsedData: the file code looked up for its ИнКодДок, followed
 * by that code and its name. The constructor picks the lookup source once. It uses a
 * FileCodeFormVoc over ST_VPBGDOC.db when the directory check passes and the file exists there,
 * and an EmptyFileCodeFromServer otherwise.
 */
using System.IO;
using System.Xml.Linq;
using CnvSolsavanXmlAdvanced.CommonReverseConverter;
using CnvSolsavanXmlAdvanced.Converters.Cnv111BG.FormWriter.FileCode;
using CnvSolsavanXmlAdvanced.Extensions;
using CnvSolsavanXmlAdvanced.Services;
using CnvSolsavanXmlAdvanced.Services.IOService;
using CnvSolsavanXmlAdvanced.Services.XsdService;

namespace CnvSolsavanXmlAdvanced.Converters.Cnv111BG.FormWriter
{
    internal sealed class GLOSS_BG_INKOD : FormWriterBase
    {
        private string vocPathDirectory;
        private readonly IFileCode fileCode;

        internal GLOSS_BG_INKOD(XElement usingData, Writer writer, AXsd xsdService)
            :base(usingData, writer, xsdService)
        {
            if (CheckVoc())
            {
                fileCode = new FileCodeFormVoc("ST_VPBGDOC.db", vocPathDirectory);
            }
            else
            {
                fileCode = new EmptyFileCodeFromServer();
            }
        }
        private bool CheckVoc()
        {
            // The && short-circuits, so File.Exists runs only after CheckDirectory has succeeded
            // and filled vocPathDirectory, which the constructor then passes on.
            return new VocChecker().CheckDirectory("ST_VPBGDOC.db", out vocPathDirectory) && File.Exists(Path.Combine(vocPathDirectory, "ST_VPBGDOC.db"));
        }
        internal override void WriteForm(string formName)
        {
            Writer.WriteForm(UsedData, formName, () =>
            {
            foreach (var documents in UsedData.Elements())
            {
                Writer.WriteLineData(fileCode.GetFileCode(documents.GetAttrValue("ИнКодДок")),
                                     new[]{ documents.GetAttrValue("ИнКодДок"),
                                            documents.GetAttrValue("НаимИнКодДок")
                                            });
            }
            });
        }
    }
}
