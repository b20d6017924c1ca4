/*
 * Writes a header form made of two-field lines, each a fixed key followed by its value. The values
 * are the form code from the held element, four identifiers from its Составитель child, the report
 * date twice, and the moment the conversion ran. The lines are written inside the callback handed
 * to Writer.WriteForm, in the order listed.
 */
using System;
using System.Xml.Linq;
using CnvSolsavanXmlAdvanced.CommonReverseConverter;
using CnvSolsavanXmlAdvanced.Extensions;
using CnvSolsavanXmlAdvanced.Services.IOService;
using CnvSolsavanXmlAdvanced.Services.XsdService;

namespace CnvSolsavanXmlAdvanced.Converters.BaseFormsReverse
{
    internal sealed class OED : FormWriterBase
    {
        internal OED(XElement usingData, Writer writer, AXsd xsdService)
            : base(usingData, writer, xsdService)
        {
        }

        internal override void WriteForm(string formName)
        {
            Writer.WriteForm(UsedData,
                             formName,
                             () =>
                             {
                                 // Precondition: the held element must have a Составитель child,
                                 // because the four lines after the OKUD line read attributes from
                                 // it with no null check.
                                 var user = UsedData.Element(ConverterReverse.Ns + "Составитель");
                                 Writer.WriteLineData(new[] { "OKUD", UsedData.GetAttrValue("КодФормы") });
                                 Writer.WriteLineData(new[] { "OKATO", user.GetAttrValue("ОКАТО") });
                                 Writer.WriteLineData(new[] { "OKPO", user.GetAttrValue("ОКПО") });
                                 Writer.WriteLineData(new[] { "RNKO", user.GetAttrValue("КодОрг") });
                                 Writer.WriteLineData(new[] { "BIKKO", user.GetAttrValue("БИК") });
                                 // ОтчДата is parsed by Convert.ToDateTime under the current
                                 // culture and reformatted as yyyyMMdd. If the attribute is
                                 // missing, the string "1,1,1" is parsed instead. DTMO and DTME
                                 // are computed the same way and always receive the same value.
                                 Writer.WriteLineData(new[] { "DTMO", Convert.ToDateTime((string)UsedData.Attribute("ОтчДата")?.Value ?? "1,1,1").ToString("yyyyMMdd") });
                                 Writer.WriteLineData(new[] { "DTME", Convert.ToDateTime((string)UsedData.Attribute("ОтчДата")?.Value ?? "1,1,1").ToString("yyyyMMdd") });
                                 // Local wall-clock time of the run, to the second, so two runs on
                                 // the same input produce different DTMF lines.
                                 Writer.WriteLineData(new[] { "DTMF", DateTime.Now.ToString("yyyyMMddHHmmss") });
                             });
        }
    }
}
