/*
 * Builds the lines of a SolsavanForm from the Ф802 and Ф803 sections of one XML report element,
 * with one method per table layout. The add_F802KK_* and add_F803KK methods write one line per row
 * number and call add_empty to insert placeholders, so the output follows a fixed list of row
 * numbers rather than the input order. The add_802KK_* and add_803KK_* methods write one line per
 * distinct organization number, with one column per entry of a fixed row list. The
 * per-organization methods share the num_org buffer: each one clears it, fills it through
 * is_new_num_org, and then reads it back, so no two of them may interleave. Some columns appear
 * only when vermeta equals one specific URN.
 */
using System;
using System.Xml;

namespace CnvSolsavanXml
{
    internal partial class KcCnvKOH2 : KcConverter
    {
        /// <summary>
        /// Capacity of num_org. Every per-organization method resets this many slots before
        /// collecting, and is_new_num_org scans at most this many.
        /// </summary>
        private int num_org_len;
        /// <summary>
        /// Shared scratch list of organization numbers. It is filled from index 0 upward with no
        /// gaps, so the first empty slot marks the end of the filled part; is_new_num_org relies on
        /// this.
        /// </summary>
        private String[] num_org;

        /// <summary>
        /// Copies each child of the optional Ф802_Спр1 element into one line: НомерСтроки, then
        /// КонсКорр, then Итого. Nothing is added when the element is absent.
        /// </summary>
        private void add_F802KK_S1(SolsavanForm dat800I, XmlNode dat)
        {
            // The string indexer returns the first child element with that name, or null when
            // there is none, which the null check relies on.
            XmlNode x802_Spr1 = dat["Ф802_Спр1"];

            if (x802_Spr1 != null)
            {
                for (int i = 0; i < x802_Spr1.ChildNodes.Count; i++)
                {
                    XmlNode xCat = x802_Spr1.ChildNodes[i];
                    // Each optional field is read once for the test and once for the value. A null
                    // or empty result becomes "-", so the two value fields of these lines are
                    // never empty, while the row number passes through as read.
                    SolsavanLine klCat = new SolsavanLine(nvl(xCat, "НомерСтроки"), (!string.IsNullOrEmpty(nvl(xCat, "КонсКорр")) ? nvl(xCat, "КонсКорр") : "-"), (!string.IsNullOrEmpty(nvl(xCat, "Итого")) ? nvl(xCat, "Итого") : "-"));
                    dat800I.addLine(klCat);
                }
            }
        }

        /// <summary>
        /// Same walk as add_F802KK_S1 but over Ф802_Спр2, with two fields per line (НомерСтроки and
        /// Итого) and no "-" substitution, so empty values pass through unchanged.
        /// </summary>
        private void add_F802KK_S2(SolsavanForm dat800I, XmlNode dat)
        {
            XmlNode x802_Spr12 = dat["Ф802_Спр2"];

            if (x802_Spr12 != null)
            {
                for (int i = 0; i < x802_Spr12.ChildNodes.Count; i++)
                {
                    XmlNode xCat = x802_Spr12.ChildNodes[i];
                    SolsavanLine klCat = new SolsavanLine(nvl(xCat, "НомерСтроки"), nvl(xCat, "Итого"));
                    dat800I.addLine(klCat);
                }
            }
        }

        /// <summary>
        /// Writes the Ф802 table as one line per row number in num_amp order. Each expected number,
        /// up to the last one present in the input, gets either a data line or an add_empty
        /// placeholder. Numbers after the last present row get nothing. Extra placeholders labelled
        /// "NUM" and "I" come first, and one more follows every data row.
        /// </summary>
        private void add_F802KK_3(SolsavanForm dat800I, XmlNode dat)
        {
            XmlNode x802 = dat["Ф802"];

            if (x802 != null)
            {
                // Field names read from each row node into arr_val at the same index. Index 0 is
                // the row number used for matching; indexes 1 and 2 become the last two fields of
                // the data line.
                string[] arr_row_num = { "НомерСтроки", "КонсКорр", "Итого" };
                string[] arr_val = new string[3];
                // Expected row numbers in output order. Input rows must appear in this same order,
                // since cur0 only moves forward. Compared with add_F802KK_2, this list adds 6.4,
                // 6.5, 16.5, 16.6, 31.1 and 31.2, lacks 32.2, 33.1 and 35, and ends at 34.
                string[] num_amp = { "1", "2", "2.1", "2.1.1",
                    "3", "4", "4.1", "4.1.1", "4.1.2", "4.2", "5",
                    "5.1", "5.1.1", "5.2", "5.3", "6", "6.1", "6.1.1", "6.2", "6.2.1", "6.3", "6.4", "6.5", "7", "8",
                    "9", "9.1", "10", "10.1",
                    "10.2", "10.3", "11", "11.1", "11.1.1", "11.1.2", "12", "13", "14", "15", "15.1", "15.2",
                    "15.3", "15.4",
                    "15.5", "15.6", "16", "16.1", "16.2", "16.3", "16.4", "16.5", "16.6", "17", "17.1", "17.2",
                    "17.3", "17.4", "18", "19", "19.1", "20", "21", "22", "22.1", "22.2",
                    "23", "24", "25", "26", "27", "28", "29", "30", "31", "31.1", "31.2", "32", "32.1", "33", "34" };
                // Index into num_amp of the next expected row number; it is advanced past every
                // entry that is matched or padded.
                int cur0 = 0;

                // Костыль
                add_empty(dat800I, "NUM", 9);
                // Костыль
                add_empty(dat800I, "I", 9);
                
                // Before this loop the "NUM" and "I" placeholders are already written, so data
                // lines always follow those two.
                for (int i = 0; i < x802.ChildNodes.Count; i++)
                {
                    XmlNode node802 = x802.ChildNodes[i];

                    for (int j = 0; j < arr_row_num.Length; j++)
                    {
                        arr_val[j] = nvl(node802, arr_row_num[j]);
                    }

                    // Example: the input rows are "1" and then "2.1". Row "1" equals num_amp[0],
                    // so cur0 becomes 1. Row "2.1" differs from num_amp[1] ("2"), so the else
                    // branch runs.
                    if (arr_val[0] == num_amp[cur0])
                    {
                        cur0++;
                    }
                    else
                    {
                        // Writes a placeholder for each expected number the input skipped; the
                        // cur0++ after the loop then steps past the matched entry. Continuing the
                        // example: one placeholder "2" is written, cur0 becomes 2 where "2.1"
                        // matches, the loop stops, and cur0 becomes 3.
                        while (arr_val[0] != num_amp[cur0])
                        {
                            add_empty(dat800I, num_amp[cur0], 9);
                            cur0++;
                        }
                        cur0++;
                    }

                    // Костыль
                    SolsavanLine lin_802 = new SolsavanLine(arr_val[0]);
                    // Only the first child of the row node is read, for Значение802; any further
                    // children are ignored here.
                    XmlNode xOtr = node802.ChildNodes[0];
                    lin_802.Add(nvl(xOtr, "Значение802"));
                    // Костыль
                    line_ap_add_empty(lin_802, 6);
                    // Start r2_302_1 r2_302_2 r2_302_3
                    for (int i1 = 1; i1 < 3; i1++)
                    {
                        lin_802.Add(arr_val[i1]);
                    }
                    dat800I.addLine(lin_802);
                    // After every data row another add_empty call follows. It is labelled "II"
                    // after row 14, "III" after row 21, and has an empty label after any other
                    // row.
                    add_empty(dat800I, (arr_val[0] == "14"
                                      ? "II"
                                      : (arr_val[0] == "21"
                                        ? "III"
                                        : string.Empty)), 9);
                }
            }
        }

