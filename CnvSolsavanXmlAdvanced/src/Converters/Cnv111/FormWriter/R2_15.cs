/*
 * Writes a risk form as flat rows through Writer.WriteForm, in this order: a title row, the
 * aggregate row 1.1, two blocks of significant risks, then the credit and interest-rate risk
 * section. The two risk blocks are driven by Voc.significantRiskInfo1 and Voc.significatRiskInfo2.
 * Every data row ends with a four-value marker. For each row, HeadAndTail hands its documents to
 * an "О" writer, which carries the caption and its own row index, and to a "Д" writer, which puts
 * 0 and that index in the last two slots. Document columns come from docAttrs, and file names come
 * from GetFileName, which matches documents by technical number in ConverterReverse.Data.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using CnvSolsavanXmlAdvanced.CommonData;
using CnvSolsavanXmlAdvanced.CommonReverseConverter;
using CnvSolsavanXmlAdvanced.Converters.Cnv111.Data;
using CnvSolsavanXmlAdvanced.Extensions;
using CnvSolsavanXmlAdvanced.Services;
using CnvSolsavanXmlAdvanced.Services.IOService;
using CnvSolsavanXmlAdvanced.Services.XsdService;

namespace CnvSolsavanXmlAdvanced.Converters.Cnv111.FormWriter
{
    internal sealed class R2_15 : FormWriterBase
    {
        /// <summary>
        /// Schema attributes of a nomenclature document, minus ПорНом; every data row in this form
        /// uses this one column set when it calls GetAttrValues.
        /// </summary>
        private readonly List<AttributeInfo> docAttrs;

        internal R2_15(XElement usingData, Writer writer, AXsd xsdService) : base(usingData, writer, xsdService)
        {
            this.docAttrs = this.XsdService.GetAttrsEndsWithName("2_15ИнфНоменклатурДокумент").Where(x => x.Name != "ПорНом").ToList();
        }

        internal override void WriteForm(string formName)
        {
            this.Writer.WriteForm(this.UsedData, formName, () =>
            {
                // Title row: two leading cells, 11 empty cells, then the marker for group 1, index
                // 1.
                this.Writer.WriteLineData(
                    new[] { "Отчет о значимых рисках", "1" },
                    new string[11],
                    new[] { "О", "1", "1", string.Empty });

                // Only the ИнфНоменклатур whose НомСтроки is exactly "1.1" feeds the aggregate
                // row; all other ИнфНоменклатур elements are picked up later by
                // WriteCreditPercentRisk.
                var riskResult = this.UsedData.Elements().FirstOrDefault(x => x.Name.LocalName == "ИнфНоменклатур" && x.GetAttrValue("НомСтроки") == "1.1");
                // An element that exists but has no child documents is handled like a missing one,
                // so it gets the placeholder row.
                if (riskResult != null && riskResult.Elements().Count() != 0)
                {
                    // The "О" writer puts the caption on its row with marker index 2; the "Д"
                    // writer repeats only the row number and file name, with 0 and parent index 2.
                    riskResult.Elements().HeadAndTail(x =>
                    {
                        this.Writer.WriteLineData(
                            new[] { string.Empty, "1.1", string.Empty, string.Empty, "агрегированный объем значимых рисков, принятых банком с универсальной лицензией", string.Empty, this.GetFileName(x) },
                            x.GetAttrValues(this.docAttrs),
                            new[] { "О", "1", "2", string.Empty });
                    }, x =>
                    {
                        this.Writer.WriteLineData(
                            new[] { string.Empty, "1.1", string.Empty, string.Empty, string.Empty, string.Empty, this.GetFileName(x) },
                            x.GetAttrValues(this.docAttrs),
                            new[] { "Д", "1", "0", "2" });
                    });
                }
                else
                {
                    // Placeholder with the caption and eight empty cells instead of document
                    // columns, so row 1.1 is written even without documents.
                    this.Writer.WriteLineData(
                        new[] { string.Empty, "1.1", string.Empty, string.Empty, "агрегированный объем значимых рисков, принятых банком с универсальной лицензией" },
                        new string[8],
                        new[] { "О", "1", "2", string.Empty });
                }

                // Block 1 and block 2 run the same method; their vocabulary keys decide which row
                // numbers each block lists.
                this.WriteSignificantRisk(Voc.significantRiskInfo1, 1);
                this.WriteSignificantRisk(Voc.significatRiskInfo2, 2);
                this.WriteCreditPercentRisk();
            });
        }

        /// <summary>
        /// Writes one group for each ЗначРиск that has a child whose НомСтроки starts with
        /// blockNumber. Each group is a header row numbered by significantRiskCount, one row per
        /// vocabulary key, then the rows beyond the vocabulary. The marker group is blockNumber +
        /// 1, so block 1 writes group 2 and block 2 writes group 3.
        /// </summary>
        private void WriteSignificantRisk(DictionaryWithDefault<string, string> vocRisk, int blockNumber)
        {
            var significantRiskCount = 1;
            foreach (var significantRisk in this.UsedData.Elements().Where(x => x.Name.LocalName == "ЗначРиск" && x.Elements().Any(y => y.GetAttrValue("НомСтроки").StartsWith(blockNumber.ToString()))))
            {
                // Indices within one risk restart at 2 for every risk, because the header row
                // takes index 1.
                var rowInRiskNumber = 2;
                // Header row: column two is "2" only in block 2, the name comes from GetRiskName,
                // and the marker starts with "П" plus the block number.
                this.Writer.WriteLineData(
                    new[] { Voc.riskDescr[blockNumber], blockNumber == 2 ? "2" : string.Empty, significantRiskCount.ToString(), this.GetRiskName(significantRisk.GetAttrValue("КодРиска")) },
                    new string[9],
                    new[] { "П" + blockNumber.ToString(), (blockNumber + 1).ToString(), "1", string.Empty });
                // Keys are walked in vocabulary order, not document order. rowInRiskNumber
                // advances once per key even when no matching ИнфЗначРиск exists, so each index
                // stays tied to its vocabulary position.
                foreach (var rowNumber in vocRisk.Keys)
                {
                    // Descendants reaches the documents below this risk; they are kept only when
                    // their parent is an ИнфЗначРиск with this row number.
                    significantRisk.Descendants().Where(x => x.Parent.Name.LocalName == "ИнфЗначРиск" && x.Parent.GetAttrValue("НомСтроки") == rowNumber).HeadAndTail(x =>
                    {
                        this.Writer.WriteLineData(
                            new[] { string.Empty, rowNumber, string.Empty, string.Empty, vocRisk[rowNumber], string.Empty, this.GetFileName(x) },
                            x.GetAttrValues(this.docAttrs),
                            new[] { "О", (blockNumber + 1).ToString(), rowInRiskNumber.ToString(), string.Empty });
                    }, x =>
                    {
                        this.Writer.WriteLineData(
                            new[] { string.Empty, rowNumber, string.Empty, string.Empty, string.Empty, string.Empty, this.GetFileName(x) },
                            x.GetAttrValues(this.docAttrs),
                            new[] { "Д", (blockNumber + 1).ToString(), "0", rowInRiskNumber.ToString() });
                    });
                    rowInRiskNumber++;
                }

                // Rows beyond the vocabulary: same block prefix, and a second number part larger
                // than that of the last key. For a last key of "1.9", "1.10" qualifies since 10 >
                // 9 numerically. Every НомСтроки with that prefix needs a dot followed by an
                // integer, otherwise Split or Convert.ToInt32 throws.
                var in3_10 = significantRisk.Elements().Where(x => x.GetAttrValue("НомСтроки").StartsWith(blockNumber.ToString()) && System.Convert.ToInt32(x.GetAttrValue("НомСтроки").Split('.')[1]) > System.Convert.ToInt32(vocRisk.Keys.Last().Split('.')[1]));
                // With no extra rows, a single 17-cell line is written: four empty cells, the
                // vocabulary DefaultValue, eight empty cells and a marker with the current
                // rowInRiskNumber.
                if (in3_10.Count() == 0)
                {
                    this.Writer.WriteLineData(new[] { string.Empty, string.Empty, string.Empty, string.Empty,
                        vocRisk.DefaultValue, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty,
                        "О" + blockNumber.ToString(), (blockNumber + 1).ToString(), rowInRiskNumber.ToString(), string.Empty });
                }
                else
                {
                    // Each extra row shows its own НомСтроки and its НаимИнИнф text, and its first
                    // child supplies the file name and document columns. All extra rows share one
                    // rowInRiskNumber, marked "О" or "Д" plus the block number.
                    in3_10.HeadAndTail(x =>
                    {
                        this.Writer.WriteLineData(
                            new[] { string.Empty, x.GetAttrValue("НомСтроки"), string.Empty, string.Empty, vocRisk.DefaultValue, x.GetAttrValue("НаимИнИнф"), this.GetFileName(x.Elements().FirstOrDefault()) },
                            x.Elements().FirstOrDefault().GetAttrValues(this.docAttrs),
                            new[] { "О" + blockNumber.ToString(), (blockNumber + 1).ToString(), rowInRiskNumber.ToString(), string.Empty });
                    }, x =>
                    {
                        this.Writer.WriteLineData(
                            new[] { string.Empty, x.GetAttrValue("НомСтроки"), string.Empty, string.Empty, vocRisk.DefaultValue, x.GetAttrValue("НаимИнИнф"), this.GetFileName(x.Elements().FirstOrDefault()) },
                            x.Elements().FirstOrDefault().GetAttrValues(this.docAttrs),
                            new[] { "Д" + blockNumber.ToString(), (blockNumber + 1).ToString(), "0", rowInRiskNumber.ToString() });
                    });
                }

                // Counts risks within the current block only; the next call starts again at 1.
                significantRiskCount++;
            }
        }

        /// <summary>
        /// Looks up the code in Voc.risks first and falls back to Cnv111_Reverse.otherRisk for
        /// codes not listed there.
        /// </summary>
        private string GetRiskName(string riskCode)
        {
            return Voc.risks.ContainsKey(riskCode) ? Voc.risks[riskCode] : Cnv111_Reverse.otherRisk.GetValue(riskCode);
        }

        /// <summary>
        /// Writes group 4, one section per key of Voc.creditProcentRisk, and only when some
        /// ИнфНоменклатур other than row 1.1 exists. One counter numbers headers, vocabulary rows
        /// and extra rows in sequence. With two row keys, the header takes 1, the rows 2 and 3, the
        /// extra rows 4, and the next header 5.
        /// </summary>
        private void WriteCreditPercentRisk()
        {
            var creditRiskNumber = 1;
            if (this.UsedData.Elements().Any(x => x.Name.LocalName == "ИнфНоменклатур" && x.GetAttrValue("НомСтроки") != "1.1"))
            {
                foreach (var riskNumber in Voc.creditProcentRisk.Keys)
                {
                    // The post-increment puts the current number in the header and advances it, so
                    // the first vocabulary row gets the next number.
                    this.Writer.WriteLineData(
                        new[] { Voc.riskDescr[riskNumber], riskNumber.ToString() },
                        new string[11],
                        new[] { "О", "4", creditRiskNumber++.ToString(), string.Empty });
                    foreach (var rowNumber in Voc.creditProcentRisk[riskNumber].Keys)
                    {
                        // Documents are searched across all of UsedData and matched by the row
                        // number of their parent ИнфНоменклатур.
                        this.UsedData.Descendants().Where(x => x.Parent.Name.LocalName == "ИнфНоменклатур" && x.Parent.GetAttrValue("НомСтроки") == rowNumber).HeadAndTail(x =>
                        {
                            this.Writer.WriteLineData(
                                new[]
                                {
                                    string.Empty,
                                    rowNumber,
                                    string.Empty,
                                    string.Empty,
                                    Voc.creditProcentRisk[riskNumber][rowNumber],
                                    string.Empty,
                                    this.GetFileName(x)
                                },
                                x.GetAttrValues(this.docAttrs),
                                new[] { "О", "4", creditRiskNumber.ToString(), string.Empty });
                        }, x =>
                        {
                            this.Writer.WriteLineData(
                                new[] { string.Empty, rowNumber, string.Empty, string.Empty, string.Empty, string.Empty, this.GetFileName(x) },
                                x.GetAttrValues(this.docAttrs),
                                new[] { "Д", "4", "0", creditRiskNumber.ToString() });
                        });
                        // Advances once per key whether or not any documents were found.
                        creditRiskNumber++;
                    }

                    // Same rule as in WriteSignificantRisk: the risk-number prefix, and a second
                    // number part larger than that of this section's last key.
                    var in3_10 = this.UsedData.Elements().Where(x => x.Name.LocalName == "ИнфНоменклатур" && x.GetAttrValue("НомСтроки").StartsWith(riskNumber.ToString())
                        && System.Convert.ToInt32(x.GetAttrValue("НомСтроки").Split('.')[1]) > System.Convert.ToInt32(Voc.creditProcentRisk[riskNumber].Keys.Last().Split('.')[1]));
                    if (in3_10.Count() == 0)
                    {
                        this.Writer.WriteLineData(new[]
                        {
                            string.Empty,
                            string.Empty,
                            string.Empty,
                            string.Empty,
                            Voc.creditProcentRisk[riskNumber].DefaultValue,
                            string.Empty,
                            string.Empty,
                            string.Empty,
                            string.Empty,
                            string.Empty,
                            string.Empty,
                            string.Empty,
                            string.Empty,
                            "О" + riskNumber.ToString(),
                            "4",
                            creditRiskNumber.ToString(),
                            string.Empty
                        });
                    }
                    else
                    {
                        in3_10.HeadAndTail(x =>
                        {
                            this.Writer.WriteLineData(
                                new[]
                                {
                                    string.Empty,
                                    x.GetAttrValue("НомСтроки"),
                                    string.Empty,
                                    string.Empty,
                                    Voc.creditProcentRisk[riskNumber].DefaultValue,
                                    x.GetAttrValue("НаимИнИнф"),
                                    this.GetFileName(x.Elements().FirstOrDefault())
                                },
                                x.Elements().FirstOrDefault().GetAttrValues(this.docAttrs),
                                new[] { "О" + riskNumber.ToString(), "4", creditRiskNumber.ToString(), string.Empty });
                        }, x =>
                        {
                            this.Writer.WriteLineData(
                                new[]
                                {
                                    string.Empty,
                                    x.GetAttrValue("НомСтроки"),
                                    string.Empty,
                                    string.Empty,
                                    Voc.creditProcentRisk[riskNumber].DefaultValue,
                                    x.GetAttrValue("НаимИнИнф"),
                                    this.GetFileName(x.Elements().FirstOrDefault())
                                },
                                x.Elements().FirstOrDefault().GetAttrValues(this.docAttrs),
                                new[] { "Д" + riskNumber.ToString(), "4", "0", creditRiskNumber.ToString() });
                        });
                    }

                    // Takes one number for the extra-rows slot, so the next section header follows
                    // it.
                    creditRiskNumber++;
                }
            }
        }

        /// <summary>
        /// Finds the ИдентДок entry whose NТехнДок equals the document's ТехНомер and returns its
        /// ИмяФайлаДок, trimmed.
        /// </summary>
        private string GetFileName(XElement document)
        {
            return ConverterReverse.Data.Element(ConverterReverse.Ns + "ИдентДок").Elements()
                .FirstOrDefault(y => y.GetAttrValue("NТехнДок") == document.GetAttrValue("ТехНомер")).GetAttrValue("ИмяФайлаДок").Trim();
        }
    }
}
