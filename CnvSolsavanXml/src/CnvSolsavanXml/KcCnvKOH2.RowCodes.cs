/*
 * Holds row code tables for forms 803 and 805 per schema version, and the pairs of Cyrillic and
 * Latin section 3 codes. It also holds helpers of the KOH2 converter: a participant category
 * mapping, access to input lines, and the writer of form 805 section 2. Several instance fields
 * refer to the same static array, so changing an element through one of them changes it for all of
 * them.
 */
using System;
using System.Xml;

namespace CnvSolsavanXml
{
    partial class KcCnvKOH2 : KcConverter
    {
        // Ф803: номера строк раздела 1 и раздела 2 по версиям схемы (без версии / v1.2 - v2.0 - v3.0, v4.0)
        static readonly string[] r1_v12 = { "1", "1.1", "1.2", "1.3", "1.4", "2", "2.1", "2.2", "2.3", "3", "4", "5", "6", "6.1", "7", "7.1", "8", "8.1", "9", "10",
                "11", "12", "13", "14", "15", "16", "17", "18", "19", "20", "21", "21.1", "21.2", "21.3", "22", "23", "24", "24.1", "25", "26", "26.1", "26.2" };
        /// <summary>
        /// Same length as r1_v12; it differs only after row 24, where 24.1 is replaced by 25.1.
        /// </summary>
        static readonly string[] r1_v20 = { "1", "1.1", "1.2", "1.3", "1.4", "2", "2.1", "2.2", "2.3", "3", "4", "5", "6", "6.1", "7", "7.1", "8", "8.1", "9", "10",
                "11", "12", "13", "14", "15", "16", "17", "18", "19", "20", "21", "21.1", "21.2", "21.3", "22", "23", "24", "25", "25.1", "26", "26.1", "26.2" };
        /// <summary>
        /// Adds 4.1 to the unversioned section 2 list; the v3.0 list also adds 11.
        /// </summary>
        static readonly string[] r2_v20 = { "1", "2", "3", "3.1", "3.2", "4", "4.1", "5", "6", "6.1", "6.2", "7", "8", "9", "10" };

        /// <summary>
        /// fld_803kk_ and fld_803kk_3 both refer to r1_v20.
        /// </summary>
        string[] fld_803kk = r1_v12, fld_803kk_ = r1_v20, fld_803kk_3 = r1_v20;
        string[] fld_803kk_r2 = { "1", "2", "3", "3.1", "3.2", "4", "5", "6", "6.1", "6.2", "7", "8", "9", "10" },
            fld_803kk_r2_ = r2_v20,
            fld_803kk_r2_3 = { "1", "2", "3", "3.1", "3.2", "4", "4.1", "5", "6", "6.1", "6.2", "7", "8", "9", "10", "11" };

        // Ф805 раздел 1: коды строк
        static readonly string[] s1_v12 = { "1", "1.1", "1.2", "1.3", "2", "2.1", "2.2", "3", "4", "5" };
        /// <summary>
        /// Adds 3.1 to s1_v12; the v4.0 list also adds 6.
        /// </summary>
        static readonly string[] s1_v20 = { "1", "1.1", "1.2", "1.3", "2", "2.1", "2.2", "3", "3.1", "4", "5" };
        string[] str_flds = s1_v12, str_flds_v1245 = s1_v12, str_flds_v2045 = s1_v20, str_flds_v3045 = s1_v20,
            str_flds_v4045 = { "1", "1.1", "1.2", "1.3", "2", "2.1", "2.2", "3", "3.1", "4", "5", "6" };

        // Ф805 раздел 3: коды строк в XML (латиница), с 01.04.2020 - с Н20.4
        static readonly string[] s3 = { "K", "K1", "K2", "H20_0", "H20_1", "H20_2", "AkH20_0", "AkkH20_0" };
        static readonly string[] s3_H20_4 = { "K", "K1", "K2", "H20_0", "H20_1", "H20_2", "H20_4", "AkH20_0", "AkkH20_0" };
        /// <summary>
        /// Only the v2045_010420 and v4045 variants include H20_4.
        /// </summary>
        string[] str_flds_3_LAT = s3, str_flds_3_LAT_v1245 = s3, str_flds_3_LAT_v2045 = s3,
            str_flds_3_LAT_v2045_010420 = s3_H20_4, str_flds_3_LAT_v4045 = s3_H20_4;

