/*
 * Writes the risks form: every child element of UsedData, with no name filter, becomes one row.
 * Each row holds the risk number and code, two name cells, the value name, the definition and the
 * comment, then the flags "1","1","1","".
 */
using System.Xml.Linq;
using CnvSolsavanXmlAdvanced.CommonReverseConverter;
using CnvSolsavanXmlAdvanced.Services.IOService;
using CnvSolsavanXmlAdvanced.Converters.Cnv111BG.Data.Reverse.Part2;
using CnvSolsavanXmlAdvanced.Extensions;
using CnvSolsavanXmlAdvanced.Services.XsdService;

namespace CnvSolsavanXmlAdvanced.Converters.Cnv111BG.FormWriter
{
    internal sealed class R2_BG_2 : FormWriterBase
    {
        internal R2_BG_2(XElement usingData, Writer writer, AXsd xsdService)
            : base(usingData, writer, xsdService)
        {

        }

        internal override void WriteForm(string formName)
        {
            Writer.WriteForm(UsedData, formName, () =>
            {
                foreach (var risk in UsedData.Elements())
                {
                    Writer.WriteLineData(risk.GetAttrValues("NппРиска", "КодРиска"),
                                         GetRiskName(risk),
                                         risk.GetAttrValues("НаимЗнРиска", "ОпредЗнРиска", "Коммент"),
                                         new[] { "1", "1", "1", ""});
                }
            });
        }

        /// <summary>
        /// One name cell is used and the other left empty: with an empty НаимИнЗнРиска the first
        /// cell takes the name listed in Risk.names for the risk code, and otherwise the second
        /// cell takes the foreign name.
        /// </summary>
        private string[] GetRiskName(XElement risk)
        {
            var thereIsForeignNameRisk = risk.GetAttrValue("НаимИнЗнРиска");
            if (thereIsForeignNameRisk == "")
            {
                return new string[] { Risk.names[risk.GetAttrValue("КодРиска")], "" };
            }
            return new string[] { "", thereIsForeignNameRisk };
        }
    }
}
