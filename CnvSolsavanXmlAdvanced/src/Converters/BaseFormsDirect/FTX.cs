/*
 * Collects the first value of every row of a text form into one "Пояснение" element during
 * ProcessForm. On Add it either appends that element to the output root or joins its text onto an
 * explanation the root already has.
 */
using System.Xml.Linq;
using CnvSolsavanXmlAdvanced.CommonData;
using CnvSolsavanXmlAdvanced.CommonDirectConverter;

namespace CnvSolsavanXmlAdvanced.Converters.BaseFormsDirect
{
    internal sealed class FTX : FormParserBase, IAddElement
    {
        private XElement explaination;
        internal FTX(CommonService commonService) : base(commonService)
        {
        }

        internal override void ProcessForm(string formName)
        {

            explaination = ConverterDirect.XmlDocumentInfo.OutPutDocument.Root.Element("Пояснение");
            if (explaination == null)
            {
                explaination = new XElement(ConverterDirect.Ns + "Пояснение");
            }
            CommonService.AspectFormReader.ReadFormWithAction((solsavanData) =>
            {
                // Rows are joined with no separator between them, and only the first value of each
                // row is used.
                explaination.Value += solsavanData[0];
            });

        }
        public void Add()
        {
            XElement explanation = ConverterDirect.XmlDocumentInfo.OutPutDocument.Root.Element(ConverterDirect.Ns + "Пояснение");
            if (explanation == null)
            {
                if (!string.IsNullOrEmpty(explaination?.Value))
                {
                    ConverterDirect.XmlDocumentInfo.OutPutDocument.Root.Add(explaination);
                }
            }
            else if (explaination != null)
            {
                explanation.Value = explanation.Value + " " + explaination.Value;
            }

        }
    }
}
