/*
 * Converts a Solsavan text report for form 0409127 into XML and rebuilds Solsavan form lines from
 * that XML. ConvertToXmlLine loads the text lines, fills the root and header attributes, then
 * calls the section builders in a fixed order. makeData127Line groups data rows into one
 * ВалютаДанные element per run of lines with the same currency code and attaches the matching
 * note. makeSolsavanForm walks those groups, uses the fld_01 table to set row order and titles,
 * and emits one data form and one notes form. The members share the inherited xml document,
 * SolsavanStrings, serr and rep, and GetSolsavanStrings must run before any seekFormLine call.
 */
using System;
using System.Windows.Forms;
using System.Xml;

namespace CnvSolsavanXml
{
    class KcCnvKJR : KcConverter
    {
        /// <summary>
        /// Takes the Solsavan text in inl[0] and returns the serialized XML as the only element of
        /// outl, throwing if any step recorded an error.
        /// </summary>
        public override void ConvertToXmlLine(string[] inl, out string[] outl)
        {
            serr = "";
            // outl gets a one-element array holding an empty string before any work starts, and
            // the same array receives the XML at the end.
            string[] sarr = new string[] { "" };
            sarr[0] = "";
            outl = sarr;

            //********* загрузили строки SOLSAVAN **********
            GetSolsavanStrings(inl[0]);

            try
            {
                xml = new XmlDocument();
                createRoot("Ф0409127", "urn:cbr-ru:rep0409127:v1.0.4.5");
                servRekvLine();

                string sLine;
                XmlElement root = xml.DocumentElement;
                root.SetAttribute("ВидОЭС", "Отчетность КО");
                root.SetAttribute("КодФормы", "0409127");
                root.SetAttribute("ОКУД", "0409127");

                int i = seekFormLine("SOD_XN");
                // The section name comes from characters 1 and 2 of the current Solsavan code, so
                // "KJR" gives "SOD_JR" and "KXN" gives "SOD_XN".
                i = seekFormLine("SOD_" + PrgPubl.CurrentSolsavanCode.Substring(1, 2));
                // Every line up to the end-of-form marker is read, and a non-empty field 4
                // overwrites ВидОтчета, so the last non-empty value wins.
                for (; i < SolsavanStrings.Length; i++)
                {
                    // An index outside SolsavanStrings yields an empty line instead of an
                    // exception; the same guard recurs in every loop below.
                    try
                    {
                        sLine = SolsavanStrings[i];
                    }
                    catch
                    {
                        sLine = "";
                    }
                    if (isEndForm(sLine)) break;
                    if (getFieldComma(sLine, 4).Length > 0)
                        root.SetAttribute("ВидОтчета", getFieldComma(sLine, 4));
                }
                root.SetAttribute("Периодичность", "квартальная");
                root.SetAttribute("ДатаВремяФормирования", getHeaderMakeDateLine());

                sLine = SolsavanStrings[0];
                string strNumCredOrg = getField(sLine, 2);

                XmlNode nodSost = root["Составитель"];
                XmlElement elemSost = (XmlElement)nodSost;
                // Факс is removed only when it exists and is empty; if Исполнитель or the
                // attribute is absent, the lookup throws and the empty catch ignores it.
                try
                {
                    XmlElement elemIsp = (XmlElement)nodSost["Исполнитель"];
                    if (elemIsp.Attributes["Факс"].Value == "") elemIsp.RemoveAttribute("Факс");
                }
                catch
                { }
                // ОтчДата is dropped from Составитель; if anything in this lookup or removal
                // throws, the empty catch ignores it.
                try
                {
                    XmlNode nodOtchDate = elemSost["ОтчДата"];
                    nodSost.RemoveChild(nodOtchDate);
                }
                catch
                { }
                // These builders append their sections to the root in call order, so reordering
                // the calls reorders the XML.
                makeData127Line();
                makePoyasnLine();
                makeProtLine();
                makeXmlInfPCLine();
            }
            catch (Exception e)
            {
                // The exception text is added to serr rather than rethrown at once, so it is
                // reported together with any earlier text in serr.
                serr = serr + "\n" + e.Message;
            }
            // A non-empty serr aborts here, before serialization, so outl still holds the empty
            // string.
            if (serr != "") throw new Exception(serr);

            sarr[0] = SaveXmlToLine();
            sarr[0] = removeXmlnsLine(sarr[0]);
            outl = sarr;

            outErrorProtLine("Ф127");
        }
        // ****************************** Формирование тегов Данные127 **********************************
        private void makeProtLine()
        {
            // The protocol section is built entirely by makeXmlProtocolLine.
            makeXmlProtocolLine();
        }
        /// <summary>
        /// Builds Данные127: the ПризнакБГ flag, then under Сведения one ВалютаДанные per currency
        /// run with its СтрокаДанные rows.
        /// </summary>
        private void makeData127Line()
        {
            string sLine;
            XmlElement root = xml.DocumentElement;
            int i = seekFormLine("F127");
            try { sLine = SolsavanStrings[i]; } catch { sLine = ""; }

            XmlElement elPCreditDebt = xml.CreateElement("Данные127");
            root.AppendChild(elPCreditDebt);
            // Each line of F127BG_PR up to its end marker sets ПризнакБГ from field 0, so only the
            // last line's value stays.
            i = seekFormLine("F127BG_PR");
            for (; i < SolsavanStrings.Length; i++)
            {
                try
                {
                    sLine = SolsavanStrings[i];
                }
                catch
                {
                    sLine = "";
                }
                if (isEndForm(sLine)) break;
                elPCreditDebt.SetAttribute("ПризнакБГ", getFieldComma(sLine, 0));
            }
            XmlElement elInfo = xml.CreateElement("Сведения");
            elPCreditDebt.AppendChild(elInfo);

// 22.05.2018 строки из различных форм объединены в одну - будут группировки по валютам
            string strConMon = "";
            string strConMonNewLine = "";
            // Rows come from both data forms in turn, and the notes for each currency are looked
            // up in both notes forms.
            string[] SF = new string[] { "F127A", "F127BG" };
            string[] SFP = new string[] { "F127_PRIM", "F127BG_PRIM" };
            int ij;
            foreach (string sf in SF)
            {
                i = seekFormLine(sf);
                for (; i < SolsavanStrings.Length; i++)
                {
                    try { sLine = SolsavanStrings[i]; }
                    catch { sLine = ""; }

                    if (isEndForm(sLine)) break;

                    // A line with an empty field 2 inherits the previous currency, so only the
                    // first line of a run needs the code.
                    if (getFieldComma(sLine, 2).Length > 0)
                        strConMon = getFieldComma(sLine, 2);

                    // A new group starts only when the carried currency differs from the current
                    // group's. If the first line of F127A has an empty field 2, both values stay
                    // "" and no group is made for it. If F127BG starts with the same currency that
                    // F127A ended with, its lines stay in the F127A group.
                    if (strConMonNewLine != strConMon)
                    {
                        strConMonNewLine = strConMon;
                        XmlElement elCurr = xml.CreateElement("ВалютаДанные");
                        elInfo.AppendChild(elCurr);
                        elCurr.SetAttribute("КодВалюты", getFieldComma(sLine, 2));
                        string sFormPrim1;
                        // Every line in both notes forms whose field 0 equals the currency is
                        // checked, and a non-empty field 1 overwrites Примечание, so the last
                        // match wins.
                        foreach (string sfp1 in SFP)
                        {
                            for (ij = seekFormLine(sfp1); ij < SolsavanStrings.Length; ij++)
                            {
                                try
                                {
                                    sFormPrim1 = SolsavanStrings[ij];
                                }
                                catch
                                {
                                    sFormPrim1 = "";
                                }
                                if (isEndForm(sFormPrim1)) break;
                                if (strConMon == getFieldComma(sFormPrim1, 0))
                                {
                                    if (getFieldComma(sFormPrim1, 1).Length > 0)
                                        elCurr.SetAttribute("Примечание", getFieldComma(sFormPrim1, 1));
                                }
                            }
                        }
                        // Starting at the line that opened the group, rows are added until the
                        // currency changes or the form ends. This loop advances i itself.
                        while (strConMonNewLine == strConMon)
                        {
                            try { sLine = SolsavanStrings[i]; }
                            catch { sLine = ""; }
                            if (getFieldComma(sLine, 2).Length > 0)
                                strConMon = getFieldComma(sLine, 2);
                            // Either stop leaves i on the line that ended the group, and that line
                            // is not written here.
                            if (strConMonNewLine != strConMon || isEndForm(sLine)) break;

                            {
                                XmlElement elStrDan = xml.CreateElement("СтрокаДанные");
                                elCurr.AppendChild(elStrDan);
                                // Field 0 is the row number, and fields 3 to 16 map in order to
                                // the fourteen interval attributes. Empty fields add no attribute.
                                elStrDan.SetAttribute("НомСтроки", getFieldComma(sLine, 0));
                                if (getFieldComma(sLine, 3).Length > 0)
                                    elStrDan.SetAttribute("ВИДо30Д", getFieldComma(sLine, 3));
                                if (getFieldComma(sLine, 4).Length > 0)
                                    elStrDan.SetAttribute("ВИОт31До90Д", getFieldComma(sLine, 4));
                                if (getFieldComma(sLine, 5).Length > 0)
                                    elStrDan.SetAttribute("ВИОт91До180Д", getFieldComma(sLine, 5));
                                if (getFieldComma(sLine, 6).Length > 0)
                                    elStrDan.SetAttribute("ВИОт181До1Г", getFieldComma(sLine, 6));
                                if (getFieldComma(sLine, 7).Length > 0)
                                    elStrDan.SetAttribute("ВИОт1ГДо2Л", getFieldComma(sLine, 7));
                                if (getFieldComma(sLine, 8).Length > 0)
                                    elStrDan.SetAttribute("ВИОт2ЛДо3Л", getFieldComma(sLine, 8));
                                if (getFieldComma(sLine, 9).Length > 0)
                                    elStrDan.SetAttribute("ВИОт3ЛДо4Л", getFieldComma(sLine, 9));
                                if (getFieldComma(sLine, 10).Length > 0)
                                    elStrDan.SetAttribute("ВИОт4ЛДо5Л", getFieldComma(sLine, 10));
                                if (getFieldComma(sLine, 11).Length > 0)
                                    elStrDan.SetAttribute("ВИОт5ЛДо7Л", getFieldComma(sLine, 11));
                                if (getFieldComma(sLine, 12).Length > 0)
                                    elStrDan.SetAttribute("ВИОт7ЛДо10Л", getFieldComma(sLine, 12));
                                if (getFieldComma(sLine, 13).Length > 0)
                                    elStrDan.SetAttribute("ВИОт10ЛДо15Л", getFieldComma(sLine, 13));
                                if (getFieldComma(sLine, 14).Length > 0)
                                    elStrDan.SetAttribute("ВИОт15ЛДо20Л", getFieldComma(sLine, 14));
                                if (getFieldComma(sLine, 15).Length > 0)
                                    elStrDan.SetAttribute("ВИСвыше20Л", getFieldComma(sLine, 15));
                                if (getFieldComma(sLine, 16).Length > 0)
                                    elStrDan.SetAttribute("НечувствИзменен", getFieldComma(sLine, 16));
                            }


                            i++;
                        }
                        i--;
                    }
                }
            }
        }

