/*
 * Writes one form for a fixed block of questions by handing all the row work to a shared
 * CommonPart1Writer. The class only supplies the settings for this block: the question bounds, two
 * lists of question numbers and the per-question attribute positions in voInfo. WriteForm wraps
 * that single Write call inside Writer.WriteForm, so everything is written between whatever that
 * method emits around its callback.
 */
using System;
using System.Xml.Linq;
using CnvSolsavanXmlAdvanced.CommonData;
using CnvSolsavanXmlAdvanced.CommonReverseConverter;
using CnvSolsavanXmlAdvanced.Converters.Cnv111.FormWriter.Part1;
using CnvSolsavanXmlAdvanced.Extensions;
using CnvSolsavanXmlAdvanced.Services.IOService;
using CnvSolsavanXmlAdvanced.Services.XsdService;

namespace CnvSolsavanXmlAdvanced.Converters.Cnv111.FormWriter
{
    internal sealed class R1_10 : FormWriterBase
    {
        private readonly CommonPart1Writer commonPart1Writer;

        /// <summary>
        /// Picks the attribute-position layout for a question number, e.g. "445" gives positions
        /// (0, 1, 3, 5, 4), "458" gives (6), and any number not listed, such as "440", gives null.
        /// </summary>
        private readonly Func<string, SolsavanAttributeInfo> voInfo = qNumber
            => qNumber == "454"
                ? (SolsavanAttributeInfo) SolsavanAttributeInfo.Build.NumberSolsavanPos(13, 6)
                : qNumber.In(new[] {"430", "434", "445", "451", "465", "470"})
                    ? (SolsavanAttributeInfo) SolsavanAttributeInfo.Build.NumberSolsavanPos(0, 1, 3, 5, 4)
                    : qNumber.In(new[] {"456", "478"})
                        ? (SolsavanAttributeInfo) SolsavanAttributeInfo.Build.NumberSolsavanPos(6, 14)
                        : qNumber == "458"
                            ? (SolsavanAttributeInfo) SolsavanAttributeInfo.Build.NumberSolsavanPos(6)
                            : qNumber == "479"
                                ? (SolsavanAttributeInfo) SolsavanAttributeInfo.Build.NumberSolsavanPos(0, 14)
                                : null;

        internal R1_10(XElement usingData, Writer writer, AXsd xsdService)
            : base(usingData, writer, xsdService)
        {
            // The bounds 426 and 488 and both six-item number lists are passed unchanged; the
            // numbers in the two lists line up pairwise, each second entry two above the first.
            commonPart1Writer = new CommonPart1Writer(Tuple.Create(426, 488), xsdService, writer,
                new[] {"435", "446", "459", "466", "473", "485"}, new[] {"437", "448", "461", "468", "475", "487"});
        }

        internal override void WriteForm(string formName)
        {
            // The false flag and the whole UsedData element are passed, unlike R1_13, which calls
            // Write once per child element with true.
            Writer.WriteForm(UsedData, formName, () => { commonPart1Writer.Write(UsedData, voInfo, false); });
        }
    }
}
