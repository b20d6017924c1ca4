/*
 * Bundles what BlockCreator needs to read rows from an XML element: the attributes to take, a
 * count passed both to GetAttrValuesLeft and to the Block constructor, and optional
 * SolsavanAttributeInfo.
 */
namespace CnvSolsavanXmlAdvanced.Converters.Cnv111.Data
{
    using System.Collections.Generic;
    using CnvSolsavanXmlAdvanced.CommonData;

    internal sealed class BlockCreationInfo
    {
        internal BlockCreationInfo(List<AttributeInfo> attributes, int countIfEmpty)
        {
            this.Attributes = attributes;
            this.CountIfEmpty = countIfEmpty;
        }

        /// <summary>
        /// Only this constructor sets SolsavanAttributeInfo; with the other one it stays null.
        /// </summary>
        internal BlockCreationInfo(List<AttributeInfo> attributes, int countIfEmpty, SolsavanAttributeInfo solsavanAttributeInfo)
            : this(attributes, countIfEmpty)
        {
            this.SolsavanAttributeInfo = solsavanAttributeInfo;
        }

        internal List<AttributeInfo> Attributes { get; private set; }

        internal int CountIfEmpty { get; private set; }

        internal SolsavanAttributeInfo SolsavanAttributeInfo { get; private set; }
    }
}