        // ****************************** Формирование Оболочки **********************************
        public override void makeSolsavanForm()
        {
            // Rebuilds Solsavan forms from Данные127. astrSod must keep the same order as fields 3
            // to 16 in makeData127Line, because each output line is code, title, currency, the
            // fourteen values, "1", a counter and "".
            string[] astrSod = { "ВИДо30Д", "ВИОт31До90Д", "ВИОт91До180Д", "ВИОт181До1Г", "ВИОт1ГДо2Л", "ВИОт2ЛДо3Л", "ВИОт3ЛДо4Л", "ВИОт4ЛДо5Л", "ВИОт5ЛДо7Л", "ВИОт7ЛДо10Л", "ВИОт10ЛДо15Л", "ВИОт15ЛДо20Л", "ВИСвыше20Л", "НечувствИзменен" };
            XmlElement _root = (XmlElement)xml.DocumentElement["Данные127"];
            string sVar = "";
            string sForm = "";
            // The "БГ" report type selects forms F127BG and F127BG_PRIM; any other type selects
            // F127A and F127_PRIM.
            if (PrgPubl.CurrentRepType.Equals("БГ"))
            {
                sVar = "127BG";
                sForm = "127BG";
            }
            else
            {
                sVar = "127A";
                sForm = "127";
            }

            SolsavanForm frm = new SolsavanForm("F" + sVar);
            SolsavanForm frm1 = new SolsavanForm("F" + sForm + "_PRIM");
            // Each child of Сведения is treated as one currency group with a КодВалюты attribute.
            foreach (XmlNode nodSod in _root["Сведения"])
            {
                SolsavanLine ln;
                string sCurr = nodSod.Attributes["КодВалюты"].Value;

// выводить в новой форме перед каждой группой
                string sPrim;
                // A group without Примечание makes the attribute lookup throw, which leaves sPrim
                // empty and skips the notes lines.
                try
                {
                    sPrim = nodSod.Attributes["Примечание"].Value;
                }
                catch
                {
                    sPrim = "";
                }
                string sPrimPart = "";
                // Notes are cut into pieces of at most 254 characters.
                int maxLenghtPrimLine = 254;

                // The first notes line carries the currency, the first piece and "*", and each
                // following line carries one more piece and "-". A 600-character note gives 254
                // characters on the first line, then continuation lines of 254 and 92. A
                // 200-character note gives the first line plus one continuation line with empty
                // text, because the do-while always runs once.
                if (sPrim != "")
                {
                    sPrimPart = sPrim;
                    if (sPrimPart.Length > maxLenghtPrimLine)
                    {
                        sPrim = sPrimPart.Substring(0, maxLenghtPrimLine);
                        sPrimPart = sPrimPart.Substring(maxLenghtPrimLine);
                    }
                    else sPrimPart = "";

                    ln = new SolsavanLine();
                    ln.Add(nvl(nodSod,"КодВалюты"));
                    ln.Add(sPrim);
                    ln.Add("*");
                    ln.Add("1");
                    ln.Add("1");
                    ln.Add("");
                    frm1.addLine(ln);
                    do
                    {
                        SolsavanLine lnPrim = new SolsavanLine("");
                        if (sPrimPart.Length > maxLenghtPrimLine)
                        {
                            lnPrim.Add(sPrimPart.Substring(0, maxLenghtPrimLine));
                            lnPrim.Add("-");
                            lnPrim.Add("1");
                            lnPrim.Add("0");
                            lnPrim.Add("1");
                            sPrimPart = sPrimPart.Substring(maxLenghtPrimLine);
                        }
                        else
                        {
                            lnPrim.Add(sPrimPart);
                            lnPrim.Add("-");
                            lnPrim.Add("1");
                            lnPrim.Add("0");
                            lnPrim.Add("1");
                            sPrimPart = "";
                        }
                        frm1.addLine(lnPrim);
                    }
                    while (sPrimPart.Length > 0);
                }
// end выводить в новой форме перед каждой группой
                int cntStr = 1;
                // Lines follow the order of fld_01, not the order of the XML rows, and the counter
                // in each line restarts at 1 for every currency group.
                for (int i = 0; i < fld_01.GetLength(0); i++)
                {
                    bool fl = false;
                    // All rows of the group are checked against the current table code. A row
                    // number that appears twice is written twice, and rows whose number is not in
                    // fld_01 are never written.
                    foreach (XmlNode node in nodSod.ChildNodes)
                    {
                        string s = node.Attributes["НомСтроки"].Value;
                        if (fld_01[i, 0] == s)
                        {
                            fl = true;
                            ln = new SolsavanLine();
                            // Section header rows 1, 2, 4, 5 and 8 drop any values in the XML and
                            // write fourteen empty columns, with the currency code only on row 1.
                            if (s == "1" || s == "2" || s == "4" || s == "5" || s == "8")
                            {
                                ln.Add(s);
                                ln.Add(getNameSection(s));
                                // 08.12.2016 добавление кода валюты
                                if(s == "1")
                                    ln.Add(sCurr);
                                else
                                    ln.Add("");
                                for (int js = 0; js < 14; js++)
                                    ln.Add("");
                                ln.Add("1");
                                ln.Add(cntStr.ToString());
                                ln.Add("");
                                frm.addLine(ln);
                                cntStr++;
                            }
                            else
                            {
                                ln.Add(node.Attributes["НомСтроки"].Value);
                                ln.Add(getNameSection(node.Attributes["НомСтроки"].Value));
                                ln.Add("");
                                // Each attribute missing from the row makes its lookup throw, and
                                // the catch writes an empty column, so the column count stays
                                // fixed.
                                for (int js = 0; js < astrSod.Length; js++)
                                {
                                    try
                                    {
                                        string s1 = node.Attributes[astrSod[js]].Value;
                                        ln.Add(s1);
                                    }
                                    catch { ln.Add(""); }
                                }
                                ln.Add("1");
                                ln.Add(cntStr.ToString());
                                ln.Add("");
                                frm.addLine(ln);
                                cntStr++;
                            }
                        }
                    }
                    // A table row with no matching XML row is still written, with its title and
                    // empty values, so every fld_01 code appears at least once per group.
                    if (!fl)
                    {
                        ln = new SolsavanLine();
                        ln.Add(fld_01[i, 0]);
                        ln.Add(fld_01[i, 1]);
                        // 08.12.2016 добавление кода валюты
                        if (fld_01[i, 0] == "1")
                            ln.Add(sCurr);
                        else
                            ln.Add("");
                        for (int js = 0; js < astrSod.Length; js++)
                            ln.Add("");
                        ln.Add("1");
                        ln.Add(cntStr.ToString());
                        ln.Add("");
                        frm.addLine(ln);
                        cntStr++;
                    }
                }
            }
            // The notes form is added even when no group had a note.
            rep.AddForm(frm);
            rep.AddForm(frm1);
        }
        /// <summary>
        /// Returns the title for a row code, or "" when the code is not in fld_01. If a code
        /// appeared twice, the last match would win.
        /// </summary>
        public string getNameSection(string ps)
        {
            string s = "";
            // Length of a two-dimensional array counts every cell, so halving it gives the number
            // of rows in this two-column table.
            for(int i= 0; i < fld_01.Length/2; i++)
            {
                if (fld_01[i, 0] == ps)
                {
                    s = fld_01[i, 1];
                }
            }
            return s;
        }
        /// <summary>
        /// The result depends only on the current report type, not on the XML passed in: "БГ" gives
        /// "KJR" and anything else gives "KXN".
        /// </summary>
        public override string GetSolsavanCode(String sXml)
        {
            if(PrgPubl.CurrentRepType == "БГ")
                return "KJR";
            return "KXN";
        }

