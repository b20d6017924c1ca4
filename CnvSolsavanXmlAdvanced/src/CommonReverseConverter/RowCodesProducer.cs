/*
 * Produces four code values for each output line: row code, block number, row number and parent
 * number. A row takes the next number. The first sub-row after it also takes the next number, and
 * later sub-rows get "0" with the first sub-row's number as parent.
 */
using System;

namespace CnvSolsavanXmlAdvanced.CommonReverseConverter
{
    internal sealed class RowCodesProducer
    {
        internal int RowNumber { get; set; } = 1;

        private bool isFirstSubRowInBlock = true;
        private string blockNumber = "1";

        internal string[] ProduceCodes(bool isRow, Tuple<string, RowInfo> rowAndNumber)
        {
            if (!isRow)
                return ProduceSubRowCodesInBlock(rowAndNumber);
            else
                return ProduceRowCodesInBlock(rowAndNumber);
        }

        internal string[] ProduceRowCodesInBlock(Tuple<string, RowInfo> rowAndNumber)
        {
            isFirstSubRowInBlock = true;
            // For example, with RowNumber 3 a row yields "3" and leaves 4. The next first sub-row
            // then yields "4", and later sub-rows yield "0" with parent "4".
            return new string[] { rowAndNumber.Item2.RowCode, blockNumber, (RowNumber++).ToString(), "" };
        }

        internal string[] ProduceSubRowCodesInBlock(Tuple<string, RowInfo> rowAndNumber)
        {
            if (isFirstSubRowInBlock)
            {
                RowNumber += 1;
                isFirstSubRowInBlock = false;
                return new string[] { rowAndNumber.Item2.RowCode, blockNumber, (RowNumber - 1).ToString(), "" };
            }

            return new string[] { rowAndNumber.Item2.RowCode, blockNumber, "0", (RowNumber - 1).ToString() };
        }

        internal void ToSecondBlock() => blockNumber = "2";
    }
}
