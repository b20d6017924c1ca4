/*
 * Copies each form row, unfiltered, into one КолКритерии element appended to ПР2.1 in Раздел2,
 * using that element's schema attribute list and no column mapping.
 */
using CnvSolsavanXmlAdvanced.CommonData;
using CnvSolsavanXmlAdvanced.CommonDirectConverter;
using CnvSolsavanXmlAdvanced.Converters.Cnv111BG.Data;

namespace CnvSolsavanXmlAdvanced.Converters.Cnv111BG.FormParser
{
    internal sealed class R2_BG_1KL : FormParserBase
    {
        internal R2_BG_1KL(CommonService commonService) : base(commonService)
        {
        }

        internal override void ProcessForm(string formName)
        {
            var critAttributes = CommonService.XsdService.GetAttrsByName("ФVPODKBGДанныеVPODKBGРаздел2ПР2.1КолКритерии");
            CommonService.AspectFormReader.ReadFormWithAction(solsavanData =>
            {
                XmlNodes.GetInstance().GetNode("Раздел2").GetNode("ПР2.1").AddNode(
                    CommonService.XmlCreator.CreateXElement("КолКритерии", solsavanData, critAttributes, null));
            });
        }
    }
}
