/*
 * Builds the Вопросы elements of Подразд in Раздел1, with their documents, from a form read row by
 * row. Extra subelements are collected into CommonElements.SubPart1_17Elements by creators from
 * SubPart1_17CreatorsProvider and by the ПояснРиск step here. The collected lists are ordered
 * where needed and moved into the matching child nodes of Подразд, but only when the last row read
 * carries the question number "ПР 4.6".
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
    internal sealed class R1_BG_1_17 : FormParserBase
    {
        private readonly BGService _BGService;
        private readonly List<BaseCreator> childSubChildCreators;
        private readonly SubPart1_17CreatorsProvider subPartCreatorsProvider;

        private List<AttributeInfo> questionAttribures;
        private List<AttributeInfo> documentAttribures;

        /// <summary>
        /// Question number the final row must carry for the collected subelements to be inserted.
        /// </summary>
        private readonly string lastQuestionNumber = "ПР 4.6";

        internal R1_BG_1_17(CommonService commonService) : base(commonService)
        {
            _BGService = new BGService(CommonElements.SubPart1_17Elements);
            subPartCreatorsProvider = new SubPart1_17CreatorsProvider(_BGService, CommonService);
            childSubChildCreators = subPartCreatorsProvider.Provide();
        }

        internal override void ProcessForm(string formName)
        {
            questionAttribures = CommonService.XsdService.GetAttrsByName("ФVPODKBGДанныеVPODKBGРаздел1ПодраздВопросы");
            documentAttribures = CommonService.XsdService.GetAttrsByName("ФVPODKBGДанныеVPODKBGРаздел1ПодраздВопросыДокументы");

            CommonService.AspectFormReader.ReadFormWithAction(solsavanData =>
            {
                SolsavanData = solsavanData;
                CreateQuestions();
                CreateDocumentForQuestions();
                CreateExplainRisk();
                // Runs after this row's question and ПояснРиск entry have been handled, with the
                // same row.
                childSubChildCreators.ForEach(x => x.Create(SolsavanData));
            });
            
            // After reading ends, SolsavanData still holds the last row read; the null check
            // covers the case where no row was assigned.
            if (SolsavanData != null && SolsavanData[0] == lastQuestionNumber)
            {
                InsertElementsAfterLastQuestion();
            }


        }

        private void CreateQuestions()
        {
            if (IsNextQuestion())
            {
                XmlNodes.GetInstance().GetNode("Раздел1").GetNode("Подразд")
                    .AddNode(
                        new XElement(ConverterDirect.Ns + "Вопросы", new XAttribute(@"NВопроса", SolsavanData[0]),
                            CommonService.XmlCreator.CreateAttributeIfNeed(questionAttribures[1], SolsavanData[1]),
                            CommonService.XmlCreator.CreateAttributeIfNeed(questionAttribures[2], SolsavanData[3])));
            }
        }

        private bool IsNextQuestion()
        {
            // Only column 103 decides. A row with another value there adds no question but can
            // still add documents to the previous question.
            return SolsavanData[103] == "1";
        }


        private void CreateDocumentForQuestions()
        {
            if (!string.IsNullOrEmpty(SolsavanData[4]))
            {
                // Documents go into the last element under Подразд, which is the latest question;
                // columns are read from offset 4.
                XmlNodes.GetInstance().GetNode("Раздел1").GetNode("Подразд").Elements().Last().Add(
                    CommonService.XmlCreator.CreateXElement("Документы", SolsavanData, documentAttribures,
                        SolsavanAttributeInfo.Build.Offset(4)));
            }
        }

        private void CreateExplainRisk()
        {
            // Applies only to question numbers in the ПояснРиск set of specialQuestions1_17, and
            // only when column 11 holds a risk code.
            if (SpecialQuestionNumberPart1.specialQuestions1_17["ПояснРиск"].Contains(SolsavanData[0]) &&
                !string.IsNullOrEmpty(SolsavanData[11]))
            {
                // The last entry of the ПояснРиск list is read right after this call, so the list
                // must then hold at least one element; Count - 1 on an empty list would throw.
                _BGService.UpdateQuestionNumberIfNeed("ПояснРиск", SolsavanData[0]);
                CommonElements.SubPart1_17Elements["ПояснРиск"][CommonElements.SubPart1_17Elements["ПояснРиск"].Count - 1].Add(
                    new XElement(ConverterDirect.Ns + "КодРиска") {Value = SolsavanData[11]});
            }
        }

        /// <summary>
        /// Uses the same ordering as R1_BG_15_16, but adds each element into an existing child node
        /// of Подразд named after its list; the lists are not cleared here.
        /// </summary>
        private void InsertElementsAfterLastQuestion()
        {
            foreach (var elementName in CommonElements.SubPart1_17Elements.Keys)
            {
                if (elementName == "ПоясСтрПодр")
                {
                    CommonElements.SubPart1_17Elements[elementName].ForEach(questionElement =>
                    {
                        questionElement.ReplaceNodes(questionElement.Elements().OrderBy(el => el,
                            new ElementComparator(new List<string> {"ПодрПрин", "ПодрУпр", "ПодрКонтр"})));
                    });
                }

                if (elementName == "ПоясСтрКом")
                {
                    CommonElements.SubPart1_17Elements[elementName].ForEach(questionElement =>
                    {
                        questionElement.Elements().ToList().ForEach(comit =>
                        {
                            comit.ReplaceNodes(comit.Elements().OrderBy(el => el,
                                new ElementComparator(new List<string> {"Функц", "СостКомит", "ПериодЗасед"})));
                        });
                    });
                }

                CommonElements.SubPart1_17Elements[elementName].ForEach(x =>
                {
                    XmlNodes.GetInstance().GetNode("Раздел1").GetNode("Подразд").GetNode(elementName).AddNode(x);
                });
            }
        }

    }
}
