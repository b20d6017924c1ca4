/*
 * Builds the "Составитель" element in three steps. It first creates an empty child for each name
 * the XSD lists under it. It then maps each row's first value through RekvFormDictionary to an
 * attribute name and stores the row's second value there. Finally it fills in defaults and appends
 * the element to the output root. Rows whose code is not in the dictionary are ignored.
 */
using System.Xml.Linq;
using CnvSolsavanXmlAdvanced.Extensions;
using CnvSolsavanXmlAdvanced.CommonData;
using CnvSolsavanXmlAdvanced.CommonDirectConverter;
using CnvSolsavanXmlAdvanced.SolsavanData;

namespace CnvSolsavanXmlAdvanced.Converters.BaseFormsDirect
{
    internal sealed class REKW : FormParserBase
    {
        private XElement author;
        internal REKW(CommonService commonService) : base(commonService)
        {
        }

        internal override void ProcessForm(string formName)
        {
            author = new XElement(ConverterDirect.Ns + "Составитель");
            foreach (string elementName in CommonService.XsdService.GetChildElementsNames("Составитель"))
            {
                author.Add(new XElement(ConverterDirect.Ns + elementName));
            }
            CommonService.AspectFormReader.ReadFormWithAction((solsavanData) =>
            {
                SolsavanData = solsavanData;
                if (RekvFormDictionary.RekvFormDic.ContainsKey(SolsavanData[0]))
                {
                    // A mapping without '/' names an attribute of the author itself; a mapping of
                    // the form "X/Y" names attribute Y on child element X.
                    if (IsNotChildDescribe())
                    {
                        author.Add(new XAttribute(RekvFormDictionary.RekvFormDic[SolsavanData[0]], SolsavanData[1]));
                        return;
                    }
                    CreateChildAuthor();
                }
            });
            AuthorCorrection();
        }

        private bool IsNotChildDescribe()
        {
            return RekvFormDictionary.RekvFormDic[SolsavanData[0]].IndexOf('/') == -1;
        }

        private void CreateChildAuthor()
        {
            string headerName = RekvFormDictionary.RekvFormDic[SolsavanData[0]].Split('/')[0];
            XElement xElement = author.Element(ConverterDirect.Ns + RekvFormDictionary.RekvFormDic[SolsavanData[0]].Split('/')[0]);
            // When the XSD created no "Руководитель" child, the head's data goes to a "Рук" child
            // instead; if neither exists, the value is dropped.
            if (xElement == null && headerName == "Руководитель")
            {
                xElement = author.Element(ConverterDirect.Ns + "Рук");
            }
            // Empty values are skipped for child attributes only; author attributes are added even
            // when empty.
            if (SolsavanData[1] != System.String.Empty)
            {
                xElement?.Add(new XAttribute(RekvFormDictionary.RekvFormDic[SolsavanData[0]].Split('/')[1], SolsavanData[1]));
            }
        }

        private void AuthorCorrection()
        {
            // Defaults are applied after all rows: ВидОрг falls back to "КО", and an "Исполнитель"
            // child, if present, gets empty ЭлПочта and Факс attributes.
            if (author.Attribute("ВидОрг") == null)
            {
                author.Add(new XAttribute("ВидОрг", "КО"));
            }
            if (!string.IsNullOrWhiteSpace(ConverterDirect.XmlDocumentInfo.SignatureDate))
            {
                author.Add(new XAttribute("ДатаПодписания", ConverterDirect.XmlDocumentInfo.SignatureDate));
            }
            author.Element(ConverterDirect.Ns + "Исполнитель")?.Add(new XAttribute("ЭлПочта", ""), new XAttribute("Факс", ""));

            if (author.Element(ConverterDirect.Ns + "Руководитель") != null)
            {
                // A "Руководитель" child is renamed to whatever header name the XSD service
                // returns.
                author.Element(ConverterDirect.Ns + "Руководитель").Name = ConverterDirect.Ns + CommonService.XsdService.GetCorrectCreatorHeaderName();
            }
            ConverterDirect.XmlDocumentInfo.OutPutDocument.Root.Add(author);
        }
    }
}
