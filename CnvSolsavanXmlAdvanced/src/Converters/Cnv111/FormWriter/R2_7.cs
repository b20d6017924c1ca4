/*
 * Writes each UsedData element as a row marked "О" with its risk data and its first Метод child. A
 * "Д" row follows for every later child, holding that child's КодМетода, the name looked up in
 * Voc.naim27, and НаимИнМетода. Which cells describe the risk depends on whether КодРиска is below
 * 8.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using CnvSolsavanXmlAdvanced.CommonReverseConverter;
using CnvSolsavanXmlAdvanced.Converters.Cnv111.Data;
using CnvSolsavanXmlAdvanced.Extensions;
using CnvSolsavanXmlAdvanced.Services.IOService;
using CnvSolsavanXmlAdvanced.Services.XsdService;

namespace CnvSolsavanXmlAdvanced.Converters.Cnv111.FormWriter
{
    internal sealed class R2_7 : FormWriterBase
    {
        /// <summary>
        /// Scratch values for the current element, overwritten on each pass, so nothing carries
        /// over from one element to the next.
        /// </summary>
        private string nameinrisk, istoch, nomstr, inrisk;

        internal R2_7(XElement usingData, Writer writer, AXsd xsdService)
            : base(usingData, writer, xsdService)
        {
        }

        internal override void WriteForm(string formName)
        {
            Writer.WriteForm(UsedData, formName, () =>
            {
                foreach (XElement elem in UsedData.Elements())
                {
                    istoch = elem.GetAttrValue("КодРиска");
                    // Convert.ToInt32 throws on a КодРиска that is not a whole number. Codes below
                    // 8 fill the row-name cell from Voc.risks and leave the other-risk cells
                    // blank. Codes of 8 and above do the reverse, naming the risk from
                    // Cnv111_Reverse.otherRisk.
                    if (Convert.ToInt32(istoch) < 8)
                    {
                        nomstr = Voc.risks.GetValue(elem.GetAttrValue("НомСтроки"));
                        inrisk = "";
                        nameinrisk = "";
                    }
                    else
                    {
                        nomstr = "";
                        inrisk = elem.GetAttrValue("КодРиска");
                        nameinrisk = Cnv111_Reverse.otherRisk[elem.GetAttrValue("КодРиска")];
                    }

                    XElement otherMethod = elem.Elements().Where(x => x.Name.LocalName == "Метод").FirstOrDefault();
                    // The method code is repeated in the third method cell only when НаимИнМетода
                    // is present; otherwise that cell is empty.
                    Writer.WriteLineData(
                        new[] {elem.GetAttrValue("НомСтроки"), elem.GetAttrValue("КодРиска"), nomstr, inrisk, nameinrisk, elem.GetAttrValue("НеобКап"), elem.GetAttrValue("РезСнижРиск"), elem.GetAttrValue("НеобКапСнижРиск"),
                            otherMethod.GetAttrValue("КодМетода"), Voc.naim27.GetValue(otherMethod.GetAttrValue("КодМетода")),
                            string.IsNullOrEmpty(otherMethod.GetAttrValue("НаимИнМетода")) ? "" : otherMethod.GetAttrValue("КодМетода"), otherMethod.GetAttrValue("НаимИнМетода")},
                        new[] {"О", "1", "1", ""}
                    );

                    // Skip(1) drops the first child by position, not by name, so the first child
                    // is expected to be the Метод already written in the main row.
                    foreach (XElement method in elem.Elements().Skip(1))
                    {
                        // One key cell and seven blanks stand in for the risk cells, keeping
                        // twelve cells like the main row.
                        Writer.WriteLineData(
                            new[] {elem.GetAttrValue("НомСтроки")},
                            new string[7],
                            new[] {method.GetAttrValue("КодМетода"), Voc.naim27.GetValue(method.GetAttrValue("КодМетода")), string.IsNullOrEmpty(method.GetAttrValue("НаимИнМетода")) ? "" : method.GetAttrValue("КодМетода"), method.GetAttrValue("НаимИнМетода")},
                            new[] {"Д", "1", "0", "1"}
                        );
                    }
                }
            });
        }
    }
}
