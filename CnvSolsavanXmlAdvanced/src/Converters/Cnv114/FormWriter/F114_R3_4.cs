/*
 * Writes the form line by line in the delegate passed to Writer.WriteForm, following the document
 * order of UsedData's children. Each child element gives one header line. That line holds its form
 * attributes, the first attribute of its first child, and its РасчБаза value. One detail line
 * follows for each further child.
 */
using CnvSolsavanXmlAdvanced.CommonReverseConverter;
using CnvSolsavanXmlAdvanced.Converters.Cnv114.FormWriter.Part;
using CnvSolsavanXmlAdvanced.Extensions;
using CnvSolsavanXmlAdvanced.Services.IOService;
using CnvSolsavanXmlAdvanced.Services.XsdService;
using System.Linq;
using System.Xml.Linq;
using Attributes = CnvSolsavanXmlAdvanced.Converters.Cnv114.FormWriter.Part.Attributes;

namespace CnvSolsavanXmlAdvanced.Converters.Cnv114.FormWriter
{
    sealed internal class F114_R3_4 : FormWriterBase
    {
        internal F114_R3_4(XElement usingData, Writer writer, AXsd xsdService) : base(usingData, writer, xsdService) { }

        internal override void WriteForm(string formName)
        {
            Writer.WriteForm(UsedData, formName, delegate ()
            {
                foreach (var element in UsedData.Elements())
                {
                    // This header line ends in S,1,1 and an empty value, whereas detail lines end
                    // in P,1,0,1. First() throws InvalidOperationException if the element has no
                    // children.
                    Writer.WriteLineData(
                        element.GetAttrValues(Attributes.attrsByFormOrElement[formName])
                        , new string[] { element.Elements().First().GetAttrValue(element.Elements().First().FirstAttribute.Name.LocalName) }
                        , new string[] { element.GetAttrValue("РасчБаза") }
                        , new string[] { "S", "1", "1", "" }
                    );

                    // Skip(1) leaves out the child already used in the header, so three children
                    // give one header line plus two detail lines.
                    foreach (var el in element.Elements().Skip(1))
                    {
                        Writer.WriteLineData(
                            new string[Attributes.attrsByFormOrElement[formName].Length]
                            , new string[] { el.GetAttrValue(el.FirstAttribute.Name.LocalName), "", "P", "1", "0", "1" }
                        );
                    }
                }
            });
        }
    }
}
