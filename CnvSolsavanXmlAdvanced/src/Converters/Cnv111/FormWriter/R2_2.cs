/*
 * Writes one form section with a main row for each child element of UsedData. The main row comes
 * from that element's first Функция, Периодичность and Документ, and continuation rows are built
 * from its function and document blocks. The field qNumber holds the current element's row number.
 * WriteForm sets it before calling WriteSubstrings, which reads it, so WriteSubstrings depends on
 * being called from that loop.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using CnvSolsavanXmlAdvanced.CommonData;
using CnvSolsavanXmlAdvanced.CommonReverseConverter;
using CnvSolsavanXmlAdvanced.Converters.Cnv111.Data;
using CnvSolsavanXmlAdvanced.Converters.Cnv111.FormWriter.Common;
using CnvSolsavanXmlAdvanced.Extensions;
using CnvSolsavanXmlAdvanced.Services.IOService;
using CnvSolsavanXmlAdvanced.Services.XsdService;

namespace CnvSolsavanXmlAdvanced.Converters.Cnv111.FormWriter
{
    internal sealed class R2_2 : FormWriterBase
    {
        private readonly List<AttributeInfo> funcAttrs;
        private readonly List<AttributeInfo> docAttrs;
        /// <summary>
        /// Row number of the element being written; state shared by WriteForm and WriteSubstrings.
        /// </summary>
        private string qNumber;

        private readonly BlockCreator blockCreator = new BlockCreator();
        private readonly FunctionPreparator functionPreparator = new FunctionPreparator();

        internal R2_2(XElement usingData, Writer writer, AXsd xsdService) : base(usingData, writer, xsdService)
        {
            this.funcAttrs = this.XsdService.GetAttrsEndsWithName("Подраздел2_2ОрганУправленияФункция").Where(x => x.Name != "ПорНом").ToList();
            this.docAttrs = this.XsdService.GetAttrsEndsWithName("Документ").Where(x => x.Name != "ПорНом").ToList();
        }

        internal override void WriteForm(string formName)
        {
            this.Writer.WriteForm(this.UsedData, formName, () =>
            {
                foreach (var department in this.UsedData.Elements())
                {
                    qNumber = department.GetAttrValue("НомСтроки");
                    var fun = department.Elements().FirstOrDefault(x => x.Name.LocalName == "Функция");
                    var periodicity = department.Elements().FirstOrDefault(x => x.Name.LocalName == "Периодичность");
                    var doc = department.Elements().Where(x => x.Name.LocalName == "Документ").FirstOrDefault();
                    // Main row: caption from Voc.orgupr by row number, prepared function columns,
                    // then the periodicity code, its text from Voc.periods and its decoding.
                    // Document columns and an "О" marker indexed by qNumber follow.
                    this.Writer.WriteLineData(new[] { Voc.orgupr[qNumber], qNumber },
                        this.functionPreparator.Prepare(fun.GetAttrValues(this.funcAttrs, 5, SolsavanAttributeInfo.Build.NumberSolsavanPos(0, 4))),
                        new[] { periodicity.GetAttrValue("Периодичность"), Voc.periods[periodicity.GetAttrValue("Периодичность")], periodicity.GetAttrValue("РасшифрПериод") },
                        doc.GetAttrValues(this.docAttrs, 6, default(SolsavanAttributeInfo)),
                        new[] { "О", "1", qNumber, string.Empty });
                    this.WriteSubstrings(department);
                }
            });
        }

        private void WriteSubstrings(XElement department)
        {
            // Builds a function block and a document block from the element and merges them.
            // orgUprs[0] holds the function rows and orgUprs[1] the document rows, read at the
            // same index.
            var orgUprs = this.blockCreator.ConcatAndFillBlocks(
                this.blockCreator.CreateBlock(department, new BlockCreationInfo(this.funcAttrs, 5, SolsavanAttributeInfo.Build.NumberSolsavanPos(0, 4)), x => x == "Функция"),
                this.blockCreator.CreateBlock(department, new BlockCreationInfo(this.docAttrs, 6), x => x == "Документ"));

            // The Count check keeps an empty merge result from being indexed, and the number of
            // function rows sets the loop length. Each continuation row has blank periodicity
            // cells and a "Д" marker that points to qNumber.
            for (int i = 0; orgUprs.Count > 0 && i < orgUprs[0].Count; i++)
            {
                this.Writer.WriteLineData(new[] { string.Empty, qNumber },
                    this.functionPreparator.Prepare(orgUprs[0][i]),
                    new[]
                    {
                        string.Empty,
                        string.Empty,
                        string.Empty
                    },
                    orgUprs[1][i],
                    new[] { "Д", "1", "0", qNumber });
            }
        }
    }
}
