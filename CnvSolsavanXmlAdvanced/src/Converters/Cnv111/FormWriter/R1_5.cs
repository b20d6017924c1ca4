/*
 * Writes form rows for the source questions numbered 137 and 138. WriteForm stores each question's
 * explanation, comment, number and first Документ element in instance fields, then sends the
 * question to WriteQ137 or WriteQ138. Each question writes one main row tagged "О" and
 * continuation rows tagged "Д", all carrying the same rowNumber group. Explanation and comment
 * text is passed by ref to StringCutter.Cut on each row, so what is left carries over between rows
 * and into PartService.WriteCuttedSubstringsIfNeed. For question 138, BlockCreator spreads
 * department functions and documents across the continuation rows.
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
    /// Выходной документ годовой разговор о рисках и внутреннем контроле
    /// </summary>
    internal sealed class R1_5 : FormWriterBase
    {
        private readonly PartService partService;
        private readonly FunctionPreparator functionPreparator = new FunctionPreparator();
        private readonly BlockCreator blockCreator = new BlockCreator();
        private readonly List<AttributeInfo> docAttrs;
        private readonly List<AttributeInfo> funcAttrs;
        /// <summary>
        /// Per-question state set by WriteForm before WriteQ137 or WriteQ138 runs; those methods
        /// read it and shorten the two text fields.
        /// </summary>
        private string explaination;
        private string comment;
        private string qNumber;
        private XElement firstDoc;
        /// <summary>
        /// Group number for the current question, starting at 1; if 137 and 138 both appear in that
        /// order, their rows carry 1 and 2.
        /// </summary>
        private int rowNumber = 1;

        /// <summary>
        /// Конструктор класса, выполняющий преобразование
        /// </summary>
        internal R1_5(XElement usingData, Writer writer, AXsd xsdService)
            : base(usingData, writer, xsdService)
        {
            // Document and function attribute lists come from the schema service, with ПорНом
            // removed from each.
            this.docAttrs = xsdService.GetAttrsEndsWithName("Документ").Where(x => x.Name != "ПорНом").ToList();
            this.partService = new PartService(writer);
            this.funcAttrs = xsdService.GetAttrsEndsWithName("во31_ПодраздИнфПодразделениеФункция").Where(x => x.Name != "ПорНом").ToList();
        }

        /// <summary>
        ///  Заполнение частей 1 и 2 выходной формы для выбранного вопроса
        /// </summary>
        internal override void WriteForm(string formName)
        {
            // Only children whose NВопроса converts to 137 or 138 are handled; Convert.ToInt32
            // throws on non-numeric text.
            this.Writer.WriteForm(this.UsedData, formName, () =>
            {
                // Цикл по общим вопросам, если вопрос имеет id: 137 или 138
                foreach (var question in this.UsedData.Elements().Where(x => Convert.ToInt32(x.GetAttrValue("NВопроса")) >= 137 && Convert.ToInt32(x.GetAttrValue("NВопроса")) <= 138))
                {
                    // A missing Пояснение or ДопКоммент element gives an empty string, so later
                    // cutting and flushing get empty text.
                    this.explaination = question.Element(ConverterReverse.Ns + "Пояснение")?.GetAttrValue("Пояснение") ?? string.Empty;
                    this.comment = question.Element(ConverterReverse.Ns + "ДопКоммент")?.GetAttrValue("ПояснКОтвету") ?? string.Empty;
                    this.qNumber = question.GetAttrValue("NВопроса");
                    // The first document goes on the main row; any later ones go on continuation
                    // rows.
                    this.firstDoc = question.Elements().Where(x => x.Name.LocalName == "Документ").FirstOrDefault();

                    // The filter above admits only 137 and 138, so the else branch handles 138.
                    if (this.qNumber == "137")
                    {
                        this.WriteQ137(question);
                    }
                    else
                    {
                        this.WriteQ138(question);
                    }

                    // Incremented after the question's rows and flush, so every row of one
                    // question shares the value.
                    this.rowNumber++;
                }
            });
        }

        private void WriteQ137(XElement question)
        {
            // The main row has 4 + 8 = 12 leading cells, which lines up with the continuation
            // rows' 1 + 11. It holds a chunk of the comment and six document attributes cut to 254
            // characters, then "О", "1" and the group number.
            this.Writer.WriteLineData(
                new[] { this.qNumber, question.GetAttrValue("Ответ"), Voc.answers[question.GetAttrValue("Ответ")], question.GetAttrValueLeft("КомментДругое", 254) },
                new string[8],
                new[] { StringCutter.Cut(ref this.comment) },
                this.firstDoc.GetAttrValuesLeft(this.docAttrs, 6, null, 254),
                new[] { "О", "1", $"{this.rowNumber}", string.Empty });
            // Skip(1) leaves out the document already written on the main row. Each extra document
            // gets a chunk of the explanation, "Д", "1", "0" and the group number in the last
            // cell.
            foreach (var doc in question.Elements().Where(x => x.Name.LocalName == "Документ").Skip(1))
            {
                this.Writer.WriteLineData(
                    new[] { this.qNumber },
                    new string[11],
                    new[] { StringCutter.Cut(ref this.explaination) },
                    doc.GetAttrValuesLeft(this.docAttrs, 6, null, 254),
                    new[] { "Д", "1", "0", $"{this.rowNumber}" });
            }

            // Writes out any explanation or comment text still left after the rows above.
            this.partService.WriteCuttedSubstringsIfNeed(
                ref this.explaination,
                ref this.comment,
                new InsertingBlockInfo(this.qNumber, this.rowNumber, 9, 1),
                false);
        }

        private void WriteQ138(XElement question)
        {
            // Takes the first child of the first element whose name starts with "во"; the result
            // is null when there is none.
            var firstVoDep = question.Elements().Where(x => x.Name.LocalName.StartsWith("во")).FirstOrDefault()?.Elements().FirstOrDefault();

            // Вывод первой строки
            var voFirst = firstVoDep?.Elements().FirstOrDefault();
            // The leading cells are 4 + 3 = 7, with three empty cells when there is no department.
            // These are followed by five prepared function attributes, a chunk of the comment and
            // six document attributes.
            this.Writer.WriteLineData(
                new[] { this.qNumber, question.GetAttrValue("Ответ"), Voc.answers[question.GetAttrValue("Ответ")], question.GetAttrValueLeft("КомментДругое", 254) },
                firstVoDep == null ? new string[3] : this.GetDepartmentInfo(firstVoDep),
                this.functionPreparator.Prepare(voFirst.GetAttrValues(this.funcAttrs, 5, SolsavanAttributeInfo.Build.NumberSolsavanPos(0x0, 0x4))),
                new[] { StringCutter.Cut(ref this.comment) },
                this.firstDoc.GetAttrValues(this.docAttrs, 6, (SolsavanAttributeInfo)null),
                new[] { "О", "1", $"{this.rowNumber}", string.Empty });

            // Разноска полей в несколько строк
            var blocks = this.blockCreator.ConcatAndFillBlocks(
                this.blockCreator.CreateBlock(
                    firstVoDep,
                    new BlockCreationInfo(this.funcAttrs, 5, SolsavanAttributeInfo.Build.NumberSolsavanPos(0x0, 0x4)),
                    x => x == "Функция"),
                this.blockCreator.CreateBlock(
                    question,
                    new BlockCreationInfo(this.docAttrs, 6),
                    x => x == "Документ"));

            // The number of continuation rows comes from the first block (functions). Each row
            // pairs a function entry with the document entry at the same index in the second
            // block.
            for (int j = 0; (blocks.Count > 0) && (j < blocks[0].Count); j++)
            {
                // The leading cells are 1 + 6 = 7, matching the main row's question, answer and
                // department columns.
                this.Writer.WriteLineData(
                    new[] { this.qNumber },
                    new string[6],
                    this.functionPreparator.Prepare(blocks[0][j]),
                    new[] { StringCutter.Cut(ref this.comment) },
                    blocks[1][j],
                    new[] { "Д", "1", "0", $"{this.rowNumber}" });
            }

            // Flushes any comment or explanation text that the rows did not use.
            this.partService.WriteCuttedSubstringsIfNeed(
                ref this.explaination,
                ref this.comment,
                new InsertingBlockInfo(this.qNumber, this.rowNumber, 9, 1),
                false);
        }

        /// <summary>
        /// A non-empty НаимПодр gives code "ИН" with the name. An empty or missing name falls
        /// through to code "ВА" with an empty name cell.
        /// </summary>
        private string[] GetDepartmentInfo(XElement voDepFirst)
        {
            // Подразделение
            string dep = voDepFirst.GetAttrValueLeft("НаимПодр", 254);
            if (!string.IsNullOrEmpty(dep))
            {
                return new[] { "ИН", "иное подразделение", dep };
            }

            // Служба внутреннего аудита
            return new[] { "ВА", "служба внутреннего аудита", string.Empty };
        }
    }
}
