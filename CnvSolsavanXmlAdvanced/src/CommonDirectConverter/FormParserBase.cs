/*
 * Base for the per-form parsers that the direct converter looks up by form name; each subclass
 * implements ProcessForm and shares one CommonService.
 */
using CnvSolsavanXmlAdvanced.CommonData;
using System.Collections.Generic;

namespace CnvSolsavanXmlAdvanced.CommonDirectConverter
{
    internal abstract class FormParserBase
    {
        internal abstract void ProcessForm(string formName);

        protected FormParserBase(CommonService commonService)
        {
            CommonService = commonService;
        }
        protected List<string> SolsavanData { get; set; } 

        protected CommonService CommonService { get; private set;  }
    }
}
