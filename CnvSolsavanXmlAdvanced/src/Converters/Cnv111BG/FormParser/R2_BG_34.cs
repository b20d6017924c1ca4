/*
 * Builds Раздел2/ПР2.3.4 as Дата groups, each holding СтрокаДанные rows. A row with "BG" in cell 1
 * is a header: it sets isGKO and obPoKrupUch, which stay in fields and apply to the data rows
 * after it, so a header must precede its data. Data rows are grouped by the date FactDate derives
 * from cell 0. Within a group, a row number already present reuses the existing СтрокаДанные and
 * only gains another ОбПоКрупУч child. Attribute lists are loaded into fields at the start of
 * ProcessForm because ProcessDate relies on them.
 */
namespace CnvSolsavanXmlAdvanced.Converters.Cnv111BG.FormParser
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml.Linq;

    using CnvSolsavanXmlAdvanced.CommonData;
    using CnvSolsavanXmlAdvanced.CommonDirectConverter;
    using CnvSolsavanXmlAdvanced.Converters.Cnv111BG.FormParser.Part2;

    /// <summary>
    /// Form parser for form 2.3.4.
    /// </summary>
    internal sealed class R2_BG_34 : FormParserBase
    {
        /// <summary>
        /// Some attribute.
        /// </summary>
        private string obPoKrupUch;

        /// <summary>
        /// Some attribute.
        /// </summary>
        private bool isGKO;

        /// <summary>
        /// Attributes.
        /// </summary>
        private List<AttributeInfo> obPoKrupUchAttributes;

        /// <summary>
        /// Attributes.
        /// </summary>
        private List<AttributeInfo> stringDateAttributes;

        /// <summary>
        /// Get FactDate instance.
        /// </summary>
        private readonly FactDate _factDate = new FactDate();

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="commonService">Packed services.</param>
        internal R2_BG_34(CommonService commonService) : base(commonService)
        {
        }

        /// <summary>
        /// Form processing.
        /// </summary>
        /// <param name="formName">Form name.</param>
        override internal void ProcessForm(string formName)
        {
            // Stored in fields so that ProcessDate, called once per data row, can read them.
            this.obPoKrupUchAttributes = this.CommonService.XsdService.GetAttrsByName("ФVPODKBGДанныеVPODKBGРаздел2ПР2.3.4ДатаСтрокаДанныеОбПоКрупУч");
            this.stringDateAttributes = this.CommonService.XsdService.GetAttrsByName("ФVPODKBGДанныеVPODKBGРаздел2ПР2.3.4ДатаСтрокаДанные");
            
            this.CommonService.AspectFormReader.ReadFormWithAction(
                solsavanData =>
                    {
                        // The header test runs first, so a header row is never converted into
                        // data, even when its cell 0 is filled.
                        if (solsavanData[1] == "BG")
                        {
                            // isGKO holds until the next header row; while it is true, data rows
                            // get no ОбПоКрупУч child.
                            this.isGKO = solsavanData[2] == "ГКО";
                            this.obPoKrupUch = solsavanData[5];
                        }
                        else if (!string.IsNullOrEmpty(solsavanData[0]))
                        {
                            // Only rows with a non-empty cell 0 reach date processing.
                            this.ProcessDate(solsavanData);
                        }
                    });
        }

        /// <summary>
        /// Date processing.
        /// </summary>
        /// <param name="solsavanData">The date data.</param>
        private void ProcessDate(List<string> solsavanData)
        {
            // The derived date is both the lookup key for existing groups and the value of a new
            // group's Дата attribute.
            var dateWithoutXX = this._factDate.GetDate(solsavanData[0]);
            // Searches the existing Дата children for a matching date; the null-conditional on
            // Attribute skips children that lack that attribute.
            var dateNode = XmlNodes.GetInstance().GetNode("Раздел2").GetNode("ПР2.3.4").Elements(ConverterDirect.Ns + "Дата")?.FirstOrDefault(x => x.Attribute("Дата")?.Value == dateWithoutXX);
            // The first row for a date creates the group and appends it, so later rows with the
            // same date find it.
            if (dateNode == null)
            {
                dateNode = new XElement(ConverterDirect.Ns + "Дата", new XAttribute("Дата", dateWithoutXX));
                XmlNodes.GetInstance().GetNode("Раздел2").GetNode("ПР2.3.4").AddNode(dateNode);
            }

            // A child whose НомСтроки equals cell 1 means this row continues an earlier row in the
            // same date group.
            var stringNode = dateNode.Elements(ConverterDirect.Ns + "СтрокаДанные")?.FirstOrDefault(x => x.Attribute("НомСтроки")?.Value == solsavanData[1]);

            XElement obPoKrupUchElement = null;
            // Under a GKO header the element stays null, and XElement.Add ignores null content, so
            // no ОбПоКрупУч child is added.
            if (!this.isGKO)
            {
                // The first attribute takes the value saved from the header; the second takes cell
                // 7 of the current row.
                obPoKrupUchElement = new XElement(
                    ConverterDirect.Ns + "ОбПоКрупУч",
                    this.CommonService.XmlCreator.CreateAttributeIfNeed(this.obPoKrupUchAttributes[0], this.obPoKrupUch),
                    this.CommonService.XmlCreator.CreateAttributeIfNeed(this.obPoKrupUchAttributes[1], solsavanData[7]));
            }

            if (stringNode == null)
            {
                // A new row is created unless cell 1 is empty and cell 9 is "2". For example, an
                // empty cell 1 with cell 9 "2" is dropped, while an empty cell 1 with cell 9 "1"
                // is kept.
                if (!string.IsNullOrEmpty(solsavanData[1]) || solsavanData[9] != "2")
                {
                    // Column positions 1, 3, 7 and 8 supply the row attributes.
                    stringNode = this.CommonService.XmlCreator.CreateXElement(
                        "СтрокаДанные",
                        solsavanData,
                        this.stringDateAttributes,
                        SolsavanAttributeInfo.Build.NumberSolsavanPos(1, 3, 7, 8));

                    stringNode.Add(obPoKrupUchElement);

                    dateNode.Add(stringNode);
                }
            }
            else
            {
                // For a repeated row number, only another ОбПоКрупУч is appended; the row's own
                // attributes are left as first created.
                stringNode.Add(obPoKrupUchElement);
            }
        }
    }
}
