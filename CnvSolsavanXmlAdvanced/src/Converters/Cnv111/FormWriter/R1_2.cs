/*
 * Writes the form rows for questions 31 to 59 of the source XML, one main row per question
 * followed by continuation rows. WriteForm gives InnerLoop to Writer as a callback. InnerLoop
 * walks the questions and resets the shared per-question state: number, explanation, comment and
 * first document. It then sends each question to a question-specific writer, to VoService, or to a
 * generic row built from the question's "во" child. The explanation and comment strings are passed
 * by ref so every helper cuts chunks from the same text, and PartService writes whatever is left
 * after each question.
 */
using CnvSolsavanXmlAdvanced.CommonData;
using CnvSolsavanXmlAdvanced.CommonReverseConverter;
using CnvSolsavanXmlAdvanced.Converters.Cnv111.Data;
using CnvSolsavanXmlAdvanced.Services.IOService;
using CnvSolsavanXmlAdvanced.Services.XsdService;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using CnvSolsavanXmlAdvanced.Extensions;
using CnvSolsavanXmlAdvanced.Converters.Cnv111.FormWriter.Part1;
using CnvSolsavanXmlAdvanced.Converters.Cnv111.FormWriter.Common;
using CnvSolsavanXmlAdvanced.Services.SolsavanService;


namespace CnvSolsavanXmlAdvanced.Converters.Cnv111.FormWriter
{
    sealed class R1_2 : FormWriterBase
    {
        /// <summary>
        /// Attributes of "Документ" elements without the ordinal "ПорНом". They fill the six
        /// document columns at the end of every row and are also handed to VoService.
        /// </summary>
        private readonly List<AttributeInfo> docAttrs;
        
        /// <summary>
        /// Attribute lists read from the XSD by type-name suffix. vo25Attrs drops two flag
        /// attributes, while the others drop "ПорНом".
        /// </summary>
        private readonly List<AttributeInfo> vo25Attrs;
        private readonly List<AttributeInfo> vo27OrgAttrs;
        private readonly List<AttributeInfo> vo25CuratorAttrs;
        private readonly List<AttributeInfo> vo25funcAttrs;
        private readonly List<AttributeInfo> vo27funcAttrs;

        /// <summary>
        /// Set in the generic branch of InnerLoop only when the question has "во" content;
        /// otherwise it keeps the list from an earlier question.
        /// </summary>
        private List<AttributeInfo> voAttrs;

        /// <summary>
        /// Current question number, read by VoInfo and written as the first column of each row.
        /// </summary>
        private string qNumber;
        /// <summary>
        /// Text still to be written. Each StringCutter.Cut(ref ...) call takes the next chunk, so
        /// these must be reset per question before any writer runs.
        /// </summary>
        private string explaination;
        private string comment;

        private readonly PartService partService;
        /// <summary>
        /// First "Документ" child of the current question, or null. Its attributes go into the main
        /// row, and later documents get continuation rows.
        /// </summary>
        private XElement firstDoc;
        private readonly VoService voService;

        private readonly BlockCreator blockCreator = new BlockCreator();
        private readonly FunctionPreparator functionPreparator = new FunctionPreparator();

        /// <summary>
        /// Starts at 1 and grows once per question. Every main ("О") and continuation ("Д") row of
        /// a question carries the same value.
        /// </summary>
        private int rowNumber = 1;

        /// <summary>
        /// docAttrs is built before VoService because the service receives that list.
        /// </summary>
        internal R1_2(XElement usingData, Writer writer, AXsd xsdService)
            : base(usingData, writer, xsdService)
        {
            docAttrs = XsdService.GetAttrsEndsWithName("Документ").Where(x => x.Name != "ПорНом").ToList();
            partService = new PartService(writer);
            voService = new VoService(partService, xsdService, docAttrs);
            vo25Attrs = XsdService.GetAttrsEndsWithName("во25_ФИОСлУпрРиск").Where(x => x.Name != "ПризДатыНазн" && x.Name != "ПризДатыУв").ToList();
            vo25CuratorAttrs = XsdService.GetAttrsEndsWithName("во25_ФИОСлУпрРискКуратор").Where(x => x.Name != "ПорНом").ToList();
            vo25funcAttrs = XsdService.GetAttrsEndsWithName("во25_ФИОСлУпрРискКураторФункция").Where(x => x.Name != "ПорНом").ToList();
            vo27funcAttrs = XsdService.GetAttrsEndsWithName("во27_ОргУпрРискОрганизацияФункция").Where(x => x.Name != "ПорНом").ToList();
            vo27OrgAttrs = XsdService.GetAttrsEndsWithName("во27_ОргУпрРискОрганизация").Where(x => x.Name != "ПорНом").ToList();
        }

