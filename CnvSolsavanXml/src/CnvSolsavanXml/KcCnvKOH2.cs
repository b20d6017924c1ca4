/*
 * Builds the form group named by formokud from the loaded XML, one SolsavanForm per code in a
 * fixed list. Each form is filled from the first Данные800I element by a helper chosen from the
 * form code and from vermeta, and for some forms also from the report date, and is then appended
 * to rep. The PIF801 helpers emit one parent line per fund entry, then one child line for each
 * child node of that entry. add_F802KK walks the Ф802 rows against an ordered list of expected row
 * numbers, so missing rows get padding lines and the output keeps its fixed layout. Any failure
 * during the build reaches the caller as a single exception carrying the original message.
 */
namespace CnvSolsavanXml {
    using System;
    using System.Xml;
    
    
    internal partial class KcCnvKOH2 : KcConverter {
        
        /// <summary>
        /// Visits every code in konstForms0 in array order, fills a fresh form for it, and adds
        /// that form to rep before moving on. The report's form order is therefore the array order.
        /// Each code maps to one helper; where the layout differs between schema namespaces,
        /// vermeta chooses the helper or its field list.
        /// </summary>
        public override void makeSolsavanForm() {
            // Sets the group identifier for the whole report; it is assigned before any form is
            // built.
            this.formokud = "F802-805";
            // The order of this list is the order of forms in the report. Adding a code here
            // without a matching branch below still adds an empty form, because AddForm runs for
            // every code.
            string[] konstForms0 = new string[] {
                    "F802KK",
                    "F802KK_1",
                    "F802_PIF",
                    "F802KK_S1",
                    "F802KK_S2",
                    "F803KK",
                    "F803KK_1",
                    "F803_PIF",
                    "F803_PIF2",
                    "F803KK_R2",
                    "F803KK_R2_1",
                    "F805R1_1",
                    "F805R1_K",
                    "F805R1_L",
                    "F805R1_U",
                    "F805R1_P",
                    "F805R1_S",
                    "F805R1_B",
                    "F805R1_PIF",
                    "F805R2_1",
                    "F805R2_K",
                    "F805R2_L",
                    "F805R2_U",
                    "F805R2_P",
                    "F805R2_S",
                    "F805R2_B",
                    "F805R2_PIF",
                    "F805R3_1",
                    "F805R3_K",
                    "F805R3_L",
                    "F805R3_U",
                    "F805R3_P",
                    "F805R3_S",
                    "F805R3_B",
                    "F805R3_PIF",
                    "F805R4",
                    "F805R6",
                    "F805R6_S",
                    "F805R6_CM",
                    "F805R6_RN",
                    "PPKO",
                    "FS801",
                    "F801PK",
                    "F802RK",
                    "PIF801"};
            // Every exception from the helpers below, including index errors on unexpected row
            // numbers, lands in the single catch at the end.
            try {
                // Takes the first element with this tag anywhere in the document. If there is
                // none, the list indexer yields null, and each shown helper throws on its first
                // lookup into dat.
                XmlNode dat = this.xml.GetElementsByTagName("Данные800I")[0];
                foreach (string s in konstForms0) {
                    // A fresh form is made for each code, so nothing carries over from one form to
                    // the next.
                    SolsavanForm dat800I = new SolsavanForm(s);
                    if (s == "F802KK_S1") {
                        System.Console.WriteLine(s);
                        // vermeta is compared as an exact string, so a namespace that differs in
                        // any character falls to the else branch, or to no branch at all.
                        if (this.vermeta == "urn:cbr-ru:rep800I:v2.0.4.5") {
                            this.add_F802KK_S1(dat800I, dat);
                        }
                        else if (this.vermeta == "urn:cbr-ru:rep800I:v3.0.4.5") {
                            this.add_F802KK_S1(dat800I, dat);
                        }
                        else if (this.vermeta == "urn:cbr-ru:rep800I:v4.0.4.5") {
                            this.add_F802KK_S1(dat800I, dat);
                        }
                    }
                    else if (s == "F802KK_S2") {
                        System.Console.WriteLine(s);
                        if (this.vermeta == "urn:cbr-ru:rep800I:v2.0.4.5") {
                            this.add_F802KK_S2(dat800I, dat);
                        }
                        else if (this.vermeta == "urn:cbr-ru:rep800I:v3.0.4.5") {
                            this.add_F802KK_S2(dat800I, dat);
                        }
                        else if (this.vermeta == "urn:cbr-ru:rep800I:v4.0.4.5") {
                            this.add_F802KK_S2(dat800I, dat);
                        }
                    }
                    else if (s == "PIF801") {
                        System.Console.WriteLine(s);
                        if (this.vermeta == "urn:cbr-ru:rep800I:v3.0.4.5") {
                            this.add_PIF801_v1245(dat800I, dat);
                        }
                        else if ((this.vermeta == "urn:cbr-ru:rep800I:v4.0.4.5" 
                                    || this.vermeta == "urn:cbr-ru:rep800I:v2.0.4.5")) {
                            this.add_PIF801_v1245(dat800I, dat);
                        }
                        else if (this.vermeta == "urn:cbr-ru:rep800I:v1.2.4.5") {
                            this.add_PIF801_v1245(dat800I, dat);
                        }
                        else {
                            // Fallback for any other namespace: header and child lines are each
                            // one cell shorter than in the v1245 variant.
                            this.add_PIF801(dat800I, dat);
                        }
                    }
                    else if (s == "F802KK") {
                        System.Console.WriteLine(s);
                        if ((this.vermeta == "urn:cbr-ru:rep800I:v3.0.4.5" || this.vermeta == "urn:cbr-ru:rep800I:v4.0.4.5")) {
                            this.add_F802KK_3(dat800I, dat);
                        }
                        else if (this.vermeta == "urn:cbr-ru:rep800I:v2.0.4.5") {
                            this.add_F802KK_2(dat800I, dat);
                        }
                        else {
                            // The shown add_F802KK is used only when vermeta is none of the v2, v3
                            // or v4 namespaces. Its 8.1 padding rule therefore depends on whether
                            // vermeta is v1.2.4.5.
                            this.add_F802KK(dat800I, dat);
                        }
                    }
                    else if (s == "F802KK_1") {
                        System.Console.WriteLine(s);
                        if ((this.vermeta == "urn:cbr-ru:rep800I:v3.0.4.5" || this.vermeta == "urn:cbr-ru:rep800I:v4.0.4.5")) {
                            this.add_802KK_1_3(dat800I, dat, 0);
                        }
                        else if (this.vermeta == "urn:cbr-ru:rep800I:v2.0.4.5") {
                            this.add_802KK_1_(dat800I, dat, 0);
                        }
                        else {
                            this.add_802KK_1(dat800I, dat, 0);
                        }
                        // Runs after the version-specific fill, for every namespace, so its lines
                        // come after the main lines. The argument is 2 here, 3 for F803KK_1 and 4
                        // for F803KK_R2_1.
                        this.add_KK_1_999(dat800I, dat, 2);
                    }
                    else if (s == "F802_PIF") {
                        System.Console.WriteLine(s);
                        if ((this.vermeta == "urn:cbr-ru:rep800I:v3.0.4.5" || this.vermeta == "urn:cbr-ru:rep800I:v4.0.4.5")) {
                            this.add_802KK_1_3(dat800I, dat, 1);
                        }
                        else if (this.vermeta == "urn:cbr-ru:rep800I:v2.0.4.5") {
                            this.add_802KK_1_(dat800I, dat, 1);
                        }
                        else {
                            this.add_802KK_1(dat800I, dat, 1);
                        }
                    }
                    else if (s == "F803KK") {
                        System.Console.WriteLine(s);
                        if ((this.vermeta == "urn:cbr-ru:rep800I:v3.0.4.5" || this.vermeta == "urn:cbr-ru:rep800I:v4.0.4.5")) {
                            this.add_F803KK(dat800I, dat, 0, this.fld_803kk_3);
                        }
                        else if (this.vermeta == "urn:cbr-ru:rep800I:v2.0.4.5") {
                            this.add_F803KK(dat800I, dat, 0, this.fld_803kk_);
                        }
                        else {
                            this.add_F803KK(dat800I, dat, 0, this.fld_803kk);
                        }
                    }
                    else if (s == "F803KK_1") {
                        System.Console.WriteLine(s);
                        if ((this.vermeta == "urn:cbr-ru:rep800I:v3.0.4.5" || this.vermeta == "urn:cbr-ru:rep800I:v4.0.4.5")) {
                            // The newer variant receives both the main and the R2 field lists for
                            // the namespace. The v3 and v4 namespaces share the _3 lists.
                            this.add_803KK_1_(dat800I, dat, 0, 0, this.fld_803kk_3, this.fld_803kk_r2_3);
                        }
                        else if (this.vermeta == "urn:cbr-ru:rep800I:v2.0.4.5") {
                            this.add_803KK_1_(dat800I, dat, 0, 0, this.fld_803kk_, this.fld_803kk_r2_);
                        }
                        else {
                            // Any other namespace uses add_803KK_1, which takes only the two flags
                            // and no field lists.
                            this.add_803KK_1(dat800I, dat, 0, 0);
                        }
                        // Follows the main fill for every namespace, as in F802KK_1 but with
                        // argument 3.
                        this.add_KK_1_999(dat800I, dat, 3);
                    }
                    else if (s == "F803_PIF") {
                        System.Console.WriteLine(s);
                        if ((this.vermeta == "urn:cbr-ru:rep800I:v3.0.4.5" || this.vermeta == "urn:cbr-ru:rep800I:v4.0.4.5")) {
                            this.add_803KK_1_(dat800I, dat, 0, 1, this.fld_803kk_3, this.fld_803kk_r2_3);
                        }
                        else if (this.vermeta == "urn:cbr-ru:rep800I:v2.0.4.5") {
                            this.add_803KK_1_(dat800I, dat, 0, 1, this.fld_803kk_, this.fld_803kk_r2_);
                        }
                        else {
                            this.add_803KK_1(dat800I, dat, 0, 1);
                        }
                    }
                    else if (s == "F803_PIF2") {
                        System.Console.WriteLine(s);
                        if ((this.vermeta == "urn:cbr-ru:rep800I:v3.0.4.5" || this.vermeta == "urn:cbr-ru:rep800I:v4.0.4.5")) {
                            this.add_803KK_1_(dat800I, dat, 1, 1, this.fld_803kk_3, this.fld_803kk_r2_3);
                        }
                        else if (this.vermeta == "urn:cbr-ru:rep800I:v2.0.4.5") {
                            this.add_803KK_1_(dat800I, dat, 1, 1, this.fld_803kk_, this.fld_803kk_r2_);
                        }
                        else {
                            this.add_803KK_1(dat800I, dat, 1, 1);
                        }
                    }
                    else if (s == "F803KK_R2") {
                        System.Console.WriteLine(s);
                        if ((this.vermeta == "urn:cbr-ru:rep800I:v3.0.4.5" || this.vermeta == "urn:cbr-ru:rep800I:v4.0.4.5")) {
                            this.add_F803KK(dat800I, dat, 1, this.fld_803kk_r2_3);
                        }
                        else if (this.vermeta == "urn:cbr-ru:rep800I:v2.0.4.5") {
                            this.add_F803KK(dat800I, dat, 1, this.fld_803kk_r2_);
                        }
                        else {
                            this.add_F803KK(dat800I, dat, 1, this.fld_803kk_r2);
                        }
                    }
                    else if (s == "F803KK_R2_1") {
                        System.Console.WriteLine(s);
                        if ((this.vermeta == "urn:cbr-ru:rep800I:v3.0.4.5" || this.vermeta == "urn:cbr-ru:rep800I:v4.0.4.5")) {
                            this.add_803KK_1_(dat800I, dat, 1, 0, this.fld_803kk_3, this.fld_803kk_r2_3);
                        }
                        else if (this.vermeta == "urn:cbr-ru:rep800I:v2.0.4.5") {
                            this.add_803KK_1_(dat800I, dat, 1, 0, this.fld_803kk_, this.fld_803kk_r2_);
                        }
                        else {
                            this.add_803KK_1(dat800I, dat, 1, 0);
                        }
                        this.add_KK_1_999(dat800I, dat, 4);
                    }
                    else if (s == "FS801") {
                        System.Console.WriteLine(s);
                        this.solsavan_FS801(dat800I, dat);
                    }
                    else if (s == "F802RK") {
                        System.Console.WriteLine(s);
                        this.solsavan_F802RK(dat800I, dat);
                    }
                    else if (s == "PPKO") {
                        System.Console.WriteLine(s);
                        this.solsavan_PPKO(dat800I, dat);
                    }
                    else if (s == "F801PK") {
                        System.Console.WriteLine(s);
                        this.solsavan_F801PK(dat800I, dat);
                    }
                    else if (s == "F805R4") {
                        System.Console.WriteLine(s);
                        if (this.vermeta == "urn:cbr-ru:rep800I:v2.0.4.5") {
                            this.solsavan_F805R4(dat800I, dat, this.str_flds_4_LAT_v2045);
                        }
                        else if (this.vermeta == "urn:cbr-ru:rep800I:v1.2.4.5") {
                            this.solsavan_F805R4(dat800I, dat, this.str_flds_4_LAT_v1245);
                        }
                        else if (this.vermeta == "urn:cbr-ru:rep800I:v3.0.4.5") {
                            this.solsavan_F805R4(dat800I, dat, this.str_flds_4_LAT_v2045);
                        }
                        else if (this.vermeta == "urn:cbr-ru:rep800I:v4.0.4.5") {
                            this.solsavan_F805R4(dat800I, dat, this.str_flds_4_LAT_v4045);
                        }
                        else {
                            this.solsavan_F805R4(dat800I, dat, this.str_flds_4_LAT);
                        }
                    }
                    else if (s == "F805R6") {
                        System.Console.WriteLine(s);
                        this.solsavan_F805R6(dat800I, dat);
                    }
                    else if (s == "F805R6_CM") {
                        System.Console.WriteLine(s);
                        this.solsavan_F805R6_CM(dat800I, dat, "Пояснения");
                    }
                    else if (s == "F805R6_RN") {
                        System.Console.WriteLine(s);
                        this.solsavan_F805R6_CM(dat800I, dat, "РасчетНадбавки");
                    }
                    else if (s == "F805R6_S") {
                        this.solsavan_F805R6_S(dat800I, dat);
                    }
                    else if (s == "F805R1_1") {
                        System.Console.WriteLine(s);
                        if (this.vermeta == "urn:cbr-ru:rep800I:v1.2.4.5") {
                            this.solsavan_F805R1_1(dat800I, dat, this.str_flds_v1245);
                        }
                        else if (this.vermeta == "urn:cbr-ru:rep800I:v2.0.4.5") {
                            this.solsavan_F805R1_1(dat800I, dat, this.str_flds_v2045);
                        }
                        else if (this.vermeta == "urn:cbr-ru:rep800I:v3.0.4.5") {
                            this.solsavan_F805R1_1(dat800I, dat, this.str_flds_v3045);
                        }
                        else if (this.vermeta == "urn:cbr-ru:rep800I:v4.0.4.5") {
                            this.solsavan_F805R1_1(dat800I, dat, this.str_flds_v4045);
                        }
                        else {
                            this.solsavan_F805R1_1(dat800I, dat, this.str_flds);
                        }
                    }
                    else if (s == "F805R1_K") {
                        System.Console.WriteLine(s);
                        if (this.vermeta == "urn:cbr-ru:rep800I:v1.2.4.5") {
                            // Here the first string is КО and the second is empty. Only F805R1_PIF
                            // reverses this, passing an empty first string and "1" as the second.
                            this.solsavan_F805R1_K(dat800I, dat, "КО", "", this.str_flds_v1245);
                        }
                        else if (this.vermeta == "urn:cbr-ru:rep800I:v2.0.4.5") {
                            this.solsavan_F805R1_K(dat800I, dat, "КО", "", this.str_flds_v2045);
                        }
                        else if (this.vermeta == "urn:cbr-ru:rep800I:v3.0.4.5") {
                            this.solsavan_F805R1_K(dat800I, dat, "КО", "", this.str_flds_v3045);
                        }
                        else if (this.vermeta == "urn:cbr-ru:rep800I:v4.0.4.5") {
                            this.solsavan_F805R1_K(dat800I, dat, "КО", "", this.str_flds_v4045);
                        }
                        else {
                            this.solsavan_F805R1_K(dat800I, dat, "КО", "", this.str_flds);
                        }
                    }
                    else if (s == "F805R1_L") {
                        System.Console.WriteLine(s);
                        if (this.vermeta == "urn:cbr-ru:rep800I:v1.2.4.5") {
                            this.solsavan_F805R1_K(dat800I, dat, "ЛО", "", this.str_flds_v1245);
                        }
                        else if (this.vermeta == "urn:cbr-ru:rep800I:v2.0.4.5") {
                            this.solsavan_F805R1_K(dat800I, dat, "ЛО", "", this.str_flds_v2045);
                        }
                        else if (this.vermeta == "urn:cbr-ru:rep800I:v3.0.4.5") {
                            this.solsavan_F805R1_K(dat800I, dat, "ЛО", "", this.str_flds_v3045);
                        }
                        else if (this.vermeta == "urn:cbr-ru:rep800I:v4.0.4.5") {
                            this.solsavan_F805R1_K(dat800I, dat, "ЛО", "", this.str_flds_v4045);
                        }
                        else {
                            this.solsavan_F805R1_K(dat800I, dat, "ЛО", "", this.str_flds);
                        }
                    }
                    else if (s == "F805R1_U") {
                        System.Console.WriteLine(s);
                        if (this.vermeta == "urn:cbr-ru:rep800I:v1.2.4.5") {
                            this.solsavan_F805R1_K(dat800I, dat, "УК", "", this.str_flds_v1245);
                        }
                        else if (this.vermeta == "urn:cbr-ru:rep800I:v2.0.4.5") {
                            this.solsavan_F805R1_K(dat800I, dat, "УК", "", this.str_flds_v2045);
                        }
                        else if (this.vermeta == "urn:cbr-ru:rep800I:v3.0.4.5") {
                            this.solsavan_F805R1_K(dat800I, dat, "УК", "", this.str_flds_v3045);
                        }
                        else if (this.vermeta == "urn:cbr-ru:rep800I:v4.0.4.5") {
                            this.solsavan_F805R1_K(dat800I, dat, "УК", "", this.str_flds_v4045);
                        }
                        else {
                            this.solsavan_F805R1_K(dat800I, dat, "УК", "", this.str_flds);
                        }
                    }
                    else if (s == "F805R1_P") {
                        System.Console.WriteLine(s);
                        if (this.vermeta == "urn:cbr-ru:rep800I:v1.2.4.5") {
                            this.solsavan_F805R1_K(dat800I, dat, "ПУ", "", this.str_flds_v1245);
                        }
                        else if (this.vermeta == "urn:cbr-ru:rep800I:v2.0.4.5") {
                            this.solsavan_F805R1_K(dat800I, dat, "ПУ", "", this.str_flds_v2045);
                        }
                        else if (this.vermeta == "urn:cbr-ru:rep800I:v3.0.4.5") {
                            this.solsavan_F805R1_K(dat800I, dat, "ПУ", "", this.str_flds_v3045);
                        }
                        else if (this.vermeta == "urn:cbr-ru:rep800I:v4.0.4.5") {
                            this.solsavan_F805R1_K(dat800I, dat, "ПУ", "", this.str_flds_v4045);
                        }
                        else {
                            this.solsavan_F805R1_K(dat800I, dat, "ПУ", "", this.str_flds);
                        }
                    }
                    else if (s == "F805R1_S") {
                        System.Console.WriteLine(s);
                        if (this.vermeta == "urn:cbr-ru:rep800I:v1.2.4.5") {
                            this.solsavan_F805R1_K(dat800I, dat, "СК", "", this.str_flds_v1245);
                        }
                        else if (this.vermeta == "urn:cbr-ru:rep800I:v2.0.4.5") {
                            this.solsavan_F805R1_K(dat800I, dat, "СК", "", this.str_flds_v2045);
                        }
                        else if (this.vermeta == "urn:cbr-ru:rep800I:v3.0.4.5") {
                            this.solsavan_F805R1_K(dat800I, dat, "СК", "", this.str_flds_v3045);
                        }
                        else if (this.vermeta == "urn:cbr-ru:rep800I:v4.0.4.5") {
                            this.solsavan_F805R1_K(dat800I, dat, "СК", "", this.str_flds_v4045);
                        }
                        else {
                            this.solsavan_F805R1_K(dat800I, dat, "СК", "", this.str_flds);
                        }
                    }
                    else if (s == "F805R1_B") {
                        System.Console.WriteLine(s);
                        if (this.vermeta == "urn:cbr-ru:rep800I:v1.2.4.5") {
                            this.solsavan_F805R1_K(dat800I, dat, "ИУ", "", this.str_flds_v1245);
                        }
                        else if (this.vermeta == "urn:cbr-ru:rep800I:v2.0.4.5") {
                            this.solsavan_F805R1_K(dat800I, dat, "ИУ", "", this.str_flds_v2045);
                        }
                        else if (this.vermeta == "urn:cbr-ru:rep800I:v3.0.4.5") {
                            this.solsavan_F805R1_K(dat800I, dat, "ИУ", "", this.str_flds_v3045);
                        }
                        else if (this.vermeta == "urn:cbr-ru:rep800I:v4.0.4.5") {
                            this.solsavan_F805R1_K(dat800I, dat, "ИУ", "", this.str_flds_v4045);
                        }
                        else {
                            this.solsavan_F805R1_K(dat800I, dat, "ИУ", "", this.str_flds);
                        }
                    }
                    else if (s == "F805R1_PIF") {
                        // The PIF variant passes no two-letter code and "1" as the second string,
                        // using the same field-list selection as the subgroup forms.
                        System.Console.WriteLine(s);
                        if (this.vermeta == "urn:cbr-ru:rep800I:v1.2.4.5") {
                            this.solsavan_F805R1_K(dat800I, dat, "", "1", this.str_flds_v1245);
                        }
                        else if (this.vermeta == "urn:cbr-ru:rep800I:v2.0.4.5") {
                            this.solsavan_F805R1_K(dat800I, dat, "", "1", this.str_flds_v2045);
                        }
                        else if (this.vermeta == "urn:cbr-ru:rep800I:v3.0.4.5") {
                            this.solsavan_F805R1_K(dat800I, dat, "", "1", this.str_flds_v3045);
                        }
                        else if (this.vermeta == "urn:cbr-ru:rep800I:v4.0.4.5") {
                            this.solsavan_F805R1_K(dat800I, dat, "", "1", this.str_flds_v4045);
                        }
                        else {
                            this.solsavan_F805R1_K(dat800I, dat, "", "1", this.str_flds);
                        }
                    }
                    else if (s == "F805R2_1") {
                        System.Console.WriteLine(s);
                        this.solsavan_F805R2_1(dat800I, dat);
                    }
                    else if (s == "F805R2_K") {
                        System.Console.WriteLine(s);
                        this.solsavan_F805R2_K(dat800I, dat, "КО", "");
                    }
                    else if (s == "F805R2_L") {
                        System.Console.WriteLine(s);
                        this.solsavan_F805R2_K(dat800I, dat, "ЛО", "");
                    }
                    else if (s == "F805R2_U") {
                        System.Console.WriteLine(s);
                        this.solsavan_F805R2_K(dat800I, dat, "УК", "");
                    }
                    else if (s == "F805R2_P") {
                        System.Console.WriteLine(s);
                        this.solsavan_F805R2_K(dat800I, dat, "ПУ", "");
                    }
                    else if (s == "F805R2_S") {
                        System.Console.WriteLine(s);
                        this.solsavan_F805R2_K(dat800I, dat, "СК", "");
                    }
                    else if (s == "F805R2_B") {
                        System.Console.WriteLine(s);
                        this.solsavan_F805R2_K(dat800I, dat, "ИУ", "");
                    }
                    else if (s == "F805R2_PIF") {
                        System.Console.WriteLine(s);
                        this.solsavan_F805R2_K(dat800I, dat, "", "1");
                    }
                    else if (s == "F805R3_1") {
                        System.Console.WriteLine(s);
                        if (this.vermeta == "urn:cbr-ru:rep800I:v1.2.4.5") {
                            this.solsavan_F805R3_1(dat800I, dat, this.str_flds_3_LAT_v1245);
                        }
                        else if ((this.vermeta == "urn:cbr-ru:rep800I:v2.0.4.5" 
                                    || this.vermeta == "urn:cbr-ru:rep800I:v3.0.4.5")) {
                            // For the v2 and v3 namespaces, PrgPubl.CurrentRepDate on or after the
                            // built-in cut-off picks the _010420 list, and an earlier date picks
                            // the plain v2045 list. The cut-off date itself counts as on or after.
                            if ((DateTime.Compare(PrgPubl.CurrentRepDate, new DateTime(2020, 4, 1)) >= 0)) {
                                this.solsavan_F805R3_1(dat800I, dat, this.str_flds_3_LAT_v2045_010420);
                            }
                            else {
                                this.solsavan_F805R3_1(dat800I, dat, this.str_flds_3_LAT_v2045);
                            }
                        }
                        else if (this.vermeta == "urn:cbr-ru:rep800I:v4.0.4.5") {
                            this.solsavan_F805R3_1(dat800I, dat, this.str_flds_3_LAT_v4045);
                        }
                        else {
                            this.solsavan_F805R3_1(dat800I, dat, this.str_flds_3_LAT);
                        }
                    }
                    else if (s == "F805R3_K") {
                        System.Console.WriteLine(s);
                        if (this.vermeta == "urn:cbr-ru:rep800I:v1.2.4.5") {
                            this.solsavan_F805R3_K(dat800I, dat, "КО", "", this.str_flds_3_LAT_v1245);
                        }
                        else if ((this.vermeta == "urn:cbr-ru:rep800I:v2.0.4.5" 
                                    || this.vermeta == "urn:cbr-ru:rep800I:v3.0.4.5")) {
                            // Same date gate as F805R3_1; the report date is read each time, not
                            // cached.
                            if ((DateTime.Compare(PrgPubl.CurrentRepDate, new DateTime(2020, 4, 1)) >= 0)) {
                                this.solsavan_F805R3_K(dat800I, dat, "КО", "", this.str_flds_3_LAT_v2045_010420);
                            }
                            else {
                                this.solsavan_F805R3_K(dat800I, dat, "КО", "", this.str_flds_3_LAT_v2045);
                            }
                        }
                        else if (this.vermeta == "urn:cbr-ru:rep800I:v4.0.4.5") {
                            this.solsavan_F805R3_K(dat800I, dat, "КО", "", this.str_flds_3_LAT_v4045);
                        }
                        else {
                            this.solsavan_F805R3_K(dat800I, dat, "КО", "", this.str_flds_3_LAT);
                        }
                    }
                    else if (s == "F805R3_L") {
                        System.Console.WriteLine(s);
                        if (this.vermeta == "urn:cbr-ru:rep800I:v1.2.4.5") {
                            this.solsavan_F805R3_K(dat800I, dat, "ЛО", "", this.str_flds_3_LAT_v1245);
                        }
                        else if ((this.vermeta == "urn:cbr-ru:rep800I:v2.0.4.5" 
                                    || this.vermeta == "urn:cbr-ru:rep800I:v3.0.4.5")) {
                            if ((DateTime.Compare(PrgPubl.CurrentRepDate, new DateTime(2020, 4, 1)) >= 0)) {
                                this.solsavan_F805R3_K(dat800I, dat, "ЛО", "", this.str_flds_3_LAT_v2045_010420);
                            }
                            else {
                                this.solsavan_F805R3_K(dat800I, dat, "ЛО", "", this.str_flds_3_LAT_v2045);
                            }
                        }
                        else if (this.vermeta == "urn:cbr-ru:rep800I:v4.0.4.5") {
                            this.solsavan_F805R3_K(dat800I, dat, "ЛО", "", this.str_flds_3_LAT_v4045);
                        }
                        else {
                            this.solsavan_F805R3_K(dat800I, dat, "ЛО", "", this.str_flds_3_LAT);
                        }
                    }
                    else if (s == "F805R3_U") {
                        System.Console.WriteLine(s);
                        if (this.vermeta == "urn:cbr-ru:rep800I:v1.2.4.5") {
                            this.solsavan_F805R3_K(dat800I, dat, "УК", "", this.str_flds_3_LAT_v1245);
                        }
                        else if ((this.vermeta == "urn:cbr-ru:rep800I:v2.0.4.5" 
                                    || this.vermeta == "urn:cbr-ru:rep800I:v3.0.4.5")) {
                            if ((DateTime.Compare(PrgPubl.CurrentRepDate, new DateTime(2020, 4, 1)) >= 0)) {
                                this.solsavan_F805R3_K(dat800I, dat, "УК", "", this.str_flds_3_LAT_v2045_010420);
                            }
                            else {
                                this.solsavan_F805R3_K(dat800I, dat, "УК", "", this.str_flds_3_LAT_v2045);
                            }
                        }
                        else if (this.vermeta == "urn:cbr-ru:rep800I:v4.0.4.5") {
                            this.solsavan_F805R3_K(dat800I, dat, "УК", "", this.str_flds_3_LAT_v4045);
                        }
                        else {
                            this.solsavan_F805R3_K(dat800I, dat, "УК", "", this.str_flds_3_LAT);
                        }
                    }
                    else if (s == "F805R3_P") {
                        System.Console.WriteLine(s);
                        if (this.vermeta == "urn:cbr-ru:rep800I:v1.2.4.5") {
                            this.solsavan_F805R3_K(dat800I, dat, "ПУ", "", this.str_flds_3_LAT_v1245);
                        }
                        else if ((this.vermeta == "urn:cbr-ru:rep800I:v2.0.4.5" 
                                    || this.vermeta == "urn:cbr-ru:rep800I:v3.0.4.5")) {
                            if ((DateTime.Compare(PrgPubl.CurrentRepDate, new DateTime(2020, 4, 1)) >= 0)) {
                                this.solsavan_F805R3_K(dat800I, dat, "ПУ", "", this.str_flds_3_LAT_v2045_010420);
                            }
                            else {
                                this.solsavan_F805R3_K(dat800I, dat, "ПУ", "", this.str_flds_3_LAT_v2045);
                            }
                        }
                        else if (this.vermeta == "urn:cbr-ru:rep800I:v4.0.4.5") {
                            this.solsavan_F805R3_K(dat800I, dat, "ПУ", "", this.str_flds_3_LAT_v4045);
                        }
                        else {
                            this.solsavan_F805R3_K(dat800I, dat, "ПУ", "", this.str_flds_3_LAT);
                        }
                    }
                    else if (s == "F805R3_S") {
                        System.Console.WriteLine(s);
                        if (this.vermeta == "urn:cbr-ru:rep800I:v1.2.4.5") {
                            this.solsavan_F805R3_K(dat800I, dat, "СК", "", this.str_flds_3_LAT_v1245);
                        }
                        else if ((this.vermeta == "urn:cbr-ru:rep800I:v2.0.4.5" 
                                    || this.vermeta == "urn:cbr-ru:rep800I:v3.0.4.5")) {
                            if ((DateTime.Compare(PrgPubl.CurrentRepDate, new DateTime(2020, 4, 1)) >= 0)) {
                                this.solsavan_F805R3_K(dat800I, dat, "СК", "", this.str_flds_3_LAT_v2045_010420);
                            }
                            else {
                                this.solsavan_F805R3_K(dat800I, dat, "СК", "", this.str_flds_3_LAT_v2045);
                            }
                        }
                        else if (this.vermeta == "urn:cbr-ru:rep800I:v4.0.4.5") {
                            this.solsavan_F805R3_K(dat800I, dat, "СК", "", this.str_flds_3_LAT_v4045);
                        }
                        else {
                            this.solsavan_F805R3_K(dat800I, dat, "СК", "", this.str_flds_3_LAT);
                        }
                    }
                    else if (s == "F805R3_B") {
                        System.Console.WriteLine(s);
                        if (this.vermeta == "urn:cbr-ru:rep800I:v1.2.4.5") {
                            this.solsavan_F805R3_K(dat800I, dat, "ИУ", "", this.str_flds_3_LAT_v1245);
                        }
                        else if ((this.vermeta == "urn:cbr-ru:rep800I:v2.0.4.5" 
                                    || this.vermeta == "urn:cbr-ru:rep800I:v3.0.4.5")) {
                            if ((DateTime.Compare(PrgPubl.CurrentRepDate, new DateTime(2020, 4, 1)) >= 0)) {
                                this.solsavan_F805R3_K(dat800I, dat, "ИУ", "", this.str_flds_3_LAT_v2045_010420);
                            }
                            else {
                                this.solsavan_F805R3_K(dat800I, dat, "ИУ", "", this.str_flds_3_LAT_v2045);
                            }
                        }
                        else if (this.vermeta == "urn:cbr-ru:rep800I:v4.0.4.5") {
                            this.solsavan_F805R3_K(dat800I, dat, "ИУ", "", this.str_flds_3_LAT_v4045);
                        }
                        else {
                            this.solsavan_F805R3_K(dat800I, dat, "ИУ", "", this.str_flds_3_LAT);
                        }
                    }
                    else if (s == "F805R3_PIF") {
                        // The PIF form uses the same namespace and date selection, with an empty
                        // code and "1".
                        System.Console.WriteLine(s);
                        if (this.vermeta == "urn:cbr-ru:rep800I:v1.2.4.5") {
                            this.solsavan_F805R3_K(dat800I, dat, "", "1", this.str_flds_3_LAT_v1245);
                        }
                        else if ((this.vermeta == "urn:cbr-ru:rep800I:v2.0.4.5" 
                                    || this.vermeta == "urn:cbr-ru:rep800I:v3.0.4.5")) {
                            if ((DateTime.Compare(PrgPubl.CurrentRepDate, new DateTime(2020, 4, 1)) >= 0)) {
                                this.solsavan_F805R3_K(dat800I, dat, "", "1", this.str_flds_3_LAT_v2045_010420);
                            }
                            else {
                                this.solsavan_F805R3_K(dat800I, dat, "", "1", this.str_flds_3_LAT_v2045);
                            }
                        }
                        else if (this.vermeta == "urn:cbr-ru:rep800I:v4.0.4.5") {
                            this.solsavan_F805R3_K(dat800I, dat, "", "1", this.str_flds_3_LAT_v4045);
                        }
                        else {
                            this.solsavan_F805R3_K(dat800I, dat, "", "1", this.str_flds_3_LAT);
                        }
                    }
                    // Runs for every code, even when no helper ran for the current namespace, so
                    // the report always holds one form per listed code.
                    this.rep.AddForm(dat800I);
                }
            }
            catch (Exception e) {
                // Only the original message text follows the fixed prefix; the caught exception is
                // not passed on as an inner exception.
                throw new Exception("Ошибка формирования отчета Solsavan : \n" + e.Message);
            }
        }
        
