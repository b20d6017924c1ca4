using System.Collections.Generic;
using System.Linq;

namespace CnvSolsavanXmlAdvanced.Converters.Cnv111BG.Data.Reverse.Part1
{
    /// <summary>
    /// Элемент пояснения раздела 1: имя, атрибуты в порядке столбцов SOLSAVAN, дочерние элементы
    /// </summary>
    internal sealed class NodeInfo
    {
        internal NodeInfo(string name, string attributes, params NodeInfo[] childNodes)
        {
            Name = name;
            // Attribute names are split on single spaces. A name cannot contain a space, and a
            // double space yields an empty name.
            Attributes = attributes.Split(' ');
            // With no children passed, params gives an empty array, so ChildNodes is never null.
            ChildNodes = childNodes.ToList();
        }

        internal string Name { get; private set; }

        internal string[] Attributes { get; private set; }

        internal List<NodeInfo> ChildNodes { get; private set; }
    }
}