        /// <summary>
        /// Writer drives the output and calls InnerLoop to supply the rows.
        /// </summary>
        internal override void WriteForm(string formName)
        {
            Writer.WriteForm(UsedData, formName, InnerLoop);
        }

        /// <summary>
        /// Chooses the positional layout applied to "во" attributes by question number, or null for
        /// any other question. Question 32 matches the first branch, so the later In("32", "42")
        /// branch takes effect only for 42.
        /// </summary>
        private SolsavanAttributeInfo VoInfo
        {
            get
            {
                if (qNumber == "32")
                {
                    return SolsavanAttributeInfo.Build.NumberSolsavanPos(0, 1, 2, 5, 4);
                }
                else if (qNumber == "37" || qNumber == "38")
                {
                    return SolsavanAttributeInfo.Build.NumberSolsavanPos(6, 13);
                }
                else if (qNumber == "39" || qNumber == "40")
                {
                    return SolsavanAttributeInfo.Build.Offset(6);
                }
                else if (qNumber.In("32", "42"))
                {
                    return SolsavanAttributeInfo.Build.NumberSolsavanPos(0, 1, 3, 5, 4);
                }
                else if (qNumber == "57")
                {
                    return SolsavanAttributeInfo.Build.NumberSolsavanPos(37);
                }
                else if (qNumber == "55")
                {
                    return SolsavanAttributeInfo.Build.NumberSolsavanPos(0, 1, 6, 7);
                }
                return null;
            }
        }

        /// <summary>
        /// Main row layout: 4 question fields, 14 blanks, the "во" element's own attributes, its
        /// first child (curator) attributes, then that child's first function as 5 columns. After
        /// that come 9 blanks, a comment chunk, 6 document columns and the marker "О", "1", row,
        /// "".
        /// </summary>
        private void WriteQ53(XElement question53)
        {
            var vos = question53.Elements().Where(x => x.Name.LocalName.StartsWith("во")).FirstOrDefault();
            var voContent = vos == null ? null : vos.Elements().FirstOrDefault();
            var orgContent = voContent == null ? null : voContent.Elements().FirstOrDefault();

            Writer.WriteLineData(
                new string[] { qNumber, question53.GetAttrValue("Ответ"), Data.Voc.answers[question53.GetAttrValue("Ответ")], question53.GetAttrValueLeft("КомментДругое", 254) },
                new string[14],
                vos.GetAttrValuesLeft(vo25Attrs, 0, null, 254),
                voContent.GetAttrValuesLeft(vo25CuratorAttrs, 0, null, 254),
                functionPreparator.Prepare(orgContent.GetAttrValuesLeft(vo25funcAttrs, 5, SolsavanAttributeInfo.Build.NumberSolsavanPos(0, 4), 254)),
                new string[9],
                new string[] { StringCutter.Cut(ref comment) },
                firstDoc.GetAttrValuesLeft(docAttrs, 6, null, 254),
                new string[] { "О", "1", rowNumber.ToString(), "" }
                );
            // Builds two column blocks: functions under the curator element and documents under
            // the question. strings[0] holds the function rows and strings[1] the document rows.
            // The loop indexes both with the same i, relying on ConcatAndFillBlocks to return
            // lists of equal length.
            var strings = blockCreator.ConcatAndFillBlocks(
                    blockCreator.CreateBlock(
                        voContent, 
                        new BlockCreationInfo(vo25funcAttrs, 5, SolsavanAttributeInfo.Build.NumberSolsavanPos(0, 4)), 
                        x => x == "Функция"),
                    blockCreator.CreateBlock(
                        question53, 
                        new BlockCreationInfo(docAttrs, 6), 
                        x => x == "Документ"));
            // Continuation rows: 1 + 27 blank columns puts the functions at column 28, the same
            // column as in the main layouts of 54 and 55. The marker is "Д", "1", "0", row.
            for(int i = 0; strings.Count > 0 && i < strings[0].Count; i++)
            {
                Writer.WriteLineData(
                    new string[] { qNumber },
                    new string[27],
                    functionPreparator.Prepare(strings[0][i]),
                    new string[9],
                    new string[] { StringCutter.Cut(ref comment) },
                    strings[1][i],
                    new string[] { "Д", "1", "0", rowNumber.ToString()}
                    );
            }
        }

