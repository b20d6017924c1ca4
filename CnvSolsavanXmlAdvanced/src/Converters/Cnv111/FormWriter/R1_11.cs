/*
 * Writes questions 489 to 560 as table rows, one main row per question plus continuation rows for
 * values that do not fit. Each loop pass first loads per-question state into fields (explanation,
 * comment, question number, attribute lists), and the VoInfo property and the service calls read
 * that state. Questions in two fixed number sets go to VoService, question 503 gets its own
 * function/document layout, and the rest get a generic row. After each question, leftover cut text
 * is flushed and rowNumber advances, so the row counter ties continuation rows to their main row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using CnvSolsavanXmlAdvanced.CommonData;
using CnvSolsavanXmlAdvanced.CommonReverseConverter;
using CnvSolsavanXmlAdvanced.Converters.Cnv111.Data;
using CnvSolsavanXmlAdvanced.Converters.Cnv111.FormWriter.Common;
using CnvSolsavanXmlAdvanced.Converters.Cnv111.FormWriter.Part1;
using CnvSolsavanXmlAdvanced.Extensions;
using CnvSolsavanXmlAdvanced.Services.IOService;
using CnvSolsavanXmlAdvanced.Services.SolsavanService;
using CnvSolsavanXmlAdvanced.Services.XsdService;

namespace CnvSolsavanXmlAdvanced.Converters.Cnv111.FormWriter
{
    internal sealed class R1_11 : FormWriterBase
    {
        #region Fields

        /// <summary>
        /// Document attributes from the schema, minus the ПорНом attribute; read in every row
        /// written.
        /// </summary>
        private readonly List<AttributeInfo> docAttrs;

        /// <summary>
        /// Schema attributes for the function element used only by question 503.
        /// </summary>
        private readonly List<AttributeInfo> funcAttrs;

        private readonly BlockCreator blockCreator = new BlockCreator();

        private readonly FunctionPreparator functionPreparator = new FunctionPreparator();

        /// <summary>
        /// The explanation and comment fields are consumed piece by piece through ref calls and
        /// StringCutter.Cut, so what is left after one row feeds the next.
        /// </summary>
        private string explaination;

        private string comment;

        /// <summary>
        /// Set per question before VoInfo is read; VoInfo depends on it.
        /// </summary>
        private string qNumber;

        /// <summary>
        /// Starts at 1 and goes up once per question, whatever branch handled it.
        /// </summary>
        private int rowNumber = 1;

        /// <summary>
        /// Rebuilt only when a question has a first child element; otherwise the list from the
        /// previous question is reused.
        /// </summary>
        private List<AttributeInfo> voAttrs;

        private readonly PartService partService;

        private readonly VoService voService;

        #endregion

        internal R1_11(XElement usingData, Writer writer, AXsd xsdService)
            : base(usingData, writer, xsdService)
        {
            docAttrs = XsdService.GetAttrsEndsWithName("Документ")
                .Where(x => x.Name != "ПорНом")
                .ToList();
            partService = new PartService(writer);
            // VoService gets the same PartService and docAttrs as this class, so both write
            // through one writer with the same columns.
            voService = new VoService(partService, xsdService, docAttrs);
            funcAttrs = XsdService.GetAttrsEndsWithName("во31_ПодраздИнфПодразделениеФункция")
                .Where(x => x.Name != "ПорНом")
                .ToList();
        }

        internal override void WriteForm(string formName)
        {
            Writer.WriteForm(UsedData, formName, WriteQuestions);
        }

        /// <summary>
        /// Same style of mapping as voInfo in R1_10 but driven by the qNumber field; e.g. "539"
        /// gives (0, 19) and "500" gives null.
        /// </summary>
        private SolsavanAttributeInfo VoInfo
            => qNumber == "514"
                ? (SolsavanAttributeInfo) SolsavanAttributeInfo.Build.NumberSolsavanPos(18, 6)
                : qNumber.In(new[] {"493", "505", "511", "525", "542"})
                    ? (SolsavanAttributeInfo) SolsavanAttributeInfo.Build.NumberSolsavanPos(0, 1, 3, 5, 4)
                    : qNumber.In(new[] {"516", "538"})
                        ? (SolsavanAttributeInfo) SolsavanAttributeInfo.Build.NumberSolsavanPos(6, 19)
                        : qNumber == "539"
                            ? (SolsavanAttributeInfo) SolsavanAttributeInfo.Build.NumberSolsavanPos(0, 19)
                            : qNumber.In(new[] {"518", "541", "558"})
                                ? (SolsavanAttributeInfo) SolsavanAttributeInfo.Build.NumberSolsavanPos(6)
                                : null;

        private void WriteQuestions()
        {
            // The bounds are inclusive, so 489 and 560 are both written; a value that
            // Convert.ToInt32 cannot parse throws here.
            foreach (var question in UsedData.Elements()
                .Where(x => Convert.ToInt32(x.GetAttrValue("NВопроса")) >= 489
                            && Convert.ToInt32(x.GetAttrValue("NВопроса")) <= 560))
            {
                // A missing Пояснение or ДопКоммент element leaves an empty string rather than
                // null, so the cutting calls always get a string.
                explaination = question.Element(ConverterReverse.Ns + "Пояснение")?.GetAttrValue("Пояснение") ??
                               "";
                comment = question.Element(ConverterReverse.Ns + "ДопКоммент")?.GetAttrValue("ПояснКОтвету") ??
                          "";
                qNumber = question.GetAttrValue("NВопроса");
                // xElement is the question's Документ child, element2 the first child whose name
                // starts with "во", and firstDoc that element's first child.
                var xElement = question.Elements()
                    .FirstOrDefault(x => x.Name.LocalName == "Документ");
                var element2 = question.Elements()
                    .FirstOrDefault(x => x.Name.LocalName.StartsWith("во"));
                var firstDoc = element2?.Elements().FirstOrDefault();

                if (firstDoc != null)
                {
                    // The schema lookup key is the parent name joined with the child name.
                    voAttrs = XsdService.GetAttrsEndsWithName(firstDoc.Parent.Name.LocalName + firstDoc.Name.LocalName)
                        .Where(x => x.Name != "ПорНом")
                        .ToList();
                }

                // Each number set is handled by a matching VoService method with its own column
                // offsets (6, 9) or (6, 8).
                if (qNumber.In(new[] {"506", "519", "526", "533", "551"}))
                {
                    voService.WriteVo19(question, xElement, firstDoc, ref comment, 
                        new InsertingBlockInfo(qNumber, rowNumber, 6, 9));
                }
                else if (qNumber.In(new[] {"508", "521", "528", "535", "553"}))
                {
                    voService.WriteVo23(question, xElement, firstDoc, ref comment, ref explaination,
                        new InsertingBlockInfo(qNumber, rowNumber, 6, 8));
                }
                else if (qNumber == "503")
                {
                    // Arguments map by position, so the Документ element arrives as WriteVo503's
                    // firstDoc parameter and firstDoc arrives as voDepFirst.
                    WriteVo503(question, firstDoc, xElement);
                }
                else
                {
                    // Generic main row: answer cells, organisation data in 20 columns with the
                    // explanation inserted at 5, one cut of the comment, 6 document columns, then
                    // the trailer "О", "1" and the row number.
                    Writer.WriteLineData(
                        new[] {qNumber, question.GetAttrValue("Ответ"), Voc.answers[question.GetAttrValue("Ответ")], question.GetAttrValue("КомментДругое")},
                        partService.InsertExplain(ref explaination, partService.InsertOrgDesc(firstDoc.GetAttrValues(voAttrs, 20,
                            VoInfo)), 5),
                        new[] {StringCutter.Cut(ref comment)},
                        xElement.GetAttrValues(docAttrs, 6),
                        new[] {"О", "1", rowNumber.ToString(), ""});

                    // Writes any extra value rows for the question over the same 20 columns, with
                    // the explanation inserted at 5.
                    voService.WriteSubstrings(question, voAttrs, VoInfo, ref comment, ref explaination, 
                        new InsertingBlockInfo(qNumber, rowNumber, 20, 0), 5);
                }

                // Runs after every branch, so explanation or comment text left uncut gets its own
                // rows before the counter moves on.
                partService.WriteCuttedSubstringsIfNeed(ref explaination, ref comment, 
                    new InsertingBlockInfo(qNumber, rowNumber, 20, 2));

                rowNumber++;
            }
        }

        private void WriteVo503(XElement question, XElement voDepFirst, XElement firstDoc)
        {
            // The incoming voDepFirst value is overwritten here with the first child of the first
            // "во" element.
            voDepFirst = question.Elements()
                .Where(x => x.Name.LocalName.StartsWith("во"))
                .FirstOrDefault()?
                .Elements()
                .FirstOrDefault();

            var elem = voDepFirst?.Elements().FirstOrDefault();

            // Main row layout: 4 answer cells, 10 blanks and 2 subdivision cells fill 16 columns
            // before the function values, which start at position 0 and 4 of funcAttrs.
            Writer.WriteLineData(
                new[]
                {
                    qNumber, question.GetAttrValue("Ответ"), Voc.answers[question.GetAttrValue("Ответ")],
                    question.GetAttrValue("КомментДругое")
                },
                new string[10],
                new[] {voDepFirst.GetAttrValue("НаимПодр"), ""},
                functionPreparator.Prepare(elem.GetAttrValues(funcAttrs, 5,
                    SolsavanAttributeInfo.Build.NumberSolsavanPos(0, 4))),
                new[] {StringCutter.Cut(ref explaination), "", "", StringCutter.Cut(ref comment)},
                firstDoc.GetAttrValues(docAttrs, 6),
                new[] {"О", "1", rowNumber.ToString(), ""});

            // Builds one block of function rows and one of document rows; list[0] and list[1] are
            // read in step by index below.
            var list = blockCreator.ConcatAndFillBlocks(
                new[]
                    {
                        blockCreator.CreateBlock(voDepFirst, new BlockCreationInfo(funcAttrs, 5,
                            SolsavanAttributeInfo.Build.NumberSolsavanPos(0, 4)), x => x == "Функция"),
                        blockCreator.CreateBlock(question, new BlockCreationInfo(docAttrs, 6),
                            x => x == "Документ")
                    }
            );

            // The Count check covers an empty result; the loop runs over list[0], so list[1] must
            // have at least as many rows.
            for (var i = 0; list.Count > 0 && i < list[0].Count; i++)
            {
                // Continuation row: qNumber plus 15 blanks gives the same 16 leading columns as
                // the main row, and the "Д", "1", "0", rowNumber trailer refers back to the main
                // row.
                Writer.WriteLineData(new[] {
                    new[] { qNumber },
                    new string[15],
                    functionPreparator.Prepare(list[0][i]),
                    new[] { StringCutter.Cut(ref explaination),
                        "",
                        "",
                        StringCutter.Cut(ref comment)},
                    list[1][i],
                    new[] {
                        "Д",
                        "1",
                        "0",
                        rowNumber.ToString()}
                });
            }
        }
    }
}
