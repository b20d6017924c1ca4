/*
 * Writes a form block whose single data line depends on the КодНепредставления attribute of the
 * held element. The value selects one of three fixed five-field rows. For code 2, the second field
 * carries explanation text taken from the root of the whole input document, not from the held
 * element.
 */
using System.Xml.Linq;
using CnvSolsavanXmlAdvanced.CommonReverseConverter;
using CnvSolsavanXmlAdvanced.Extensions;
using CnvSolsavanXmlAdvanced.Services.IOService;
using CnvSolsavanXmlAdvanced.Services.XsdService;

namespace CnvSolsavanXmlAdvanced.Converters.BaseFormsReverse
{
    internal sealed class FTX4 : FormWriterBase
    {
        internal FTX4(XElement usingData, Writer writer, AXsd xsdService)
            : base(usingData, writer, xsdService)
        {
        }

        internal override void WriteForm(string formName)
        {
            Writer.WriteForm(
                UsedData,
                formName,
                () =>
                {
                    // A value other than "0", "1" or "2" matches no case, so the block gets no
                    // data line.
                    switch (UsedData.GetAttrValue("КодНепредставления"))
                    {
                        case "0":
                            Writer.WriteLineData(new[] { "0", "", "1", "1", "" });
                            break;
                        case "1":
                            Writer.WriteLineData(new[] { "1", "", "2", "1", "" });
                            break;
                        case "2":
                            // Each CR-LF pair becomes a space so the text stays on one output
                            // line; a missing Пояснение under the root gives an empty string.
                            var exp = ConverterReverse.InputXml.Root.Element(ConverterReverse.Ns + "Пояснение")?.Value?.Replace("\r\n", " ") ?? "";
                            // Keeps at most the first 254 characters: a 300-character text is cut
                            // to 254, while a 200-character text passes unchanged.
                            exp = exp.Length > 254 ? exp.Substring(0, 254) : exp;

                            Writer.WriteLineData(new[] { "2", exp, "3", "1", "" });
                            break;
                    }
                });
        }
    }
}
