/*
 * Parses a reporting-period row, reading field 0 as an invariant-culture integer and field 1 as
 * the report type.
 */
using System.Globalization;

namespace CnvSolsavanXML7504
{
    public class PeriodN
    {
        public int Periodn1 { get; set; }

        public string VidOtch { get; set; }

        public string SostavSpis { get; set; }

        public PeriodN(string[] s)
        {
            try
            {
                // int.Parse throws on a non-numeric field 0. The catch swallows it before VidOtch
                // and SostavSpis are assigned, leaving both null.
                Periodn1 = int.Parse(s[0], NumberStyles.Integer, CultureInfo.InvariantCulture);
                VidOtch = s[1];
                SostavSpis = s[0];
            }
            catch
            {
                // ignored
            }
        }
    }
}
