/*
 * Fluent setters for SolsavanAttributeInfo; no setter touches another property, so chain order
 * does not matter.
 */
namespace csdll.Services.Data.Builder
{
    class SolsavanAttributeInfoBuilder
    {
        SolsavanAttributeInfo _solsavanIAttributeInfo;
        internal SolsavanAttributeInfoBuilder(SolsavanAttributeInfo solsavanIAttributeInfo)
        {
            _solsavanIAttributeInfo = solsavanIAttributeInfo;
        }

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
        /// Stores the array reference, so later changes to the caller's array show through.
        /// </summary>
        internal SolsavanAttributeInfoBuilder NumberSolsavanPos(int[] numberSolsavanPos)
        {
            _solsavanIAttributeInfo.NumberSolsavanPos = numberSolsavanPos;

            return this;
        }

        /// <summary>
        /// Returns the wrapped object itself, and XsdService fills an unset NumberSolsavanPos on it
        /// in place, so reusing the object keeps positions computed for the first attribute count.
        /// </summary>
        public static implicit operator SolsavanAttributeInfo(SolsavanAttributeInfoBuilder solsavanAttributeInfoBuilder)
        {
            return solsavanAttributeInfoBuilder._solsavanIAttributeInfo;
        }

    }
}
