/*
 * Turns XML report elements under dat into rows of a SolsavanForm. Each method looks up one named
 * child of dat, walks its children and fills a SolsavanLine field by field, then appends it with
 * addLine. Many rows end in a type code and remark fields where the first row of a run differs
 * from the rows after it, so methods keep local strings and change them after the first line. The
 * Ф805 methods for sections 1 and 3 use get_nom_org_Cat and get_Cat_xml to pick organisations by
 * category and ПИФ flag, and number their lines with a counter that starts at 4. getBG reads the
 * already loaded text lines rather than the XML.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace CnvSolsavanXml
{
    partial class KcCnvKOH2 : KcConverter
    {
        // F802-RK Гр. I и II
        void add_KK_1_999(SolsavanForm dat800I, XmlNode dat, int r)
        {
            // r picks both the source and the branch. With r 2, kol_NameRows is Ф802_Гр and each
            // group becomes one line of Значение802 values. With r 3 or 4, it is Ф803_Гр, and the
            // first or second child table gives lines of Значение803 values. Any other r adds
            // nothing.
            XmlNode tab, node, rows
                , kol_NameRows = dat[((r == 2) ? "Ф802_Гр" : "Ф803_Гр")];

            // When the group element is missing, no lines are added for this form.
            if (kol_NameRows != null)
            {
                tab = null;
                if (kol_NameRows != null)
                {
                    if (r == 2)
                        for (int i = 0; i < kol_NameRows.ChildNodes.Count; i++)
                        {
                            // Each child of Ф802_Гр is one group, and its own children are the
                            // numbered rows whose values fill the line left to right.
                            node = kol_NameRows.ChildNodes[i];
                            // A group line opens with the converted group category, then the fixed
                            // organisation number 999, then an empty field.
                            SolsavanLine kp = new SolsavanLine(getCat_(nvl(node, "КатегорияГруппы")));
                            kp.Add("999");
                            kp.Add("");

                            // j starts at 4 and goes up by one for each value and for each pad
                            // added at the fixed positions below. Because of this, the pad
                            // positions depend on how many values and pads came earlier. The pad
                            // added before the 15th row does not change j.
                            int j = 4;
                            for (int t = 0; t < node.ChildNodes.Count; t++)
                            {
                                rows = node.ChildNodes[t];
                                string str = nvl(rows, "НомерСтроки");

                                // Before the value of the 15th row (t == 14), an empty field is
                                // added. This is skipped when that row is numbered 8.1 or when
                                // vermeta is one of the three listed values.
                                if (t == 14)
                                {
                                    if (str != "8.1" && vermeta != "urn:cbr-ru:rep800I:v2.0.4.5" &&  vermeta != "urn:cbr-ru:rep800I:v3.0.4.5" && vermeta != "urn:cbr-ru:rep800I:v4.0.4.5")
                                        kp.Add("");
                                }

                                // Only Значение802 is taken from each row. The row number read
                                // above is used only for the 8.1 check.
                                kp.Add(nvl(rows, "Значение802")); j++;

                                // For vermeta values other than the three listed, one pad is added
                                // when j reaches 30 and one when it reaches 51. Example: with no
                                // pads before, the 26th value moves j from 29 to 30, so an empty
                                // field follows it and j becomes 31.
                                if (j == 30 || j == 51)
                                    if (vermeta != "urn:cbr-ru:rep800I:v2.0.4.5" && vermeta != "urn:cbr-ru:rep800I:v3.0.4.5" && vermeta != "urn:cbr-ru:rep800I:v4.0.4.5")
                                    {
                                        kp.Add(""); j++;
                                    }

                                if (vermeta == "urn:cbr-ru:rep800I:v2.0.4.5" && (j == 26 || j == 40 || j == 63) )
                                { kp.Add("");  j++; }

                                if ( (vermeta == "urn:cbr-ru:rep800I:v3.0.4.5" || vermeta == "urn:cbr-ru:rep800I:v4.0.4.5") && ( j == 28 || j == 42 || j == 67) )
                                { kp.Add("");  j++; }

                            }
                            // Each group line ends with the closing fields 1, 1 and an empty
                            // field. The Ф803 branch uses the same three.
                            kp.Add("1");
                            kp.Add("1");
                            kp.Add("");
                            dat800I.addLine(kp);
                        }
                    else if (r == 3 || r == 4)
                    {
                        // r 3 reads the first child of Ф803_Гр and r 4 the second. XmlNodeList
                        // returns null for an index past the end, so a missing second table makes
                        // the null check below skip the branch.
                        tab = kol_NameRows.ChildNodes[(r == 3) ? 0 : 1];
                        // группа
                        if (tab != null)
                        {
                            // Each child of the chosen table is one group and becomes exactly one
                            // line.
                            for (int i = 0; i < tab.ChildNodes.Count; i++)
                            {
                                node = tab.ChildNodes[i];
                                // Here the category and 999 are passed to the constructor, and no
                                // empty field follows them as it does in the r 2 lines.
                                SolsavanLine kp = new SolsavanLine(getCat_(nvl(node, "КатегорияГруппы")), "999");
                                for (int t = 0; t < node.ChildNodes.Count; t++)
                                {
                                    rows = node.ChildNodes[t];
                                    string str = nvl(rows, "НомерСтроки");
                                    kp.Add(nvl(rows, "Значение803"));

                                    // For the three listed vermeta values the trigger is row 25,
                                    // and for any other value it is row 24. After that row's
                                    // value, an empty field is added unless the next sibling row
                                    // is numbered 24.1. Example: with a listed version and rows 25
                                    // then 26, a blank goes between their values.
                                    if ((str == "25" && vermeta == "urn:cbr-ru:rep800I:v4.0.4.5") || ( str == "25" && vermeta == "urn:cbr-ru:rep800I:v3.0.4.5" ) || ( str == "25" && vermeta == "urn:cbr-ru:rep800I:v2.0.4.5") || ( str == "24" && vermeta != "urn:cbr-ru:rep800I:v2.0.4.5" && vermeta != "urn:cbr-ru:rep800I:v3.0.4.5" && vermeta != "urn:cbr-ru:rep800I:v4.0.4.5"))
                                    {
                                        // The next row is read by position t + 1, so the check
                                        // depends on the rows being in document order.
                                        XmlNode node0 = node.ChildNodes[t + 1];
                                        if (nvl(node0, "НомерСтроки") != "24.1")
                                        {
                                            kp.Add("");
                                        }
                                    }

                                    // In the second table (r 4), one extra empty field follows the
                                    // first row's value, and no other value gets one.
                                    if (r == 4 && t == 0)
                                        kp.Add("");
                                }

                                // Ф803 group lines end with the same 1, 1, empty triple as the
                                // Ф802 lines.
                                kp.Add("1");
                                kp.Add("1");
                                kp.Add("");
                                dat800I.addLine(kp);
                            }
                        }
                    }
                }
            }
        }

        void line_ap_add_empty(SolsavanLine line_ap, int cnt)
        {
            // Adds cnt empty fields. A cnt of zero or below adds nothing.
            for (int i = 0; i < cnt; i++) line_ap.Add("");
        }

        void add_empty(SolsavanForm dat, string s, int cnt)
        {
            // A null or empty first field means no line is written at all, not a line of blanks.
            if (string.IsNullOrEmpty(s))
                return;

            // The line is s followed by cnt empty fields. Example: add_empty(form, "X", 3) adds
            // one line X, "", "", "".
            SolsavanLine ra = new SolsavanLine(s);
            line_ap_add_empty(ra, cnt);
            dat.addLine(ra);
        }

        void solsavan_FS801(SolsavanForm dat800I, XmlNode dat)
        { // Наименования организаций
            // Writes one line per child of НаимУчастников, in document order. Each child is
            // expected to have the НомерОрганизации and ПолноеНаим attributes, because both are
            // read directly through Attributes.
            XmlNode tab = dat["НаимУчастников"], node;
            if (tab != null)
            {
                for (int i = 0; i < tab.ChildNodes.Count; i++)
                {
                    node = tab.ChildNodes[i];
                    SolsavanLine ra = new SolsavanLine();
                    ra.Add(node.Attributes["НомерОрганизации"].Value);
                    ra.Add(node.Attributes["ПолноеНаим"].Value);
                    ra.Add(nvl(node, "СокрНаим"));
                    // The fourth field is always blank, between the short name and the category.
                    ra.Add("");
                    // The category goes through getCat_, the same conversion get_Cat_xml applies,
                    // so this column and the category matching done later use the same form.
                    ra.Add(getCat_(nvl(node, "Категория")));
                    dat800I.addLine(ra);
                }
            }
        }

        void solsavan_F802RK(SolsavanForm dat800I, XmlNode dat)
        { // 800-I: Группы взаимозависимых лиц
            XmlNode tab
                , node
                , rows;
            // Each child of Группы is one group, and each of its children is one member, which
            // gives one line per member.
            tab = dat["Группы"];
            if (tab != null)
            {
                for (int i = 0; i < tab.ChildNodes.Count; i++)
                {
                    node = tab.ChildNodes[i];
                    // These strings are declared inside the group loop, so every group starts
                    // again with type 100 and remarks 1, 1, empty.
                    string tCode = "100",
                        rem1 = "1",
                        rem2 = "1",
                        rem3 = "",
                        cat_ = getCat_(nvl(node, "КатегорияГруппы"));
                    for (int j = 0; j < node.ChildNodes.Count; j++)
                    {
                        rows = node.ChildNodes[j];
                        SolsavanLine kp = new SolsavanLine();
                        kp.Add(cat_);   // Категория по
                        // The member's organisation number comes from its attribute. The group
                        // category is computed once per group and repeated on every member line.
                        kp.Add(rows.Attributes["НомерОрганизации"].Value);
                        kp.Add("");
                        // Only the first member of a group gets type code 100, and every later
                        // member gets 200.
                        kp.Add(tCode);
                        tCode = "200";
                        kp.Add(rem1);
                        kp.Add(rem2);
                        kp.Add(rem3);
                        // After the first member, the remarks become 1, 0, 1. Example: a group of
                        // three gives rows ending 100,1,1,"" then 200,1,0,1 twice.
                        rem1 = rem3 = "1";
                        rem2 = "0";
                        dat800I.addLine(kp);
                    }
                }
            }
        }

        void solsavan_PPKO(SolsavanForm dat800I, XmlNode dat)
        {
            bool f1btn = false;
            // The chunk limit is counted in characters through string.Length, not in encoded
            // bytes.
            int maxbyte = 254;
            // tCode, rem1 and rem2 are the trailing fields. The first chunk line carries 1, 1,
            // empty and every later chunk line carries 1, 0, 1.
            string txt_f = nvl(dat, "Пояснение"), tCode = "1", rem1 = "1", rem2 = "";
            // The text is cut into chunks of at most 254 characters, one PP line each, and the
            // do-while stops after the chunk that was not cut. Example: 600 characters give chunks
            // of 254, 254 and 92. Exactly 254 characters give one line, and an empty text still
            // gives one line with an empty chunk.
            do
            {
                SolsavanLine kp = new SolsavanLine();
                kp.Add("PP");
                // Only text strictly longer than the limit is split. The remainder is kept and
                // checked again on the next pass.
                if (txt_f.Length > maxbyte)
                {
                    kp.Add(txt_f.Substring(0, maxbyte));
                    txt_f = txt_f.Substring(maxbyte);
                    f1btn = true;
                }
                else
                {
                    kp.Add(txt_f);
                    f1btn = false;
                }
                kp.Add(tCode);
                kp.Add(rem1);
                kp.Add(rem2);
                // These assignments take effect from the second line on. They make every
                // continuation line end in 1, 0, 1.
                tCode = "1";
                rem1 = "0";
                rem2 = "1";
                dat800I.addLine(kp);
            } while (f1btn);
        }

        // F801-PK
        void solsavan_F801PK(SolsavanForm dat800I, XmlNode dat)
        { //Общая информация об организации
            XmlNode tab, node;
            // Works like the PP chunking but once per child of ИнфНевклУчаст. Each child's
            // Пояснение attribute is cut into chunks of at most 254 characters.
            tab = dat["ИнфНевклУчаст"];
            if (tab != null)
            {
                for (int i = 0; i < tab.ChildNodes.Count; i++)
                {
                    node = tab.ChildNodes[i];
                    bool f1btn = false;
                    int maxbyte = 254;
                    // The U marker and the organisation number appear only on the first chunk line
                    // of an organisation. Continuation lines carry empty fields in those two
                    // places.
                    string www = "U";
                    string name = node.Attributes["НомерОрганизации"].Value;
                    // Пояснение is read as an attribute here, not through nvl, so each child is
                    // expected to have it.
                    string txt_f = node.Attributes["Пояснение"].Value, tCode = "1", rem1 = "1", rem2 = "";
                    do
                    {
                        SolsavanLine kp = new SolsavanLine();
                        kp.Add(www);    kp.Add(name);
                        if (txt_f.Length > maxbyte)
                        {
                            kp.Add(txt_f.Substring(0, maxbyte));
                            txt_f = txt_f.Substring(maxbyte);
                            f1btn = true;
                        }
                        else
                        {
                            kp.Add(txt_f);
                            f1btn = false;
                        }
                        kp.Add(tCode);
                        kp.Add(rem1);
                        kp.Add(rem2);
                        // Clearing www and name after the first pass is what leaves both columns
                        // blank on continuation lines. tCode and the remarks change to 1, 0, 1 in
                        // the same way.
                        www = ""; name = "";
                        tCode = "1";
                        rem1 = "0";
                        rem2 = "1";
                        dat800I.addLine(kp);
                    } while (f1btn);
                }
            }
        }
        void solsavan_F805R4(SolsavanForm dat800I, XmlNode dat, string[] str_flds_4_lat)
        { // Уровень концентрации на поставщика
            XmlNode tab, node1;
            // Writes one line per code in str_flds_4_lat, in the order of that array, but only
            // when Ф805_Р4 exists.
            tab = dat["Ф805_Р4"];
            if (tab != null)
            {
                foreach (string rem in str_flds_4_lat)
                {
                    bool f_rew = false;
                    SolsavanLine ss = new SolsavanLine();
                    // The output code has Latin H replaced by Cyrillic Н. The match below still
                    // uses the original code, so the XML КодСтроки is expected to contain the
                    // Latin letter.
                    ss.Add(rem.Replace("H", "Н"));

                    // 805-й
                    for (int k = 0; k < tab.ChildNodes.Count; k++)
                    {
                        node1 = tab.ChildNodes[k];
                        // Every row whose КодСтроки matches appends its normative and actual
                        // values. Duplicate rows therefore widen the same line rather than adding
                        // lines.
                        if (nvl(node1, "КодСтроки") == rem)
                        {
                            ss.Add(nvl(node1, "НормЗначение"));
                            ss.Add(nvl(node1, "ФактЗначение"));
                            f_rew = true;
                        }
                    }
                    // A code with no matching row gets two blanks, so every line has the same
                    // width.
                    if (!f_rew)
                    {
                        ss.Add("");
                        ss.Add("");
                    }
                    dat800I.addLine(ss);
                }
            }
        }
        void solsavan_F805R6(SolsavanForm dat800I, XmlNode dat)
        { // Расчёт размера концентрации рисков
            XmlNode tab, node;
            tab = dat["Ф805_Р6"];
            if (tab != null)
            {
                // Rows numbered 1, 2 and 3 are written in that order, whatever their order in the
                // document.
                for (int i1 = 1; i1 <= 3; i1++)
                {
                    bool f_rew = false;
                    for (int i = 0; i < tab.ChildNodes.Count; i++)
                    {
                        node = tab.ChildNodes[i];
                        // Each matching row gives its own line, so a duplicate row number writes
                        // two lines for that position.
                        if (nvl(node, "НомерСтроки") == i1.ToString())
                        {
                            f_rew = true;
                            SolsavanLine kp = new SolsavanLine();
                            kp.Add(nvl(node, "НормЗначение"));
                            kp.Add(nvl(node, "ФактЗначение"));
                            dat800I.addLine(kp);
                        }
                    }
                    // A missing row number becomes a line of 0.000, 0.000, so the lines after it
                    // keep their positions.
                    if (!f_rew)
                    {
                        SolsavanLine kp = new SolsavanLine("0.000", "0.000");
                        dat800I.addLine(kp);
                    }
                }
                // After the three rows, two more lines come from values named
                // НормЗначение4/ФактЗначение4 and НормЗначение5/ФактЗначение5, read from the
                // Ф805_Р6 element itself rather than from its rows.
                SolsavanLine sss = new SolsavanLine();
                sss.Add(nvl(tab, "НормЗначение4"));
                sss.Add(nvl(tab, "ФактЗначение4"));
                dat800I.addLine(sss);
                // The same SolsavanLine object is cleared and refilled for the fifth pair instead
                // of making a new one.
                sss.Clear();
                sss.Add(nvl(tab, "НормЗначение5"));
                sss.Add(nvl(tab, "ФактЗначение5"));
                dat800I.addLine(sss);

            }
        }
        /// <summary>
        /// ATTR_NAME chooses which text of Ф805_Р6 is written as note lines, so this method can
        /// serve several note fields of the same element.
        /// </summary>
        void solsavan_F805R6_CM(SolsavanForm dat800I, XmlNode dat, string ATTR_NAME)
        { // Примечания
            XmlNode tab;

            tab = dat["Ф805_Р6"];
            if (tab != null)
            {
                bool f_empty = true;
                // The notes are cut at 250 characters, not at the 254 used for the PP and U lines.
                int max_lines = 250;

                string s = nvl(tab, ATTR_NAME);

                if (s != null)
                {
                    // tCode stays 1, so every chunk line starts with 1.
                    int tCode = 1;
                    string rem1 = "1", rem2 = "1", rem3 = "";
                    do
                    {
                        SolsavanLine kp = new SolsavanLine();
                        if (s.Length > max_lines)
                        {
                            string part = s.Substring(0, max_lines);
                            // The rest of the text is kept for the next pass. Only the branch that
                            // takes the whole remainder sets s to empty.
                            s = s.Substring(max_lines, s.Length - max_lines);
                            kp.Add(tCode.ToString());
                            kp.Add(part);
                        }
                        else
                        {
                            kp.Add(tCode.ToString());
                            kp.Add(s);
                            s = "";
                        }
                        kp.Add(rem1);
                        kp.Add(rem2);
                        kp.Add(rem3);
                        // f_empty turns false only after the chunk that empties s, so the do-while
                        // still writes that last chunk. Example: 600 characters give 250, 250 and
                        // 100. Exactly 250, or an empty string, give a single line.
                        if (s == "") f_empty = false;
                        // From the second line on, the remarks are 1, 0, 1. The first line keeps
                        // 1, 1, empty.
                        rem1 = "1";
                        rem2 = "0";
                        rem3 = "1";
                        dat800I.addLine(kp);
                    } while (f_empty);
                }
                else
                {
                    SolsavanLine kp = new SolsavanLine("1", "", "1", "1");
                    kp.Add("");
                    dat800I.addLine(kp);
                }
            }
        }
        void solsavan_F805R6_S(SolsavanForm dat800I, XmlNode dat)
        { // Справочно
            // Writes one line per child of Ф805_Р6_Справочно, then a fixed line for the total.
            // Nothing is written when the element is missing.
            XmlNode tab = dat["Ф805_Р6_Справочно"], node;
            if (tab != null)
            {
                // As in the other runs, the first country line ends 1, 1, empty and each later
                // line ends 1, 0, 1. These fields come after the fixed type 100.
                string tr6TipCode = "1",
                    tr6Remarks1 = "1",
                    tr6Remarks2 = "";

                for (int i = 0; i < tab.ChildNodes.Count; i++)
                {
                    node = tab.ChildNodes[i];
                    SolsavanLine kp = new SolsavanLine();
                    kp.Add(nvl(node, "КодСтраны"));
                    kp.Add(nvl(node, "НаимСтраны"));
                    kp.Add(nvl(node, "Надбавка"));
                    kp.Add(nvl(node, "Требования"));
                    kp.Add("100");
                    kp.Add(tr6TipCode);
                    kp.Add(tr6Remarks1);
                    kp.Add(tr6Remarks2);
                    tr6TipCode = "1";
                    tr6Remarks1 = "0";
                    tr6Remarks2 = "1";
                    dat800I.addLine(kp);
                }
                // The closing total line has an empty code, the fixed label and an empty field,
                // then СовокупТребования. It ends with type 200 and 1, 2, empty. It is written
                // even when there are no country children.
                SolsavanLine lr6 = new SolsavanLine("", "Совокупная величина требований", "");
                lr6.Add(nvl(tab, "СовокупТребования"));
                lr6.Add("200");
                lr6.Add("1");
                lr6.Add("2");
                lr6.Add("");
                dat800I.addLine(lr6);
            }
        }

        /// <summary>
        /// Scans the loaded text lines from the OH_SOST form line until isEndForm matches, and
        /// returns the first comma field of the last line before the end. That last line decides
        /// the result, so an empty first field there gives an empty string. Any exception during
        /// the scan also gives an empty string.
        /// </summary>
        string getBG()
        {
            string s = string.Empty;
            string c = string.Empty;

            try
            {
                for (int i = seekFormLine("OH_SOST"); i < SolsavanStrings.Length; i++)
                {
                    s = get_s(i);
                    // The end-of-form line is checked before its field is read, so it never
                    // changes the result.
                    if (isEndForm(s)) break;

                    if (getFieldComma(s, 0).Length > 0)
                        c = getFieldComma(s, 0);
                    else
                        c = "";
                }
                return c;
            }
            catch
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// For each Ф805 child with НомерРаздела 1, writes a NUM header of nine blanks, then lines
        /// for the codes in str_flds_ in array order.
        /// </summary>
        void solsavan_F805R1_1(SolsavanForm dat800I, XmlNode dat, string[] str_flds_)
        { //803-I Раздел 1. Информация о величине риска концентрации (суммарный риск)
            XmlNode tab;
            tab = dat["Ф805"];
            if (tab != null)
            {
                foreach (XmlNode node1 in tab.ChildNodes)
                {
                    if (node1 != null && node1.Attributes["НомерРаздела"].Value == "1")
                    {
                        // "NUM"
                        SolsavanLine kp = new SolsavanLine("NUM");
                        kp.Add(""); kp.Add(""); kp.Add(""); kp.Add(""); kp.Add("");
                        kp.Add(""); kp.Add(""); kp.Add(""); kp.Add("");
                        dat800I.addLine(kp);

                        foreach (string rem in str_flds_)
                        {
                            bool f_rew = false;
                            // cod_str and cat_str default to empty and 0. They are overwritten
                            // from each matching row that has children, so the fallback line can
                            // carry values from such a row.
                            string cod_str = "";
                            string cat_str = "0";
                            foreach (XmlNode node2 in node1.ChildNodes)
                            {
                                if (node2 != null && node2.Attributes["КодСтроки"].Value == rem)
                                {
                                    foreach (XmlElement node3 in node2.ChildNodes)
                                    {
                                        cod_str = nvl(node2, "НомерСтроки");
                                        cat_str = nvl(node2, "ПризнакСтроки");
                                        // Only children with НомерОрганизации 0 are written here.
                                        // Each such child gives a line with its Значение805, six
                                        // blanks, the row number and the row flag.
                                        if (node3 != null && node3.Attributes["НомерОрганизации"].Value == "0")
                                        {
                                            SolsavanLine kp1 = new SolsavanLine(rem);
                                            kp1.Add(nvl(node3, "Значение805"));
                                            kp1.Add(""); kp1.Add(""); kp1.Add(""); kp1.Add(""); kp1.Add(""); kp1.Add("");
                                            kp1.Add(cod_str);
                                            kp1.Add(cat_str);
                                            dat800I.addLine(kp1);
                                            f_rew = true;
                                        }
                                    }
                                }

                            }
                            // A code with no written line gets a line with the value 0 in place of
                            // Значение805, so every requested code still appears once.
                            if (!f_rew)
                            {
                                SolsavanLine kp1 = new SolsavanLine(rem);
                                kp1.Add("0"); kp1.Add(""); kp1.Add(""); kp1.Add(""); kp1.Add(""); kp1.Add(""); kp1.Add("");
                                kp1.Add(cod_str);
                                kp1.Add(cat_str);
                                dat800I.addLine(kp1);
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Finds n_org among the children of НаимУчастников and returns the getCat_ form of its
        /// Категория. The last match wins, and no match or a missing list gives an empty string.
        /// </summary>
        string get_Cat_xml(XmlNode dat, string n_org)
        {
            string s = "";
            XmlNode tab = dat["НаимУчастников"], node;
            if (tab != null)
            {
                for (int i = 0; i < tab.ChildNodes.Count; i++)
                {
                    node = tab.ChildNodes[i];
                    if (n_org == node.Attributes["НомерОрганизации"].Value)
                    {
                        s = nvl(node, "Категория");
                        s = getCat_(s);
                    }
                }
            }
            return s;
        }
        /// <summary>
        /// Collects distinct organisation numbers from the Ф805 section numbered nom_razd, in the
        /// order they first appear, and never includes organisation 0. With PIF 1, only ПризнакПИФ
        /// must be 1. Otherwise the organisation's category from get_Cat_xml must equal
        /// getCat_(cat_), and ПризнакПИФ must equal PIF.
        /// </summary>
        List<string> get_nom_org_Cat(XmlNode dat, string cat_, string nom_razd, string PIF)
        {
            List<string> n_org = new List<string>();
            XmlNode tab = dat["Ф805"];

            if (tab != null)
            {
                foreach (XmlNode node1 in tab.ChildNodes)
                {
                    if (node1.Attributes["НомерРаздела"].Value == nom_razd)
                    {
                        foreach (XmlNode node2 in node1.ChildNodes)
                        {
                            if (node2 != null)
                            {
                                foreach (XmlElement node3 in node2.ChildNodes)
                                {
                                    if (node3 != null)
                                    {
                                        string n_org_ap = nvl(node3, "НомерОрганизации");

                                        if (PIF == "1")
                                        {
                                            // Contains keeps each number once even when it appears
                                            // on many rows. This list gives one output block per
                                            // organisation, in first-seen order.
                                            if (n_org_ap != "0" && nvl(node3, "ПризнакПИФ") == PIF && !n_org.Contains(n_org_ap))
                                                n_org.Add(n_org_ap);
                                        }
                                        else if (get_Cat_xml(dat, n_org_ap) == getCat_(cat_) && n_org_ap != "0" && nvl(node3, "ПризнакПИФ") == PIF && !n_org.Contains(n_org_ap))
                                            n_org.Add(n_org_ap);
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return n_org;
        }

        /// <summary>
        /// For section 1, writes one block per organisation chosen by Kat and PIF, then one block
        /// per group of Ф805_Гр whose category is Kat. Each block has NUM, NAMU and SNAMU lines
        /// numbered 1, 2 and 3, then one line per code, numbered from 4. Example: with three codes,
        /// the lines carry 1 to 6.
        /// </summary>
        void solsavan_F805R1_K(SolsavanForm dat800I, XmlNode dat, string Kat, string PIF, string[] str_flds_)
        {
            XmlNode tab, grN1;
            tab = dat["Ф805"];
            if (tab != null)
            {
                foreach (XmlNode node1 in tab.ChildNodes)
                {
                    if (node1 != null && nvl(node1, "НомерРаздела") == "1")
                    {
                        // The organisation list is rebuilt for each section-1 element. The NUM
                        // line puts the organisation number where group blocks put 999.
                        foreach (string n_org in get_nom_org_Cat(dat, Kat, "1", PIF))
                        {
                            // j is reset for each organisation, so numbering starts again at 4 in
                            // every block.
                            int j = 4;
                            SolsavanLine kp = new SolsavanLine("", "NUM");
                            kp.Add(n_org); kp.Add("1"); kp.Add("1"); kp.Add("");
                            dat800I.addLine(kp);
                            SolsavanLine kp1 = new SolsavanLine("", "NAMU");
                            kp1.Add(""); kp1.Add("1"); kp1.Add("2"); kp1.Add("");
                            dat800I.addLine(kp1);
                            SolsavanLine kp11 = new SolsavanLine("", "SNAMU");
                            kp11.Add(""); kp11.Add("1"); kp11.Add("3"); kp11.Add("");
                            dat800I.addLine(kp11);
                            foreach (string rem in str_flds_)
                            {
                                bool f_rew = false;
                                foreach (XmlNode rowNode in node1.ChildNodes)
                                {
                                    if (rowNode != null && rowNode.Attributes["КодСтроки"].Value == rem)
                                    {
                                        foreach (XmlElement node2 in rowNode.ChildNodes)
                                        {
                                            if (node2 != null)
                                            {
                                                string n_org_ap = nvl(node2, "НомерОрганизации");

                                                // With PIF 1 only the organisation number and flag
                                                // are compared. Otherwise the category must also
                                                // match, which repeats the selection rule of
                                                // get_nom_org_Cat.
                                                if (PIF == "1")
                                                {

                                                    if (n_org_ap == n_org && nvl(node2, "ПризнакПИФ") == PIF)
                                                    {
                                                        SolsavanLine kp2 = new SolsavanLine("", rem);
                                                        kp2.Add(nvl(node2, "Значение805")); kp2.Add("1"); kp2.Add(j.ToString()); kp2.Add("");
                                                        // Each written value takes the next number. A code
                                                        // that matches several children of the same
                                                        // organisation takes several numbers.
                                                        j++;
                                                        dat800I.addLine(kp2);
                                                        f_rew = true;
                                                    }
                                                }
                                                else if (n_org_ap == n_org && get_Cat_xml(dat, n_org_ap) == getCat_(Kat) && nvl(node2, "ПризнакПИФ") == PIF)
                                                {
                                                    SolsavanLine kp2 = new SolsavanLine("", rem);
                                                    kp2.Add(nvl(node2, "Значение805")); kp2.Add("1"); kp2.Add(j.ToString()); kp2.Add("");
                                                    j++;
                                                    dat800I.addLine(kp2);
                                                    f_rew = true;
                                                }
                                            }
                                        }
                                    }
                                }
                                // A code with no value still gets a line and a number, so blocks
                                // for different organisations number their codes alike as long as
                                // each code has at most one value.
                                if (!f_rew)
                                {
                                    SolsavanLine kp2 = new SolsavanLine("", rem, "");
                                    kp2.Add("1"); kp2.Add(j.ToString()); kp2.Add("");
                                    j++;
                                    dat800I.addLine(kp2);
                                }
                            }
                        }
                    }
                }
                // Group blocks come after all organisation blocks and are written only when Ф805
                // itself exists. Their КатегорияГруппы is compared with Kat as given, without
                // getCat_.
                grN1 = dat["Ф805_Гр"];
                if (grN1 != null)
                {
                    foreach (XmlElement node1 in grN1)
                    {
                        if (node1 != null && node1.Attributes["НомерРаздела"].Value == "1")
                        {
                            foreach (XmlElement node2 in node1)
                            {
                                if (node2 != null && node2.Attributes["КатегорияГруппы"].Value == Kat)
                                {
                                    int j = 4;
                                    SolsavanLine kp = new SolsavanLine("", "NUM");
                                    kp.Add("999"); kp.Add("1"); kp.Add("1"); kp.Add("");
                                    dat800I.addLine(kp);
                                    SolsavanLine kp1 = new SolsavanLine("", "NAMU");
                                    kp1.Add(""); kp1.Add("1"); kp1.Add("2"); kp1.Add("");
                                    dat800I.addLine(kp1);
                                    SolsavanLine kp11 = new SolsavanLine("", "SNAMU");
                                    kp11.Add(""); kp11.Add("1"); kp11.Add("3"); kp11.Add("");
                                    dat800I.addLine(kp11);
                                    foreach (string rem in str_flds_)
                                    {
                                        bool f_rew = false;
                                        // A group row is matched only on КодСтроки and gives its
                                        // Значение805 directly. A group has no per-organisation
                                        // children to filter.
                                        foreach (XmlNode node3 in node2.ChildNodes)
                                        {
                                            if (node3 != null && node3.Attributes["КодСтроки"].Value == rem)
                                            {
                                                SolsavanLine kp2 = new SolsavanLine("", rem);
                                                kp2.Add(nvl(node3, "Значение805")); kp2.Add("1"); kp2.Add(j.ToString()); kp2.Add("");
                                                j++;
                                                dat800I.addLine(kp2);
                                                f_rew = true;
                                            }
                                        }
                                        if (!f_rew)
                                        {
                                            SolsavanLine kp2 = new SolsavanLine("", rem, "");
                                            kp2.Add("1"); kp2.Add(j.ToString()); kp2.Add("");
                                            j++;
                                            dat800I.addLine(kp2);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Maps a code through the two-column kod_str table by matching column 1 and returning
        /// column 0. The loop does not stop at a match, so the last matching row wins, and an
        /// unknown code gives an empty string.
        /// </summary>
        string getKodStr_(string kod_tek)
        {
            string s = "";
            for (int i = 0; i < kod_str.GetLength(0); i++)
            {
                if (kod_tek == kod_str[i, 1])
                    s = kod_str[i, 0];
            }
            return s;
        }
        /// <summary>
        /// Same pattern as the section 1 summary, for section 3. The first field is the code mapped
        /// through getKodStr_, and the row number and flag come straight from the matching row.
        /// </summary>
        void solsavan_F805R3_1(SolsavanForm dat800I, XmlNode dat, string[] str_flds_3_lat)
        { // Раздел 3
            XmlNode tab;
            tab = dat["Ф805"];
            if (tab != null)
            {
                foreach (XmlNode node1 in tab.ChildNodes)
                {
                    if (node1 != null && node1.Attributes["НомерРаздела"].Value == "3")
                    {
                        // "NUM"
                        SolsavanLine kp = new SolsavanLine("NUM");
                        kp.Add(""); kp.Add(""); kp.Add(""); kp.Add(""); kp.Add("");
                        kp.Add(""); kp.Add(""); kp.Add(""); kp.Add("");
                        dat800I.addLine(kp);

                        foreach (string rem in str_flds_3_lat)
                        {
                            bool f_rew = false;
                            foreach (XmlNode rowNode in node1.ChildNodes)
                            {
                                if (rowNode != null && rowNode.Attributes["КодСтроки"].Value == rem)
                                {
                                    foreach (XmlElement node2 in rowNode.ChildNodes)
                                    {
                                        // Only children with НомерОрганизации 0 give lines, the
                                        // same summary filter as in section 1.
                                        if (node2 != null && node2.Attributes["НомерОрганизации"].Value == "0")
                                        {
                                            SolsavanLine kp1 = new SolsavanLine(getKodStr_(rem));
                                            kp1.Add(nvl(node2, "Значение805"));
                                            kp1.Add(""); kp1.Add(""); kp1.Add(""); kp1.Add(""); kp1.Add(""); kp1.Add("");
                                            kp1.Add(nvl(rowNode, "НомерСтроки"));
                                            kp1.Add(nvl(rowNode, "ПризнакСтроки"));
                                            dat800I.addLine(kp1);
                                            f_rew = true;
                                        }
                                    }
                                }
                            }
                            // The fallback line here has nine blanks with no 0 value and no row
                            // number or flag, unlike the section 1 fallback.
                            if (!f_rew)
                            {
                                SolsavanLine kp1 = new SolsavanLine(getKodStr_(rem));
                                kp1.Add(""); kp1.Add(""); kp1.Add(""); kp1.Add(""); kp1.Add(""); kp1.Add(""); kp1.Add(""); kp1.Add(""); kp1.Add("");
                                dat800I.addLine(kp1);
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// For section 3, writes per-organisation and per-group blocks numbered like those of
        /// section 1, with codes mapped through getKodStr_ and fixed label lines inserted before
        /// two codes.
        /// </summary>
        void solsavan_F805R3_K(SolsavanForm dat800I, XmlNode dat, string Kat, string PIF, string[] str_flds_3_lat)
        { // Раздел 3
            XmlNode tab, grN;
            tab = dat["Ф805"];
            if (tab != null)
            {
                foreach (XmlNode node1 in tab.ChildNodes)
                {
                    if (node1 != null && node1.Attributes["НомерРаздела"].Value == "3")
                    {
                        foreach (string n_org in get_nom_org_Cat(dat, Kat, "3", PIF))
                        {
                            int j = 4;
                            SolsavanLine kp = new SolsavanLine("", "NUM");
                            kp.Add(n_org); kp.Add("1"); kp.Add("1"); kp.Add("");
                            dat800I.addLine(kp);
                            SolsavanLine kp1 = new SolsavanLine("", "NAMU");
                            kp1.Add(""); kp1.Add("1"); kp1.Add("2"); kp1.Add("");
                            dat800I.addLine(kp1);
                            SolsavanLine kp11 = new SolsavanLine("", "SNAMU");
                            kp11.Add(""); kp11.Add("1"); kp11.Add("3"); kp11.Add("");
                            dat800I.addLine(kp11);
                            foreach (string rem in str_flds_3_lat)
                            {

                                // Before the code AkH20_0, two label lines, Справочно: and активы
                                // до, each take a number. Example: if that code is third, the
                                // first codes take 4 and 5, the labels 6 and 7, and the code 8.
                                if (rem == "AkH20_0")
                                {
                                    SolsavanLine kp4 = new SolsavanLine("", "Справочно:","", "1");
                                    kp4.Add(j.ToString()); kp4.Add(""); dat800I.addLine(kp4);
                                    j++;
                                    SolsavanLine kp41 = new SolsavanLine("", "активы до", "", "1");
                                    kp41.Add(j.ToString()); kp41.Add(""); dat800I.addLine(kp41);
                                    j++;
                                }
                                // Before AkkH20_0, one label line, после, takes the next number.
                                // This keeps the numbers after it shifted by one.
                                if (rem == "AkkH20_0")
                                {
                                    SolsavanLine kp42 = new SolsavanLine("", "после", "", "1");
                                    kp42.Add(j.ToString()); kp42.Add(""); dat800I.addLine(kp42);
                                    j++;
                                }
                                bool f_rew = false;
                                foreach (XmlNode rowNode in node1.ChildNodes)
                                {
                                    if (rowNode != null && rowNode.Attributes["КодСтроки"].Value == rem)
                                    {
                                        foreach (XmlElement node2 in rowNode.ChildNodes)
                                        {
                                            if (node2 != null)
                                            {
                                                string n_org_ap = nvl(node2, "НомерОрганизации");

                                                // As in section 1, PIF 1 skips the category check
                                                // and any other PIF also needs the organisation's
                                                // category to match Kat.
                                                if (PIF == "1")
                                                {
                                                    if (n_org_ap == n_org && nvl(node2, "ПризнакПИФ") == PIF)
                                                    {
                                                        SolsavanLine kp2 = new SolsavanLine("", getKodStr_(rem));
                                                        kp2.Add(nvl(node2, "Значение805"));
                                                        kp2.Add("1"); kp2.Add(j.ToString()); kp2.Add("");
                                                        j++;
                                                        dat800I.addLine(kp2);
                                                        f_rew = true;
                                                    }
                                                } else {

                                                        if (n_org_ap == n_org && get_Cat_xml(dat, n_org_ap) == getCat_(Kat) && nvl(node2, "ПризнакПИФ") == PIF)
                                                    {
                                                        SolsavanLine kp2 = new SolsavanLine("", getKodStr_(rem));
                                                        kp2.Add(nvl(node2, "Значение805"));
                                                        kp2.Add("1"); kp2.Add(j.ToString()); kp2.Add("");
                                                        j++;
                                                        dat800I.addLine(kp2);
                                                        f_rew = true;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                                // A missing value still writes a line with the mapped code, so
                                // every code and label has a number.
                                if (!f_rew)
                                {
                                    SolsavanLine kp2 = new SolsavanLine("", getKodStr_(rem), "");
                                    kp2.Add("1"); kp2.Add(j.ToString()); kp2.Add("");
                                    j++;
                                    dat800I.addLine(kp2);
                                }
                            }
                        }
                    }
                }
                // Section 3 group blocks use 999 as the number, compare КатегорияГруппы with Kat
                // as given, and insert the same labels in the same places.
                grN = dat["Ф805_Гр"];
                if (grN != null)
                {
                    foreach (XmlElement node1 in grN)
                    {
                        if (node1 != null && node1.Attributes["НомерРаздела"].Value == "3")
                        {
                            foreach (XmlElement node2 in node1)
                            {
                                if (node2 != null && node2.Attributes["КатегорияГруппы"].Value == Kat)
                                {
                                    int j = 4;
                                    SolsavanLine kp = new SolsavanLine("", "NUM");
                                    kp.Add("999"); kp.Add("1"); kp.Add("1"); kp.Add("");
                                    dat800I.addLine(kp);
                                    SolsavanLine kp1 = new SolsavanLine("", "NAMU");
                                    kp1.Add(""); kp1.Add("1"); kp1.Add("2"); kp1.Add("");
                                    dat800I.addLine(kp1);
                                    SolsavanLine kp11 = new SolsavanLine("", "SNAMU");
                                    kp11.Add(""); kp11.Add("1"); kp11.Add("3"); kp11.Add("");
                                    dat800I.addLine(kp11);


                                    foreach (string rem in str_flds_3_lat)
                                    {

                                        if (rem == "AkH20_0")
                                        {
                                            SolsavanLine kp4 = new SolsavanLine("", "Справочно:", "", "1");
                                            kp4.Add(j.ToString()); kp4.Add(""); dat800I.addLine(kp4);
                                            j++;
                                            SolsavanLine kp41 = new SolsavanLine("", "активы до", "", "1");
                                            kp41.Add(j.ToString()); kp41.Add(""); dat800I.addLine(kp41);
                                            j++;
                                        }
                                        if (rem == "AkkH20_0")
                                        {
                                            SolsavanLine kp42 = new SolsavanLine("", "после", "", "1");
                                            kp42.Add(j.ToString()); kp42.Add(""); dat800I.addLine(kp42);
                                            j++;
                                        }
                                        bool f_rew = false;
                                        foreach (XmlNode node3 in node2.ChildNodes)
                                        {
                                            if (node3 != null && node3.Attributes["КодСтроки"].Value == rem)
                                            {
                                                SolsavanLine kp2 = new SolsavanLine("", getKodStr_(rem));
                                                kp2.Add(nvl(node3, "Значение805")); kp2.Add("1"); kp2.Add(j.ToString()); kp2.Add("");
                                                j++;
                                                dat800I.addLine(kp2);
                                                f_rew = true;
                                            }
                                        }
                                        if (!f_rew)
                                        {
                                            SolsavanLine kp2 = new SolsavanLine("", getKodStr_(rem), "");
                                            kp2.Add("1"); kp2.Add(j.ToString()); kp2.Add("");
                                            j++;
                                            dat800I.addLine(kp2);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }


        }
        /// <summary>
        /// Section 2 takes no code list. Every row of each section-2 element is written in document
        /// order, and only for its children with НомерОрганизации 0. A row with no such child
        /// writes nothing.
        /// </summary>
        void solsavan_F805R2_1(SolsavanForm dat800I, XmlNode dat)
        { //Для ОКР: 803-I Раздел 2. Информация о величине риска концентрации по контрагентам (при достижении банком базового клиентского риска)

            XmlNode tab;
            tab = dat["Ф805"];
            if (tab != null)
            {
                foreach (XmlNode node1 in tab.ChildNodes)
                {
                    if (node1 != null && node1.Attributes["НомерРаздела"].Value == "2")
                    {
                        // The NUM header has nine blanks, then 1, 1, empty, the same trailing
                        // pattern that other first lines use.
                        SolsavanLine kp = new SolsavanLine("NUM");
                        kp.Add(""); kp.Add(""); kp.Add(""); kp.Add(""); kp.Add(""); kp.Add(""); kp.Add("");
                        kp.Add(""); kp.Add(""); kp.Add("1"); kp.Add("1"); kp.Add("");
                        dat800I.addLine(kp);

                        foreach (XmlNode node2 in node1.ChildNodes)
                        {
                            if (node2 != null)
                            {
                                foreach (XmlElement node3 in node2.ChildNodes)
                                {
                                    if (node3 != null && node3.Attributes["НомерОрганизации"].Value == "0")
                                    {
                                        // The code comes from the row's own КодСтроки without
                                        // mapping. Each line ends with the row number, the flag,
                                        // and 1, 0, 1.
                                        SolsavanLine kp1 = new SolsavanLine(nvl(node2, "КодСтроки"));
                                        kp1.Add(nvl(node3, "Значение805"));
                                        kp1.Add(""); kp1.Add(""); kp1.Add(""); kp1.Add(""); kp1.Add(""); kp1.Add("");
                                        kp1.Add(nvl(node2, "НомерСтроки"));
                                        kp1.Add(nvl(node2, "ПризнакСтроки"));
                                        kp1.Add("1"); kp1.Add("0"); kp1.Add("1");
                                        dat800I.addLine(kp1);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }


    }
}
