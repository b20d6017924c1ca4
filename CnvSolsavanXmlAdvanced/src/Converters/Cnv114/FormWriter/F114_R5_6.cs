/*
 * Writes one line per child element of UsedData through Writer.WriteForm. Each line joins three
 * attribute sets: the element's own attributes listed for the form, then those of its first child
 * and its last child. The attribute list for each child is looked up by that child's element name.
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
    sealed internal class F114_R5_6 : FormWriterBase
    {
        internal F114_R5_6(XElement usingData, Writer writer, AXsd xsdService) : base(usingData, writer, xsdService) { }

        internal override void WriteForm(string formName)
        {
            Writer.WriteForm(UsedData, formName, delegate () {
                foreach (var element in UsedData.Elements())
                {
                    // First() and Last() throw on an element with no children. With exactly one
                    // child, both pick the same element, so its values are written twice. Middle
                    // children are never written.
                    Writer.WriteLineData(
                        element.GetAttrValues(Attributes.attrsByFormOrElement[formName])
                        , element.Elements().First().GetAttrValues(Attributes.attrsByFormOrElement[element.Elements().First().Name.LocalName])
                        , element.Elements().Last().GetAttrValues(Attributes.attrsByFormOrElement[element.Elements().Last().Name.LocalName])
                    );
                }
            });
        }
    }
}
