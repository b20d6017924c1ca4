/*
 * Writes Section 3 as rows: for each document under the section, a header row with its КодДок,
 * then one detail row per child link. A detail row has four parts: fixed empty columns, document
 * details found by the link's ТехНомер in the ИдентДок list of the static converter data, the
 * link's remaining attributes, and four marker values that differ from those on the header row.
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
    internal sealed class F111_R3 : CommonReverseConverter.FormWriterBase
    {
        internal F111_R3(XElement usingData, Writer writer, AXsd xsdService) : base(usingData, writer, xsdService)
        {
            // The attribute list is matched by name suffix and its first two entries are dropped;
            // the rest are written in schema order for every link.
            linkAttrs = XsdService.GetAttrsEndsWithName("Ф0409111Данные111Раздел3ДокументСсылкаНаДок").Skip(2).ToList();
        }

        private readonly List<CommonData.AttributeInfo> linkAttrs;

        internal override void WriteForm(string formName)
        {
            Writer.WriteForm(UsedData, formName, delegate
            {
                foreach (XElement doc in UsedData.Elements())
                {
                    Writer.WriteLineData(new[]
                    {
                        new[] {doc.GetAttrValue("КодДок")},
                        new string[16],
                        new[] {"О", "1", "1", ""}
                    });
                    foreach (var link in doc.Elements())
                    {
                        Writer.WriteLineData(new[]
                        {
                            new string[5],
                            GetDocInfo(link.GetAttrValue("ТехНомер")),
                            link.GetAttrValuesLeft(linkAttrs),
                            new[] {"Д", "1", "0", "1"}
                        });
                    }
                }
            });
        }
        private string[] GetDocInfo(string docCode)
        {
            // Seven columns: the technical number followed by six filled from the matching
            // ИдентДок entry below.
            var info = new[] { docCode, null, null, null, null, null, null };
            // FirstOrDefault takes the first entry whose NТехнДок equals the code, so any later
            // entries with the same number are ignored.
            var doc = ConverterReverse.Data.Element(ConverterReverse.Ns + "ИдентДок")?.Elements().FirstOrDefault(x => x.GetAttrValue("NТехнДок") == docCode);
            var docName = doc.GetAttrValue("НаимДок").Trim();
            // Cut takes the name by reference, so what it returns goes to column 1 and whatever it
            // leaves in docName goes to column 2.
            info[1] = StringCutter.Cut(ref docName);
            info[2] = docName;
            info[3] = doc.GetAttrDateValue("ДатаДок");
            info[4] = doc.GetAttrValue("КодОргана");
            info[5] = doc.GetAttrValue("НаимИнОргана");
            info[6] = doc.GetAttrValue("ИмяФайлаДок");
            return info;
        }
    }
}
