/*
 * Attaches КодРиска values to the row elements of Раздел2/ПР2.5. A row with "ZR" in cell 0 sets
 * the current risk code, held in a field, which tags every following value row until the next "ZR"
 * row. Other rows carry a row number in cell 0 and a value in cell 4 (looked up among Строки1и3)
 * or in cell 5 (looked up among Строки). Each such value becomes a КодРиска child of the matching
 * row element. When ПР2.5 has no children yet, CheckStringsElements first creates the seven row
 * skeletons so the lookup has targets.
 */
namespace CnvSolsavanXmlAdvanced.Converters.Cnv111BG.FormParser
{
    using System;
    using System.Linq;
    using System.Xml.Linq;
    using CnvSolsavanXmlAdvanced.CommonData;
    using CnvSolsavanXmlAdvanced.CommonDirectConverter;

    /// <summary>
    /// Form parser for form 2.5d.
    /// </summary>
    internal sealed class R2_BG_5D : FormParserBase
    {
        /// <summary>
        /// Risk code info
        /// </summary>
        private string riskCode;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="commonService">Packed services.</param>
        internal R2_BG_5D(CommonService commonService) : base(commonService)
        {
        }

        /// <summary>
        /// Form processing.
        /// </summary>
        /// <param name="formName">Form name.</param>
        override internal void ProcessForm(string formName)
        {
            this.CommonService.XsdService.GetAttrsByName("ФVPODKBGДанныеVPODKBGРаздел2ПР2.5Строки1и3КодРиска");

            this.CommonService.AspectFormReader.ReadFormWithAction(
                solsavanData =>
                    {
                        // The current row is kept in the inherited SolsavanData property, so the
                        // populate methods read it without parameters.
                        this.SolsavanData = solsavanData;

                        // The ZR test runs first, so a ZR row is never treated as a value row.
                        if (this.SolsavanData[0] == "ZR")
                        {
                            // Kept until replaced by the next ZR row; value rows before any ZR row
                            // pair with whatever riskCode holds at that point.
                            this.riskCode = this.SolsavanData[2];
                        }
                        else if (!string.IsNullOrEmpty(this.SolsavanData[4]))
                        {
                            // Cell 4 takes precedence: a row with both cells 4 and 5 filled goes
                            // only to Строки1и3, and a row with neither is ignored.
                            this.PopulateStrings1and3ByRiskCode();
                        }
                        else if (!string.IsNullOrEmpty(this.SolsavanData[5]))
                        {
                            this.PopulateStringsByRiskCode();
                        }
                    });
        }

        /// <summary>
        /// Populates strings 1 and 3 by risk code
        /// </summary>
        private void PopulateStrings1and3ByRiskCode()
        {
            // Pairs the current riskCode with the value in cell 4.
            var riskCodeStringElem = new XElement(
                ConverterDirect.Ns + "КодРиска",
                 new XAttribute("КодРиска", this.riskCode),
                 new XAttribute("Знач", this.SolsavanData[4]));

            // Must run before the lookup so the row elements exist when ПР2.5 is still empty.
            this.CheckStringsElements();

            // Matches Строки1и3 by НомСтроки equal to cell 0; for example, cell 0 "3" targets the
            // skeleton with НомСтроки "3".
            XmlNodes.GetInstance().GetNode("Раздел2").GetNode("ПР2.5").Elements(ConverterDirect.Ns + "Строки1и3").FirstOrDefault(x => x.Attribute("НомСтроки").Value == this.SolsavanData[0]).Add(riskCodeStringElem);
        }

        /// <summary>
        /// Creates the string elements when the subpart is still empty
        /// </summary>
        private void CheckStringsElements()
        {
            // Skeletons are created only when ПР2.5 is completely empty; if it already has any
            // child, for example one written by the 2.5 parser, nothing is added.
            if (XmlNodes.GetInstance().GetNode("Раздел2").GetNode("ПР2.5").Elements().Count() == 0)
            {
                // Creation order is Строки1и3 1 and 3, then Строки 2, 4, 5, 6 and 7.
                XmlNodes.GetInstance().GetNode("Раздел2").GetNode("ПР2.5").AddNode(new XElement(ConverterDirect.Ns + "Строки1и3", new XAttribute("НомСтроки", "1")));
                XmlNodes.GetInstance().GetNode("Раздел2").GetNode("ПР2.5").AddNode(new XElement(ConverterDirect.Ns + "Строки1и3", new XAttribute("НомСтроки", "3")));
                XmlNodes.GetInstance().GetNode("Раздел2").GetNode("ПР2.5").AddNode(new XElement(ConverterDirect.Ns + "Строки", new XAttribute("НомСтроки", "2")));
                XmlNodes.GetInstance().GetNode("Раздел2").GetNode("ПР2.5").AddNode(new XElement(ConverterDirect.Ns + "Строки", new XAttribute("НомСтроки", "4")));
                XmlNodes.GetInstance().GetNode("Раздел2").GetNode("ПР2.5").AddNode(new XElement(ConverterDirect.Ns + "Строки", new XAttribute("НомСтроки", "5")));
                XmlNodes.GetInstance().GetNode("Раздел2").GetNode("ПР2.5").AddNode(new XElement(ConverterDirect.Ns + "Строки", new XAttribute("НомСтроки", "6")));
                XmlNodes.GetInstance().GetNode("Раздел2").GetNode("ПР2.5").AddNode(new XElement(ConverterDirect.Ns + "Строки", new XAttribute("НомСтроки", "7")));
            }
        }

        /// <summary>
        /// Populates 2, 4, 5, 6, 7 strings by risk code
        /// </summary>
        private void PopulateStringsByRiskCode()
        {
            // Pairs the current riskCode with the value in cell 5.
            var riskCodeStringElem = new XElement(
                ConverterDirect.Ns + "КодРиска",
                 new XAttribute("КодРиска", this.riskCode),
                 new XAttribute("Знач", this.SolsavanData[5]));

            // Ensures the skeletons exist before the Строки lookup, as above.
            this.CheckStringsElements();

            // The same lookup against Строки elements; for example, cell 0 "5" targets the Строки
            // with НомСтроки "5".
            XmlNodes.GetInstance().GetNode("Раздел2").GetNode("ПР2.5").Elements(ConverterDirect.Ns + "Строки").FirstOrDefault(x => x.Attribute("НомСтроки").Value == this.SolsavanData[0]).Add(riskCodeStringElem);
        }
    }
}
