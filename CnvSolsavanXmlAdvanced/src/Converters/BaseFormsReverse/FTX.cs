/*
 * Writes a form block that holds a free-text explanation read from the element this writer was
 * built with. WriteForm passes the element, the form name and a callback to Writer.WriteForm, and
 * the callback writes the body.
 */
using System.Xml.Linq;
using CnvSolsavanXmlAdvanced.CommonReverseConverter;
using CnvSolsavanXmlAdvanced.Services.IOService;
using CnvSolsavanXmlAdvanced.Services.XsdService;

namespace CnvSolsavanXmlAdvanced.Converters.BaseFormsReverse
{
    internal sealed class FTX : FormWriterBase
    {
        internal FTX(XElement usingData, Writer writer, AXsd xsdService)
            : base(usingData, writer, xsdService)
        {
        }

        internal override void WriteForm(string formName)
        {
            Writer.WriteForm(UsedData,
                             formName,
                             () =>
                             {
                                 var explanation = UsedData.Element(ConverterReverse.Ns + "Пояснение");

                                 // Only a direct child named Пояснение in the converter namespace
                                 // is read. When there is none, the callback writes nothing. When
                                 // there is one, its whole value goes out as one field, with no
                                 // line-break replacement and no length cap.
                                 if (explanation != null)
                                 {
                                     Writer.WriteLineData(new[] { explanation.Value });
                                 }
                             });
        }
    }
}
