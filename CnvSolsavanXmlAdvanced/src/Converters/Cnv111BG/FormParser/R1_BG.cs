/*
 * Appends one Критерии element per form row to ConverterDirect.DataForm rather than to the
 * XmlNodes tree, using that element's schema attributes and no column mapping.
 */
using CnvSolsavanXmlAdvanced.CommonData;
using CnvSolsavanXmlAdvanced.CommonDirectConverter;
using CnvSolsavanXmlAdvanced.Converters.Cnv111BG.Data;

namespace CnvSolsavanXmlAdvanced.Converters.Cnv111BG.FormParser
{
    internal sealed class R1_BG: FormParserBase
    {
        internal R1_BG(CommonService commonService) : base(commonService)
        {
        }

        internal override void ProcessForm(string formName)
        {
            var critAttributes = CommonService.XsdService.GetAttrsByName("ФVPODKBGДанныеVPODKBGКритерии");
            CommonService.AspectFormReader.ReadFormWithAction(solsavanData =>
            {
                // Skips rows whose first cell is "3" or whose second cell is empty; both cells are
                // indexed, so every row needs at least two.
                if (solsavanData[0] != "3" && !string.IsNullOrEmpty(solsavanData[1]))
                {
                    ConverterDirect.DataForm.Add(CommonService.XmlCreator.CreateXElement("Критерии",
                        solsavanData, critAttributes, null));
                }
            });
        }
    }
}
