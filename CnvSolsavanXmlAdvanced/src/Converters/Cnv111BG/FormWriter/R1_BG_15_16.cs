/*
 * Writes the risk section for the questions of formName. Each risk element that has at least one
 * question whose NВопроса is in that form's list gets a header row with the risk code and produced
 * name, then one group of rows per listed question. The shared BlocksCreator is re-pointed at each
 * risk, and its QuestionNumber restarts at 2. The riskCode field must be set before
 * ProcessEachQuesion, because AddRiskBlock reads it.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using CnvSolsavanXmlAdvanced.CommonReverseConverter;
using CnvSolsavanXmlAdvanced.Converters.Cnv111BG.FormWriter.Part1;
using CnvSolsavanXmlAdvanced.Converters.Cnv111BG.FormWriter.Part2;
using CnvSolsavanXmlAdvanced.Converters.Cnv111BG.Data.Reverse.Part1;
using CnvSolsavanXmlAdvanced.Extensions;
using CnvSolsavanXmlAdvanced.Services.IOService;
using CnvSolsavanXmlAdvanced.Services.XsdService;

namespace CnvSolsavanXmlAdvanced.Converters.Cnv111BG.FormWriter
{
    internal sealed class R1_BG_15_16 : FormWriterBase
    {
        private string riskCode;
        private List<List<string[]>> blocksForQuestion = new List<List<string[]>>();
        private readonly IProducable riskProducer;
        private readonly BlocksCreator blocksCreator;

        internal R1_BG_15_16(XElement usingData, Writer writer, AXsd xsdService) :
           base(usingData, writer, xsdService)
        {
            // Starts with no data; UsingData is assigned per risk before any Create call.
            blocksCreator = new BlocksCreator(null, false);
            riskProducer = new RiskProducer();
        }

        internal override void WriteForm(string formName)
        {
            Writer.WriteForm(UsedData, formName, () =>
            {
                foreach (var risk in UsedData.Elements().Where(x => x.Elements().Any(y => QuestionsForms.questionsNumbers[formName].Contains(y.GetAttrValue("NВопроса")))))
                {
                    riskCode = risk.GetAttrValue("КодРиска");
                    Writer.WriteLineData(new[] { riskCode, riskProducer.ProduceName(riskCode) },
                                         new string[56],
                                         new[] { "1", "1", "1", ""});
                    blocksCreator.UsingData = risk;
                    blocksCreator.QuestionNumber = 2;
                    ProcessEachQuesion(formName);
                }
            });
        }
        private void ProcessEachQuesion(string formName)
        {
            foreach (var numberQuestion in QuestionsForms.questionsNumbers[formName])
            {
                // Each question's block set replaces the previous one, and QuestionNumber advances
                // for every listed question.
                blocksForQuestion = blocksCreator.Create(numberQuestion);
                AddRiskBlock();
                AddQuestionNumbersAndYES(numberQuestion);
                // The row count comes from block 0, which is the risk block after AddRiskBlock, so
                // every other block needs at least that many rows; each written row joins the same
                // row index of every block.
                for (var rowIndex = 0; rowIndex < blocksForQuestion[0].Count; rowIndex++)
                {
                    Writer.WriteLineData(blocksForQuestion.Select(x => x[rowIndex]).ToArray());
                }
                blocksCreator.QuestionNumber++;
            }
        }
        private void AddRiskBlock()
        {
            blocksForQuestion.Insert(0, new List<string[]>().Pad(blocksCreator.MaxRowsInQuestion, new[] { riskCode, "" }));
        }
        private void AddQuestionNumbersAndYES(string numberQuestion)
        {
            blocksForQuestion[1].ForEach(x => x[0] = numberQuestion);
            if (blocksCreator.WasExplainToQuestion)
            {
                blocksForQuestion[3].ForEach(x => x[0] = "ДА");
            }
        }
    }
}
