/*
 * Turns rows of form 2.3.2 into СтрокаДанные elements under Раздел2/ПР2.3.2. Here the amounts are
 * built before the row element. A row is emitted only when at least one ФактОбъем or ПланОбъем
 * child results, so rows with no amounts leave nothing in the output. One PeriodDateAmountHelper,
 * created in the constructor with the one-plan-year dates and a FactDate, produces both groups.
 */
namespace CnvSolsavanXmlAdvanced.Converters.Cnv111BG.FormParser
{
    using System.Linq;

    using CnvSolsavanXmlAdvanced.CommonData;
    using CnvSolsavanXmlAdvanced.CommonDirectConverter;
    using CnvSolsavanXmlAdvanced.Converters.Cnv111BG.Data.Direct.Part2;
    using CnvSolsavanXmlAdvanced.Converters.Cnv111BG.FormParser.Part2;

    /// <summary>
    /// Form parser for form 2.3.2.
    /// </summary>
    internal sealed class R2_BG_32 : FormParserBase
    {
        /// <summary>
        /// Helper for form and its derivatives.
        /// </summary>
        private readonly PeriodDateAmountHelper amountHelper;
        
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="commonService">Packed services.</param>
        internal R2_BG_32(CommonService commonService) : base(commonService)
        {
            // Built once and reused for the fact and plan groups of every row.
            this.amountHelper = new PeriodDateAmountHelper(commonService, PeriodDate.DatesOnePlanYear, new FactDate());
        }

        /// <summary>
        /// Form processing.
        /// </summary>
        /// <param name="formName">Form name.</param>
        override internal void ProcessForm(string formName)
        {
            // Three attribute lists are fetched before reading: one for the row element and one
            // for each amount group.
            var stringDataAttribures = this.CommonService.XsdService.GetAttrsByName("ФVPODKBGДанныеVPODKBGРаздел2ПР2.3.2СтрокаДанные");
            var factAmountAttributes = this.CommonService.XsdService.GetAttrsByName("ФVPODKBGДанныеVPODKBGРаздел2ПР2.3.2СтрокаДанныеФактОбъем");
            var planAmountAttributes = this.CommonService.XsdService.GetAttrsByName("ФVPODKBGДанныеVPODKBGРаздел2ПР2.3.2СтрокаДанныеПланОбъем");
            
            this.CommonService.AspectFormReader.ReadFormWithAction(
                solsavanData =>
                    {
                        // A row with an empty first cell is dropped before any amount work is
                        // done.
                        if (string.IsNullOrEmpty(solsavanData[0]))
                        {
                            return;
                        }
                        
                        // Fact amounts are read from column index 5 onward and plan amounts from
                        // 9, as given in each AmountInfo.
                        var factAmounts = this.amountHelper.CreateAmounts(new AmountInfo("ФактОбъем", 5, factAmountAttributes), solsavanData);
                        var planAmounts = this.amountHelper.CreateAmounts(new AmountInfo("ПланОбъем", 9, planAmountAttributes), solsavanData);
                        // Either group being non-empty keeps the row. For example, a row with plan
                        // values but no fact values still gets an element holding only ПланОбъем
                        // children.
                        if (factAmounts.Count() > 0 || planAmounts.Count() > 0)
                        {
                            // Column positions 0, 2, 3 and 13 supply the row-level attributes.
                            var element = this.CommonService.XmlCreator.CreateXElement(
                                    "СтрокаДанные",
                                    solsavanData,
                                    stringDataAttribures,
                                    SolsavanAttributeInfo.Build.NumberSolsavanPos(0, 2, 3, 13));
                            // The amount children are added after the row attributes, fact before
                            // plan.
                            element.Add(factAmounts);
                            element.Add(planAmounts);

                            // Appended to the shared tree in reading order.
                            XmlNodes.GetInstance().GetNode("Раздел2").GetNode("ПР2.3.2").AddNode(element);
                        }
                    });
        }
    }
}
