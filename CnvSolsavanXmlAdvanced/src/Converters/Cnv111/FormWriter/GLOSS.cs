/*
 * Writes the document description table by walking the children of every document entry under
 * ИдентДок and emitting one row per child. Every value in the row comes from the parent entry. A
 * document with three children therefore yields three identical rows, and one with no children
 * yields none.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using CnvSolsavanXmlAdvanced.Converters.Cnv111.Data;
using CnvSolsavanXmlAdvanced.Extensions;
using CnvSolsavanXmlAdvanced.Services.IOService;
using CnvSolsavanXmlAdvanced.Services.XsdService;

namespace CnvSolsavanXmlAdvanced.Converters.Cnv111.FormWriter
{
    internal sealed class GLOSS : CommonReverseConverter.FormWriterBase
    {
        internal GLOSS(XElement usingData, Writer writer, AXsd xsdService) : base(usingData, writer, xsdService)
        {
            documAttrs = XsdService.GetAttrsByName("Ф0409111Данные111ИдентДокОписаниеДок");
        }

        private readonly List<CommonData.AttributeInfo> documAttrs;

        internal override void WriteForm(string formName)
        {
            Writer.WriteForm(UsedData, formName, delegate
            {
                foreach (var doc in UsedData.Elements().SelectMany(x => x.Elements()))
                {
                    // The organization name comes from Voc.organizations keyed by КодОргана. The
                    // long document name is spread over two columns through Left(254) and
                    // RightStr(254). The file column joins technical number and file name with a
                    // hyphen: NТехнДок 5 and ИмяФайлаДок a.pdf give 5-a.pdf.
                    Writer.WriteLineData(new[]
                    {
                        doc.Parent.GetAttrValue("NТехнДок"),
                        doc.Parent.GetAttrValue("ДатаДок"),
                        doc.Parent.GetAttrValue("NДок"),
                        doc.Parent.GetAttrValue("НаимДок").Left(254),
                        doc.Parent.GetAttrValue("НаимДок").RightStr(254),
                        doc.Parent.GetAttrValue("КодОргана"),
                        Voc.organizations[doc.Parent.GetAttrValue("КодОргана")],
                        doc.Parent.GetAttrValue("НаимИнОргана"),
                        doc.Parent.GetAttrValue("ИмяФайлаДок"),
                        $"{doc.Parent.GetAttrValue("NТехнДок")}-{doc.Parent.GetAttrValue("ИмяФайлаДок")}",
                        doc.Parent.GetAttrValue("ПризПредОтчДата")
                    });
                }
            });
        }
    }
}