        /// <summary>
        /// Same algorithm as add_F802KK_3, including the "NUM"/"I" lead placeholders and the
        /// "II"/"III" markers after rows 14 and 21; only the num_amp sequence differs.
        /// </summary>
        private void add_F802KK_2(SolsavanForm dat800I, XmlNode dat)
        {
            XmlNode x802 = dat["Ф802"];

            if (x802 != null)
            {
                string[] arr_row_num = { "НомерСтроки", "КонсКорр", "Итого" };
                string[] arr_val = new string[3];
                // Row order for this layout: it lacks 6.4, 6.5, 16.5, 16.6, 31.1 and 31.2 but
                // includes 32.2, 33.1 and 35, ending at 35.
                string[] num_amp = { "1", "2", "2.1", "2.1.1",
                    "3", "4", "4.1", "4.1.1", "4.1.2", "4.2", "5",
                    "5.1", "5.1.1", "5.2", "5.3", "6", "6.1", "6.1.1", "6.2", "6.2.1", "6.3", "7", "8",
                    "9", "9.1", "10", "10.1",
                    "10.2", "10.3", "11", "11.1", "11.1.1", "11.1.2", "12", "13", "14", "15", "15.1", "15.2",
                    "15.3", "15.4",
                    "15.5", "15.6", "16", "16.1", "16.2", "16.3", "16.4", "17", "17.1", "17.2",
                    "17.3", "17.4", "18", "19", "19.1", "20", "21", "22", "22.1", "22.2",
                    "23", "24", "25", "26", "27", "28", "29", "30", "31", "32", "32.1", "32.2", "33", "33.1", "34", "35" };
                int cur0 = 0;

                // Костыль
                add_empty(dat800I, "NUM", 9);
                // Костыль
                add_empty(dat800I, "I", 9);

                for (int i = 0; i < x802.ChildNodes.Count; i++)
                {
                    XmlNode node802 = x802.ChildNodes[i];

                    for (int j = 0; j < arr_row_num.Length; j++)
                    {
                        arr_val[j] = nvl(node802, arr_row_num[j]);
                    }

                    // Matching works as in add_F802KK_3: a direct hit advances cur0 by one,
                    // otherwise skipped numbers are padded first.
                    if (arr_val[0] == num_amp[cur0])
                    {
                        cur0++;
                    }
                    else
                    {
                        while (arr_val[0] != num_amp[cur0])
                        {
                            add_empty(dat800I, num_amp[cur0], 9);
                            cur0++;
                        }
                        cur0++;
                    }

                    // The data line layout matches add_F802KK_3: row number, first child's
                    // Значение802, padding, КонсКорр, Итого.
                    SolsavanLine lin_802 = new SolsavanLine(arr_val[0]);
                    XmlNode xOtr = node802.ChildNodes[0];
                    lin_802.Add(nvl(xOtr, "Значение802"));
                    // Костыль
                    line_ap_add_empty(lin_802, 6);
                    // Start r2_302_1 r2_302_2 r2_302_3
                    for (int i1 = 1; i1 < 3; i1++)
                    {
                        lin_802.Add(arr_val[i1]);
                    }
                    dat800I.addLine(lin_802);
                    add_empty(dat800I, (
                                    arr_val[0] == "14"
                                      ? "II"
                                      : (arr_val[0] == "21"
                                        ? "III"
                                        : string.Empty)), 9);
                }
            }
        }