        /// <summary>
        /// Fills PIF801 with one header line per child of НаимПИФ, followed by one line per child
        /// node of that entry. The header and its children share the same ParentDoc key.
        /// </summary>
        private void add_PIF801(SolsavanForm dat800I, XmlNode dat) {
            // Looks up the first direct child element with this name; nested matches deeper in dat
            // are not considered.
            XmlNode Spp = dat["НаимПИФ"];
            // Without an НаимПИФ element the form stays empty; it is still added to the report by
            // the caller.
            if ((Spp == null)) {
                return;
            }
            // Every child node is handled by position, with no check of its name.
            for (int i = 0; i < Spp.ChildNodes.Count; i++) {
                XmlNode fPIF = Spp.ChildNodes[i];
                // The organisation number becomes the first key of the header and of every child
                // line under it, which ties the children to their parent.
                string ParentDoc = this.nvl(fPIF, "НомерОрганизации");
                SolsavanLine lin800I = new SolsavanLine(ParentDoc, this.nvl(fPIF, "ПолноеНаим"));
                // The header carries two cells from line_ap_add_empty in the places the child
                // lines use for the two dates.
                this.line_ap_add_empty(lin800I, 2);
                lin800I.Add("100");
                lin800I.Add("1");
                lin800I.Add("1");
                // The header ends with the fixed cells 100, 1, 1 and an empty cell; child lines
                // use 110, 1, 0, 1 in the same positions.
                lin800I.Add(string.Empty);
                dat800I.addLine(lin800I);
                // Each child node of the entry yields a child line, with no filtering by element
                // name. For example, two entries with three children each give 2 header lines plus
                // 6 child lines.
                for (int j = 0; j < fPIF.ChildNodes.Count; j++) {
                    XmlNode secPIF = fPIF.ChildNodes[j];
                    // The key is still the parent's organisation number; only the name comes from
                    // the child node.
                    SolsavanLine lin801PIF = new SolsavanLine(ParentDoc, this.nvl(secPIF, "ПолноеНаим"));
                    // Both dates go through CnvDisDateToStrDate, so the source format is converted
                    // before the value is stored.
                    lin801PIF.Add(KcConverter.CnvDisDateToStrDate(this.nvl(secPIF, "ДатаНачала")));
                    lin801PIF.Add(KcConverter.CnvDisDateToStrDate(this.nvl(secPIF, "ДатаОкончания")));
                    lin801PIF.Add("110");
                    lin801PIF.Add("1");
                    lin801PIF.Add("0");
                    lin801PIF.Add("1");
                    dat800I.addLine(lin801PIF);
                }
            }
        }
        
