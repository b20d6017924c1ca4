/*
 * Gives fixed four-value codes in block "2": a row gets number "1", and the first sub-row after it
 * gets "2". Later sub-rows get "0" with parent "2", and each row call resets the first-sub-row
 * flag.
 */
namespace CnvSolsavanXmlAdvanced.CommonReverseConverter
{
    internal sealed class RowCodesProducerInSubBlock
    {
        private bool isFirstSubRowInSubBlock = true;
        
        internal string[] ProduceRowCodesInSubBlock(string rowCode)
        {
            isFirstSubRowInSubBlock = true;
            return new string[] { rowCode, "2", "1", "" };
        }

        internal string[] ProduceSubRowCodesInSubBlock(string rowCode)
        {
            if (isFirstSubRowInSubBlock)
            {
                isFirstSubRowInSubBlock = false;
                return new string[] { rowCode, "2", "2", "" };
            }

            return new string[] { rowCode, "2", "0", "2" };
        }
    }
}
