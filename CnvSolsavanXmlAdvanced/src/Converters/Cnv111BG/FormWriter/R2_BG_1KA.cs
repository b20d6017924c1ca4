/*
 * Writes one row per КачКритерии child of UsedData with its number and name, followed by the flags
 * "1","1","1","".
 */
using System.Linq;
using System.Xml.Linq;
using CnvSolsavanXmlAdvanced.CommonReverseConverter;
using CnvSolsavanXmlAdvanced.Extensions;
using CnvSolsavanXmlAdvanced.Services.IOService;
using CnvSolsavanXmlAdvanced.Services.XsdService;

namespace CnvSolsavanXmlAdvanced.Converters.Cnv111BG.FormWriter
{
    internal sealed class R2_BG_1KA : FormWriterBase
    {
        internal R2_BG_1KA(XElement usingData, Writer writer, AXsd xsdService)
            : base(usingData, writer, xsdService)
        {

        }

        internal override void WriteForm(string formName)
        {
            Writer.WriteForm(UsedData, formName, () =>
            {
                // Matching on LocalName ignores the namespace and skips every other child kind,
                // such as Участники, held in the same data.
                foreach (var qualityCriterion in UsedData.Elements().Where(x => x.Name.LocalName == "КачКритерии"))
                {
                    Writer.WriteLineData(qualityCriterion.GetAttrValues("НомКачКрит", "НаимКачКрит"),
                                         new[] { "1", "1", "1", ""});
                }
            });
        }
    }
}
