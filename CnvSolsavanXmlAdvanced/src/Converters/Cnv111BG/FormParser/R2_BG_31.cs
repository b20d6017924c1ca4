/*
 * Turns each row of form 2.3.1 into a СтрокаДанные element under Раздел2/ПР2.3.1 of the shared
 * output tree. Rows whose first cell is null or empty are skipped. For every other row, the single
 * PeriodDateAmountHelper built in the constructor adds ФактОбъем and ПланОбъем children. Each
 * amount group is read from its own run of the row's columns.
 */
namespace CnvSolsavanXmlAdvanced.Converters.Cnv111BG.FormParser
{
    using CnvSolsavanXmlAdvanced.CommonData;
    using CnvSolsavanXmlAdvanced.CommonDirectConverter;
    using CnvSolsavanXmlAdvanced.Converters.Cnv111BG.Data.Direct.Part2;
    using CnvSolsavanXmlAdvanced.Converters.Cnv111BG.FormParser.Part2;

    /// <summary>
    /// Form parser for form 2.3.1.
    /// </summary>
    internal sealed class R2_BG_31 : FormParserBase
    {
        /// <summary>
        /// Helper for form and its derivatives.
        /// </summary>
        private readonly PeriodDateAmountHelper periodDateVolumeHelper;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="commonService">Packed services.</param>
        internal R2_BG_31(CommonService commonService) : base(commonService)
        {
            // The helper is built once with PeriodDate.DatesOnePlanYear and a FactDate, and the
            // same instance serves both amount groups of every row.
            this.periodDateVolumeHelper = new PeriodDateAmountHelper(commonService, PeriodDate.DatesOnePlanYear, new FactDate());
        }

        /// <summary>
        /// Form processing.
        /// </summary>
        /// <param name="formName">Form name.</param>
        override internal void ProcessForm(string formName)
        {
            // Attribute lists are fetched by schema path before reading starts, one each for the
            // row element, the fact amounts and the plan amounts.
            var stringDataAttribures = this.CommonService.XsdService.GetAttrsByName("ФVPODKBGДанныеVPODKBGРаздел2ПР2.3.1СтрокаДанные");
            var factVolumeAttributes = this.CommonService.XsdService.GetAttrsByName("ФVPODKBGДанныеVPODKBGРаздел2ПР2.3.1СтрокаДанныеФактОбъем");
            var planVolumeAttributes = this.CommonService.XsdService.GetAttrsByName("ФVPODKBGДанныеVPODKBGРаздел2ПР2.3.1СтрокаДанныеПланОбъем");

            this.CommonService.AspectFormReader.ReadFormWithAction(
                solsavanData =>
                    {
                        if (!string.IsNullOrEmpty(solsavanData[0]))
                        {
                            // Column positions 0, 2 and 11 go to the creator together with the
                            // row-level attribute list.
                            var element = this.CommonService.XmlCreator.CreateXElement("СтрокаДанные", solsavanData, stringDataAttribures, SolsavanAttributeInfo.Build.NumberSolsavanPos(0, 2, 11));

                            // Fact amounts start at column index 3 and plan amounts at 7; each
                            // AmountInfo carries the element name, start index and attribute list.
                            element.Add(this.periodDateVolumeHelper.CreateAmounts(new AmountInfo("ФактОбъем", 3, factVolumeAttributes), solsavanData));
                            element.Add(this.periodDateVolumeHelper.CreateAmounts(new AmountInfo("ПланОбъем", 7, planVolumeAttributes), solsavanData));

                            // The finished row is appended to the shared tree, so rows keep their
                            // reading order.
                            XmlNodes.GetInstance().GetNode("Раздел2").GetNode("ПР2.3.1").AddNode(element);
                        }
                    });
        }
    }
}
