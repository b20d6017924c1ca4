/*
 * Converts form section 2.3.5. Each row with a non-empty first column becomes a СтрокаДанные
 * element built from columns 0, 2, 3, 5 and 19. Unless column 20 holds 5, the element also gets
 * Лимит, Факт and План children, one per period date, from the column blocks starting at 7, 11 and
 * 15.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using CnvSolsavanXmlAdvanced.CommonData;
using CnvSolsavanXmlAdvanced.CommonDirectConverter;
using CnvSolsavanXmlAdvanced.Converters.Cnv111BG.Data;
using CnvSolsavanXmlAdvanced.Converters.Cnv111BG.Data.Direct.Part2;
using CnvSolsavanXmlAdvanced.Converters.Cnv111BG.FormParser.Part2;

namespace CnvSolsavanXmlAdvanced.Converters.Cnv111BG.FormParser
{
    internal sealed class R2_BG_35 : FormParserBase

    {
        private readonly PeriodDateAmountHelper periodDateVolumeHelper;
        internal R2_BG_35(CommonService commonService) : base(commonService)
        {
            // FactDate puts every period date in the year before the ОтчДата year, plus any '+N'
            // offset in the template.
            periodDateVolumeHelper = new PeriodDateAmountHelper(commonService, PeriodDate.DatesOnePlanYear, new FactDate());
        }

        internal override void ProcessForm(string formName)
        {
            List<AttributeInfo> stringDataAttributes = CommonService.XsdService.GetAttrsByName("ФVPODKBGДанныеVPODKBGРаздел2ПР2.3.5СтрокаДанные");
            List<AttributeInfo> limitAttributes = CommonService.XsdService.GetAttrsByName("ФVPODKBGДанныеVPODKBGРаздел2ПР2.3.5СтрокаДанныеЛимит");
            List<AttributeInfo> factAttributes = CommonService.XsdService.GetAttrsByName("ФVPODKBGДанныеVPODKBGРаздел2ПР2.3.5СтрокаДанныеФакт");
            List<AttributeInfo> planAttributes = CommonService.XsdService.GetAttrsByName("ФVPODKBGДанныеVPODKBGРаздел2ПР2.3.5СтрокаДанныеПлан");

            CommonService.AspectFormReader.ReadFormWithAction(solsavanData =>
            {
                if (!string.IsNullOrEmpty(solsavanData[0]))
                {
                    XElement stringData = CommonService.XmlCreator.CreateXElement("СтрокаДанные", solsavanData, stringDataAttributes,
                        SolsavanAttributeInfo.Build.NumberSolsavanPos(0, 2, 3, 5, 19));

                    // Each block is read as offset + i for each period date. With offsets 4 apart,
                    // the three blocks stay separate only while DatesOnePlanYear holds at most
                    // four dates.
                    if (solsavanData[20] != "5")
                    {
                        stringData.Add(periodDateVolumeHelper.CreateAmounts(new AmountInfo("Лимит", 7, limitAttributes), solsavanData));
                        stringData.Add(periodDateVolumeHelper.CreateAmounts(new AmountInfo("Факт",11, factAttributes), solsavanData));
                        stringData.Add(periodDateVolumeHelper.CreateAmounts(new AmountInfo("План",15, planAttributes), solsavanData));
                    }
                    // The row is added in both cases; when column 20 is 5, it carries only its
                    // attributes.
                    XmlNodes.GetInstance().GetNode("Раздел2").GetNode("ПР2.3.5").AddNode(stringData);
                }
            });
        }
    }
}
