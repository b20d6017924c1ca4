/*
 * Writes questions 222 to 290 through a CommonPart1Writer, then question 291 directly, both inside
 * one Writer.WriteForm call, so the rows of 291 follow the common rows. Question 291 gets a main
 * row marked "О" and detail rows marked "Д", all with the fixed row number 70. Its "во" values
 * pass through PrepareVo, which overwrites two cells of each 15-value row: one with the
 * Voc.vo19Department entry for the value at index 8, the other with the next piece of the
 * explanation. The comment is cut into each row, and whatever remains of both texts goes to
 * PartService afterwards.
 */
namespace CnvSolsavanXmlAdvanced.Converters.Cnv111.FormWriter
{
    using CnvSolsavanXmlAdvanced.CommonData;
    using CnvSolsavanXmlAdvanced.CommonReverseConverter;
    using CnvSolsavanXmlAdvanced.Converters.Cnv111.Data;
    using CnvSolsavanXmlAdvanced.Converters.Cnv111.FormWriter.Common;
    using CnvSolsavanXmlAdvanced.Converters.Cnv111.FormWriter.Part1;
    using CnvSolsavanXmlAdvanced.Extensions;
    using CnvSolsavanXmlAdvanced.Services.IOService;
    using CnvSolsavanXmlAdvanced.Services.SolsavanService;
    using CnvSolsavanXmlAdvanced.Services.XsdService;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml.Linq;

    /// <summary>
    /// Выходной документ обеспечение объективности деятельности ВА
    /// </summary>
    internal sealed class R1_7 : FormWriterBase
    {
        /// <summary>
        /// Receives what remains of question 291's explanation and comment after its rows.
        /// </summary>
        private readonly PartService partService;
        private readonly CommonPart1Writer commonPart1Writer;
        private readonly BlockCreator blockCreator = new BlockCreator();
        /// <summary>
        /// Document attribute list from the XSD, without ПорНом, read as 6 values per row.
        /// </summary>
        private readonly List<AttributeInfo> docAttrs;
        /// <summary>
        /// Attribute list for the "во" columns of question 291 (ПорНом excluded), read as 15 values
        /// per row.
        /// </summary>
        private readonly List<AttributeInfo> vo32;
        /// <summary>
        /// Checks run in order and the first match wins: "251" yields NumberSolsavanPos(0xd, 0x6),
        /// "255" yields NumberSolsavanPos(0x6), and unlisted numbers yield null.
        /// </summary>
        private readonly Func<string, SolsavanAttributeInfo> voInfo = (qNumber) =>
        {
            if (qNumber == "251")
            {
                return SolsavanAttributeInfo.Build.NumberSolsavanPos(0xd, 0x6);
            }

            if (qNumber.In("227", "231", "231", "242", "248", "262", "267"))
            {
                return SolsavanAttributeInfo.Build.NumberSolsavanPos(0x0, 0x1, 0x3, 0x5, 0x4);
            }

            if (qNumber.In("253", "275"))
            {
                return SolsavanAttributeInfo.Build.NumberSolsavanPos(0x6, 0xe);
            }

            if (qNumber == "255")
            {
                return SolsavanAttributeInfo.Build.NumberSolsavanPos(0x6);
            }

            if (qNumber == "278")
            {
                return SolsavanAttributeInfo.Build.NumberSolsavanPos(0x0, 0xe);
            }

            return null;
        };

        /// <summary>
        /// Explanation of question 291; PrepareVo cuts a piece of it into every row.
        /// </summary>
        private string explaination;
        /// <summary>
        /// Comment of question 291; a piece of it is cut into every row.
        /// </summary>
        private string comment;

        /// <summary>
        /// Конструктор класса, выполняющий преобразование
        /// </summary>
        internal R1_7(XElement usingData, Writer writer, AXsd xsdService)
            : base(usingData, writer, xsdService)
        {
            this.vo32 = xsdService.GetAttrsEndsWithName("Вопросво32_ПодраздВалидПодразделение").Where(x => x.Name != "ПорНом").ToList();
            this.docAttrs = xsdService.GetAttrsEndsWithName("Документ").Where(x => x.Name != "ПорНом").ToList();
            this.partService = new PartService(writer);
            // Ids 222 and 290 bound the common part, so question 291 falls outside it and is
            // written by WriteQ291; each array holds six question numbers.
            this.commonPart1Writer = new CommonPart1Writer(
                idRange: new Tuple<int, int>(222, 290),
                xsdService: xsdService,
                writer: writer,
                qVoNSFrom: new[] { "233", "243", "256", "263", "270", "283" },
                doNSFrom: new[] { "235", "245", "258", "265", "272", "289" });
        }

