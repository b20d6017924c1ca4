/*
 * Builds a flat record of text fields from key/value pairs. Each pair is a string array with the
 * key at index 0 and the value at index 1. Each property is looked up by its key, compared
 * ordinally and ignoring case; the first match wins, so later duplicates are ignored, and a
 * missing key yields an empty string. KodOrgtype is not read from a key but derived from BnkRegn.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace CnvSolsavanXML7504
{
    public class Rekw
    {
        /// <summary>
        /// Read from BNK_REGN; the constructor also derives KodOrgtype from it.
        /// </summary>
        public string BnkRegn { get; set; }

        public string BnkSoato { get; set; }

        public string BnkBik { get; set; }

        public string BnkKodKP { get; set; }

        public string BnkOKPO { get; set; }

        public string BnkMNSNUM { get; set; }

        public string BnkSname { get; set; }

        public string BnkName { get; set; }

        public string BnkAdrf { get; set; }

        public string BnkRukDlg { get; set; }

        public string BnkRukFio { get; set; }

        public string BnkBuhDlg { get; set; }

        public string BnkBuhFio { get; set; }

        public string RepOiDolg { get; set; }

        public string RepOiFio { get; set; }

        public string RepOiPhone { get; set; }

        public string BnkFax { get; set; }

        public string BnkEmailIs { get; set; }

        public string BnkVidOrg { get; set; }

        public string BnkState { get; set; }

        /// <summary>
        /// The three name parts are read from their own keys, independently of BnkRukFio; the
        /// constructor neither combines them nor checks them against it.
        /// </summary>
        public string BnkRukFam { get; set; }

        public string BnkRukIm { get; set; }

        public string BnkRukOt { get; set; }

        /// <summary>
        /// Derived from BnkRegn rather than read from a key; it stays null when BnkRegn is empty.
        /// </summary>
        public string KodOrgtype { get; set; }

        public string BnkAdrj { get; set; }

        /// <summary>
        /// The sequence is enumerated once per property, so a lazily produced sequence is run again
        /// for each lookup. Every element needs index 0, and matching elements also need index 1.
        /// </summary>
        public Rekw(IEnumerable<string[]> strings)
        {
            this.BnkRegn = strings.Where(s => 0 == string.Compare(s[0], "BNK_REGN", StringComparison.OrdinalIgnoreCase))
                            .Select(s => s[1]).FirstOrDefault() ?? string.Empty;
            // Takes the single character at index 1, e.g. "A7B" gives "7"; Substring throws when a
            // non-empty BnkRegn is shorter than two characters.
            if (BnkRegn != string.Empty)
                this.KodOrgtype = BnkRegn.Substring(1, 1);
            // Key spellings do not follow the property names uniformly, e.g. BNK_RUK_FIO for
            // BnkRukFio but BNK_RUKDLG for BnkRukDlg, so the input must use these exact keys,
            // apart from letter case.
            this.BnkBik = strings.Where(s => 0 == string.Compare(s[0], "BNK_BIK", StringComparison.OrdinalIgnoreCase))
                            .Select(s => s[1]).FirstOrDefault() ?? string.Empty;
            this.BnkKodKP = strings.Where(s => 0 == string.Compare(s[0], "BNK_KOD_KP", StringComparison.OrdinalIgnoreCase))
                            .Select(s => s[1]).FirstOrDefault() ?? string.Empty;
            this.BnkOKPO = strings.Where(s => 0 == string.Compare(s[0], "BNK_OKPO", StringComparison.OrdinalIgnoreCase))
                            .Select(s => s[1]).FirstOrDefault() ?? string.Empty;
            this.BnkMNSNUM = strings.Where(s => 0 == string.Compare(s[0], "BNK_MNSNUM", StringComparison.OrdinalIgnoreCase))
                            .Select(s => s[1]).FirstOrDefault() ?? string.Empty;
            this.BnkSname = strings.Where(s => 0 == string.Compare(s[0], "BNK_SNAME", StringComparison.OrdinalIgnoreCase))
                            .Select(s => s[1]).FirstOrDefault() ?? string.Empty;
            this.BnkName = strings.Where(s => 0 == string.Compare(s[0], "BNK_NAME", StringComparison.OrdinalIgnoreCase))
                            .Select(s => s[1]).FirstOrDefault() ?? string.Empty;
            this.BnkAdrf = strings.Where(s => 0 == string.Compare(s[0], "BNK_ADRF", StringComparison.OrdinalIgnoreCase))
                            .Select(s => s[1]).FirstOrDefault() ?? string.Empty;
            this.BnkRukDlg = strings.Where(s => 0 == string.Compare(s[0], "BNK_RUKDLG", StringComparison.OrdinalIgnoreCase))
                            .Select(s => s[1]).FirstOrDefault() ?? string.Empty;
            this.BnkRukFio = strings.Where(s => 0 == string.Compare(s[0], "BNK_RUK_FIO", StringComparison.OrdinalIgnoreCase))
                            .Select(s => s[1]).FirstOrDefault() ?? string.Empty;
            this.BnkBuhDlg = strings.Where(s => 0 == string.Compare(s[0], "BNK_BUHDLG", StringComparison.OrdinalIgnoreCase))
                            .Select(s => s[1]).FirstOrDefault() ?? string.Empty;
            this.BnkBuhFio = strings.Where(s => 0 == string.Compare(s[0], "BNK_BUH_FIO", StringComparison.OrdinalIgnoreCase))
                            .Select(s => s[1]).FirstOrDefault() ?? string.Empty;
            // These three use the REP_OI prefix rather than BNK, and are filled the same way.
            this.RepOiDolg = strings.Where(s => 0 == string.Compare(s[0], "REP_OI_DOLG", StringComparison.OrdinalIgnoreCase))
                            .Select(s => s[1]).FirstOrDefault() ?? string.Empty;
            this.RepOiFio = strings.Where(s => 0 == string.Compare(s[0], "REP_OI_FIO", StringComparison.OrdinalIgnoreCase))
                            .Select(s => s[1]).FirstOrDefault() ?? string.Empty;
            this.RepOiPhone = strings.Where(s => 0 == string.Compare(s[0], "REP_OI_PHONE", StringComparison.OrdinalIgnoreCase))
                            .Select(s => s[1]).FirstOrDefault() ?? string.Empty;
            this.BnkFax = strings.Where(s => 0 == string.Compare(s[0], "BNK_FAX", StringComparison.OrdinalIgnoreCase))
                            .Select(s => s[1]).FirstOrDefault() ?? string.Empty;
            this.BnkEmailIs = strings.Where(s => 0 == string.Compare(s[0], "BNK_EMAIL_IS", StringComparison.OrdinalIgnoreCase))
                            .Select(s => s[1]).FirstOrDefault() ?? string.Empty;
            this.BnkVidOrg = strings.Where(s => 0 == string.Compare(s[0], "BNK_VID_ORG", StringComparison.OrdinalIgnoreCase))
                            .Select(s => s[1]).FirstOrDefault() ?? string.Empty;
            this.BnkState = strings.Where(s => 0 == string.Compare(s[0], "BNK_STATE", StringComparison.OrdinalIgnoreCase))
                            .Select(s => s[1]).FirstOrDefault() ?? string.Empty;
            this.BnkRukFam = strings.Where(s => 0 == string.Compare(s[0], "BNK_RUK_FAM", StringComparison.OrdinalIgnoreCase))
                            .Select(s => s[1]).FirstOrDefault() ?? string.Empty;
            this.BnkRukIm = strings.Where(s => 0 == string.Compare(s[0], "BNK_RUK_IM", StringComparison.OrdinalIgnoreCase))
                            .Select(s => s[1]).FirstOrDefault() ?? string.Empty;
            this.BnkRukOt = strings.Where(s => 0 == string.Compare(s[0], "BNK_RUK_OT", StringComparison.OrdinalIgnoreCase))
                            .Select(s => s[1]).FirstOrDefault() ?? string.Empty;
            this.BnkAdrj = strings.Where(s => 0 == string.Compare(s[0], "BNK_ADRJ", StringComparison.OrdinalIgnoreCase))
                            .Select(s => s[1]).FirstOrDefault() ?? string.Empty;
        }
    }
}