        /// <summary>
        /// Each row pairs a row number with its title. Row order sets the output order in
        /// makeSolsavanForm, and the titles feed getNameSection.
        /// </summary>
        string[, ] fld_01 = new string[,] {{"1","БАЛАНСОВЫЕ АКТИВЫ"},
            {"1.1","Денежные средства и их эквиваленты"},
            {"1.2","Средства на корреспондентских счетах в кредитных организациях"},
            {"1.3","Ссудная задолженность, всего, из них:"},
            {"1.3.1","кредитных организаций"},
            {"1.3.2","юридических лиц, не являющихся кредитными организациями, всего, из них:"},
            {"1.3.2.1","ссуды в виде \"до востребования\" и \"овердрафт\""},
            {"1.3.3","физических лиц, всего, из них:"},
            {"1.3.3.1","ссуды с использованием банковских карт"},
            {"1.3.3.2","жилищные ссуды"},
            {"1.4"," Вложения в долговые обязательства"},
            {"1.5","Вложения в долевые ценные бумаги"},
            {"1.6","Прочие активы"},
            {"1.7","Основные средства и нематериальные активы"},
            {"2","ВНЕБАЛАНСОВЫЕ ТРЕБОВАНИЯ"},
            {"2.1","Фьючерсы"},
            {"2.2","Форварды"},
            {"2.3","Валютно-процентные свопы"},
            {"2.4","Процентные свопы"},
            {"2.5","Опционы \"Put\""},
            {"2.6","Опционы \"Call\""},
            {"2.7","Прочие договоры (контракты)"},
            {"3","Итого балансовых активов и внебалансовых требований"},
            {"4","БАЛАНСОВЫЕ ПАССИВЫ"},
            {"4.1","Средства кредитных организаций, всего, из них:"},
            {"4.1.1" ,"на корреспондентских счетах"},
            {"4.1.2" ,"межбанковские ссуды, депозиты"},
            {"4.2" ,"Средства клиентов, не являющихся кредитными организациями, всего, из них:"},
            {"4.2.1","на расчетных (текущих) счетах юридических и физических лиц"},
            {"4.2.2" ,"депозиты и юридических лиц"},
            {"4.2.3","вклады (депозиты) физических лиц"},
            {"4.3","Выпущенные долговые обязательства"},
            {"4.4","Прочие пассивы"},
            {"4.5","Источники собственных средств (капитала)"},
            {"5" ,"ВНЕБАЛАНСОВЫЕ ОБЯЗАТЕЛЬСТВА"},
            {"5.1" ,"Фьючерсы"},
            {"5.2" , "Форварды"},
            {"5.3" ,  "Валютно-процентные свопы"},
            {"5.4" ,  "Процентные свопы"},
            {"5.5" ,  "Опционы \"Put\""},
            {"5.6" ,  "Опционы \"Call\""},
            {"5.7","Прочие договоры (контракты)"},
            {"6" , "Итого балансовых пассивов и внебалансовых обязательств"},
            {"7" ,  "Совокупный ГЭП (строка 3 - строка 6)" },
            {"8" , "Изменение чистого процентного дохода:"},
            {"8.1"," + 200 базисных пунктов"},
            {"8.2"," - 200 базисных пунктов"},
            {"8.3", " временной коэффициент" }
        };

    }


}
