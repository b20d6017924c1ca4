/*
 * Writes the closing marker of the reverse-converted output: it ignores both the form name it is
 * given and the held element, and emits one fixed line.
 */
using System.Xml.Linq;
using CnvSolsavanXmlAdvanced.CommonReverseConverter;
using CnvSolsavanXmlAdvanced.Services.IOService;
using CnvSolsavanXmlAdvanced.Services.XsdService;

namespace CnvSolsavanXmlAdvanced.Converters.BaseFormsReverse
{
    internal sealed class EndReport : FormWriterBase
    {
        internal EndReport(XElement usingData, Writer writer, AXsd xsdService)
            : base(usingData, writer, xsdService)
        {
        }

        internal override void WriteForm(string shortLiteralCode)
        {
            // The argument is not used, and the line is written directly rather than through
            // Writer.WriteForm.
            Writer.WriteLine("END_REPORT 0");
        }
    }
}
