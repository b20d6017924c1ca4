/*
 * Writes Section 4 as one row per area element: its line number, the area name split over two
 * columns, then the area's remaining attributes in schema order.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using CnvSolsavanXmlAdvanced.Extensions;
using CnvSolsavanXmlAdvanced.Services.IOService;
using CnvSolsavanXmlAdvanced.Services.SolsavanService;
using CnvSolsavanXmlAdvanced.Services.XsdService;

namespace CnvSolsavanXmlAdvanced.Converters.Cnv111.FormWriter
{
    internal sealed class F111_R4 : CommonReverseConverter.FormWriterBase
    {
        internal F111_R4(XElement usingData, Writer writer, AXsd xsdService) : base(usingData, writer, xsdService)
        {
            // Uses an exact-name lookup here, unlike the suffix match in F111_R3; the first two
            // schema attributes are skipped.
            areaAttrs = xsdService.GetAttrsByName("Ф0409111Данные111Раздел4ОбластьСрок").Skip(2).ToList();
        }

        private readonly List<CommonData.AttributeInfo> areaAttrs;
        internal override void WriteForm(string formName)
        {
            Writer.WriteForm(UsedData, formName, delegate
            {
                foreach (XElement areaInfo in UsedData.Elements())
                {
                    var areaName = areaInfo.GetAttrValue("ОблВПОДК");
                    // Array elements are evaluated left to right, so Cut runs on areaName before
                    // the next element reads it; swapping those two would write the uncut name.
                    Writer.WriteLineData(new[]
                    {
                        new[]
                        {
                            areaInfo.GetAttrValue("НомСтроки"), StringCutter.Cut(ref areaName), areaName
                        },
                        areaInfo.GetAttrValuesLeft(areaAttrs)
                    });
                }
            });
        }


    }
}
