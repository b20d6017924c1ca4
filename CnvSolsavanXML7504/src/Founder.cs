/*
 * Parses one split row describing a founder into numeric and string fields, and builds the share,
 * resident, non-resident and account objects from the same row. Numeric fields use TryParse, so an
 * unparseable value leaves the default instead of throwing. The whole body sits in a catch-all, so
 * a short row stops parsing at the first missing index and leaves later members unset. Decimals
 * are parsed with the invariant culture, so the decimal separator must be a point.
 */
using System.Globalization;

namespace CnvSolsavanXML7504
{
    public class Founder
    {
        /// <summary>
        /// Код учредителя
        /// </summary>
        public int CodUch { get; set; }

        /// <summary>
        /// Признак учредителя N/Y/O
        /// </summary>
        public string PriznUch { get; set; }

        /// <summary>
        /// Признак резидентности
        /// </summary>
        public int PriznRn { get; set; } = 0;

        public int TipUch { get; set; }

        public decimal VznosUch { get; set; }

        public decimal KolGol { get; set; }

        public string DolyaUch { get; set; }

        public string DateIn { get; set; }

        public string DateSogl { get; set; }

        public string LastDolya { get; set; }
        public SharesFounder SharesFounder { get; set; }

        /// <summary>
        /// Раздела, соответствующие резиденту и нерезиденту
        /// </summary>
        public Resident Resident { get; set; }

        /// <summary>
        /// Раздела, соответствующие резиденту и нерезиденту
        /// </summary>
        public NoResident NoResident { get; set; }

        public SchetUch SchetUch { get; set; }

        public Founder(string[] s)
        {
            try
            {
                if (int.TryParse(s[0], out var i))
                {
                    CodUch = i;
                }
                PriznUch = s[1];

                // The residency flag comes from field 3 and the type from field 2. The explicit
                // initializer keeps PriznRn at 0 when field 3 is not an integer.
                if (int.TryParse(s[3], out var i2))
                {
                    PriznRn = i2;
                }

                if (int.TryParse(s[2], out var j))
                {
                    TipUch = j;
                }

                // NumberStyles.Number allows thousands separators, so under the invariant culture
                // "1,234.5" gives 1234.5, and "12,5" is read as 125, not 12.5.
                if (decimal.TryParse(s[35], NumberStyles.Number, CultureInfo.InvariantCulture, out var k))
                {
                    KolGol = k;
                }

                DolyaUch = s[23];

                DateIn = s[25];

                DateSogl = s[26];
                LastDolya = s[48];

                // Each of the four sub-objects receives the whole row and reads its own indices.
                // An exception from any of these constructors skips the ones after it and the
                // contribution parse below.
                SharesFounder = new SharesFounder(s);

                Resident = new Resident(s);

                NoResident = new NoResident(s);

                SchetUch = new SchetUch(s);

                // The contribution is parsed last and divided by 1000, e.g. "2500000" becomes
                // 2500. Because it comes after the sub-object constructors, a failure in any of
                // them leaves VznosUch at 0.
                if (decimal.TryParse(s[24], NumberStyles.Number, CultureInfo.InvariantCulture, out var m))
                {
                    VznosUch = m / 1000;
                }
            }
            catch
            {
                // ignored
            }
        }
    }
}
