/*
 * Scans the form for the row whose first value is "OKUD" and adds that row's code, cut to its
 * first seven characters, as the "ОКУД" attribute of the output root at once.
 */
using System.Xml.Linq;
using CnvSolsavanXmlAdvanced.CommonData;
using CnvSolsavanXmlAdvanced.CommonDirectConverter;

namespace CnvSolsavanXmlAdvanced.Converters.BaseFormsDirect
{
    internal sealed class OED : FormParserBase
    {
        internal OED(CommonService commonService) : base(commonService)
        {
        }
        internal override void ProcessForm(string formName)
        {
            CommonService.AspectFormReader.ReadFormWithAction((solsavanData) =>
            {
                // Other rows are ignored, and the second value must have at least seven characters
                // for Substring to succeed.
                if (solsavanData[0] == "OKUD")
                {
                    //Этот файл добавляем сразу
                    ConverterDirect.XmlDocumentInfo.OutPutDocument.Root.Add(new XAttribute("ОКУД", solsavanData[1].Substring(0, 7)));
                }
            });
        }
    }

}
