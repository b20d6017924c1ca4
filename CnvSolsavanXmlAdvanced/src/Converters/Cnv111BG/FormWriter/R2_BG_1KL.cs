/*
 * Writes one row per КолКритерии child of UsedData with its number, name, unit and other-unit
 * name, followed by the flags "1","1","1","".
 */
using System.Linq;
using System.Xml.Linq;
using CnvSolsavanXmlAdvanced.CommonReverseConverter;
using CnvSolsavanXmlAdvanced.Extensions;
using CnvSolsavanXmlAdvanced.Services.IOService;
using CnvSolsavanXmlAdvanced.Services.XsdService;

namespace CnvSolsavanXmlAdvanced.Converters.Cnv111BG.FormWriter
{
    internal sealed class R2_BG_1KL : FormWriterBase
    {
        internal R2_BG_1KL(XElement usingData, Writer writer, AXsd xsdService)
            : base(usingData, writer, xsdService)
        {

        }

        internal override void WriteForm(string formName)
        {
            Writer.WriteForm(UsedData, formName, () =>
            {
                // Children with any other local name are skipped, whatever their namespace, so the
                // criteria keep the order they have in the data.
                foreach (var quantityCriterion in UsedData.Elements().Where(x => x.Name.LocalName == "КолКритерии"))
                {
                    Writer.WriteLineData(quantityCriterion.GetAttrValues("НомКолКрит", "НаимКолКрит", "ЕдИзм", "НаимДрЕдИзм"),
                                         new[] { "1", "1", "1", ""});
                }
            });
        }
    }
}
