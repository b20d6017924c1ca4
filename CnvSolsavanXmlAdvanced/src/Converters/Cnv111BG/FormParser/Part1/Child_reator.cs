/*
 * Adds one child element per row. The row's question number must be in the part's special set and
 * its child column must be non-empty. It first makes sure a question element with that number ends
 * the parent's list. It then appends a child built from the XSD attributes of ChildXsdTypeName,
 * read from the row starting at ChildSolsavanOffset.
 */
using System.Collections.Generic;
using System.Linq;
using CnvSolsavanXmlAdvanced.CommonData;
using CnvSolsavanXmlAdvanced.Converters.Cnv111BG.Data.Direct.Part1;

namespace CnvSolsavanXmlAdvanced.Converters.Cnv111BG.FormParser.Part1
{
    internal sealed class ChildСreator : BaseCreator
    {
        internal ChildСreator(BGService bGService, CommonService commonService,
            Part1ElementData part1Data, int questionNumberInSolsavan = 0 ) : base(bGService, commonService, part1Data, questionNumberInSolsavan)
        {
        }

        internal override void Create(List<string> currentSolsavanStringData)
        {
            // Both conditions guard the question update, so a row with an empty child column
            // creates no question element either.
            if (part1Data.SpecialQuestionNumber.Contains(currentSolsavanStringData[questionNumberInSolsavan]) && !string.IsNullOrEmpty(currentSolsavanStringData[part1Data.ChildSolsavanOffset]))
            {
                bGService.UpdateQuestionNumberIfNeed(part1Data.ElementName, currentSolsavanStringData[questionNumberInSolsavan]);

                List<AttributeInfo> attributes = commonService.XsdService.GetAttrsByName(part1Data.ChildXsdTypeName);
                bGService.SubPartElements[part1Data.ElementName][LastElementNumber].Add(commonService.XmlCreator.CreateXElement(part1Data.ChildElementName, currentSolsavanStringData, attributes, SolsavanAttributeInfo.Build.Offset(part1Data.ChildSolsavanOffset)));
            }
        }
    }
}