        /// <summary>
        ///  Заполнение частей 1 и 2 выходной формы для выбранного вопроса
        /// </summary>
        internal override void WriteForm(string formName)
        {
            this.Writer.WriteForm(this.UsedData, formName, () =>
            {
                this.commonPart1Writer.Write(this.UsedData, voInfo, false);
                // FirstOrDefault returns null when no question has NВопроса "291", and WriteQ291
                // then writes nothing.
                this.WriteQ291(this.UsedData.Elements().FirstOrDefault(x => x.GetAttrValue("NВопроса") == "291"));
            });
        }

        private void WriteQ291(XElement question)
        {
            if (question != null)
            {
                this.explaination = question.Element(ConverterReverse.Ns + "Пояснение")?.GetAttrValue("Пояснение") ?? string.Empty;
                this.comment = question.Element(ConverterReverse.Ns + "ДопКоммент")?.GetAttrValue("ПояснКОтвету") ?? string.Empty;

                // First child of the first element whose local name starts with "во"; it fills the
                // main row's 15 "во" cells.
                XElement voDepFirst = question.Elements().Where(x => x.Name.LocalName.StartsWith("во")).FirstOrDefault()?.Elements().FirstOrDefault();
                // First Документ child, or null; its 6 values go on the main row.
                XElement docFirst = question.Elements().Where(x => x.Name.LocalName == "Документ").FirstOrDefault();

                // Вывод первой строки
                this.Writer.WriteLineData(
                    new[] { "291", question.GetAttrValue("Ответ"), Voc.answers[question.GetAttrValue("Ответ")], question.GetAttrValueLeft("КомментДругое", 254) },
                    this.PrepareVo(voDepFirst.GetAttrValuesLeft(this.vo32, 15, SolsavanAttributeInfo.Build.NumberSolsavanPos(0x8, 0xa), 254)),
                    new[] { StringCutter.Cut(ref this.comment) },
                    docFirst.GetAttrValues(this.docAttrs, 6, (SolsavanAttributeInfo)null),
                    new[] { "О", "1", "70", string.Empty });

                // Разноска полей в несколько строк
                var blocks = this.blockCreator.ConcatAndFillBlocks(
                    this.blockCreator.CreateBlock(
                        question.Elements().Where(x => x.Name.LocalName.StartsWith("во")).FirstOrDefault(),
                        new BlockCreationInfo(this.vo32, 15, SolsavanAttributeInfo.Build.NumberSolsavanPos(0x8, 0xa)),
                        x => x == "Дата"),
                    this.blockCreator.CreateBlock(
                        question,
                        new BlockCreationInfo(this.docAttrs, 6),
                        x => x == "Документ"));

                // blocks[0] comes from the "во" element with the test for "Дата", and blocks[1]
                // from the question with the test for "Документ". The loop runs over blocks[0],
                // reads blocks[1] at the same index, and writes nothing when there are no blocks.
                for (int k = 0; blocks.Count > 0 && k < blocks[0].Count; k++)
                {
                    // The question number plus 3 empty cells fill the same 4 columns as the main
                    // row's question cells, keeping the "во" cells, comment piece and document
                    // cells aligned.
                    this.partService.Writer.WriteLineData(
                        new[] { "291" },
                        new string[3],
                        this.PrepareVo(blocks[0][k]),
                        new[] { StringCutter.Cut(ref this.comment) },
                        blocks[1][k],
                        new[] { "Д", "1", "0", "70" });
                }

                // Remaining text goes on with question 291 and row 70, the same number as in the
                // marker groups above.
                this.partService.WriteCuttedSubstringsIfNeed(
                    ref this.explaination,
                    ref this.comment,
                    new InsertingBlockInfo("291", 70, 15, 2),
                    false);
            }
        }

        /// <summary>
        /// Changes the given array in place and returns it, so it needs at least 13 cells, which
        /// the 15 values read with vo32 provide. For example, if cell 8 holds a key of
        /// Voc.vo19Department, cell 9 receives its entry and cell 12 the next explanation piece,
        /// replacing whatever they held.
        /// </summary>
        private string[] PrepareVo(string[] solsavanData)
        {
            solsavanData[9] = Voc.vo19Department.GetValue(solsavanData[8]);
            solsavanData[12] = StringCutter.Cut(ref this.explaination);
            return solsavanData;
        }
    }
}
