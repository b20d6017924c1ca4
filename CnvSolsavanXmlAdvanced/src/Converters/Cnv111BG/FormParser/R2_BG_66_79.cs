/*
 * Handles a family of Раздел2 sub-parts whose number comes from the last two characters of the
 * form name. A row with "1" or "3" in cell 15 opens a new СтранаДанные group. Every other row
 * becomes a СтрокаДанные appended to the most recently added group, so group rows must come before
 * their data rows. Данные amounts come from a PeriodDateAmountHelper configured with the
 * three-plan-year dates and PlanDate.
 */
namespace CnvSolsavanXmlAdvanced.Converters.Cnv111BG.FormParser
{
    using System.Linq;
    using System.Xml.Linq;

    using CnvSolsavanXmlAdvanced.CommonData;
    using CnvSolsavanXmlAdvanced.CommonDirectConverter;
    using CnvSolsavanXmlAdvanced.Converters.Cnv111BG.Data.Direct.Part2;
    using CnvSolsavanXmlAdvanced.Converters.Cnv111BG.FormParser.Part2;

    /// <summary>
    /// Form parser for forms 2.6.6 - 2.7.9.
    /// </summary>
    internal sealed class R2_BG_66_79 : FormParserBase
    {
        /// <summary>
        /// Helper for form and its derivatives.
        /// </summary>
        private readonly PeriodDateAmountHelper periodDateVolumeHelper;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="commonService">Packed services.</param>
        internal R2_BG_66_79(CommonService commonService) : base(commonService)
        {
            // Uses PeriodDate.DatesTreePlanYear with a PlanDate, unlike the fact-based helpers of
            // forms 2.3.1 and 2.3.2.
            this.periodDateVolumeHelper = new PeriodDateAmountHelper(commonService, PeriodDate.DatesTreePlanYear, new PlanDate());
        }

        /// <summary>
        /// Form processing.
        /// </summary>
        /// <param name="formName">Form name.</param>
        override internal void ProcessForm(string formName)
        {
            // For example, a formName ending in "66" gives "2.6.6" and one ending in "79" gives
            // "2.7.9"; the name needs at least two characters.
            string subPartNumber = "2." + formName.Substring(formName.Length - 2, 1) + "." + formName.Substring(formName.Length - 1);

            // All three schema paths include the sub-part number, so one class covers every
            // sub-part in the family.
            var dataCountyAttributes = this.CommonService.XsdService.GetAttrsByName("ФVPODKBGДанныеVPODKBGРаздел2ПР" + subPartNumber + "СтранаДанные");
            var stringDataAttributes = this.CommonService.XsdService.GetAttrsByName("ФVPODKBGДанныеVPODKBGРаздел2ПР" + subPartNumber + "СтранаДанныеСтрокаДанные");
            var dataAttributes = this.CommonService.XsdService.GetAttrsByName("ФVPODKBGДанныеVPODKBGРаздел2ПР" + subPartNumber + "СтранаДанныеСтрокаДанныеДанные");
            
            this.CommonService.AspectFormReader.ReadFormWithAction(
                solsavanData =>
                    {
                        // Cell 15 selects the row kind; for example, "3" opens a group and "2"
                        // adds a data row.
                        if (solsavanData[15] == "1" || solsavanData[15] == "3")
                        {
                            // No position list is passed for the group element.
                            XmlNodes.GetInstance().GetNode("Раздел2").GetNode("ПР" + subPartNumber).AddNode(this.CommonService.XmlCreator.CreateXElement("СтранаДанные", solsavanData, dataCountyAttributes, null));
                        }
                        else
                        {
                            // Column positions 0, 4, 5, 6, 7 and 14 supply the row attributes.
                            var element = this.CommonService.XmlCreator.CreateXElement(
                                    "СтрокаДанные",
                                    solsavanData,
                                    stringDataAttributes,
                                    SolsavanAttributeInfo.Build.NumberSolsavanPos(0, 4, 5, 6, 7, 14));

                            // Данные amounts start at column index 8.
                            element.Add(this.periodDateVolumeHelper.CreateAmounts(new AmountInfo("Данные", 8, dataAttributes), solsavanData));

                            // Last() returns the newest child of the sub-part, which is the most
                            // recently opened group, so a group row must have been read first.
                            XmlNodes.GetInstance().GetNode("Раздел2").GetNode("ПР" + subPartNumber).Elements().Last().Add(element);
                        }
                    });
        }
    }
}