        // коды строк раздела 3 в отчете Solsavan (кириллица) и в XML (латиница)
        string[,] kod_str = { { "К", "K" }, { "К1", "K1" }, { "К2", "K2" }, { "Н20_0", "H20_0" }, { "Н20_1", "H20_1" }, { "Н20_2", "H20_2" },
            { "Н20_4", "H20_4" }, { "АкН20_0", "AkH20_0" }, { "АккН20_0", "AkkH20_0" } };

        // Ф805 раздел 4: обязательные нормативы
        static readonly string[] s4 = { "H20_0", "H20_1", "H20_2", "H21", "H22", "H23" };
        static readonly string[] s4_H20_4 = { "H20_0", "H20_1", "H20_2", "H20_4", "H21", "H22", "H23" };
        /// <summary>
        /// In section 4 the v2045 list already has H20_4, unlike its section 3 list.
        /// </summary>
        string[] str_flds_4_LAT = s4, str_flds_4_LAT_v1245 = s4, str_flds_4_LAT_v2045 = s4_H20_4, str_flds_4_LAT_v4045 = s4_H20_4;

        public KcCnvKOH2()
        {
            num_org_len = 1000;
            num_org = new String[num_org_len];
        }

        // категория участника в XML (КО, ЛО, УК, ПУ, СК, ИУ) -> код категории Solsavan
        string getCat_(string cat)
        {
            // The position in the list picks the letter at the same position: "ЛО" is index 1 and
            // gives "L". An unknown category gives "".
            int i = Array.IndexOf(new string[] { "КО", "ЛО", "УК", "ПУ", "СК", "ИУ" }, cat);
            return (i < 0) ? "" : "KLUPSB".Substring(i, 1);
        }

        string get_s(int i)
        {
            return SolsavanStrings[i];
        }

        void solsavan_F805R2_K(SolsavanForm dat800I, XmlNode dat, string Kat, string PIF)
        { // Раздел 2 по участникам категории Kat (PIF == "1" - по ПИФ), строки в порядке XML
            // Returns without output when the document has no Ф805 table.
            XmlNode tab = dat["Ф805"], grN = dat["Ф805_Гр"];
            if (tab == null)
                return;
            foreach (XmlNode node1 in tab.ChildNodes)
            {
                if (nvl(node1, "НомерРаздела") != "2")
                    continue;
                foreach (string n_org in get_nom_org_Cat(dat, Kat, "2", PIF))
                {
                    int j = add_F805R2_head(dat800I, n_org);
                    foreach (XmlNode node2 in node1.ChildNodes)
                    {
                        string val = "";
                        // When several children match the participant and the PIF flag, the last
                        // one wins. With no match, the row is written with "".
                        foreach (XmlNode node3 in node2.ChildNodes)
                            if (nvl(node3, "НомерОрганизации") == n_org && nvl(node3, "ПризнакПИФ") == PIF)
                                val = nvl(node3, "Значение805");
                        // Column five numbers the lines within the participant block, continuing
                        // after the three header lines.
                        dat800I.addLine(new SolsavanLine("", nvl(node2, "КодСтроки"), val, "1", (j++).ToString(), ""));
                    }
                }
            }
            // Section 2 groups with the requested category are written after all participants,
            // each under the number 999.
            if (grN != null)
                foreach (XmlNode node1 in grN.ChildNodes)
                    if (nvl(node1, "НомерРаздела") == "2")
                        foreach (XmlNode node2 in node1.ChildNodes)
                            if (nvl(node2, "КатегорияГруппы") == Kat)
                            {
                                int j = add_F805R2_head(dat800I, "999");
                                foreach (XmlNode node3 in node2.ChildNodes)
                                    dat800I.addLine(new SolsavanLine("", nvl(node3, "КодСтроки"), nvl(node3, "Значение805"), "1", (j++).ToString(), ""));
                            }
        }

        int add_F805R2_head(SolsavanForm dat800I, string n_org)
        {
            dat800I.addLine(new SolsavanLine("", "NUM", n_org, "1", "1", ""));
            dat800I.addLine(new SolsavanLine("", "NAMU", "", "1", "2", ""));
            dat800I.addLine(new SolsavanLine("", "SNAMU", "", "1", "3", ""));
            // The three header lines take numbers 1 to 3, so the caller starts data at 4: two row
            // codes get 4 and 5.
            return 4;
        }
    }
}
