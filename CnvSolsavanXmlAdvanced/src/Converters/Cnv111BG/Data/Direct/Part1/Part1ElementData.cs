/*
 * Immutable descriptions of part 1 elements: each Part1ElementData names an element, one child
 * element with its offset and XSD type name, an optional list of SubChildPart1 entries with their
 * own name, offset and type, and a list of special question numbers. Values are set only through
 * the constructors, since every setter is private.
 */
using System.Collections.Generic;
namespace CnvSolsavanXmlAdvanced.Converters.Cnv111BG.Data.Direct.Part1
{
    internal sealed class Part1ElementData
    {
        public string ElementName { get; private set; }
        public string ChildElementName { get; private set; }
        public int ChildSolsavanOffset { get; private set; }
        public string ChildXsdTypeName { get; private set; }
        internal List<SubChildPart1> SubChildPart1 { get; private set; }
        public List<string> SpecialQuestionNumber { get; private set; }

        /// <summary>
        /// Runs the five-argument constructor first and then adds the sub-child list, so both
        /// constructors share one assignment path.
        /// </summary>
        public Part1ElementData(string elementName, string childElementName, int childSolsavanOffset, string childXsdTypeName, List<SubChildPart1> subChildPart1, List<string> specialQuestionNumber)
            : this(elementName, childElementName, childSolsavanOffset, childXsdTypeName, specialQuestionNumber)
        {
            SubChildPart1 = subChildPart1;
        }

        /// <summary>
        /// Used on its own, this constructor leaves SubChildPart1 null, so code reading it must
        /// allow for a missing list.
        /// </summary>
        public Part1ElementData(string elementName, string childElementName, int childSolsavanOffset, string childXsdTypeName, List<string> specialQuestionNumber)
        {
            ElementName = elementName;
            ChildElementName = childElementName;
            ChildSolsavanOffset = childSolsavanOffset;
            ChildXsdTypeName = childXsdTypeName;
            SpecialQuestionNumber = specialQuestionNumber;
        }
    }
    internal sealed class SubChildPart1
    {
        public SubChildPart1(string elementName, int solsavanOffset, string xsdTypeName)
        {
            SolsavanOffset = solsavanOffset;
            ElementName = elementName;
            XsdTypeName = xsdTypeName;
        }

        internal int SolsavanOffset { get; private set; }
        internal string ElementName { get; private set; }
        internal string XsdTypeName { get; private set; }
    }
}
