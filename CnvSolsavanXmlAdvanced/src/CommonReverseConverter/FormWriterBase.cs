/*
 * Base for writers that write a named form from an XML element. It keeps the source element, the
 * output Writer and the XSD service, set once in the constructor, and each subclass implements
 * WriteForm.
 */
using System.Collections.Concurrent;
using System.Xml.Linq;
using CnvSolsavanXmlAdvanced.Services.IOService;
using CnvSolsavanXmlAdvanced.Services.XsdService;

namespace CnvSolsavanXmlAdvanced.CommonReverseConverter
{
    internal abstract class FormWriterBase
    {
        internal XElement UsedData { get; private set; }
        protected AXsd XsdService { get; private set; }
        protected Writer Writer { get; private set; }

        internal FormWriterBase(XElement usedData, Writer writer, AXsd xsdService)
        {
            UsedData = usedData;
            Writer = writer;
            XsdService = xsdService;
        }

        internal abstract void WriteForm(string formName);
    }
}