        /// <summary>
        /// Writes Ф803 block r, the r-th child of Ф803, as one line per entry of fld_803, in
        /// fld_803 order, after a leading "NUM" placeholder. For each requested row number, every
        /// category with that НомерСтроки yields a data line. A requested number with no match gets
        /// an add_empty placeholder.
        /// </summary>
        private void add_F803KK(SolsavanForm dat800I, XmlNode dat, int r, string[] fld_803)
        {

            XmlNode x803 = dat["Ф803"];

            if (x803 != null)
            {
                string[] arr_row_num = { "НомерСтроки", "КонсКорр", "Итого" };
                string[] arr_val = new string[3];
                // Костыль
                add_empty(dat800I, "NUM", 9);

                // r is used directly as a child index, so Ф803 must have more than r children.
                XmlNode xCur = x803.ChildNodes[r];

                // Output order comes from fld_803, so rows in the input that are not listed there
                // are never written.
                foreach (String str_fld in fld_803)
                {

                    bool bFound = false;

                    // The whole category list is searched for each requested field, and the loop
                    // does not stop at a match.
                    for (int i = 0; i < xCur.ChildNodes.Count; i++)
                    {

                        XmlNode xCat = xCur.ChildNodes[i];

                        if (nvl(xCat, "НомерСтроки") == str_fld)
                        {
                            bFound = true;
                            for (int j = 0; j < arr_row_num.Length; j++)
                            {
                                arr_val[j] = nvl(xCat, arr_row_num[j]);
                            }
                            SolsavanLine lin_803kk = new SolsavanLine(str_fld);
                            // In block 1, row 2 is always written as a placeholder instead of
                            // data, even when the input has it. bFound is already true, so no
                            // second placeholder is added after the loop.
                            if (str_fld == "2" && r == 1)
                            {
                                add_empty(dat800I, "2", 9);
                            }
                            else
                            {
                                // Start r2_302_1 r2_302_2 r2_302_3
                                XmlNode xDetail = xCat.ChildNodes[0];
                                // Only the first detail child is read. Its НомерОрганизации
                                // attribute must exist, because .Value is taken from the indexer
                                // result directly.
                                if (xDetail.Attributes["НомерОрганизации"].Value != "0")
                                {
                                    lin_803kk.Add(nvl(xDetail, "Значение803"));
                                }
                                else
                                {
                                    lin_803kk.Add(nvl(xDetail, "Значение803"));
                                }
                                // Костыль
                                line_ap_add_empty(lin_803kk, 6);
                                // End r2_302_1 r2_302_2 r2_302_3
                                for (int i1 = 1; i1 < 3; i1++)
                                {
                                    lin_803kk.Add(arr_val[i1]);
                                }
                                dat800I.addLine(lin_803kk);
                            }
                        }
                    }
                    // Row 24.1 is expected only when vermeta equals this URN. For any other
                    // version it counts as found, so a missing 24.1 produces no placeholder; a
                    // 24.1 present in the input is still written above.
                    if (str_fld == "24.1")
                    {
                        if (this.vermeta != "urn:cbr-ru:rep800I:v1.2.4.5") {
                            bFound = true;
                        }
                    }
                    // Every requested row without a matching category still occupies a position in
                    // the output, through a placeholder line.
                    if (!bFound)
                    {
                        add_empty(dat800I, str_fld, 9);
                    }
                }
            }
        }

        /// <summary>
        /// Maps a block index to true for 0, 1, 4 and 5. The values 2 and 3, and any other value
        /// including negatives, give false.
        /// </summary>
        private bool is_803(int r)
        {
            bool res = false;
            switch (r)
            {
                case 0:
                case 1:
                case 4:
                case 5:
                    res = true;
                    break;
                case 2:
                case 3:
                default:
                    res = false;
                    break;
            }
            return res;
        }

        /// <summary>
        /// True only for block indexes 3, 4 and 5, so indexes 4 and 5 satisfy both this test and
        /// is_803.
        /// </summary>
        private bool is_pif(int r)
        {
            return (r == 3 || r == 4 || r == 5);
        }

        /// <summary>
        /// Tells whether num_org_cur is an organization number not yet in num_org. Empty and "0"
        /// are never new. Example: with num_org = {"12","7","",…}, "7" matches slot 1 and gives
        /// false, while "5" reaches the empty slot 2 and gives true.
        /// </summary>
        private bool is_new_num_org(string num_org_cur)
        {

            if (string.IsNullOrEmpty(num_org_cur) || num_org_cur == "0") {
                return false;
            }

            bool res = false;

            // An empty slot ends the scan with true, because filling is contiguous and nothing
            // beyond that slot is set. When num_org_len is 0, or all slots are filled without a
            // match, res stays false and the method returns true.
            for (int i = 0; i < num_org_len; i++)
            {
                if (string.IsNullOrEmpty(num_org[i]))
                {
                    return true;
                }
                else
                {
                    res = (num_org[i] == num_org_cur);
                    if (res)
                    {
                        break;
                    }
                }
            }
            // res is true only after a match, so the negation reports the number as new in every
            // other case.
            return (!res);
        }

