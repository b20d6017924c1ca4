/*
 * Writes a form holding exactly one row of two constant cells; UsedData is passed to
 * Writer.WriteForm, but its contents never shape the row.
 */
using System.Xml.Linq;
using CnvSolsavanXmlAdvanced.CommonReverseConverter;
using CnvSolsavanXmlAdvanced.Services.IOService;
using CnvSolsavanXmlAdvanced.Services.XsdService;

namespace CnvSolsavanXmlAdvanced.Converters.Cnv111BG.FormWriter
{
    internal sealed class KHT_OP1 : FormWriterBase
    {
        internal KHT_OP1(XElement usingData, Writer writer, AXsd xsdService) :
            base(usingData, writer, xsdService)
        {
        }
        internal override void WriteForm(string formName)
        {
            Writer.WriteForm(UsedData, formName, () => 
            Writer.WriteLineData(new[] { "PDF,TIF,JPEG,PNG",
                                 "Док_ВПОДК_БГ" })
            );
        }
    }
}