        /// <summary>
        /// Unlike 53, the first child of "во" is read directly as the function element. An
        /// explanation chunk sits at column 16: 4 + 12 before it and 11 blanks after it, so
        /// functions again start at column 28.
        /// </summary>
        private void WriteQ54(XElement question54)
        {
            var vos = question54 == null ? null : question54.Elements().Where(x => x.Name.LocalName.StartsWith("во")).FirstOrDefault();
            var orgs = vos == null ? null : vos.Elements().FirstOrDefault();
            Writer.WriteLineData(
                new string[] { qNumber, question54.GetAttrValue("Ответ"), Data.Voc.answers[question54.GetAttrValue("Ответ")], question54.GetAttrValueLeft("КомментДругое", 254) },
                new string[12],
                new string[] { StringCutter.Cut(ref explaination) },
                new string[11],
                functionPreparator.Prepare(orgs.GetAttrValuesLeft(vo25funcAttrs, 5, SolsavanAttributeInfo.Build.NumberSolsavanPos(0, 4), 254)),
                new string[9],
                new string[] { StringCutter.Cut(ref comment) },
                firstDoc.GetAttrValuesLeft(docAttrs, 6, null, 254),
                new string[] { "О", "1", rowNumber.ToString(), "" });
            // Function rows come from the "во" element itself here, not from a nested curator.
            var strings = blockCreator.ConcatAndFillBlocks(
                    blockCreator.CreateBlock(vos, 
                        new BlockCreationInfo(vo25funcAttrs, 
                            5, 
                            SolsavanAttributeInfo.Build.NumberSolsavanPos(0, 4)),
                        x => x == "Функция"),
                    blockCreator.CreateBlock(
                        question54, 
                        new BlockCreationInfo(docAttrs, 6), 
                        x => x == "Документ")
                        );
            // Continuation layout 1 + 15 + 1 + 11 = 28 matches the main row, so explanation chunks
            // keep flowing in the same column.
            for (int i = 0; strings.Count > 0 && i < strings[0].Count; i++)
            {
                Writer.WriteLineData(
                    new string[] { qNumber },
                    new string[15],
                    new string[] { StringCutter.Cut(ref explaination) },
                    new string[11],
                    functionPreparator.Prepare(strings[0][i]),
                    new string[9],
                    new string[] { StringCutter.Cut(ref comment) },
                    strings[1][i],
                    new string[] { "Д", "1", "0", rowNumber.ToString() }
                    );
            }
        }

