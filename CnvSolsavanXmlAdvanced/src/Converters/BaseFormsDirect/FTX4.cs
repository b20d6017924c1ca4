/*
 * Reads the no-data form into a NoDataInfo: each row must have exactly five values, its first
 * value becomes the "КодНепредставления" attribute and the code, and its second becomes the
 * explanation text. Add runs afterwards and writes nothing if no row was read. Otherwise it
 * appends "НетДанных" to the output root and, for code "2", also a "Пояснение" element holding the
 * explanation.
 */
using System.Xml.Linq;
using CnvSolsavanXmlAdvanced.CommonData;
using CnvSolsavanXmlAdvanced.CommonDirectConverter;
using CnvSolsavanXmlAdvanced.Converters.BaseFormsDirect.Data;
using CnvSolsavanXmlAdvanced.Exceptions;

namespace CnvSolsavanXmlAdvanced.Converters.BaseFormsDirect
{
    internal sealed class FTX4 : FormParserBase, IAddElement
    {
        private NoDataInfo noDataInfo;
        internal FTX4(CommonService commonService) : base(commonService)
        {
        }
        internal override void ProcessForm(string formName)
        {
            CommonService.AspectFormReader.ReadFormWithAction((solsavanData) =>
            {
                // The element is created lazily on the first row, so noDataInfo stays null for an
                // empty form and Add then writes nothing.
                if (noDataInfo == null)
                {
                    noDataInfo = new NoDataInfo(new XElement(ConverterDirect.Ns + "НетДанных"));
                }
                //Вообще, это вхождение не должна происходить, да и повторение тоже
                if (solsavanData.Count != 5)
                {
                    throw new SolsavanFormsException("Ошибка в форме FTX4. Неверной количество элементов");
                }
                noDataInfo.NoData.Add(new XAttribute("КодНепредставления", solsavanData[0]));
                noDataInfo.CodeNoData = solsavanData[0];
                noDataInfo.ExplanationText = solsavanData[1];
            });
        }
        public void Add()
        {
            if (noDataInfo != null)
            {
                ConverterDirect.XmlDocumentInfo.OutPutDocument.Root.Add(noDataInfo.NoData);
                // Only code "2" carries an explanation into the output; any other code writes the
                // bare element.
                if(noDataInfo.CodeNoData == "2")
                {
                    ConverterDirect.XmlDocumentInfo.OutPutDocument.Root.Add(CreateExplanationElement(noDataInfo));
                }
            }
        }

        internal XElement CreateExplanationElement(NoDataInfo noDataInfo)
        {
            return new XElement(ConverterDirect.Ns + "Пояснение")
            {
                Value = noDataInfo.ExplanationText
            };
        }
    }
}
