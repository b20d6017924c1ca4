/*
 * Writes one row per entry of Criterion.critNumbers, pairing the number with the Ответ attribute
 * of the first Критерии element in ConverterReverse.Data whose НомКрит matches. Rows follow the
 * order of critNumbers, not of the data.
 */
using CnvSolsavanXmlAdvanced.CommonReverseConverter;
using CnvSolsavanXmlAdvanced.Converters.Cnv111BG.Data.Reverse;
using CnvSolsavanXmlAdvanced.Extensions;
using CnvSolsavanXmlAdvanced.Services.IOService;
using CnvSolsavanXmlAdvanced.Services.XsdService;
using System.Linq;
using System.Xml.Linq;

namespace CnvSolsavanXmlAdvanced.Converters.Cnv111BG.FormWriter
{
    internal sealed class R1_BG : FormWriterBase
    {
        internal R1_BG(XElement usingData, Writer writer, AXsd xsdService) :
            base(usingData, writer, xsdService)
        {
        }

        internal override void WriteForm(string formName)
        {
            Writer.WriteForm(UsedData, formName, () =>
            {
                for (var i = 0; i < Criterion.critNumbers.Count; i++)
                {
                    // The third entry is written with an empty answer and never looked up; if Data
                    // is null, the null-conditional chain yields null and ?? turns it into an
                    // empty string.
                    var answer = !IsTheThirdRow(i) ? ConverterReverse.Data?.Elements(ConverterReverse.Ns + "Критерии")
                    .FirstOrDefault(x => x.GetAttrValue("НомКрит") == Criterion.critNumbers[i])
                    .GetAttrValue("Ответ") ?? "" : "";
                    Writer.WriteLineData(new[] { Criterion.critNumbers[i], answer });
                }
            });
        }

        private bool IsTheThirdRow(int rowIndex)
        {
            return rowIndex == 2;
        }
    }
}
