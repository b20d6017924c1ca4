/*
 * Base for the Part 1 creator providers: it stores the two services passed in so that a subclass's
 * Provide can hand them to the creators it builds.
 */
using System.Collections.Generic;
using CnvSolsavanXmlAdvanced.CommonData;

namespace CnvSolsavanXmlAdvanced.Converters.Cnv111BG.FormParser.Part1
{
    internal abstract class SubPartCreatorsProvider
    {
        protected BGService bGService;
        protected CommonService commonService;

        protected SubPartCreatorsProvider(BGService bGService, CommonService commonService)
        {
            this.bGService = bGService;
            this.commonService = commonService;
        }

        internal abstract List<BaseCreator> Provide();
    }
}
