/*
 * Reads three values from one split row: s3 from field 2, s5 from field 4 and s7 from field 6. s7
 * keeps its default of 1 when field 6 is not an integer.
 */
using System.Globalization;

namespace CnvSolsavanXML7504
{
    public class RekwN1V
    {
        public string s3 { get; set; }
        public string s5 { get; set; }
        public int s7 { get; set; } = 1;

        public RekwN1V(string[] s)
        {
            try
            {
                s3 = s[2];
                s5 = s[4];

                if (int.TryParse(s[6], NumberStyles.Number, CultureInfo.InvariantCulture, out var i))
                {
                    s7 = i;
                }

                // When field 2 is numeric, it is replaced by its value divided by 1000 with five
                // decimals, e.g. "12345" becomes "12.34500". Otherwise the raw text is kept.
                if (decimal.TryParse(s3, NumberStyles.Number, CultureInfo.InvariantCulture, out var d))
                {
                    s3 = (d / 1000).ToString("#0.00000", CultureInfo.InvariantCulture);
                }
            }
            catch
            {
                // ignored
            }
        }
    }
}