        /// <summary>
        /// Builds one line per distinct organization found in Ф803 block r. pif 0 selects details
        /// whose ПризнакПИФ is empty; pif 1 selects those whose ПризнакПИФ is "1". Block 0 with pif
        /// 0 uses the amp_0 row list; every other case uses amp_208. Each line holds a label, the
        /// organization number, one value per listed row and the fixed tail "1", "1", empty.
        /// </summary>
        private void add_803KK_1(SolsavanForm dat800I, XmlNode dat, int r, int pif)
        {

            // Row list for block 0, containing 24.1, which is written only for one vermeta value.
            string[] amp_0 = { "1", "1.1", "1.2", "1.3", "1.4", "2", "2.1", "2.2", "2.3", "3", "4", "5", "6", "6.1", "7", "7.1", "8", "8.1", "9", "10",
                "11", "12", "13", "14", "15", "16", "17", "18", "19", "20", "21", "21.1", "21.2", "21.3", "22", "23", "24", "24.1", "25", "26", "26.1", "26.2" };

            // Row list for blocks other than 0, and for block 0 when pif is 1 after the
            // reassignment below.
            string[] amp_208 = { "1", "2", "3", "3.1", "3.2", "4", "5", "6", "6.1", "6.2", "7", "8", "9", "10" };

            // Reassigns only the local array. The pif 1, r 0 case then goes through the generic
            // branch with the amp_0 rows, while pif 0, r 0 takes the dedicated amp_0 branch, which
            // has the 24.1 version check.
            if (pif == 1 && r == 0)
            {
                amp_208 = amp_0;
            }
            
            // num_org is cleared so that is_new_num_org's empty-slot test starts from a blank
            // list; j counts the slots filled in this call.
            for (int i = 0; i < num_org_len; i++)
            {
                num_org[i] = string.Empty;
            }
            int j = 0;

            XmlNode x803 = dat["Ф803"];

            if (x803 != null)
            {
                // Block r is taken by child index, as in add_F803KK, so Ф803 needs more than r
                // children.
                XmlNode xCur = x803.ChildNodes[r];

                for (int i = 0; i < xCur.ChildNodes.Count; i++)
                {
                    XmlNode xCat = xCur.ChildNodes[i];
                    // Only categories with more than one detail child contribute organization
                    // numbers; a category with a single detail adds none.
                    if (xCat.ChildNodes.Count > 1)
                    {
                        for (int i1 = 0; i1 < xCat.ChildNodes.Count; i1++)
                        {
                            XmlNode xDetail = xCat.ChildNodes[i1];
                            // Organization numbers 0 and 999 are never collected. For a pif value
                            // other than 0 or 1 nothing is collected, j stays 0 and no lines are
                            // written.
                            if (nvl(xDetail, "НомерОрганизации") != "0" && nvl(xDetail, "НомерОрганизации") != "999")
                            {
                                if (pif == 0)
                                {
                                    if (string.IsNullOrEmpty(nvl(xDetail, "ПризнакПИФ")))
                                    {
                                        // опрелим для всех типов орг.кроме ПИФ
                                        if (is_new_num_org(nvl(xDetail, "НомерОрганизации")))
                                        {
                                            // New numbers are stored in order of first appearance
                                            // across categories and details, which fixes the order
                                            // of the output lines.
                                            num_org[j] = nvl(xDetail, "НомерОрганизации");
                                            j++;
                                        }
                                    }
                                }
                                else if (pif == 1)
                                {
                                    if (nvl(xDetail, "ПризнакПИФ") == "1")
                                    {
                                        // определим для ПИФ
                                        if (is_new_num_org(nvl(xDetail, "НомерОрганизации")))
                                        {
                                            num_org[j] = nvl(xDetail, "НомерОрганизации");
                                            j++;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                // One output line per collected organization. The label is "PF" for PIF mode;
                // otherwise it is whatever get_Cat_xml returns for that organization number.
                for (int i = 0; i < j; i++)
                {
                    SolsavanLine line_ins = new SolsavanLine((pif == 1 ? "PF" : get_Cat_xml(dat, num_org[i])), num_org[i]);
                    if (r == 0 && pif == 0)
                    {
                        for (int i1 = 0; i1 < amp_0.Length; i1++)
                        {

                            bool bFound = false;
                            // Row 24.1 adds no column at all, not even an empty one, unless
                            // vermeta is this URN, so the width of the line depends on the
                            // version.
                            if (amp_0[i1] != "24.1" || this.vermeta == "urn:cbr-ru:rep800I:v1.2.4.5")
                            {
                                string str_amt = string.Empty;
                                // Only the first category with the row number is examined, and
                                // within it only the first detail for this organization. If that
                                // detail carries a PIF flag, the column stays empty. Example: a
                                // row "3" with details for org 12 that is flagged and then
                                // unflagged gives an empty column.
                                foreach (XmlNode xCat in xCur)
                                {
                                    if (nvl(xCat, "НомерСтроки") == amp_0[i1])
                                    {

                                        foreach (XmlNode xDetail in xCat.ChildNodes)
                                        {
                                            if (nvl(xDetail, "НомерОрганизации") == num_org[i])
                                            {
                                                if (!string.IsNullOrEmpty(nvl(xDetail, "ПризнакПИФ")))
                                                {
                                                    break;
                                                }
                                                else
                                                {
                                                    str_amt = nvl(xDetail, "Значение803");
                                                    bFound = true;
                                                    break;
                                                }
                                            }
                                        }
                                        break;
                                    }
                                }
                                // Each row that passes the version check contributes exactly one
                                // column, empty when no value was found.
                                if (bFound)
                                {
                                    line_ins.Add(str_amt);
                                }
                                else
                                {
                                    line_ins.Add("");
                                }
                            }
                        }
                    }
                    else
                    {
                        // Generic branch. For each listed row, every category with that row number
                        // is visited. Within a category, the first detail matching the
                        // organization and the PIF mode supplies Значение803 and ends that
                        // category's scan.
                        for (int i1 = 0; i1 < amp_208.Length; i1++)
                        {

                            bool bFound = false;

                            for (int i2 = 0; i2 < xCur.ChildNodes.Count; i2++)
                            {
                                
                                XmlNode xCat = xCur.ChildNodes[i2];
                                
                                if (nvl(xCat, "НомерСтроки") == amp_208[i1])
                                {
                                    
                                    // Skips the second category of block 1 when its row number is
                                    // "2", consistent with add_F803KK writing a placeholder for
                                    // that row in block 1. The column is then filled empty by the
                                    // not-found path.
                                    if (r != 1 || i2 != 1 || nvl(xCat, "НомерСтроки") != "2")
                                    {
                                        
                                        for (int i3 = 0; i3 < xCat.ChildNodes.Count; i3++)
                                        {
                                            
                                            XmlNode xDetail = xCat.ChildNodes[i3];
                                            
                                            string nn = nvl(xDetail, "НомерОрганизации");
                                            
                                            // With pif 0, details that carry a PIF flag are passed
                                            // over and the scan goes on to the next detail.
                                            if (pif == 0 && string.IsNullOrEmpty(nvl(xDetail, "ПризнакПИФ")))
                                            {
                                                if (nn == num_org[i])
                                                {
                                                    bFound = true;
                                                    line_ins.Add(nvl(xDetail, "Значение803"));
                                                    break;
                                                }
                                            }
                                            else if (pif == 1 && nvl(xDetail, "ПризнакПИФ") == "1" && nn == num_org[i])
                                            {
                                                
                                                bFound = true;
                                                line_ins.Add(nvl(xDetail, "Значение803"));
                                                
                                                // When the matched detail's own НомерСтроки is "24",
                                                // the following sibling detail decides the next
                                                // step. If that sibling's НомерСтроки is "24.1",
                                                // nothing more is added; otherwise an extra empty
                                                // column is inserted right after this value.
                                                if (nvl(xDetail, "НомерСтроки") != "24")
                                                {
                                                    break;
                                                }
                                                else
                                                {
                                                    
                                                    XmlNode xDetail2 = xCat.ChildNodes[i3 + 1];
                                                    
                                                    if (nvl(xDetail2, "НомерСтроки") == "24.1")
                                                    {
                                                        break;
                                                    }
                                                    else
                                                    {
                                                        line_ins.Add(string.Empty);
                                                        break;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            // A listed row with no matching value still adds one empty column,
                            // keeping later columns aligned.
                            if (!bFound)
                            {
                                line_ins.Add(string.Empty);
                            }
                        }
                    }
                    // Fixed tail appended to every organization line: "1", "1" and an empty field.
                    line_ins.Add("1");
                    line_ins.Add("1");
                    line_ins.Add(string.Empty);
                    dat800I.addLine(line_ins);
                }
            }
        }

        /// <summary>
        /// Same logic as add_803KK_1, but the caller supplies the row lists. val0 plays the role of
        /// amp_0, and fld_803kk_r2_1 plays the role of amp_208.
        /// </summary>
        private void add_803KK_1_(SolsavanForm dat800I, XmlNode dat, int r, int pif, string[] val0, string[] fld_803kk_r2_1)
        {

            // Reassigning the parameter changes only this call's local reference; the caller's
            // array variable keeps pointing to its own array.
            if (pif == 1 && r == 0)
            {
                fld_803kk_r2_1 = val0;
            }
            
            // Clears the shared buffer before collecting, as in add_803KK_1; j counts the
            // collected organizations.
            for (int i = 0; i < num_org_len; i++)
            {
                num_org[i] = string.Empty;
            }
            int j = 0;

            XmlNode x803 = dat["Ф803"];

            if (x803 != null)
            {
                XmlNode xCur = x803.ChildNodes[r];

                for (int i = 0; i < xCur.ChildNodes.Count; i++)
                {
                    XmlNode xCat = xCur.ChildNodes[i];
                    // As in add_803KK_1, only categories with more than one detail contribute
                    // organization numbers, and 0 and 999 are excluded.
                    if (xCat.ChildNodes.Count > 1)
                    {
                        for (int i1 = 0; i1 < xCat.ChildNodes.Count; i1++)
                        {
                            XmlNode xDetail = xCat.ChildNodes[i1];
                            if (nvl(xDetail, "НомерОрганизации") != "0" && nvl(xDetail, "НомерОрганизации") != "999")
                            {
                                if (pif == 0)
                                {
                                    if (string.IsNullOrEmpty(nvl(xDetail, "ПризнакПИФ")))
                                    {
                                        // опрелим для всех типов орг.кроме ПИФ
                                        if (is_new_num_org(nvl(xDetail, "НомерОрганизации")))
                                        {
                                            num_org[j] = nvl(xDetail, "НомерОрганизации");
                                            j++;
                                        }
                                    }
                                }
                                else if (pif == 1)
                                {
                                    if (nvl(xDetail, "ПризнакПИФ") == "1")
                                    {
                                        // определим для ПИФ
                                        if (is_new_num_org(nvl(xDetail, "НомерОрганизации")))
                                        {
                                            num_org[j] = nvl(xDetail, "НомерОрганизации");
                                            j++;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                for (int i = 0; i < j; i++)
                {
                    // The label is "PF" in PIF mode; otherwise it comes from get_Cat_xml for the
                    // organization number.
                    SolsavanLine line_ins = new SolsavanLine((pif == 1 ? "PF" : get_Cat_xml(dat, num_org[i])), num_org[i]);
                    if (r == 0 && pif == 0)
                    {
                        for (int i1 = 0; i1 < val0.Length; i1++)
                        {

                            bool bFound = false;
                            // The 24.1 entry of val0 is dropped entirely unless vermeta is this
                            // URN, so callers get a version-dependent column count.
                            if (val0[i1] != "24.1" || this.vermeta == "urn:cbr-ru:rep800I:v1.2.4.5")
                            {
                                string str_amt = string.Empty;
                                // The first category with the row number decides, and a
                                // PIF-flagged first detail for the organization leaves the column
                                // empty.
                                foreach (XmlNode xCat in xCur)
                                {
                                    if (nvl(xCat, "НомерСтроки") == val0[i1])
                                    {

                                        foreach (XmlNode xDetail in xCat.ChildNodes)
                                        {
                                            if (nvl(xDetail, "НомерОрганизации") == num_org[i])
                                            {
                                                if (!string.IsNullOrEmpty(nvl(xDetail, "ПризнакПИФ")))
                                                {
                                                    break;
                                                }
                                                else
                                                {
                                                    str_amt = nvl(xDetail, "Значение803");
                                                    bFound = true;
                                                    break;
                                                }
                                            }
                                        }
                                        break;
                                    }
                                }
                                if (bFound)
                                {
                                    line_ins.Add(str_amt);
                                }
                                else
                                {
                                    line_ins.Add("");
                                }
                            }
                        }
                    }
                    else
                    {
                        for (int i1 = 0; i1 < fld_803kk_r2_1.Length; i1++)
                        {

                            bool bFound = false;

                            for (int i2 = 0; i2 < xCur.ChildNodes.Count; i2++)
                            {

                                XmlNode xCat = xCur.ChildNodes[i2];

                                if (nvl(xCat, "НомерСтроки") == fld_803kk_r2_1[i1])
                                {

                                    // Same block 1, row 2 skip as in add_803KK_1, so that column
                                    // comes out empty.
                                    if (r != 1 || i2 != 1 || nvl(xCat, "НомерСтроки") != "2")
                                    {

                                        for (int i3 = 0; i3 < xCat.ChildNodes.Count; i3++)
                                        {

                                            XmlNode xDetail = xCat.ChildNodes[i3];
                                            string nn = nvl(xDetail, "НомерОрганизации");

                                            if (pif == 0 && string.IsNullOrEmpty(nvl(xDetail, "ПризнакПИФ")))
                                            {
                                                if (nn == num_org[i])
                                                {
                                                    bFound = true;
                                                    line_ins.Add(nvl(xDetail, "Значение803"));
                                                    break;
                                                }
                                            }
                                            else if (pif == 1 && nvl(xDetail, "ПризнакПИФ") == "1" && nn == num_org[i])
                                            {
                                                bFound = true;
                                                line_ins.Add(nvl(xDetail, "Значение803"));
                                                // The row "24" lookahead behaves as in add_803KK_1:
                                                // an extra empty column is added unless the next
                                                // sibling detail is row "24.1".
                                                if (nvl(xDetail, "НомерСтроки") != "24")
                                                {
                                                    break;
                                                }
                                                else
                                                {
                                                    XmlNode xDetail2 = xCat.ChildNodes[i3 + 1];
                                                    if (nvl(xDetail2, "НомерСтроки") == "24.1")
                                                    {
                                                        break;
                                                    }
                                                    else
                                                    {
                                                        line_ins.Add(string.Empty);
                                                        break;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            // Every entry of fld_803kk_r2_1 yields at least one column.
                            if (!bFound)
                            {
                                line_ins.Add(string.Empty);
                            }
                        }
                    }
                    // Same fixed tail "1", "1", empty as the other organization lines.
                    line_ins.Add("1");
                    line_ins.Add("1");
                    line_ins.Add(string.Empty);
                    dat800I.addLine(line_ins);
                }
            }
        }

        /// <summary>
        /// Builds per-organization lines from Ф802. Distinct organization numbers are collected as
        /// in add_803KK_1, except that only "0" is excluded, not "999". Then, for each
        /// organization, the Значение802 of every row in amp is appended after a label, the number
        /// and an empty field, followed by the fixed tail.
        /// </summary>
        private void add_802KK_1(SolsavanForm dat800I, XmlNode dat, int pif)
        {
            // Column order of the output. "Пассивы" and "Капитал" are looked up like row numbers,
            // so they produce a column that stays empty unless a category carries that exact
            // НомерСтроки.
            string[] amp = { "1", "2", "2.1", "2.1.1",
                    "3", "4", "4.1", "4.2", "5", "6", "6.1",
                    "6.2", "7", "8", "8.1", "9", "10", "10.1", "11", "11.1", "11.2", "11.3", "12", "12.1", "13", "14", "15", "Пассивы", "16", "16.1",
                    "17", "18", "18.1", "19", "19.1", "19.2", "20", "21", "21.1", "21.2", "21.3", "21.4", "22", "23", "23.1",
                    "23.2", "24", "25", "Капитал", "26", "26.1", "26.2", "27", "28", "29", "30", "31", "32", "33", "33.1", "34", "34.1", "35", "36" };
            for (int i = 0; i < num_org_len; i++)
            {
                num_org[i] = string.Empty;
            }
            int j = 0;
            XmlNode x802 = dat["Ф802"];

            if (x802 != null)
            {
                string[] arr_amp = new string[x802.ChildNodes.Count];
                for (int i = 0; i < x802.ChildNodes.Count; i++)
                {
                    XmlNode xCat = x802.ChildNodes[i];
                    arr_amp[i] = nvl(xCat, "НомерСтроки");
                    if (xCat.ChildNodes.Count > 1)
                    {
                        for (int i1 = 0; i1 < xCat.ChildNodes.Count; i1++)
                        {
                            XmlNode xDetail = xCat.ChildNodes[i1];
                            // Here only "0" is filtered; is_new_num_org also rejects empty numbers
                            // and "0".
                            if (nvl(xDetail, "НомерОрганизации") != "0")
                            {
                                if (pif == 0)
                                {
                                    if (string.IsNullOrEmpty(nvl(xDetail, "ПризнакПИФ")))
                                    {
                                        // опрелим для всех типов орг.кроме ПИФ
                                        if (is_new_num_org(nvl(xDetail, "НомерОрганизации")))
                                        {
                                            num_org[j] = nvl(xDetail, "НомерОрганизации");
                                            j++;
                                        }
                                    }
                                }
                                else if (pif == 1)
                                {
                                    if (nvl(xDetail, "ПризнакПИФ") == "1")
                                    {
                                        // определим для ПИФ
                                        if (is_new_num_org(nvl(xDetail, "НомерОрганизации")))
                                        {
                                            num_org[j] = nvl(xDetail, "НомерОрганизации");
                                            j++;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                for (int i = 0; i < j; i++)
                {
                    // The third field is always empty, so the values start one position later than
                    // in the Ф803 lines.
                    SolsavanLine line_ins = new SolsavanLine((pif == 1 ? "PF" : get_Cat_xml(dat, num_org[i])), num_org[i], string.Empty);
                    for (int i1 = 0; i1 < amp.Length; i1++)
                    {

                        // Row 8.1 adds no column unless vermeta is this URN; every other amp entry
                        // adds exactly one column.
                        if (amp[i1] != "8.1" || this.vermeta == "urn:cbr-ru:rep800I:v1.2.4.5")
                        {
                            String sOutData = String.Empty;
                            // The first category with the row number decides. Within it, the first
                            // detail for this organization ends the scan, and its value is used
                            // only when its PIF flag agrees with pif; otherwise the column stays
                            // empty.
                            foreach (XmlNode xCat in x802.ChildNodes)
                            {
                                if (nvl(xCat, "НомерСтроки") == amp[i1])
                                {
                                    for (int i2 = 0; i2 < xCat.ChildNodes.Count; i2++)
                                    {
                                        XmlNode xDetail = xCat.ChildNodes[i2];
                                        if (nvl(xDetail, "НомерОрганизации") == num_org[i])
                                        {
                                            if (pif == 0 && string.IsNullOrEmpty(nvl(xDetail, "ПризнакПИФ")))
                                            {
                                                sOutData = nvl(xDetail, "Значение802");
                                            }
                                            else if (pif == 1 && nvl(xDetail, "ПризнакПИФ") == "1")
                                            {
                                                sOutData = nvl(xDetail, "Значение802");
                                            }
                                            break;
                                        }
                                    }
                                    break;
                                }
                            }
                            line_ins.Add(sOutData);
                        }
                    }
                    // Fixed tail "1", "1", empty, the same as the other organization lines.
                    line_ins.Add("1");
                    line_ins.Add("1");
                    line_ins.Add(string.Empty);
                    dat800I.addLine(line_ins);
                }
            }
        }

        /// <summary>
        /// Per-organization Ф802 lines whose amp list is add_F802KK_3's row set with "Пассивы"
        /// inserted after 14 and "Капитал" after 21. The pif 0 and pif 1 cases run separate output
        /// loops, and no column depends on vermeta.
        /// </summary>
        private void add_802KK_1_3(SolsavanForm dat800I, XmlNode dat, int pif)
        {
            string[] amp = { "1", "2", "2.1", "2.1.1",
                    "3", "4", "4.1", "4.1.1", "4.1.2", "4.2", "5",
                    "5.1", "5.1.1", "5.2", "5.3", "6", "6.1", "6.1.1", "6.2", "6.2.1", "6.3", "6.4", "6.5", "7", "8", "9", "9.1", "10", "10.1",
                    "10.2", "10.3", "11", "11.1", "11.1.1", "11.1.2", "12", "13", "14", "Пассивы", "15", "15.1", "15.2",
                    "15.3", "15.4", "15.5", "15.6", "16", "16.1", "16.2", "16.3", "16.4", "16.5", "16.6", "17", "17.1", "17.2",
                    "17.3", "17.4", "18", "19", "19.1", "20", "21", "Капитал", "22", "22.1", "22.2", "23", "24", "25", "26", "27", "28", "29",
                    "30", "31", "31.1", "31.2", "32", "32.1", "33", "34" };
            for (int i = 0; i < num_org_len; i++)
            {
                num_org[i] = string.Empty;
            }
            int j = 0;
            XmlNode x802 = dat["Ф802"];

            if (x802 != null)
            {
                string[] arr_amp = new string[x802.ChildNodes.Count];
                for (int i = 0; i < x802.ChildNodes.Count; i++)
                {
                    XmlNode xCat = x802.ChildNodes[i];
                    arr_amp[i] = nvl(xCat, "НомерСтроки");
                    if (xCat.ChildNodes.Count > 1)
                    {
                        for (int i1 = 0; i1 < xCat.ChildNodes.Count; i1++)
                        {
                            XmlNode xDetail = xCat.ChildNodes[i1];
                            // Organization collection matches add_802KK_1: multi-detail categories
                            // only, "0" excluded, and the PIF mode decides which details count.
                            if (nvl(xDetail, "НомерОрганизации") != "0")
                            {
                                if (pif == 0)
                                {
                                    if (string.IsNullOrEmpty(nvl(xDetail, "ПризнакПИФ")))
                                    {
                                        // опрелим для всех типов орг.кроме ПИФ
                                        if (is_new_num_org(nvl(xDetail, "НомерОрганизации")))
                                        {
                                            num_org[j] = nvl(xDetail, "НомерОрганизации");
                                            j++;
                                        }
                                    }
                                }
                                else if (pif == 1)
                                {
                                    if (nvl(xDetail, "ПризнакПИФ") == "1")
                                    {
                                        // определим для ПИФ
                                        if (is_new_num_org(nvl(xDetail, "НомерОрганизации")))
                                        {
                                            num_org[j] = nvl(xDetail, "НомерОрганизации");
                                            j++;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                // Any pif value other than 0 or 1 writes nothing, even if organizations were never
                // collected.
                if (pif == 0)
                {
                    for (int i = 0; i < j; i++)
                    {
                        SolsavanLine line_ins = new SolsavanLine(get_Cat_xml(dat, num_org[i]), num_org[i], string.Empty);
                        for (int i1 = 0; i1 < amp.Length; i1++)
                        {

                            String sOutData = String.Empty;
                            // Only the first category with the row number is searched; break exits
                            // the category loop after it.
                            foreach (XmlNode xCat in x802.ChildNodes)
                            {
                                if (nvl(xCat, "НомерСтроки") == amp[i1])
                                {
                                    for (int i2 = 0; i2 < xCat.ChildNodes.Count; i2++)
                                    {
                                        XmlNode xDetail = xCat.ChildNodes[i2];
                                        if (nvl(xDetail, "НомерОрганизации") == num_org[i])
                                        {
                                            // Unlike add_802KK_1, a detail for this organization
                                            // that carries a PIF flag does not end the scan. The
                                            // loop moves on to later details of the same category
                                            // and takes the first unflagged one.
                                            if (string.IsNullOrEmpty(nvl(xDetail, "ПризнакПИФ")))
                                            {
                                                sOutData = nvl(xDetail, "Значение802");
                                                break;
                                            }
                                        }
                                    }
                                    break;
                                }
                            }
                            line_ins.Add(sOutData);
                        }
                        line_ins.Add("1");
                        line_ins.Add("1");
                        line_ins.Add(string.Empty);
                        dat800I.addLine(line_ins);
                    }
                }
                else if (pif == 1)
                {
                    for (int i = 0; i < j; i++)
                    {
                        // PIF lines always use the "PF" label and skip get_Cat_xml.
                        SolsavanLine line_ins = new SolsavanLine("PF", num_org[i], string.Empty);
                        for (int i1 = 0; i1 < amp.Length; i1++)
                        {

                            String sOutData = String.Empty;
                            foreach (XmlNode xCat in x802.ChildNodes)
                            {
                                if (nvl(xCat, "НомерСтроки") == amp[i1])
                                {
                                    for (int i2 = 0; i2 < xCat.ChildNodes.Count; i2++)
                                    {
                                        XmlNode xDetail = xCat.ChildNodes[i2];
                                        // Both the organization number and ПризнакПИФ "1" must
                                        // match; details failing either test are skipped and the
                                        // scan continues.
                                        if (nvl(xDetail, "НомерОрганизации") == num_org[i] && nvl(xDetail, "ПризнакПИФ") == "1")
                                        {
                                            sOutData = nvl(xDetail, "Значение802");
                                            break;
                                        }
                                    }
                                    break;
                                }
                            }
                            line_ins.Add(sOutData);
                        }
                        // Same fixed tail as the other lines.
                        line_ins.Add("1");
                        line_ins.Add("1");
                        line_ins.Add(string.Empty);
                        dat800I.addLine(line_ins);
                    }
                }
            }
        }

        /// <summary>
        /// Same algorithm as add_802KK_1_3, but the amp list is add_F802KK_2's row set with
        /// "Пассивы" after 14 and "Капитал" after 21.
        /// </summary>
        private void add_802KK_1_(SolsavanForm dat800I, XmlNode dat, int pif)
        {
            string[] amp = { "1", "2", "2.1", "2.1.1",
                    "3", "4", "4.1", "4.1.1", "4.1.2", "4.2", "5",
                    "5.1", "5.1.1", "5.2", "5.3", "6", "6.1", "6.1.1", "6.2", "6.2.1", "6.3", "7", "8", "9", "9.1", "10", "10.1",
                    "10.2", "10.3", "11", "11.1", "11.1.1", "11.1.2", "12", "13", "14", "Пассивы", "15", "15.1", "15.2",
                    "15.3", "15.4", "15.5", "15.6", "16", "16.1", "16.2", "16.3", "16.4", "17", "17.1", "17.2",
                    "17.3", "17.4", "18", "19", "19.1", "20", "21", "Капитал", "22", "22.1", "22.2", "23", "24", "25", "26", "27", "28", "29",
                    "30", "31", "32", "32.1", "32.2", "33", "33.1", "34", "35" };
            for (int i = 0; i < num_org_len; i++)
            {
                num_org[i] = string.Empty;
            }
            int j = 0;
            XmlNode x802 = dat["Ф802"];

            if (x802 != null)
            {
                string[] arr_amp = new string[x802.ChildNodes.Count];
                for (int i = 0; i < x802.ChildNodes.Count; i++)
                {
                    XmlNode xCat = x802.ChildNodes[i];
                    arr_amp[i] = nvl(xCat, "НомерСтроки");
                    if (xCat.ChildNodes.Count > 1)
                    {
                        for (int i1 = 0; i1 < xCat.ChildNodes.Count; i1++)
                        {
                            XmlNode xDetail = xCat.ChildNodes[i1];
                            // Collects distinct non-"0" organization numbers from multi-detail
                            // categories, filtered by PIF mode, into num_org.
                            if (nvl(xDetail, "НомерОрганизации") != "0")
                            {
                                if (pif == 0)
                                {
                                    if (string.IsNullOrEmpty(nvl(xDetail, "ПризнакПИФ")))
                                    {
                                        // опрелим для всех типов орг.кроме ПИФ
                                        if (is_new_num_org(nvl(xDetail, "НомерОрганизации")))
                                        {
                                            num_org[j] = nvl(xDetail, "НомерОрганизации");
                                            j++;
                                        }
                                    }
                                }
                                else if (pif == 1)
                                {
                                    if (nvl(xDetail, "ПризнакПИФ") == "1")
                                    {
                                        // определим для ПИФ
                                        if (is_new_num_org(nvl(xDetail, "НомерОрганизации")))
                                        {
                                            num_org[j] = nvl(xDetail, "НомерОрганизации");
                                            j++;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                // Separate output loops for the two PIF modes; other pif values produce no lines.
                if (pif == 0)
                {
                    for (int i = 0; i < j; i++)
                    {
                        SolsavanLine line_ins = new SolsavanLine(get_Cat_xml(dat, num_org[i]), num_org[i], string.Empty);
                        for (int i1 = 0; i1 < amp.Length; i1++)
                        {

                            String sOutData = String.Empty;
                            foreach (XmlNode xCat in x802.ChildNodes)
                            {
                                if (nvl(xCat, "НомерСтроки") == amp[i1])
                                {
                                    for (int i2 = 0; i2 < xCat.ChildNodes.Count; i2++)
                                    {
                                        XmlNode xDetail = xCat.ChildNodes[i2];
                                        // The first unflagged detail for the organization supplies
                                        // the value, and flagged ones are stepped over.
                                        if (nvl(xDetail, "НомерОрганизации") == num_org[i])
                                        {
                                            if (string.IsNullOrEmpty(nvl(xDetail, "ПризнакПИФ")))
                                            {
                                                sOutData = nvl(xDetail, "Значение802");
                                                break;
                                            }
                                        }
                                    }
                                    break;
                                }
                            }
                            line_ins.Add(sOutData);
                        }
                        line_ins.Add("1");
                        line_ins.Add("1");
                        line_ins.Add(string.Empty);
                        dat800I.addLine(line_ins);
                    }
                }
                else if (pif == 1)
                {
                    for (int i = 0; i < j; i++)
                    {
                        SolsavanLine line_ins = new SolsavanLine("PF", num_org[i], string.Empty);
                        for (int i1 = 0; i1 < amp.Length; i1++)
                        {

                            String sOutData = String.Empty;
                            foreach (XmlNode xCat in x802.ChildNodes)
                            {
                                if (nvl(xCat, "НомерСтроки") == amp[i1])
                                {
                                    for (int i2 = 0; i2 < xCat.ChildNodes.Count; i2++)
                                    {
                                        XmlNode xDetail = xCat.ChildNodes[i2];
                                        // In PIF mode a detail must match both the organization
                                        // and ПризнакПИФ "1".
                                        if (nvl(xDetail, "НомерОрганизации") == num_org[i] && nvl(xDetail, "ПризнакПИФ") == "1")
                                        {
                                            sOutData = nvl(xDetail, "Значение802");
                                            break;
                                        }
                                    }
                                    break;
                                }
                            }
                            line_ins.Add(sOutData);
                        }
                        // Fixed tail "1", "1", empty closes each line before it is added to the
                        // form.
                        line_ins.Add("1");
                        line_ins.Add("1");
                        line_ins.Add(string.Empty);
                        dat800I.addLine(line_ins);
                    }
                }
            }
        }
    }
}
