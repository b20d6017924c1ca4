/*
 * Fills in default source field positions for an attribute mapping that has none, so callers can
 * index a row's fields by attribute order; the object passed in is changed and returned.
 */
using CnvSolsavanXmlAdvanced.CommonData;

namespace CnvSolsavanXmlAdvanced.Common
{
    internal static class XmlBaseHelper
    {
        internal static SolsavanAttributeInfo InitSolsavanAttributeInfoIfNeed(SolsavanAttributeInfo solsavanIAttributeInfo, int attributesCount)
        {
            var attributeInfo = solsavanIAttributeInfo ?? new SolsavanAttributeInfo();

            if (attributeInfo.NumberSolsavanPos == null)
            {
                // The count is CountInsertingAttributes, or the attribute count when that is zero;
                // e.g. Offset 2 with 3 attributes gives positions {2, 3, 4}.
                var positionsCount = attributeInfo.CountInsertingAttributes == 0
                                         ? attributesCount
                                         : attributeInfo.CountInsertingAttributes;
                attributeInfo.NumberSolsavanPos = new int[positionsCount];
                for (var i = 0; i < positionsCount; i++)
                {
                    attributeInfo.NumberSolsavanPos[i] = i + attributeInfo.Offset;
                }
            }
            return attributeInfo;
        }
    }
}
