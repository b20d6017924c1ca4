/*
 * Turns form 2.5 rows into Раздел2/ПР2.5, split by the row number in cell 0. Rows "1" and "3"
 * become Строки1и3 and all other rows become Строки. Elements are buffered in two lists while
 * reading and added afterwards. As a result, every Строки1и3 comes before every Строки in the
 * output, whatever the input order.
 */
namespace CnvSolsavanXmlAdvanced.Converters.Cnv111BG.FormParser
{
    using System.Collections.Generic;
    using System.Xml.Linq;

    using CnvSolsavanXmlAdvanced.CommonData;
    using CnvSolsavanXmlAdvanced.CommonDirectConverter;

    /// <summary>
    /// Form parser for form 2.5.
    /// </summary>
    internal sealed class R2_BG_5 : FormParserBase
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="commonService">Packed services.</param>
        internal R2_BG_5(CommonService commonService) : base(commonService)
        {
        }

        /// <summary>
        /// Form processing.
        /// </summary>
        /// <param name="formName">Form name.</param>
        override internal void ProcessForm(string formName)
        {
            // One attribute list, taken from the Строки1и3 schema path, serves both element kinds.
            var stringAttributes = this.CommonService.XsdService.GetAttrsByName("ФVPODKBGДанныеVPODKBGРаздел2ПР2.5Строки1и3");

            // Rows are buffered here so the two kinds can be written in a fixed order after
            // reading.
            var strings1and3 = new List<XElement>();
            var strings = new List<XElement>();

            this.CommonService.AspectFormReader.ReadFormWithAction(
                solsavanData =>
                    {
                        if (solsavanData[0] == "1" || solsavanData[0] == "3")
                        {
                            // Rows 1 and 3 draw their values from positions 0, 2, 4, 6 and 8.
                            strings1and3.Add(this.CommonService.XmlCreator.CreateXElement("Строки1и3", solsavanData, stringAttributes, SolsavanAttributeInfo.Build.NumberSolsavanPos(0, 2, 4, 6, 8)));
                        }
                        else
                        {
                            // Every other row draws its values from positions 0, 3, 5, 7 and 8.
                            strings.Add(this.CommonService.XmlCreator.CreateXElement("Строки", solsavanData, stringAttributes, SolsavanAttributeInfo.Build.NumberSolsavanPos(0, 3, 5, 7, 8)));
                        }
                    });

            // Runs only after reading ends; for example, input rows 2, 1, 4, 3 come out as 1, 3,
            // 2, 4.
            strings1and3.ForEach(x => XmlNodes.GetInstance().GetNode("Раздел2").GetNode("ПР2.5").AddNode(x));
            strings.ForEach(x => XmlNodes.GetInstance().GetNode("Раздел2").GetNode("ПР2.5").AddNode(x));
        }
    }
}
