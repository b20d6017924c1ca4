/*
 * Works like the child creator, but also adds nested sub-child elements. For a row whose question
 * number is in the special set, it adds the child element when the child column is non-empty.
 * Then, for each configured sub-child with a non-empty column, it appends an element under the
 * last child of ChildElementName inside the latest question element.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using CnvSolsavanXmlAdvanced.CommonData;
using CnvSolsavanXmlAdvanced.Converters.Cnv111BG.Data.Direct.Part1;

namespace CnvSolsavanXmlAdvanced.Converters.Cnv111BG.FormParser.Part1
{
    internal sealed class SubChildCreator : BaseCreator
    {
        internal SubChildCreator(BGService bGService, CommonService commonService,
            Part1ElementData part1Data, int questionNumberInSolsavan = 0) : base(bGService, commonService, part1Data, questionNumberInSolsavan)
        {
        }

        internal override void Create(List<string> currentSolsavanStringData)
        {
            if (part1Data.SpecialQuestionNumber.Contains(currentSolsavanStringData[questionNumberInSolsavan]))
            {
                if (!string.IsNullOrEmpty(currentSolsavanStringData[part1Data.ChildSolsavanOffset]))
                {
                    bGService.UpdateQuestionNumberIfNeed(part1Data.ElementName, currentSolsavanStringData[questionNumberInSolsavan]);

                    List<AttributeInfo> attributes = commonService.XsdService.GetAttrsByName(part1Data.ChildXsdTypeName);
                    bGService.SubPartElements[part1Data.ElementName][LastElementNumber].Add(commonService.XmlCreator.CreateXElement(part1Data.ChildElementName, currentSolsavanStringData, attributes, SolsavanAttributeInfo.Build.Offset(part1Data.ChildSolsavanOffset)));
                }

                // This loop runs even when the child column was empty and no question element was
                // added. In that case, sub-children go to the latest question element left by an
                // earlier row.
                foreach (SubChildPart1 subChildPart1 in part1Data.SubChildPart1)
                {
                    if (!string.IsNullOrEmpty(currentSolsavanStringData[subChildPart1.SolsavanOffset]))
                    {
                        CreateSubChild(currentSolsavanStringData, subChildPart1);
                    }
                }
            }
        }

        private void CreateSubChild(List<string> currentSolsavanStringData, SubChildPart1 subChildPart1)
        {
            List<AttributeInfo> attributes = commonService.XsdService.GetAttrsByName(subChildPart1.XsdTypeName);
            // LastOrDefault followed by ?. turns the add into a no-op when the latest question
            // element has no child named ChildElementName yet.
            bGService.SubPartElements[part1Data.ElementName][LastElementNumber]
                .Elements()
                .Where(x => x.Name.LocalName == part1Data.ChildElementName)
                .LastOrDefault()?.Add(commonService.XmlCreator.CreateXElement(subChildPart1.ElementName, currentSolsavanStringData, attributes, SolsavanAttributeInfo.Build.Offset(subChildPart1.SolsavanOffset)));
        }
    }
}
