/*
 * Writes one group of rows per child element of the form data, each group being a header row
 * followed by the rows that CommonPart1Writer writes for that element. The header looks up a
 * display value in Cnv111_Reverse.otherRisk by the element's КодИнРиска code, a table that R1_13_2
 * fills. So R1_13_2's form has to be written before this one for the lookup to see current codes.
 * CommonPart1Writer's RowNumber is reset before each group, so numbering starts again inside every
 * group.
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
    internal sealed class R1_13 : FormWriterBase
    {
        private readonly CommonPart1Writer commonPart1Writer;

        /// <summary>
        /// Same mapping style as R1_10 but without the (0, 1, 3, 5, 4) set; e.g. "660" gives (6),
        /// and unlisted numbers give null.
        /// </summary>
        private readonly Func<string, SolsavanAttributeInfo> voInfo = qNumber => qNumber == "656"
            ? (SolsavanAttributeInfo) SolsavanAttributeInfo.Build.NumberSolsavanPos(13, 6)
          : qNumber.In(new[] {"658", "680"})
                    ? (SolsavanAttributeInfo) SolsavanAttributeInfo.Build.NumberSolsavanPos(6, 14)
                    : qNumber == "660"
                        ? (SolsavanAttributeInfo) SolsavanAttributeInfo.Build.NumberSolsavanPos(6)
                        : qNumber == "681"
                            ? (SolsavanAttributeInfo) SolsavanAttributeInfo.Build.NumberSolsavanPos(0, 14)
                            : null;

        internal R1_13(XElement usingData, Writer writer, AXsd xsdService)
            : base(usingData, writer, xsdService)
        {
            // The bounds 632 and 689 and the two number lists are fixed once and reused for every
            // element written.
            commonPart1Writer = new CommonPart1Writer(Tuple.Create(632, 689), xsdService, writer,
                new[] {"641", "648", "661", "668", "675", "686"}, new[] {"643", "650", "663", "670", "677", "688"});
        }

        internal override void WriteForm(string formName)
        {
            Writer.WriteForm(UsedData, formName, () =>
            {
                // Counts header rows from 1, one per child element.
                var rNumber = 1;

                foreach (var element in UsedData.Elements())
                {
                    // Header row: 26 blank cells, the group number, the otherRisk value for the
                    // code, then "О", "1", "1" and an empty cell.
                    Writer.WriteLineData(
                        new string[26],
                        new[]
                        {
                            rNumber.ToString(),
                            Cnv111_Reverse.otherRisk.GetValue(element.GetAttrValue("КодИнРиска")),
                            "О", "1", "1", ""
                        }
                    );

                    // Set to 2 because row 1 of the group is the header written just above.
                    commonPart1Writer.RowNumber = 2;
                    commonPart1Writer.Write(element, voInfo, true);
                    rNumber++;
                }
            });
        }
    }
}
