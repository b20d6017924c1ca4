/*
 * Builds the ИнЗнРиск elements of Подразд1.15_1.16 from rows read in order, each risk holding its
 * questions and their documents. A row flagged in columns 58 to 61 opens a new risk, and question
 * and document rows attach to the latest risk and its latest question. Creators from
 * SubPart15_16CreatorsProvider fill the lists in CommonElements.SubPart15_16Elements. Those lists
 * are flushed into the previous risk whenever a new one opens, and once more after the last row.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using CnvSolsavanXmlAdvanced.CommonData;
using CnvSolsavanXmlAdvanced.CommonDirectConverter;
using CnvSolsavanXmlAdvanced.Converters.Cnv111BG.Data;
using CnvSolsavanXmlAdvanced.Converters.Cnv111BG.FormParser.Part1;

namespace CnvSolsavanXmlAdvanced.Converters.Cnv111BG.FormParser
{
    internal sealed class R1_BG_15_16 : FormParserBase
    {
        /// <summary>
        /// Current risk element; while it is null, opening a risk skips the flush of collected
        /// lists.
        /// </summary>
        private XElement inZnRisk;

        private readonly BGService BGService;
        private readonly List<BaseCreator> childSubChildCreators;
        private readonly SubPart15_16CreatorsProvider subPartCreatorsProvider;

        private List<AttributeInfo> questionAttribures;
        private List<AttributeInfo> documentAttribures;

        internal R1_BG_15_16(CommonService commonService) : base(commonService)
        {
            // The service and the creators share CommonElements.SubPart15_16Elements, which
            // AddSubNodesToRisk later reads and clears.
            BGService = new BGService(CommonElements.SubPart15_16Elements);
            subPartCreatorsProvider = new SubPart15_16CreatorsProvider(BGService, CommonService);
            childSubChildCreators = subPartCreatorsProvider.Provide();
        }

        internal override void ProcessForm(string formName)
        {
            // Reset so that the first risk opened in this run does not trigger a flush.
            inZnRisk = null;
            questionAttribures = CommonService.XsdService.GetAttrsByName("ФVPODKBGДанныеVPODKBGРаздел1Подразд1.15_1.16ИнЗнРискВопросы");
            documentAttribures = CommonService.XsdService.GetAttrsByName("ФVPODKBGДанныеVPODKBGРаздел1Подразд1.15_1.16ИнЗнРискВопросыДокументы");

            CommonService.AspectFormReader.ReadFormWithAction(solsavanData =>
            {
                // The helpers read the row through SolsavanData, so it is set first.
                // CreateInZnRisk runs before the question and document steps so that a row opening
                // a risk puts its own question under the new risk.
                SolsavanData = solsavanData;
                CreateInZnRisk();
                CreateQuestions();
                CreateDocumentForQuestions();
                // Each creator receives the same row and adds its elements to the shared lists.
                childSubChildCreators.ForEach(x => x.Create(solsavanData));

            });
            // Flushes what the last risk collected; when any list is non-empty, the last element
            // under Подразд1.15_1.16 must be a risk.
            AddSubNodesToRisk();
        }


        private void CreateInZnRisk()
        {
            // Lists are flushed before the new risk is added, because InsertElementsInRisk targets
            // the last element under Подразд1.15_1.16, which is still the previous risk at that
            // point.
            if (IsZnRisk())
            {
                if (inZnRisk != null)
                {
                    AddSubNodesToRisk();
                }
                XmlNodes.GetInstance().GetNode("Раздел1").GetNode("Подразд1.15_1.16")
                    .AddNode(inZnRisk = new XElement(ConverterDirect.Ns + "ИнЗнРиск", new XAttribute("КодРиска", SolsavanData[0])));
            }
        }

        private bool IsZnRisk()
        {
            // Requires columns 58, 59 and 60 to equal "1" and column 61 to be exactly "", so a
            // null in column 61 does not match.
            return SolsavanData[58] == "1" && SolsavanData[59] == "1" && SolsavanData[60] == "1" && SolsavanData[61] == "";
        }

        private void CreateQuestions()
        {
            if (IsNextQuestion())
            {
                // The question number comes from column 2; the other attributes come from columns
                // 3 and 5 through schema entries 1 and 2.
                XmlNodes.GetInstance().GetNode("Раздел1").GetNode("Подразд1.15_1.16").Elements().Last().Add(
                    new XElement(ConverterDirect.Ns + "Вопросы",
                        new XAttribute(@"NВопроса", SolsavanData[2]),
                        CommonService.XmlCreator.CreateAttributeIfNeed(questionAttribures[1], SolsavanData[3]),
                        CommonService.XmlCreator.CreateAttributeIfNeed(questionAttribures[2], SolsavanData[5])));
            }
        }

        private bool IsNextQuestion()
        {
            return SolsavanData[58] == "1" && SolsavanData[2] != "";
        }


        private void CreateDocumentForQuestions()
        {
            if (!string.IsNullOrEmpty(SolsavanData[6]))
            {
                // Documents go into the last child of the last risk, which is its latest question,
                // since collected lists are only added to a risk when it is closed; columns are
                // read from offset 6.
                XmlNodes.GetInstance().GetNode("Раздел1").GetNode("Подразд1.15_1.16").Elements()
                    .Last().Elements().Last().Add(CommonService.XmlCreator.CreateXElement("Документы",
                        SolsavanData, documentAttribures, SolsavanAttributeInfo.Build.Offset(6)));
            }
        }


        /// <summary>
        /// Empty lists are skipped so that no empty container element is written.
        /// </summary>
        private void AddSubNodesToRisk()
        {
            foreach (var name in CommonElements.SubPart15_16Elements.Keys)
            {
                if (CommonElements.SubPart15_16Elements[name].Count != 0)
                {
                    SortElementsIfNeed(name);
                    InsertElementsInRisk(name); 
                }
            }
        }

        private void SortElementsIfNeed(string elementName)
        {
            if (elementName == "ПоясСтрПодр")
            {
                CommonElements.SubPart15_16Elements[elementName].ForEach(questionElement =>
                {
                    // Reorders each question element's children with ElementComparator against the
                    // listed names.
                    questionElement.ReplaceNodes(questionElement.Elements().OrderBy(el => el,
                        new ElementComparator(new List<string> {"ПодрПрин", "ПодрУпр", "ПодрКонтр"})));
                });
            }

            if (elementName == "ПоясСтрКом")
            {
                CommonElements.SubPart15_16Elements[elementName].ForEach(questionElement =>
                {
                    // For this element the sort goes one level deeper: each child of the question
                    // element has its own children reordered.
                    questionElement.Elements().ToList().ForEach(comit =>
                    {
                        comit.ReplaceNodes(comit.Elements().OrderBy(el => el,
                            new ElementComparator(new List<string> {"Функц", "СостКомит", "ПериодЗасед"})));
                    });
                });
            }
        }

        private void InsertElementsInRisk(string elementName)
        {
            var childInZnRisk = new XElement(ConverterDirect.Ns + elementName);
            CommonElements.SubPart15_16Elements[elementName].ForEach(questionNumber =>
            {
                childInZnRisk.Add(questionNumber);
            });
            XmlNodes.GetInstance().GetNode("Раздел1").GetNode("Подразд1.15_1.16").Elements().Last().Add(childInZnRisk);
            // Cleared so that the same elements are not inserted again at the next flush.
            CommonElements.SubPart15_16Elements[elementName].Clear();
        }
    }
}
