/*
 * Writes the first-part question rows whose numbers fall inside a given inclusive range, and
 * carries a row counter that callers can read and set between calls. Each selected question is
 * sent down one of three paths: WriteVo19 for numbers listed in the first number array, WriteVo23
 * for the second, or a main line followed by continuation lines. The explanation and comment texts
 * are held in fields and passed by ref, so each writer call takes a piece of them. Whatever text
 * is left is flushed by WriteCuttedSubstringsIfNeed before the counter advances.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using CnvSolsavanXmlAdvanced.CommonData;
using CnvSolsavanXmlAdvanced.CommonReverseConverter;
using CnvSolsavanXmlAdvanced.Converters.Cnv111.Data;
using CnvSolsavanXmlAdvanced.Extensions;
using CnvSolsavanXmlAdvanced.Services.IOService;
using CnvSolsavanXmlAdvanced.Services.SolsavanService;
using CnvSolsavanXmlAdvanced.Services.XsdService;

namespace CnvSolsavanXmlAdvanced.Converters.Cnv111.FormWriter.Part1
{
    internal sealed class CommonPart1Writer
    {
        /// <summary>
        /// Document attributes from the schema, minus ПорНом, built once in the constructor and
        /// shared with VoService.
        /// </summary>
        private readonly List<AttributeInfo> docAttrs;
        /// <summary>
        /// Per-question state, reset at the start of each loop pass and consumed in pieces through
        /// ref parameters.
        /// </summary>
        private string explaination, comment, qNumber;
        private List<AttributeInfo> voAttrs;
        internal int RowNumber { get; set; } = 1;
        private readonly PartService partService;
        private readonly VoService voService;
        private readonly AXsd xsdService;
        private readonly Tuple<int, int> range;
        private readonly Writer writer;
        private readonly string[] vo19Numbers, vo23Numbers;

        internal CommonPart1Writer(Tuple<int, int> idRange, AXsd xsdService, Writer writer, string[] qVoNSFrom, string[] doNSFrom)
        {
            this.vo19Numbers = qVoNSFrom;
            this.vo23Numbers = doNSFrom;
            this.range = idRange;
            this.xsdService = xsdService;
            this.writer = writer;
            // docAttrs must exist before VoService is built, because it is passed into that
            // service's constructor.
            this.docAttrs = xsdService.GetAttrsEndsWithName("Документ").Where(x => x.Name != "ПорНом").ToList();            
            this.partService = new PartService(writer);
            this.voService = new VoService(partService, xsdService, docAttrs);
        }

        internal void Write(XElement usingData, Func<string, SolsavanAttributeInfo> voInfo, bool addSpacesAfterDoc = false)
        {
            // Both range ends are inclusive: for a range of (1, 5), questions 1 through 5 are
            // written and question 6 is skipped.
            foreach (var question in usingData.Elements().Where(x => Convert.ToInt32(x.GetAttrValue("NВопроса")) >= range.Item1 && Convert.ToInt32(x.GetAttrValue("NВопроса")) <= range.Item2))
            {
                // A missing Пояснение or ДопКоммент element gives an empty string, so later
                // cutting starts from empty text.
                explaination = question.Element(ConverterReverse.Ns + "Пояснение")?.GetAttrValue("Пояснение") ?? "";
                comment = question.Element(ConverterReverse.Ns + "ДопКоммент")?.GetAttrValue("ПояснКОтвету") ?? "";
                qNumber = question.GetAttrValue("NВопроса");
                var docBlock = question.Elements().Where(x => x.Name.LocalName == "Документ").FirstOrDefault();
                var voBlock = question.Elements().Where(x => x.Name.LocalName.StartsWith("во")).FirstOrDefault()?.Elements().FirstOrDefault();
                if (voBlock != null)
                    voAttrs = xsdService.GetAttrsEndsWithName(voBlock.Parent.Name.LocalName + voBlock.Name.LocalName).Where(x => x.Name != "ПорНом").ToList();

                // The first array is checked first, so a number listed in both arrays goes to
                // WriteVo19.
                if (qNumber.In(vo19Numbers) )
                    voService.WriteVo19(question, docBlock, voBlock, ref comment, new InsertingBlockInfo(qNumber, RowNumber, 6, 4), 0, addSpacesAfterDoc);
                else if (qNumber.In(vo23Numbers))
                    voService.WriteVo23(question, docBlock, voBlock, ref comment, ref explaination, new InsertingBlockInfo(qNumber, RowNumber, 6, 3), 0, addSpacesAfterDoc);
                else
                {
                    // Main line: number, answer code, answer text looked up by the trimmed code,
                    // and КомментДругое with limit 254. Then the vo block values, one piece of the
                    // comment, document values, two blank cells only when addSpacesAfterDoc is
                    // set, and a trailer of О, 1 and the current RowNumber.
                    writer.WriteLineData(new[] { new[] { qNumber, question.GetAttrValue("Ответ"), Voc.answers[question.GetAttrValue("Ответ").Trim()], question.GetAttrValueLeft("КомментДругое", 254) },
                            partService.InsertExplain(ref explaination, partService.InsertOrgDesc(voBlock.GetAttrValuesLeft(voAttrs, 15, voInfo(qNumber), 254))),
                            new[] { StringCutter.Cut(ref comment) },
                            docBlock.GetAttrValuesLeft(docAttrs, 6),
                            addSpacesAfterDoc ? new string[2] : new string[0],
                            new[] { "О", "1", RowNumber.ToString(), "" } });

                    // Writes continuation lines for the rest of the vo data, taking further pieces
                    // of comment and explanation.
                    voService.WriteSubstrings(question, voAttrs, voInfo(qNumber), ref comment, ref explaination, new InsertingBlockInfo(qNumber, RowNumber, 15, 0), 0, addSpacesAfterDoc);
                }

                // Runs on all three paths, so leftover explanation or comment text is written for
                // every question.
                partService.WriteCuttedSubstringsIfNeed(ref explaination, ref comment, new InsertingBlockInfo(qNumber, RowNumber, 15, 2), addSpacesAfterDoc);
                RowNumber++;
            }
        }
    }
}
