/*
 * Turns each form row into a Риски element under ПР2.2, taking columns 0, 1, 3, 4, 5 and 6 through
 * NumberSolsavanPos. It drops the risk name from any risk whose code contains no dot.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using CnvSolsavanXmlAdvanced.CommonData;
using CnvSolsavanXmlAdvanced.CommonDirectConverter;
using CnvSolsavanXmlAdvanced.Converters.Cnv111BG.Data;

namespace CnvSolsavanXmlAdvanced.Converters.Cnv111BG.FormParser
{
    internal sealed class R2_BG_2: FormParserBase
    {
        internal R2_BG_2(CommonService commonService) : base(commonService)
        {

        }

        internal override void ProcessForm(string formName)
        {
            var riskAttributes = CommonService.XsdService.GetAttrsByName("ФVPODKBGДанныеVPODKBGРаздел2ПР2.2Риски");
            CommonService.AspectFormReader.ReadFormWithAction(solsavanData =>
            {
                var risk = CommonService.XmlCreator.CreateXElement("Риски", solsavanData, riskAttributes, SolsavanAttributeInfo.Build.NumberSolsavanPos(0, 1, 3, 4, 5, 6));
                XmlNodes.GetInstance().GetNode("Раздел2").GetNode("ПР2.2").AddNode(DeletedRiskNameIfNeed(risk));
            });
        }

        private XElement DeletedRiskNameIfNeed(XElement risk)
        {
            // A code without a dot, such as "3", loses НаимИнЗнРиска, while "3.1" keeps it;
            // КодРиска itself must be present.
            if (risk.Attribute(@"КодРиска").Value.IndexOf('.') == -1)
            {
                risk.Attribute(@"НаимИнЗнРиска")?.Remove();
            }
            return risk;
        }
    }
}
