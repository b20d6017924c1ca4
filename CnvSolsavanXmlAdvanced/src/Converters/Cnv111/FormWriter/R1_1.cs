/*
 * Writes the form for questions numbered up to 30. Each question gets a main line, continuation
 * lines built from its vo and document blocks, and then any leftover explanation and comment text.
 * The qNumber, explanation and comment fields are shared across the loop, WriteSubstrings and the
 * VoInfo property. For that reason qNumber must be set before VoInfo is read or WriteSubstrings is
 * called.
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
    internal sealed class R1_1 : FormWriterBase
    {
        private readonly List<AttributeInfo> docAttrs;
        private List<AttributeInfo> voAttrs;
        private string explaination, comment, qNumber;
        private readonly PartService partService;
        /// <summary>
        /// Builds the aligned vo and document blocks used by WriteSubstrings.
        /// </summary>
        private readonly BlockCreator blockCreator = new BlockCreator();
        /// <summary>
        /// Passed only to InsertingBlockInfo; the О trailer on the main line carries qNumber
        /// instead.
        /// </summary>
        private int rowNumber = 1;
        internal R1_1(XElement usingData, Writer writer, AXsd xsdService) : base(usingData, writer, xsdService)
        {
            // ПорНом is excluded from the document attributes, matching the vo attribute lists
            // built inside the loop.
            docAttrs = XsdService.GetAttrsEndsWithName("Документ").Where(x => x.Name != "ПорНом").ToList();
            partService = new PartService(writer);
        }

        internal override void WriteForm(string formName)
        {
            Writer.WriteForm(UsedData, formName, () =>
            {
                // There is no lower bound: every question numbered 30 or below is written.
                foreach (var question in UsedData.Elements().Where(x => Convert.ToInt32(x.GetAttrValue("NВопроса")) <= 30))
                {
                    explaination = question.Element(ConverterReverse.Ns + "Пояснение")?.GetAttrValue("Пояснение") ?? "";
                    comment = question.Element(ConverterReverse.Ns + "ДопКоммент")?.GetAttrValue("ПояснКОтвету") ?? "";
                    qNumber = question.GetAttrValue("NВопроса");
                    var voBlock = question.Elements().Where(x => x.Name.LocalName.StartsWith("во")).FirstOrDefault()?.Elements().FirstOrDefault();
                    var docBlock = question.Elements().Where(x => x.Name.LocalName == "Документ").FirstOrDefault();
                    if (voBlock != null)
                        voAttrs = XsdService.GetAttrsEndsWithName(voBlock.Parent.Name.LocalName + voBlock.Name.LocalName)
                                            .Where(x => x.Name != "ПорНом").ToList();

                    // Same layout as the shared part-one writer, but the answer code is used
                    // untrimmed, the vo values use 9 with an extra -5 argument to InsertExplain,
                    // and the trailer is О, 1, qNumber.
                    Writer.WriteLineData(new[] {
                            new[] { qNumber, question.GetAttrValue("Ответ"), Voc.answers[question.GetAttrValue("Ответ")], question.GetAttrValueLeft("КомментДругое", 254) },
                            partService.InsertExplain(ref explaination, partService.InsertOrgDesc(voBlock.GetAttrValuesLeft(voAttrs, 9, VoInfo, 254)), -5),
                            new[] { StringCutter.Cut(ref comment) },
                            docBlock.GetAttrValuesLeft(docAttrs, 6),
                            new[] { "О", "1", qNumber, "" } });

                    // Continuation lines must be written before the leftover flush, so the cut
                    // text follows them.
                    WriteSubstrings(question);
                    partService.WriteCuttedSubstringsIfNeed(ref explaination, ref comment, new InsertingBlockInfo(qNumber, rowNumber, 10, 1), false);
                    rowNumber++;
                }
            });
        }

        /// <summary>
        /// Chooses the position layout from the current qNumber. For example, "16" gives positions
        /// 6 and 8, "23" gives 0, 1, 3, 5, 4, and any other number gives null.
        /// </summary>
        private CnvSolsavanXmlAdvanced.CommonData.SolsavanAttributeInfo VoInfo
        {
            get
            {
                if (qNumber.In("15", "16", "17", "18", "24", "25", "26", "27", "28"))
                    return SolsavanAttributeInfo.Build.NumberSolsavanPos(6, 8);
                if (qNumber.In("2", "23"))
                    return SolsavanAttributeInfo.Build.NumberSolsavanPos(0, 1, 3, 5, 4);
                return null;
            }
        }

        /// <summary>
        /// Builds one block from the "во" element, using a predicate matching "Дата", and one from
        /// the question, using a predicate matching "Документ". ConcatAndFillBlocks then combines
        /// them, so blocks[0] holds vo pieces and blocks[1] holds document pieces.
        /// </summary>
        private void WriteSubstrings(XElement question)
        {
            var blocks = this.blockCreator.ConcatAndFillBlocks(
                this.blockCreator.CreateBlock(question.Elements().Where(x => x.Name.LocalName.StartsWith("во")).FirstOrDefault(),
                                              new BlockCreationInfo(voAttrs, 9, VoInfo),
                                              x => x == "Дата"),
                this.blockCreator.CreateBlock(question,
                                              new BlockCreationInfo(docAttrs, 6),
                                              x => x == "Документ"));

            // The Count guard makes an empty block list write nothing. Iterations follow
            // blocks[0], and blocks[1] is read at the same index.
            for (int i = 0; blocks.Count > 0 && i < blocks[0].Count; i++)
            {
                // Continuation line: number, three blank cells, a vo piece with the next
                // explanation piece, the next comment piece, a document piece, and a trailer of Д,
                // 1, 0, qNumber.
                Writer.WriteLineData(new[] { new[] { qNumber },
                                             new string[3],
                                             partService.InsertExplain(ref explaination, partService.InsertOrgDesc(blocks[0][i]), -5),
                                             new[] { StringCutter.Cut(ref comment) },
                                             blocks[1][i],
                                             new[] { "Д", "1", "0", qNumber } });
            }
        }
    }
}