        /// <summary>
        /// Same two-level walk as add_PIF801, but the header carries РегНомер and each child line
        /// one extra empty cell. Header and child lines stay the same length as each other.
        /// </summary>
        private void add_PIF801_v1245(SolsavanForm dat800I, XmlNode dat) {
            XmlNode Spp = dat["НаимПИФ"];
            if ((Spp == null)) {
                return;
            }
            for (int i = 0; i < Spp.ChildNodes.Count; i++) {
                XmlNode fPIF = Spp.ChildNodes[i];
                string ParentDoc = this.nvl(fPIF, "НомерОрганизации");
                SolsavanLine lin800I = new SolsavanLine(ParentDoc, this.nvl(fPIF, "ПолноеНаим"));
                this.line_ap_add_empty(lin800I, 2);
                // The registration number sits after the two padding cells and before the fixed
                // 100 cell, which shifts the fixed cells one place right.
                lin800I.Add(this.nvl(fPIF, "РегНомер"));
                lin800I.Add("100");
                lin800I.Add("1");
                lin800I.Add("1");
                lin800I.Add(string.Empty);
                dat800I.addLine(lin800I);
                for (int j = 0; j < fPIF.ChildNodes.Count; j++) {
                    XmlNode secPIF = fPIF.ChildNodes[j];
                    SolsavanLine lin801PIF = new SolsavanLine(ParentDoc, this.nvl(secPIF, "ПолноеНаим"));
                    lin801PIF.Add(KcConverter.CnvDisDateToStrDate(this.nvl(secPIF, "ДатаНачала")));
                    lin801PIF.Add(KcConverter.CnvDisDateToStrDate(this.nvl(secPIF, "ДатаОкончания")));
                    // This empty cell matches the РегНомер position on the header, so 110, 1, 0, 1
                    // stay under the header's fixed cells.
                    lin801PIF.Add("");
                    lin801PIF.Add("110");
                    lin801PIF.Add("1");
                    lin801PIF.Add("0");
                    lin801PIF.Add("1");
                    dat800I.addLine(lin801PIF);
                }
            }
        }
        
