/*
 * Parser for a reference-only form: it reads the form through the aspect reader with an action
 * that does nothing, so the rows are consumed but nothing is written.
 */
using CnvSolsavanXmlAdvanced.CommonData;

namespace CnvSolsavanXmlAdvanced.Converters.BaseFormsDirect
{
    internal sealed class Empty : CommonDirectConverter.FormParserBase
    {
        internal Empty(CommonService commonService) : base(commonService)
        {
        }
        //Справочно, ничего не надо делать
        internal override void ProcessForm(string formName)
        {
            CommonService.AspectFormReader.ReadFormWithAction((solsavanData) => { });
        }
    }
}