        /// <summary>
        /// Organization variant: "во" → first organization → its first function. The function goes
        /// at column 28 (4 + 24), followed by 8 organization columns remapped by
        /// PrepareOrganization and 1 blank. Those 9 columns line up with the 9 blanks of the
        /// continuation rows.
        /// </summary>
        private void WriteQ55(XElement question55)
        {
            var vos = question55.Elements().Where(x => x.Name.LocalName.StartsWith("во"))?.FirstOrDefault();
            var vosorgs = vos?.Elements().FirstOrDefault();
            var vosorgsFunc = vosorgs?.Elements().FirstOrDefault();
            Writer.WriteLineData(
                new string[] { qNumber, question55.GetAttrValue("Ответ"), Data.Voc.answers[question55.GetAttrValue("Ответ")], question55.GetAttrValueLeft("КомментДругое", 254) },
                new string[24],
                functionPreparator.Prepare(vosorgsFunc.GetAttrValuesLeft(vo27funcAttrs, 5, SolsavanAttributeInfo.Build.NumberSolsavanPos(0, 4), 254)),
                PrepareOrganization(vosorgs.GetAttrValuesLeft(vo27OrgAttrs, 8, SolsavanAttributeInfo.Build.NumberSolsavanPos(0, 1, 6, 7), 254)),
                new string[1],
                new string[] { StringCutter.Cut(ref comment) },
                firstDoc.GetAttrValuesLeft(docAttrs, 6, null, 254),
                new string[] { "О", "1", rowNumber.ToString(), "" }
                );
            // Function rows are taken from the organization element, document rows from the
            // question.
            var strings = blockCreator.ConcatAndFillBlocks(
                    blockCreator.CreateBlock(
                        vosorgs, 
                        new BlockCreationInfo(vo27funcAttrs, 
                            5, 
                            SolsavanAttributeInfo.Build.NumberSolsavanPos(0, 4)), 
                        x => x == "Функция"),
                    blockCreator.CreateBlock(
                        question55, 
                        new BlockCreationInfo(docAttrs, 6), 
                        x => x == "Документ"));
            for (int i = 0; strings.Count > 0 && i < strings[0].Count; i++)
            {
                Writer.WriteLineData(
                    new string[] { qNumber },
                    new string[27],
                    functionPreparator.Prepare(strings[0][i]),
                    new string[9],
                    new string[] { StringCutter.Cut(ref comment) },
                    strings[1][i],
                    new string[] { "Д", "1", "0", rowNumber.ToString() });
            }
        }

        /// <summary>
        /// The main row puts the "КоличРабот" value of the first child element at column 41 (4 +
        /// 37). Continuation rows use 1 + 41 blanks, so the comment column lines up at 42 in both.
        /// </summary>
        private void WriteQ57(XElement question57)
        {
            Writer.WriteLineData(
                new string[] { qNumber, question57.GetAttrValue("Ответ"), Data.Voc.answers[question57.GetAttrValue("Ответ")], question57.GetAttrValueLeft("КомментДругое", 254) },
                new string[37],
                new string[] { question57.Elements().FirstOrDefault().Attribute("КоличРабот").Value },
                new string[] { StringCutter.Cut(ref comment) },
                firstDoc.GetAttrValuesLeft(docAttrs, 6, null, 254),
                new string[] { "О", "1", rowNumber.ToString(), "" }
                );
            // Skip(1) leaves out the first document, which the main row already wrote through
            // firstDoc.
            foreach (var element in question57.Elements().Where(x => x.Name.LocalName == "Документ").Skip(1))
            {
                Writer.WriteLineData(
                    new string[] { qNumber },
                    new string[41],
                    new string[] { StringCutter.Cut(ref comment) },
                    element.GetAttrValuesLeft(docAttrs, 6, null, 254),
                    new string[] { "Д", "1", "0", rowNumber.ToString() });
            }
        }

        /// <summary>
        /// Reworks the organization columns in place using the code in slot 0 and the value in slot
        /// 1. Code "1" or an empty value leaves the array unchanged. For any other code slot 1 is
        /// cleared. With "2" the value is split, so "1234567890" gives "12345678" in slot 2 and
        /// "90" in slot 3. "3" moves the value to slot 4 and "5" to slot 5.
        /// </summary>
        private string[] PrepareOrganization(string[] defaultData)
        {
            var value = defaultData[1];
            if(!string.IsNullOrEmpty(value) && defaultData[0] != "1")
            {
                defaultData[1] = "";
                if(defaultData[0] == "2")
                {
                    defaultData[2] = value.Substring(0, 8);
                    defaultData[3] = value.Substring(8);
                }
                else if(defaultData[0] == "3")
                {
                    defaultData[4] = value;
                }
                else if(defaultData[0] == "5")
                {
                    defaultData[5] = value;
                }
            }
            return defaultData;
        }