        /// <summary>
        /// Fills F802KK from the Ф802 element. Rows are matched in order against the expected row
        /// numbers in flds, and a padding line is emitted for each expected number the XML skips.
        /// </summary>
        private void add_F802KK(SolsavanForm dat800I, XmlNode dat) {
            XmlNode f802 = dat["Ф802"];
            if ((f802 != null)) {
                // The three row fields read in order: the row number goes to index 0, and the two
                // values at indices 1 and 2 are copied to the end of each line.
                string[] flds800I = new string[] {
                        "НомерСтроки",
                        "КонсКорр",
                        "Итого"};
                // One buffer is reused for every row and fully overwritten before use, so no value
                // leaks between rows.
                string[] values800I = new string[3];
                // The expected row numbers in output order. The XML rows must appear in this same
                // order; any gap is padded, but a number not found at or after the cursor is an
                // error.
                string[] flds = new string[] {
                        "1",
                        "2",
                        "2.1",
                        "2.1.1",
                        "3",
                        "4",
                        "4.1",
                        "4.2",
                        "5",
                        "6",
                        "6.1",
                        "6.2",
                        "7",
                        "8",
                        "8.1",
                        "9",
                        "10",
                        "10.1",
                        "11",
                        "11.1",
                        "11.2",
                        "11.3",
                        "12",
                        "12.1",
                        "13",
                        "14",
                        "15",
                        "16",
                        "16.1",
                        "17",
                        "18",
                        "18.1",
                        "19",
                        "19.1",
                        "19.2",
                        "20",
                        "21",
                        "21.1",
                        "21.2",
                        "21.3",
                        "21.4",
                        "22",
                        "23",
                        "23.1",
                        "23.2",
                        "24",
                        "25",
                        "26",
                        "26.1",
                        "26.2",
                        "27",
                        "28",
                        "29",
                        "30",
                        "31",
                        "32",
                        "33",
                        "33.1",
                        "34",
                        "34.1",
                        "35",
                        "36"};
                // Cursor into flds; it only moves forward, so a duplicate or out-of-order row
                // number sends the search past the end.
                int flds_i = 0;
                this.add_empty(dat800I, "NUM", 9);
                this.add_empty(dat800I, "I", 9);
                // Rows are processed in document order. Expected numbers after the last XML row
                // get no padding, since nothing runs after the loop.
                for (int i = 0; i < f802.ChildNodes.Count; i++) {
                    XmlNode lin802 = f802.ChildNodes[i];
                    // Reads all three fields into values800I by index before the row is matched.
                    int flds800I_i = 0;
                    while ((flds800I_i < flds800I.Length)) {
                        values800I[flds800I_i] = this.nvl(lin802, flds800I[flds800I_i]);
                        flds800I_i += 1;
                    }
                    // The usual case: the row is the next expected one, so the cursor just steps
                    // on.
                    if ((values800I[0] == flds[flds_i])) {
                        flds_i = (flds_i + 1);
                    }
                    else {
                        // Pads every expected number skipped before the match. With the cursor at
                        // "2" and a row "2.1.1", empties are added for "2" and "2.1", the row
                        // matches, and the cursor ends at "3". If the number never appears,
                        // flds[flds_i] runs past the array and the IndexOutOfRangeException
                        // reaches the caller's catch.
                        while ((values800I[0] != flds[flds_i])) {
                            if ((flds[flds_i] == "8.1") 
                                        && !(this.vermeta == "urn:cbr-ru:rep800I:v1.2.4.5")) {
                                flds_i = (flds_i + 1);
                            }
                            else {
                                // Padding lines use the expected row number as key and the same
                                // width 9 as the other empty entries.
                                this.add_empty(dat800I, flds[flds_i], 9);
                                flds_i = (flds_i + 1);
                            }
                        }
                        // Steps past the matched entry so the next row is compared with the
                        // following expected number.
                        flds_i = (flds_i + 1);
                    }
                    // The row number from the XML, not the flds entry, keys the line; the two are
                    // equal at this point.
                    SolsavanLine lin800I = new SolsavanLine(values800I[0]);
                    // The value comes from the first child node of the row, whatever its name, so
                    // that node must hold Значение802.
                    XmlNode nodeVal802 = lin802.ChildNodes[0];
                    lin800I.Add(this.nvl(nodeVal802, "Значение802"));
                    // The line is the value, six cells from line_ap_add_empty, then КонсКорр and
                    // Итого. 1 + 6 + 2 gives the 9 used as the width of the empty entries.
                    this.line_ap_add_empty(lin800I, 6);
                    flds800I_i = 1;
                    // Starts at index 1 because index 0, the row number, is already the line key.
                    while ((flds800I_i < 3)) {
                        lin800I.Add(values800I[flds800I_i]);
                        flds800I_i += 1;
                    }
                    // The data line is added before the add_empty call for the same row, so that
                    // entry follows it.
                    dat800I.addLine(lin800I);
                    // Every data row is followed by an add_empty entry. Its key is "II" after row
                    // 15, "III" after row 25, and an empty string after any other row.
                    this.add_empty(dat800I, ((values800I[0] == "15") 
                                    ? "II" : ((values800I[0] == "25") ? "III" : string.Empty)), 9);
                }
            }
        }
    }
}
