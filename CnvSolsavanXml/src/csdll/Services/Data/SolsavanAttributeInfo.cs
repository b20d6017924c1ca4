/*
 * Tells XsdService which fields of a split source line feed an element's attributes; zero counts
 * and a null position array mean defaults computed there.
 */
using csdll.Services.Data.Builder;

namespace csdll.Services.Data
{
    class SolsavanAttributeInfo
    {
        internal static SolsavanAttributeInfoBuilder Build
        {
            get
            {
                return new SolsavanAttributeInfoBuilder(new SolsavanAttributeInfo());
            }
        }

        internal int Offset
        {
            get;
            set;
        }

        internal int CountInsertingAttributes
        {
            get;
            set;
        }

        /// <summary>
        /// The i-th entry is the field index used for the i-th attribute of the list.
        /// </summary>
        internal int[] NumberSolsavanPos
        {
            get;
            set;
        }

    }
}
