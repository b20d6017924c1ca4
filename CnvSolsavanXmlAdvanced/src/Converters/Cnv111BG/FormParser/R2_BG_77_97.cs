/*
 * Turns rows of forms such as 2.7.7 and 2.9.7 into СтрокаДанные elements under the Раздел2
 * sub-part derived from the form name. A single filter applies and there is no grouping.
 */
namespace CnvSolsavanXmlAdvanced.Converters.Cnv111BG.FormParser
{
    using CnvSolsavanXmlAdvanced.CommonData;
    using CnvSolsavanXmlAdvanced.CommonDirectConverter;

    /// <summary>
    /// Form parser for forms 2.7.7 and 2.9.7.
    /// </summary>
    internal sealed class R2_BG_77_97 : FormParserBase
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="commonService">Packed services.</param>
        internal R2_BG_77_97(CommonService commonService) : base(commonService)
        {
        }
        
        /// <summary>
        /// Form processing.
        /// </summary>
        /// <param name="formName">Form name.</param>
        override internal void ProcessForm(string formName)
        {
            // The last two characters of the form name give the sub-part; for example, "...97"
            // gives "2.9.7", used for both the schema path and the target node.
            var subPartNumber = "2." + formName.Substring(formName.Length - 2, 1) + "." + formName.Substring(formName.Length - 1);
            var stringDataAttributes = this.CommonService.XsdService.GetAttrsByName("ФVPODKBGДанныеVPODKBGРаздел2ПР" + subPartNumber + "СтрокаДанные");

            this.CommonService.AspectFormReader.ReadFormWithAction(
                solsavanData =>
                    {
                        // A row is kept unless cell 0 is empty and cell 10 is "2". For example, an
                        // empty cell 0 with cell 10 "1" still produces an element.
                        if (!string.IsNullOrEmpty(solsavanData[0]) || solsavanData[10] != "2")
                        {
                            // Positions 0 and 2 through 9 supply the attributes, and rows are
                            // appended in reading order.
                            XmlNodes.GetInstance().GetNode("Раздел2").GetNode("ПР" + subPartNumber).
                                AddNode(this.CommonService.XmlCreator.CreateXElement("СтрокаДанные", solsavanData, stringDataAttributes, SolsavanAttributeInfo.Build.NumberSolsavanPos(0, 2, 3, 4, 5, 6, 7, 8, 9)));
                        }
                    });
        }
    }
}
