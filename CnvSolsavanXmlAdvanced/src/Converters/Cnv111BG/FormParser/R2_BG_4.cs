/*
 * Converts form section 2.4. Each row with a non-empty first column becomes a СтрокаДанные element
 * built from columns 0, 3, 2, 5, 6 and 19. It gets Лимит, СигнЗнач and Факт children, one per
 * period date with a non-empty value, read from the column blocks starting at 7, 11 and 15. The
 * element is added under Раздел2/ПР2.4.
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
    internal sealed class R2_BG_4 : FormParserBase

    {
        private readonly PeriodDateAmountHelper periodDateVolumeHelper;
        internal R2_BG_4(CommonService commonService) : base(commonService)
        {
            // FactDate gives all three blocks dates in the year before the ОтчДата year.
            periodDateVolumeHelper = new PeriodDateAmountHelper(commonService, PeriodDate.DatesOnePlanYear, new FactDate());
        }

        internal override void ProcessForm(string formName)
        {
            List<AttributeInfo> stringDateAttributes = CommonService.XsdService.GetAttrsByName("ФVPODKBGДанныеVPODKBGРаздел2ПР2.4СтрокаДанные");
            List<AttributeInfo> limitAttributes = CommonService.XsdService.GetAttrsByName("ФVPODKBGДанныеVPODKBGРаздел2ПР2.4СтрокаДанныеЛимит");
            List<AttributeInfo> signAttributes = CommonService.XsdService.GetAttrsByName("ФVPODKBGДанныеVPODKBGРаздел2ПР2.4СтрокаДанныеСигнЗнач");
            List<AttributeInfo> factAttributes = CommonService.XsdService.GetAttrsByName("ФVPODKBGДанныеVPODKBGРаздел2ПР2.4СтрокаДанныеФакт");

            CommonService.AspectFormReader.ReadFormWithAction(solsavanData =>
            {
                if (!string.IsNullOrEmpty(solsavanData[0]))
                {
                    XElement stringData = CommonService.XmlCreator.CreateXElement("СтрокаДанные", solsavanData, stringDateAttributes,
                        SolsavanAttributeInfo.Build.NumberSolsavanPos(0, 3, 2, 5, 6, 19));

                    // Add enumerates each lazy sequence once. An empty block adds nothing, so a
                    // row can end up with no children. Unlike section 2.3.5, there is no column-20
                    // check here.
                    stringData.Add(periodDateVolumeHelper.CreateAmounts(new AmountInfo("Лимит", 7, limitAttributes), solsavanData));
                    stringData.Add(periodDateVolumeHelper.CreateAmounts(new AmountInfo("СигнЗнач",11, signAttributes), solsavanData));
                    stringData.Add(periodDateVolumeHelper.CreateAmounts(new AmountInfo("Факт", 15, factAttributes), solsavanData));
                    XmlNodes.GetInstance().GetNode("Раздел2").GetNode("ПР2.4").AddNode(stringData);
                }
            });
        }
    }
}
