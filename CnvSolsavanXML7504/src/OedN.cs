/*
 * Collects report header values from key/value rows, where each row's first field is a key and its
 * second the value. It looks up fixed keys (OKUD, OKATO, OKPO, RNKO, BIKKO and three date keys)
 * case-insensitively. A missing key gives an empty string, not null. KodTU is then taken as the
 * first two characters of the OKATO value.
 */
using System.Collections.Generic;
using System.Linq;

namespace CnvSolsavanXML7504
{
    public class OedN
    {
        public string Okud { get; set; }

        public string Okato { get; set; }

        public string Okpo { get; set; }

        public string Rnko { get; set; }

        public string BikKo { get; set; }

        public string DtMo { get; set; }

        public string DtMe { get; set; }

        public string DtMf { get; set; }

        public string KodTU { get; set; }

        /// <summary>
        /// The sequence is enumerated once per key, eight times in all, so it must be
        /// re-enumerable, e.g. a list and not a one-shot iterator. Every row needs at least one
        /// field for the key test, and a matching row needs a second field for its value.
        /// </summary>
        public OedN(IEnumerable<string[]> strings)
        {
            // FirstOrDefault takes the first matching row, so a later duplicate key is ignored;
            // "okud" matches "OKUD".
            Okud = strings.
                    Where(s => string.Compare(s[0], "OKUD", System.StringComparison.OrdinalIgnoreCase) == 0).
                        Select(s => s[1]).FirstOrDefault() ?? string.Empty;
            Okato = strings.
                    Where(s => string.Compare(s[0], "OKATO", System.StringComparison.OrdinalIgnoreCase) == 0).
                        Select(s => s[1]).FirstOrDefault() ?? string.Empty;
            Okpo = strings.
                    Where(s => string.Compare(s[0], "OKPO", System.StringComparison.OrdinalIgnoreCase) == 0).
                        Select(s => s[1]).FirstOrDefault() ?? string.Empty;
            Rnko = strings.
                    Where(s => string.Compare(s[0], "RNKO", System.StringComparison.OrdinalIgnoreCase) == 0).
                        Select(s => s[1]).FirstOrDefault() ?? string.Empty;
            BikKo = strings.
                    Where(s => string.Compare(s[0], "BIKKO", System.StringComparison.OrdinalIgnoreCase) == 0).
                        Select(s => s[1]).FirstOrDefault() ?? string.Empty;

            DtMo = strings.
                    Where(s => string.Compare(s[0], "DTMO", System.StringComparison.OrdinalIgnoreCase) == 0).
                        Select(s => s[1]).FirstOrDefault() ?? string.Empty;
            DtMe = strings.
                    Where(s => string.Compare(s[0], "DTME", System.StringComparison.OrdinalIgnoreCase) == 0).
                        Select(s => s[1]).FirstOrDefault() ?? string.Empty;
            DtMf = strings.
                    Where(s => string.Compare(s[0], "DTMF", System.StringComparison.OrdinalIgnoreCase) == 0).
                        Select(s => s[1]).FirstOrDefault() ?? string.Empty;

            try
            {
                // For an OKATO of "45286560000", KodTU becomes "45". A value shorter than two
                // characters makes Substring throw; the exception is swallowed and KodTU stays
                // null.
                KodTU = Okato.Substring(0, 2);
            }
            catch
            {
                // ignored
            }
        }
    }
}
