/*
 * Writes the output rows for one question element. WriteVo19 and WriteVo23 write an opening row,
 * marked О, from the first date and the first document. They then write continuation rows, marked
 * Д, from the later Дата and Документ children. WriteSubstrings writes only continuation rows.
 * BlockCreator builds the date and document rows, which are matched by index. Comment and
 * explanation are passed by reference, so each row takes the next chunk and the caller gets what
 * remains.
 */
namespace CnvSolsavanXmlAdvanced.Converters.Cnv111.FormWriter.Part1
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml.Linq;
    using CnvSolsavanXmlAdvanced.CommonData;
    using CnvSolsavanXmlAdvanced.Converters.Cnv111.Data;
    using CnvSolsavanXmlAdvanced.Converters.Cnv111.FormWriter.Common;
    using CnvSolsavanXmlAdvanced.Extensions;
    using CnvSolsavanXmlAdvanced.Services.SolsavanService;
    using CnvSolsavanXmlAdvanced.Services.XsdService;

    internal sealed class VoService
    {
        private readonly PartService partService;

        /// <summary>
        /// Column lists used for every row: the document attributes come from the caller, and the
        /// others are read once from the schema by element name suffix.
        /// </summary>
        private readonly List<AttributeInfo> docAttrs;
        private readonly List<AttributeInfo> vo19date;
        private readonly List<AttributeInfo> vo19dateDepartment;
        private readonly List<AttributeInfo> vo23date;
        private readonly List<AttributeInfo> vo23dateChange;

        private readonly BlockCreator blockCreator = new BlockCreator();

        internal VoService(PartService partService, AXsd xsdService, List<AttributeInfo> docAttrs)
        {
            this.partService = partService;

            this.docAttrs = docAttrs;
            // ПорНом is excluded from every list, and the vo23 lists also drop ПризДатыОценки and
            // ПризДатыИзм, so none of these attributes produces a cell.
            this.vo19date = xsdService.GetAttrsEndsWithName("во19_ДатыОцЭффДата").Where(x => x.Name != "ПорНом").ToList();
            this.vo19dateDepartment = xsdService.GetAttrsEndsWithName("во19_ДатыОцЭффДатаПодразделение").Where(x => x.Name != "ПорНом").ToList();
            this.vo23date = xsdService.GetAttrsEndsWithName("во23_ДатыНеобВнесИзмДата").Where(x => x.Name != "ПорНом" && x.Name != "ПризДатыОценки").ToList();
            this.vo23dateChange = xsdService.GetAttrsEndsWithName("во23_ДатыНеобВнесИзмДатаДатаИзмен").Where(x => x.Name != "ПорНом" && x.Name != "ПризДатыИзм").ToList();
        }

        internal void WriteVo19(XElement questionWidthVo19, XElement firstDoc, XElement voDateFirst, ref string comment, InsertingBlockInfo insertingBlockInfo, int addingSpace = 0, bool addSpacesAfterDoc = false)
        {
            // The null-conditional passes a missing date element on as null instead of throwing
            // here.
            var voDate1 = voDateFirst?.Elements().FirstOrDefault();

            // The opening row holds the question number, the answer code, its text from
            // Voc.answers and КомментДругое read with limit 254. Then come a gap, the first date
            // cells, the department code with its name, a gap and the first comment chunk. It ends
            // with six document cells, two optional spacer cells and the marker О, 1, row number,
            // empty.
            this.partService.Writer.WriteLineData(new IEnumerable<string>[]
                {
                        new string[] { insertingBlockInfo.QNumber, questionWidthVo19.GetAttrValue("Ответ"), Data.Voc.answers[questionWidthVo19.GetAttrValue("Ответ")], questionWidthVo19.GetAttrValueLeft("КомментДругое", 254) },

                        new string[insertingBlockInfo.BetweenQuestionAndSouce],
                        voDateFirst.GetAttrValuesLeft(this.vo19date, 2 + addingSpace),
                        this.partService.InsertDepVo19(voDate1.GetAttrValuesLeft(this.vo19dateDepartment, 3, (CnvSolsavanXmlAdvanced.CommonData.SolsavanAttributeInfo.Build.NumberSolsavanPos(0, 2)))),

                        new string[insertingBlockInfo.BetweenSourceAndEnd],
                        new string[] { StringCutter.Cut(ref comment) },
                        firstDoc.GetAttrValuesLeft(this.docAttrs, 6),
                        addSpacesAfterDoc ? new string[2] : new string[0],
                        new string[] { "О", "1", insertingBlockInfo.RowNumber.ToString(), string.Empty },
                });

            // Under the first child whose name starts with во, each Дата child after the first
            // gives date cells plus department cells from its own first child. Each Документ child
            // after the first gives six cells. For example, three dates and two documents give two
            // date rows and one document row, padded to two lines.
            var inters = this.blockCreator.ConcatAndFillBlocks(
                this.blockCreator.CreateNestedBlock(questionWidthVo19.Elements().Where(x => x.Name.LocalName.StartsWith("во")).FirstOrDefault(), new BlockCreationInfo(this.vo19date, 2 + addingSpace), new BlockCreationInfo(this.vo19dateDepartment, 3, SolsavanAttributeInfo.Build.NumberSolsavanPos(0, 2)), x => x == "Дата"),
                this.blockCreator.CreateBlock(questionWidthVo19, new BlockCreationInfo(this.docAttrs, 6), x => x == "Документ"));

            // The Count test covers the empty list returned when neither block has rows. The three
            // extra empty cells stand where the opening row has the answer code, answer text and
            // other comment, which keeps later columns aligned.
            for (int i = 0; inters.Count > 0 && i < inters[0].Count; i++)
            {
                this.partService.Writer.WriteLineData(new IEnumerable<string>[]
                {
                            new string[] { insertingBlockInfo.QNumber },
                        new string[3 + insertingBlockInfo.BetweenQuestionAndSouce],
                        this.partService.InsertDepVo19(inters[0][i], addingSpace),
                        new string[insertingBlockInfo.BetweenSourceAndEnd],
                        new string[] { StringCutter.Cut(ref comment) },
                        inters[1][i],
                        addSpacesAfterDoc ? new string[2] : new string[0],
                        new string[] { "Д", "1", "0", insertingBlockInfo.RowNumber.ToString() },
                });
            }
        }

        internal void WriteVo23(XElement questionWidthVo23, XElement firstDoc, XElement voDateFirst, ref string comment, ref string explaination, InsertingBlockInfo insertingBlockInfo, int addingSpace = 0, bool addSpacesAfterDoc = false)
        {
            // An explanation chunk takes one cell of the gap, so the gap shrinks by one. With
            // BetweenSourceAndEnd 3 and text left, one chunk plus two empty cells still fill three
            // cells before the comment.
            int resultSourceAndEnd = explaination.Length == 0 ?
                insertingBlockInfo.BetweenSourceAndEnd :
                insertingBlockInfo.BetweenSourceAndEnd - 1;

            // The date area here is one evaluation date, 4 + addingSpace empty cells and one
            // change date. That is six cells when addingSpace is 0, matching the counts 5 +
            // addingSpace and 1 given to the nested block below.
            this.partService.Writer.WriteLineData(new IEnumerable<string>[]
                {
                        new string[] { insertingBlockInfo.QNumber, questionWidthVo23.GetAttrValue("Ответ"), Data.Voc.answers[questionWidthVo23.GetAttrValue("Ответ")], questionWidthVo23.GetAttrValueLeft("КомментДругое", 254) },

                        new string[insertingBlockInfo.BetweenQuestionAndSouce],
                        new string[] { voDateFirst.GetAttrDateValue("ДатаОценки") },
                        new string[4 + addingSpace],
                        new string[] { voDateFirst?.Elements().FirstOrDefault().GetAttrDateValue("ДатаИзм") },
                        explaination.Length != 0 ? new string[] { StringCutter.Cut(ref explaination) } : new string[0],
                        new string[resultSourceAndEnd],
                        new string[] { StringCutter.Cut(ref comment) },
                        firstDoc.GetAttrValuesLeft(this.docAttrs, 6),
                        addSpacesAfterDoc ? new string[2] : new string[0],
                        new string[] { "О", "1", insertingBlockInfo.RowNumber.ToString(), string.Empty },
                });

            var inters = this.blockCreator.ConcatAndFillBlocks(
                this.blockCreator.CreateNestedBlock(questionWidthVo23.Elements().Where(x => x.Name.LocalName.StartsWith("во")).FirstOrDefault(), new BlockCreationInfo(this.vo23date, 5 + addingSpace), new BlockCreationInfo(this.vo23dateChange, 1), x => x == "Дата"),
                this.blockCreator.CreateBlock(questionWidthVo23, new BlockCreationInfo(this.docAttrs, 6), x => x == "Документ"));

            // Continuation rows have no explanation cell, so any remaining explanation stays in
            // the ref string for the caller.
            for (int i = 0; inters.Count > 0 && i < inters[0].Count; i++)
            {
                this.partService.Writer.WriteLineData(new IEnumerable<string>[]
                {
                        new string[] { insertingBlockInfo.QNumber },
                        new string[3 + insertingBlockInfo.BetweenQuestionAndSouce],
                        inters[0][i],
                        new string[insertingBlockInfo.BetweenSourceAndEnd],
                        new string[] { StringCutter.Cut(ref comment) },
                        inters[1][i],
                        addSpacesAfterDoc ? new string[2] : new string[0],
                        new string[] { "Д", "1", "0", insertingBlockInfo.RowNumber.ToString() },
                });
            }
        }

        internal void WriteSubstrings(XElement question, List<AttributeInfo> voAttrs,
                                      SolsavanAttributeInfo VoInfo, ref string comment, ref string explaination, InsertingBlockInfo insertingBlockInfo,
                                      int addingSpace = 0, bool addSpacesAfterDoc = false)
        {
            // Date rows use BetweenQuestionAndSouce as their count and VoInfo for positions, so
            // the date block covers the whole source area and the row adds no separate gap.
            var inters = this.blockCreator.ConcatAndFillBlocks(
                this.blockCreator.CreateBlock(question.Elements().Where(x => x.Name.LocalName.StartsWith("во")).FirstOrDefault(), new BlockCreationInfo(voAttrs, insertingBlockInfo.BetweenQuestionAndSouce, VoInfo), x => x == "Дата"),
                this.blockCreator.CreateBlock(question, new BlockCreationInfo(this.docAttrs, 6), x => x == "Документ"));

            // For each row InsertOrgDesc runs before InsertExplain. The explanation chunk goes
            // into cell 12 + addingSpace of the date row, which must be long enough to hold it.
            for (int i = 0; inters.Count > 0 && i < inters[0].Count; i++)
            {
                this.partService.Writer.WriteLineData(new IEnumerable<string>[]
                {
                        new string[] { insertingBlockInfo.QNumber },
                        new string[3],
                        this.partService.InsertExplain(ref explaination, this.partService.InsertOrgDesc(inters[0][i]), addingSpace),
                        new string[] { StringCutter.Cut(ref comment) },
                        inters[1][i],
                        addSpacesAfterDoc ? new string[2] : new string[0],
                        new string[] { "Д", "1", "0", insertingBlockInfo.RowNumber.ToString() },
                });
            }
        }
    }
}
