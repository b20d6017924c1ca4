/*
 * Base for creators that turn one row of string data into child elements under the latest question
 * element of part1Data.ElementName. That parent list is held in the shared BGService.
 */
using System.Collections.Generic;
using CnvSolsavanXmlAdvanced.CommonData;
using CnvSolsavanXmlAdvanced.Converters.Cnv111BG.Data.Direct.Part1;

namespace CnvSolsavanXmlAdvanced.Converters.Cnv111BG.FormParser.Part1
{
    internal abstract class BaseCreator
    {
        protected BGService bGService;
        protected CommonService commonService;
        internal Part1ElementData part1Data;
        protected int questionNumberInSolsavan;

        internal BaseCreator(BGService bGService, CommonService commonService,
            Part1ElementData part1Data, int questionNumberInSolsavan)
        {
            this.bGService = bGService;
            this.commonService = commonService;
            this.part1Data = part1Data;
            this.questionNumberInSolsavan = questionNumberInSolsavan;
        }
        /// <summary>
        /// Evaluates to -1 on an empty list, so read it only after UpdateQuestionNumberIfNeed has
        /// made sure the list has an element.
        /// </summary>
        protected int LastElementNumber { get
            {
                return bGService.SubPartElements[part1Data.ElementName].Count - 1;
            } }

        internal abstract void Create(List<string> currentSolsavanStringData);
    }
}
