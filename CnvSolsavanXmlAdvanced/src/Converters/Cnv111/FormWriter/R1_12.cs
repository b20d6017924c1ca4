/*
 * Writes one form for a fixed block of questions by handing all the row work to a shared
 * CommonPart1Writer. The class only supplies the settings for this block: the question bounds, two
 * lists of question numbers and the per-question attribute positions in voInfo. WriteForm wraps
 * that single Write call inside Writer.WriteForm, with the whole UsedData element as input.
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
    internal sealed class R1_12 : FormWriterBase
    {
        private readonly CommonPart1Writer commonPart1Writer;

        /// <summary>
        /// Picks the attribute-position layout for a question number, e.g. "584" gives positions
        /// (13, 6), "620" gives (0, 14), and any number not listed gives null.
        /// </summary>
        private readonly Func<string, SolsavanAttributeInfo> voInfo = qNumber
            => qNumber == "584"
                ? (SolsavanAttributeInfo) SolsavanAttributeInfo.Build.NumberSolsavanPos(13, 6)
                : qNumber.In(new[] {"564", "568", "575", "581", "605", "610"})
                    ? (SolsavanAttributeInfo) SolsavanAttributeInfo.Build.NumberSolsavanPos(0, 1, 3, 5, 4)
                    : qNumber.In(new[] {"586", "619"})
                        ? (SolsavanAttributeInfo) SolsavanAttributeInfo.Build.NumberSolsavanPos(6, 14)
                        : qNumber == "588"
                            ? (SolsavanAttributeInfo) SolsavanAttributeInfo.Build.NumberSolsavanPos(6)
                            : qNumber == "620"
                                ? (SolsavanAttributeInfo) SolsavanAttributeInfo.Build.NumberSolsavanPos(0, 14)
                                : null;

        internal R1_12(XElement usingData, Writer writer, AXsd xsdService)
            : base(usingData, writer, xsdService)
        {
            // The bounds 561 and 631 and both six-item number lists are passed unchanged; the
            // paired entries differ by two.
            commonPart1Writer = new CommonPart1Writer(Tuple.Create(561, 631), xsdService, writer,
                new[] {"569", "576", "589", "606", "614", "628"}, new[] {"571", "578", "591", "608", "616", "630"});
        }

        internal override void WriteForm(string formName)
        {
            // The false flag and the whole UsedData element are passed, unlike R1_13, which passes
            // true once per child element.
            Writer.WriteForm(UsedData, formName, () => { commonPart1Writer.Write(UsedData, voInfo, false); });
        }
    }
}
