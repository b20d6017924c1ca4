/*
 * Compares elements by where their local names sit in the given list. A name that is not in the
 * list gets index -1, so it sorts before every listed name.
 */
using System.Collections.Generic;
using System.Xml.Linq;

namespace CnvSolsavanXmlAdvanced.Converters.Cnv111BG.FormParser.Part1
{
    internal sealed class ElementComparator : IComparer<XElement>
    {
        private readonly List<string> order;
        internal ElementComparator(List<string> order)
        {
            this.order = order;
        }
        public int Compare(XElement x, XElement y)
        {
            return order.FindIndex(o => o == x.Name.LocalName).CompareTo(order.FindIndex(o => o == y.Name.LocalName));
        }
    }
}
