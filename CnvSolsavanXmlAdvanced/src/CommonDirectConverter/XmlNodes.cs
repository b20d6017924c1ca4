/*
 * Singleton cursor over the direct converter's data element: GetInstance resets the cursor to
 * ConverterDirect.DataForm, and each GetNode call moves it down one child, creating that child if
 * it is absent. The cursor is static, so chains started by different callers share it.
 */
using System.Collections.Generic;
using System.Xml.Linq;

namespace CnvSolsavanXmlAdvanced.CommonDirectConverter
{
    internal sealed class XmlNodes
    {
        private static XmlNodes instance;
        private static XElement baseNode;

        private XmlNodes()
        {
        }

        internal static XmlNodes GetInstance()
        {
            baseNode = ConverterDirect.DataForm;
            return instance ?? (instance = new XmlNodes());
        }

        internal XmlNodes GetNode(string nodeName)
        {
            if (baseNode.Element(ConverterDirect.Ns + nodeName) == null)
            {
                AddNode(new XElement(ConverterDirect.Ns + nodeName));
            }
            // E.g. GetInstance().GetNode("A").GetNode("B").AddNode(x) adds x under DataForm/A/B.
            baseNode = baseNode.Element(ConverterDirect.Ns + nodeName);
            return this;
        }

        internal IEnumerable<XElement> Elements()
        {
            return baseNode.Elements();
        }

        internal IEnumerable<XElement> Elements(XName xName)
        {
            return baseNode.Elements(xName);
        }

        internal void AddNode(XElement node)
        {
            baseNode.Add(node);
        }
    }
}
