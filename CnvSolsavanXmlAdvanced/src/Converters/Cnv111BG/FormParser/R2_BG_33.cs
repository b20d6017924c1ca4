/*
 * Groups form rows under ПР2.3.3, first by date and then by row number, and adds one ОбПоНапрДеят
 * element per data row. Rows marked "ND" in column 1 carry no data; they set the activity number
 * that every later data row writes into its ОбПоНапрДеят. Date and row elements are looked up in
 * the tree and created on first use, so rows sharing a date and a number merge into one
 * СтрокаДанные.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using CnvSolsavanXmlAdvanced.CommonData;
using CnvSolsavanXmlAdvanced.CommonDirectConverter;
using CnvSolsavanXmlAdvanced.Converters.Cnv111BG.Data;
using CnvSolsavanXmlAdvanced.Converters.Cnv111BG.FormParser.Part2;

namespace CnvSolsavanXmlAdvanced.Converters.Cnv111BG.FormParser
{
    internal sealed class R2_BG_33 : FormParserBase
    {
        /// <summary>
        /// Set by ND rows and kept across rows and across ProcessForm calls; data rows read before
        /// any ND row use whatever value it holds, which is null on a new instance.
        /// </summary>
        private string numberActivity;

        private List<AttributeInfo> ndAttributes;
        private List<AttributeInfo> stringDataAttributes;

        internal R2_BG_33(CommonService commonService) : base(commonService)
        {
        }

        internal override void ProcessForm(string formName)
        {
            ndAttributes =
                CommonService.XsdService.GetAttrsByName(
                    "ФVPODKBGДанныеVPODKBGРаздел2ПР2.3.3ДатаСтрокаДанныеОбПоНапрДеят");
            stringDataAttributes =
                CommonService.XsdService.GetAttrsByName("ФVPODKBGДанныеVPODKBGРаздел2ПР2.3.3ДатаСтрокаДанные");
            CommonService.AspectFormReader.ReadFormWithAction(solsavanData =>
            {
                // ND rows are checked before the emptiness test, so they never produce elements.
                if (solsavanData[1] == "ND")
                {
                    numberActivity = solsavanData[5];
                    return;
                }
                if (!string.IsNullOrEmpty(solsavanData[0]) &&
                    !string.IsNullOrEmpty(solsavanData[1]))
                {
                    ProcessDate(solsavanData);
                }
            });
        }

        private void ProcessDate(List<string> solsavanData)
        {
            // The date is normalised through FactDate before matching, so rows whose raw dates
            // normalise to the same value share one Дата element.
            var dateWithoutXX = new FactDate().GetDate(solsavanData[0]);
            var dateNode =
                XmlNodes.GetInstance()
                    .GetNode("Раздел2")
                    .GetNode("ПР2.3.3")
                    .Elements(ConverterDirect.Ns + "Дата")
                    ?.FirstOrDefault(x => x.Attribute(@"Дата")?.Value == dateWithoutXX);
            if (dateNode == null)
            {
                dateNode = new XElement(ConverterDirect.Ns + "Дата",
                    new XAttribute(@"Дата", dateWithoutXX));
                XmlNodes.GetInstance().GetNode("Раздел2").GetNode("ПР2.3.3").AddNode(dateNode);
            }

            // Finds the row element by comparing its НомСтроки attribute with column 1.
            var numberStringNode = dateNode.Elements(ConverterDirect.Ns + "СтрокаДанные")
                ?.FirstOrDefault(x => x.Attribute("НомСтроки")?.Value == solsavanData[1]);

            var newElement = new XElement(ConverterDirect.Ns + "ОбПоНапрДеят",
                CommonService.XmlCreator.CreateAttributeIfNeed(ndAttributes[0], numberActivity),
                CommonService.XmlCreator.CreateAttributeIfNeed(ndAttributes[1], solsavanData[7]));

            // Columns 1, 3 and 8 are written only when the row element is created. For example,
            // two rows with the same date and number "5" give one СтрокаДанные with two
            // ОбПоНапрДеят, and the second row's columns 3 and 8 are not used.
            if (numberStringNode == null)
            {
                numberStringNode = new XElement(ConverterDirect.Ns + "СтрокаДанные",
                    CommonService.XmlCreator.CreateAttributeIfNeed(stringDataAttributes[0],
                        solsavanData[1]),
                    CommonService.XmlCreator.CreateAttributeIfNeed(stringDataAttributes[1],
                        solsavanData[3]),
                    CommonService.XmlCreator.CreateAttributeIfNeed(stringDataAttributes[2],
                        solsavanData[8]),
                    newElement);
                dateNode.Add(numberStringNode);

            }
            else
            {
                numberStringNode.Add(newElement);
            }
        }
    }
}
