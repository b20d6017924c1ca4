/*
 * Writes the rows of one form section for questions 60 through 117, taken from the child elements
 * of UsedData. The public WriteForm hands the private WriteForm to Writer as a callback. That loop
 * resets the per-question fields (explanation, comment, question number, vo attribute list) for
 * each question. It then sends the question to WriteQ75, to VoService for the Vo23 or Vo19
 * layouts, or to a generic main row followed by substrings. Comment and explanation are passed by
 * reference through StringCutter, PartService and VoService, so each step can shorten them, and
 * whatever is left is written at the end of the question.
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
    internal sealed class R1_3 : FormWriterBase
    {
        private readonly BlockCreator blockCreator = new BlockCreator();
        /// <summary>
        /// XSD attributes ending in Документ, without ПорНом; built once for the form, unlike
        /// voAttrs.
        /// </summary>
        private readonly List<AttributeInfo> docAttrs;
        private string explaination;

        private string comment;
        /// <summary>
        /// Counts questions, not lines: the main row and all its detail rows share one value, which
        /// advances once per loop pass.
        /// </summary>
        private int rowNumber = 1;
        private string qNumber;
        /// <summary>
        /// Rebuilt only when a question has a vo entry; otherwise the previous question's list
        /// stays in place.
        /// </summary>
        private List<AttributeInfo> voAttrs;
        private readonly PartService partService;

        private readonly VoService voService;

        /// <summary>
        /// Recomputed on every read from qNumber, so it must be read after qNumber is set for the
        /// current question; unlisted numbers such as 75 give null.
        /// </summary>
        private SolsavanAttributeInfo VoInfo =>
            qNumber.In(new[] {"97", "107"})
                ? (SolsavanAttributeInfo)SolsavanAttributeInfo.Build.NumberSolsavanPos(6, 11)
                : qNumber.In(new[] {"60", "77", "84", "88", "94", "101", "112"})
                    ? (SolsavanAttributeInfo)SolsavanAttributeInfo.Build.NumberSolsavanPos(0, 1, 3, 5, 4)
                    : null;

    internal R1_3(XElement usingData, Writer writer, AXsd xsdService)
        : base(usingData, writer, xsdService)
    {
        this.docAttrs = this.XsdService.GetAttrsEndsWithName("Документ").Where(x => x.Name != "ПорНом").ToList();
        this.partService = new PartService(writer);
        this.voService = new VoService(this.partService, this.XsdService, this.docAttrs);
    }

    internal override void WriteForm(string formName)
    {
        this.Writer.WriteForm(this.UsedData, formName, this.WriteForm);
    }

        private void WriteQ75(XElement question75, XElement firstDoc, XElement voDateFirst)
        {
            // Main row layout: 4 question columns, 13 blanks, 4 risk, 1 comment piece, 6 document
            // and 4 marker columns, 32 in all; О marks the main row.
            this.Writer.WriteLineData(
                new []{qNumber, question75.GetAttrValue("Ответ"), Voc.answers[question75.GetAttrValue("Ответ")], 
                    question75.GetAttrValueLeft("КомментДругое", 254)},
                new string[13],
                this.GetRiskFromVo75(voDateFirst.GetAttrValuesLeft(this.voAttrs, 4)),
                new[] { StringCutter.Cut(ref this.comment) },
                firstDoc.GetAttrValues(this.docAttrs, 6, (SolsavanAttributeInfo)null), new[] { "О", "1", this.rowNumber.ToString(), ""});

            // The first block is built from the vo element's children with 4 attributes, and the
            // second from the question's Документ children with 6 attributes. The loop below
            // indexes blocks[0] and blocks[1] with the same j, bounded only by blocks[0].Count.
            var blocks = this.blockCreator.ConcatAndFillBlocks(
                this.blockCreator.CreateBlock(
                    question75.Elements().Where(x => x.Name.LocalName.StartsWith("во")).FirstOrDefault(),
                    new BlockCreationInfo(this.voAttrs, 4, this.VoInfo), x => x == "Риск"),
                this.blockCreator.CreateBlock(question75, new BlockCreationInfo(this.docAttrs, 6), x => x == "Документ"));

            for (var j = 0; blocks.Count > 0 && j < blocks[0].Count; j++)
            {
                // The question number alone plus 16 blanks makes 17 columns, so the risk columns
                // start where they do in the main row (4 + 13); Д, 1, 0 mark a detail row.
                this.Writer.WriteLineData(new[] { qNumber }, new string[16], this.GetRiskFromVo75(blocks[0][j]),
                    new[] { StringCutter.Cut(ref this.comment) }, blocks[1][j], new[] { "Д", "1", "0", this.rowNumber.ToString() });
            }
        }

        /// <summary>
        /// A code found in Voc.risks fills columns 1–2 with code and name. A code found in
        /// otherRisk fills columns 3–4 instead. An empty or unknown code yields four null entries.
        /// </summary>
        private string[] GetRiskFromVo75(string[] risk)
        {
            var riskCode = risk[0];
            if (!string.IsNullOrEmpty(riskCode) && Voc.risks.ContainsKey(riskCode))
                return new[] { riskCode, Voc.risks[risk[0]], "", "" };
            if (!string.IsNullOrEmpty(riskCode) && Cnv111_Reverse.otherRisk.ContainsKey(riskCode))
                return new[] {"", "", riskCode, Cnv111_Reverse.otherRisk[riskCode]};
            return new string[4];
        }

        private void WriteForm()
        {
            // Both bounds are inclusive; Convert.ToInt32 throws on a non-numeric NВопроса.
            var qElements = this.UsedData.Elements().Where(x => Convert.ToInt32(x.GetAttrValue("NВопроса")) >= 60 && Convert.ToInt32(x.GetAttrValue("NВопроса")) <= 117);
            foreach (var el in qElements)
            {
                // A missing element gives an empty string rather than null, and that string is
                // what the by-reference cutters receive.
                this.explaination = el.Element(ConverterReverse.Ns + "Пояснение")?.GetAttrValue("Пояснение") ?? "";
                this.comment = el.Element(ConverterReverse.Ns + "ДопКоммент")?.GetAttrValue("ПояснКОтвету") ?? "";
                this.qNumber = el.GetAttrValue("NВопроса");
                var firstDoc = el.Elements().Where(x => x.Name.LocalName == "Документ").FirstOrDefault();
                var voFirstDate = el.Elements().Where(x => x.Name.LocalName.StartsWith("во")).FirstOrDefault()?.Elements().FirstOrDefault();
                if (voFirstDate != null)
                    this.voAttrs = this.XsdService.GetAttrsEndsWithName(voFirstDate.Parent.Name.LocalName + voFirstDate.Name.LocalName)
                        .Where(x => x.Name != "ПорНом").ToList();
                if (this.qNumber == "75")
                {
                    this.WriteQ75(el, firstDoc, voFirstDate);
                }
                else if (this.qNumber.In(new[] { "81", "97", "107" }))
                {
                    this.voService.WriteVo23(el, firstDoc, voFirstDate, ref this.comment, ref this.explaination, new InsertingBlockInfo(this.qNumber, this.rowNumber, 6, 5));
                }
                else if (this.qNumber.In(new[] { "79", "95", "105", "113" }))
                {
                    this.voService.WriteVo19(el, firstDoc, voFirstDate, ref this.comment, new InsertingBlockInfo(this.qNumber, this.rowNumber, 6, 6));
                }
                else
                {
                    // The 17 vo columns take the place of WriteQ75's 13 blanks plus 4 risk
                    // columns, so the row stays at 32 columns. InsertOrgDesc runs first and
                    // InsertExplain second on those values.
                    this.Writer.WriteLineData(
                        new[] {qNumber, el.GetAttrValue("Ответ"), Voc.answers[el.GetAttrValue("Ответ")],
                               el.GetAttrValueLeft("КомментДругое", 254)},
                        this.partService.InsertExplain(
                            ref this.explaination, this.partService.InsertOrgDesc(
                                voFirstDate.GetAttrValues(this.voAttrs, 17, this.VoInfo))),
                        new[] { StringCutter.Cut(ref this.comment) },
                        firstDoc.GetAttrValues(this.docAttrs, 6, (SolsavanAttributeInfo)null), new[] { "О", "1", this.rowNumber.ToString(), "" });

                    // Continues with the same 17-column width and the current rowNumber for the
                    // question's remaining vo data.
                    this.voService.WriteSubstrings(el, this.voAttrs, this.VoInfo, ref this.comment, ref this.explaination, new InsertingBlockInfo(this.qNumber, this.rowNumber, 17, 0));
                }

                // Runs after every branch, so leftover comment or explanation text of any question
                // is written before rowNumber advances.
                this.partService.WriteCuttedSubstringsIfNeed(ref this.explaination, ref this.comment, new InsertingBlockInfo(this.qNumber, this.rowNumber, 15, 4));
                this.rowNumber++;
            }
        }
    }
}