        private void InnerLoop()
        {
            // Keeps questions numbered 31 to 59 inclusive. The number attribute is parsed with
            // Convert.ToInt32.
            foreach (var question in UsedData.Elements().Where(x => Convert.ToInt32(x.GetAttrValue("NВопроса")) > 30 && Convert.ToInt32(x.GetAttrValue("NВопроса")) <= 59))
            {
                // A missing element gives an empty string, so leftover text from the previous
                // question cannot carry over.
                explaination = question.Element(ConverterReverse.Ns + "Пояснение")?.GetAttrValue("Пояснение") ?? "";
                comment = question.Element(ConverterReverse.Ns + "ДопКоммент")?.GetAttrValue("ПояснКОтвету") ?? "";

                qNumber = question.GetAttrValue("NВопроса");
                // Computed before dispatch because every writer reads the shared firstDoc.
                firstDoc = question.Elements().Where(x => x.Name.LocalName == "Документ").FirstOrDefault();
                var vos = question.Elements().Where(x => x.Name.LocalName.StartsWith("во"))?.FirstOrDefault();
                var voContent = vos?.Elements().FirstOrDefault();
                // 46 and 35 go to WriteVo23 and 33 and 44 to WriteVo19, each with an inserting
                // block located by the last two numbers. Every other question not handled by a
                // WriteQ method gets the generic row.
                if (qNumber.In("46", "35"))
                {
                    voService.WriteVo23(question, firstDoc, voContent, ref comment, ref explaination, new InsertingBlockInfo(qNumber, rowNumber, 6, 26));
                }
                else if (qNumber == "57")
                {
                    WriteQ57(question);
                }
                else if (qNumber == "53")
                {
                    WriteQ53(question);
                }
                else if (qNumber == "54")
                {
                    WriteQ54(question);
                }
                else if (qNumber == "55")
                {
                    WriteQ55(question);
                }
                else if (qNumber.In("33", "44"))
                {
                    voService.WriteVo19(question, firstDoc, voContent, ref comment, new InsertingBlockInfo(qNumber, rowNumber, 6, 27));
                }
                else
                {
                    if (voContent != null)
                    {
                        // The XSD type is found by joining the parent's local name with the
                        // child's, for example parent "A" and child "B" look up a type ending in
                        // "AB".
                        voAttrs = XsdService.GetAttrsEndsWithName(voContent.Parent.Name.LocalName + voContent.Name.LocalName).Where(x => x.Name != "ПорНом").ToList();
                    }
                    // Generic main row: the "во" attributes fill 38 columns in the VoInfo layout,
                    // PartService adds an organization description and then an explanation chunk,
                    // followed by comment, documents and the "О" marker.
                    Writer.WriteLineData(
                        new string[] { qNumber, question.GetAttrValue("Ответ"), Data.Voc.answers[question.GetAttrValue("Ответ")], question.GetAttrValueLeft("КомментДругое", 254) },
                        partService.InsertExplain(ref explaination, partService.InsertOrgDesc(voContent.GetAttrValuesLeft(voAttrs, 38, VoInfo, 254))),
                        new string[] { StringCutter.Cut(ref comment) },
                        firstDoc.GetAttrValuesLeft(docAttrs, 6, null, 254),
                        new string[] { "О", "1", rowNumber.ToString(), "" }
                    );
                    // Writes continuation rows for this question with the block at column 38,
                    // using the same attributes, layout and shared text.
                    voService.WriteSubstrings(question, voAttrs, VoInfo, ref comment, ref explaination, new InsertingBlockInfo(qNumber, rowNumber, 38, 0));
                }
                // After any branch, writes the explanation and comment text still left as extra
                // rows for this question.
                partService.WriteCuttedSubstringsIfNeed(ref explaination, ref comment, new InsertingBlockInfo(qNumber, rowNumber, 15, 25));

                // Incremented only after all rows of the question, so its continuation rows share
                // its number.
                rowNumber++;
            }
        }

    }
}
