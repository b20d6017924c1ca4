/*
 * Copies every row of form 2.3.3 (Prime) as an НапрДеят element into Раздел2/ПР2.3.3 of the shared
 * tree. Rows are not filtered and no helper is involved.
 */
namespace CnvSolsavanXmlAdvanced.Converters.Cnv111BG.FormParser
{
    using CnvSolsavanXmlAdvanced.CommonData;
    using CnvSolsavanXmlAdvanced.CommonDirectConverter;

    /// <summary>
    /// Form parser for form 2.3.3(Prime).
    /// </summary>
    internal sealed class R2_BG_33P : FormParserBase
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="commonService">Packed services.</param>
        internal R2_BG_33P(CommonService commonService) : base(commonService)
        {
        }

        /// <summary>
        /// Form processing.
        /// </summary>
        /// <param name="formName">Form name.</param>
        override internal void ProcessForm(string formName)
        {
            // A single attribute list, fetched before reading, applies to every row.
            var attributes = this.CommonService.XsdService.GetAttrsByName("ФVPODKBGДанныеVPODKBGРаздел2ПР2.3.3НапрДеят");
            
            this.CommonService.AspectFormReader.ReadFormWithAction(
                x =>
                    {
                        // No position list is passed (null) and empty rows are not skipped, so
                        // each row read yields one element, in reading order.
                        XmlNodes.GetInstance().GetNode("Раздел2").GetNode("ПР2.3.3").AddNode(
                            this.CommonService.XmlCreator.CreateXElement("НапрДеят", x, attributes, null));
                    });
        }
    }
}
