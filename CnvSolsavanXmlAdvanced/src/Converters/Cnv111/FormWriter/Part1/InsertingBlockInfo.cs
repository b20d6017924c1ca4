/*
 * Holds the layout values for one question's rows: the question number written in each row's first
 * cell, the row number put in the trailing marker, and two counts of empty cells padded around the
 * source columns.
 */
namespace CnvSolsavanXmlAdvanced.Converters.Cnv111.FormWriter.Part1
{
    internal sealed class InsertingBlockInfo
    {
        internal InsertingBlockInfo(string qNumber, int rowNumber, int betweenQuestionAndSouce, int betweenSourceAndEnd)
        {
            this.QNumber = qNumber;
            this.RowNumber = rowNumber;
            this.BetweenQuestionAndSouce = betweenQuestionAndSouce;
            this.BetweenSourceAndEnd = betweenSourceAndEnd;
        }

        internal int RowNumber { get; private set; }

        internal string QNumber { get; private set; }

        internal int BetweenQuestionAndSouce { get; private set; }

        internal int BetweenSourceAndEnd { get; private set; }
    }
}
