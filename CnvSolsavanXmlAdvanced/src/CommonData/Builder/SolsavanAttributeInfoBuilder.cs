/*
 * Sets the fields of a SolsavanAttributeInfo through chained calls and hands back the same
 * instance by implicit conversion. Unlike AttributeInfoBuilder, no setter resets the other fields,
 * so the order of calls does not matter.
 */
namespace CnvSolsavanXmlAdvanced.CommonData.Builder
{
    internal class SolsavanAttributeInfoBuilder
    {
        private readonly SolsavanAttributeInfo _solsavanIAttributeInfo;

        internal SolsavanAttributeInfoBuilder(SolsavanAttributeInfo solsavanIAttributeInfo) 
            => _solsavanIAttributeInfo = solsavanIAttributeInfo;

        internal SolsavanAttributeInfoBuilder Offset(int offset)
        {
            _solsavanIAttributeInfo.Offset = offset;

            return this;
        }

        internal SolsavanAttributeInfoBuilder CountInsertingAttributes(int countInsertingAttributes)
        {
            _solsavanIAttributeInfo.CountInsertingAttributes = countInsertingAttributes;

            return this;
        }

        /// <summary>
        /// The params array is stored as given. A call with no arguments stores an empty array, not
        /// null, and an array passed explicitly is kept by reference.
        /// </summary>
        internal SolsavanAttributeInfoBuilder NumberSolsavanPos(params int[] numberSolsavanPos)
        {
            _solsavanIAttributeInfo.NumberSolsavanPos = numberSolsavanPos;

            return this;
        }

        public static implicit operator SolsavanAttributeInfo(SolsavanAttributeInfoBuilder solsavanAttributeInfoBuilder)
            => solsavanAttributeInfoBuilder._solsavanIAttributeInfo;
    }
}
