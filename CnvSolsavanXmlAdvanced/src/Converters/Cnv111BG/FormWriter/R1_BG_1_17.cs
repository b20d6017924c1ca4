/*
 * Writes the questions form for formName from one BlocksCreator built over UsedData. Each listed
 * question gets its block set, but only non-empty sets are written and advance QuestionNumber.
 * WriteForm resets QuestionNumber to 1, so the numbering counts written questions only. Rows are
 * joined across blocks by index, and block 0 sets the row count.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using CnvSolsavanXmlAdvanced.CommonReverseConverter;
using CnvSolsavanXmlAdvanced.Converters.Cnv111BG.Data.Reverse.Part1;
using CnvSolsavanXmlAdvanced.Converters.Cnv111BG.FormWriter.Part1;
using CnvSolsavanXmlAdvanced.Services.IOService;
using CnvSolsavanXmlAdvanced.Services.XsdService;

namespace CnvSolsavanXmlAdvanced.Converters.Cnv111BG.FormWriter
{
    internal sealed class R1_BG_1_17 : FormWriterBase
    {
        private readonly BlocksCreator blocksCreator;
        private List<List<string[]>> blocksForQuestion = new List<List<string[]>>();

        internal R1_BG_1_17(XElement usingData, Writer writer, AXsd xsdService) :
            base(usingData, writer, xsdService)
        {
            blocksCreator = new BlocksCreator(usingData, true);
        }

        internal override void WriteForm(string formName)
        {
            Writer.WriteForm(UsedData, formName, () =>
            {
                blocksCreator.QuestionNumber = 1;
                ProcessEachQuesion(formName);
            });
        }
        private void ProcessEachQuesion(string formName)
        {
            foreach (var numberQuestion in QuestionsForms.questionsNumbers[formName])
            {
                blocksForQuestion = blocksCreator.Create(numberQuestion);
                if (blocksForQuestion.Count > 0)
                {
                    AddQuestionNumbersAndYES(numberQuestion);
                    for (var rowIndex = 0; rowIndex < blocksForQuestion[0].Count; rowIndex++)
                    {
                        Writer.WriteLineData(blocksForQuestion.Select(x => x[rowIndex]).ToArray());
                    }
                    blocksCreator.QuestionNumber++;
                }
                blocksForQuestion.Clear();
            }
        }
        private void AddQuestionNumbersAndYES(string numberQuestion)
        {
            // Block 0 carries the question number in the first cell of every row and block 2 the
            // "ДА" mark; the indices are one lower than in R1_BG_15_16, which inserts a risk block
            // in front.
            blocksForQuestion[0].ForEach(x => x[0] = numberQuestion);
            if (blocksCreator.WasExplainToQuestion)
            {
                // Block 0's first cell was just set to numberQuestion, so this tests the question
                // itself; for ПУР 3.292 only the first row of block 2 is marked.
                if (blocksForQuestion[0][0][0] == "ПУР 3.292")
                {
                    blocksForQuestion[2][0][0] = "ДА";
                    return;
                }
                blocksForQuestion[2].ForEach(x => x[0] = "ДА");
            }
        }
    }
}
