/*
 * Writes one form by emitting a data line for every child element of its XML part. Each line holds
 * that child's attribute values in the order listed for the form name in
 * Part.Attributes.attrsByFormOrElement.
 */
using System.Xml.Linq;
using CnvSolsavanXmlAdvanced.Extensions;
using CnvSolsavanXmlAdvanced.CommonReverseConverter;
using CnvSolsavanXmlAdvanced.Services.IOService;
using CnvSolsavanXmlAdvanced.Services.XsdService;

namespace CnvSolsavanXmlAdvanced.Converters.Cnv114.FormWriter
{
    internal sealed class F114_R1_2_6SPR : FormWriterBase
    {
        internal F114_R1_2_6SPR(XElement usingData, Writer writer, AXsd xsdService) : base(usingData, writer, xsdService)
        {
        }
        internal override void WriteForm(string formName)
        {
            Writer.WriteForm(UsedData, formName, () =>
            {
                foreach (XElement element in UsedData.Elements())
                {
                    // Dates in the yyyy-MM-dd form come out as dd.MM.yyyy through GetAttrValue.
                    Writer.WriteLineData(element.GetAttrValues(Part.Attributes.attrsByFormOrElement[formName]));
                }
            });
        }
    }

}
