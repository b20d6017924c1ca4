/*
 * Writes the document code table. For each child of a document entry under ИдентДок, it writes the
 * parent's technical number, the child's КодДок, an empty column and three more columns describing
 * that code. GetOtherDocInfo finds the description in the ИнКодДокум list of the static converter
 * data by matching ИнКодДок to the code.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using CnvSolsavanXmlAdvanced.CommonReverseConverter;
using CnvSolsavanXmlAdvanced.Extensions;
using CnvSolsavanXmlAdvanced.Services.IOService;
using CnvSolsavanXmlAdvanced.Services.SolsavanService;
using CnvSolsavanXmlAdvanced.Services.XsdService;

namespace CnvSolsavanXmlAdvanced.Converters.Cnv111.FormWriter
{
    internal sealed class GLOSS_COD_DOC : CommonReverseConverter.FormWriterBase
    {
        internal GLOSS_COD_DOC(XElement usingData, Writer writer, AXsd xsdService) : base(usingData, writer, xsdService) {
            inKodAttrs = xsdService.GetAttrsByName("Ф0409111Данные111ИнКодДокумИнойКодДокум");
        }

        private readonly List<CommonData.AttributeInfo> inKodAttrs;
        internal override void WriteForm(string formName)
        {
            Writer.WriteForm(UsedData, formName, delegate
            {
                foreach (var doc in UsedData.Elements().SelectMany(x => x.Elements()))
                {
                    var docCode = doc.GetAttrValue("КодДок");
                    Writer.WriteLineData(new[]
                    {
                        new [] {doc.Parent.GetAttrValue("NТехнДок"), docCode, ""},
                        GetOtherDocInfo(docCode)
                    });
                }
            });
        }

        private string[] GetOtherDocInfo(string docCode)
        {
            var info = new string[3];
            var other = ConverterReverse.Data.Element(ConverterReverse.Ns + "ИнКодДокум")?.Elements().FirstOrDefault(x => x.GetAttrValue("ИнКодДок") == docCode);
            // With no matching entry, or no ИнКодДокум element at all, the three columns stay
            // null, so the row keeps the same width.
            if (other != null)
            {
                var otherInfo = other.GetAttrValue("НаимИнКодДок");
                info[0] = docCode;
                // Cut is applied twice to the same reference, so the description fills two columns
                // and anything Cut leaves after the second call is not written.
                info[1] = StringCutter.Cut(ref otherInfo);
                info[2] = StringCutter.Cut(ref otherInfo);
            }

            return info;
        }
    }
}
