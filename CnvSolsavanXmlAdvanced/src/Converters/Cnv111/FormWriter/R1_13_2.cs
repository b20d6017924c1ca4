/*
 * Writes one row per child element from its КодИнРиска and НаимИнРиска values and also keeps each
 * code-to-name pair in Cnv111_Reverse.otherRisk for R1_13's header rows.
 */
using System.Xml.Linq;
using CnvSolsavanXmlAdvanced.CommonReverseConverter;
using CnvSolsavanXmlAdvanced.Extensions;
using CnvSolsavanXmlAdvanced.Services.IOService;
using CnvSolsavanXmlAdvanced.Services.XsdService;

namespace CnvSolsavanXmlAdvanced.Converters.Cnv111.FormWriter
{
    internal sealed class R1_13_2 : FormWriterBase
    {
        internal R1_13_2(XElement usingData, Writer writer, AXsd xsdService)
            : base(usingData, writer, xsdService)
        {
        }

        internal override void WriteForm(string formName)
        {
            Writer.WriteForm(UsedData, formName, () =>
            {
                // Cleared first so codes from an earlier write do not remain in the shared table.
                Cnv111_Reverse.otherRisk.Clear();
                foreach (var elem in UsedData.Elements())
                {
                    var temp = elem.GetAttrValues("КодИнРиска", "НаимИнРиска");
                    Writer.WriteLineData(temp);
                    // temp[0] is the code and temp[1] the name, in the order they were asked for
                    // on the line above.
                    Cnv111_Reverse.otherRisk.Add(temp[0], temp[1]);
                }
            });
        }
    }
}
