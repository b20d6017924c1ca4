/*
 * Carries an offset, a count of attributes to insert and an array of position numbers. Build wraps
 * a new instance in SolsavanAttributeInfoBuilder for chained setting.
 */
using CnvSolsavanXmlAdvanced.CommonData.Builder;
namespace CnvSolsavanXmlAdvanced.CommonData
{
    internal sealed class SolsavanAttributeInfo
    {
        internal int Offset { get; set; }
        internal int CountInsertingAttributes { get; set; }
        internal int[] NumberSolsavanPos { get; set; }

        internal static SolsavanAttributeInfoBuilder Build => new SolsavanAttributeInfoBuilder(new SolsavanAttributeInfo());
    }
}
