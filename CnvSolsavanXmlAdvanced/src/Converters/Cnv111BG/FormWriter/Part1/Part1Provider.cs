/*
 * Returns an element's values for the given attribute names in order, or an all-null array of the
 * same length when the element is null.
 */
using System.Xml.Linq;
using CnvSolsavanXmlAdvanced.Extensions;

namespace CnvSolsavanXmlAdvanced.Converters.Cnv111BG.FormWriter.Part1
{
    internal sealed class Part1Provider
    {
        internal string[] Provide(XElement element, string[] attributesNames )
        {
            return element != null ? element.GetAttrValues( attributesNames ) : new string[ attributesNames.Length ];
        }
    }
}
