/*
 * Describes one report block by its name and block type, with value equality over both fields.
 */
using System;
using System.Collections.Generic;

namespace Solsavan.Text
{
    /// <summary>
    /// Информация о блоке отчета
    /// </summary>
    internal class RepBlockInfo : IEquatable<RepBlockInfo>
    {
        /// <summary>
        /// Конструктор
        /// </summary>
        public RepBlockInfo()
        {
        }
        public string Name { get; set; }
        public RepBlockType RepBlockType { get; set; }

        public bool Equals(RepBlockInfo other)
        {
            // A null other gives false; String.Compare here is culture-sensitive and
            // case-sensitive, and two null names count as equal.
            return other is object && String.Compare(Name, other.Name) == 0 && RepBlockType == other.RepBlockType;
        }
        public override bool Equals(object obj)
        {
            return Equals(obj as RepBlockInfo);
        }
        public override int GetHashCode()
        {
            int hashCode = unchecked((-2104233841 * -1521134295) + EqualityComparer<string>.Default.GetHashCode(Name));
            // Both fields feed the hash, so equal instances hash alike.
            return hashCode * -1521134295 + RepBlockType.GetHashCode();
        }
    }
}
