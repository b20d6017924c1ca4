/*
 * Converts a line-based report of comma-separated fields to and from the XML of form Ф0409706.
 * ConvertToXmlLine loads the input through GetSolsavanStrings, builds the root and service
 * requisites, and swaps ГлавБух under Составитель for a Контролер element. It then fills
 * Данные706: licences and self-regulatory organisations come from block F706_3, and sections 1.1,
 * 1.2 and 2 come from blocks F706_11, F706_12 and F706_2. makeSolsavanForm works the other way,
 * reading the loaded xml and adding one form per block to rep. The fields root, dat and datForm
 * are set in ConvertToXmlLine before any make* helper that writes to them runs.
 */
using System;
using System.Xml;

namespace CnvSolsavanXml {
    class KcCnvKCP : KcConverter {
        /// <summary>
        /// dat and datForm are created in ConvertToXmlLine; datForm is appended to dat only after
        /// makeData706_DOP, so Лицензия and СаморегОрг come before ДанныеФормы.
        /// </summary>
        XmlElement root;
        XmlElement dat;
        XmlElement datForm;

        /// <summary>
        /// Total attributes in the order makeSolsavan_r11 writes them as the six value columns;
        /// they match input fields 4 to 9 read by makeData706_Section.
        /// </summary>
        private string[] itogi11_flds = { "Собств_покупка", "Собств_продажа", "Клиент_покупка", "Клиент_продажа", "Учредитель_покупка", "Учредитель_продажа" };
        /// <summary>
        /// Asset attributes in output column order; the first four match input fields 0 to 3 and
        /// the rest match fields 4 to 9.
        /// </summary>
        private string[] act_flds = { "Номер_Строки", "Наим_актива", "Регистрационный_номер", "ISIN", "Собств_покупка", "Собств_продажа", "Клиент_покупка", "Клиент_продажа", "Учредитель_покупка", "Учредитель_продажа" };
        private string[] r3_flds = { "Номер_Строки", "Тип", "Статус", "ПризнакОрг", "РегНомИНН", "НаимФИО", "ТелефонОргИП", "КоличествоУстр" };

        /// <summary>
        /// Pairs of line number and caption for sections 1.1 and 1.2; makeSolsavan_r11 writes
        /// totals in this row order, and drops a total whose Номер_Строки is not listed here.
        /// </summary>
        private string[,] r11_text ={ {"1","Ценные бумаги российских эмитентов, всего, в том числе:"},
												{"1.1",	"акции, в том числе по каждой акции:"},
												{"1.2",	"облигации, в том числе по каждой облигации:"},
												{"1.3",	"инвестиционные паи, в том числе по каждому инвестиционному паю:"},
												{"1.4",	"векселя, в том числе по каждому векселедателю:"},
												{"1.5",	"ипотечные сертификаты участия"},
												{"1.6",	"депозитные сертификаты"},
												{"1.7",	"российские депозитарные расписки, в том числе по каждой российской депозитарной расписке:"},
												{"1.8",	"иные российские ценные бумаги  (коносаменты, складские свидетельства, опционы эмитента и прочие)"},
												{"2",	"Иностранные ценные бумаги, квалифицированные в качестве ценных бумаг, всего:"},
												{"2.1",	"в том числе по каждой ценной бумаге:"},
											  };
        /// <summary>
        /// Shorter caption table used only for section 2.
        /// </summary>
        private string[,] r2_text ={ {"1","Ценные бумаги российских эмитентов, всего, в том числе:"},
												{"1.1",	"акции, в том числе по каждой акции:"},
												{"1.2",	"облигации, в том числе по каждой облигации:"},
												{"1.3",	"инвестиционные паи, в том числе по каждому инвестиционному паю:"},
												{"1.4",	"российские депозитарные расписки, в том числе по каждой российской депозитарной расписке:"},
												{"2",	"Иностранные ценные бумаги, квалифицированные в качестве ценных бумаг, всего:"},
											  };
        public override void ConvertToXmlLine(string[] inl, out string[] outl) {
            // The result is always a single string holding the whole XML.
            outl = new string[] { "" };
            GetSolsavanStrings(inl[0]);

            xml = new XmlDocument();
            createRoot("Ф0409706", "urn:cbr-ru:rep0409706:v2.2.4.5");
            servRekvLine();

            root = xml.DocumentElement;
            dat = xml.CreateElement("Данные706");
            root.AppendChild(dat);
            dat.SetAttribute("Ид", "1");
            // Field 0 of the first F706_3 line whose field 6 is "Г", or an empty string when there
            // is no such line.
            dat.SetAttribute("ПризнакПредст", ToPresFeat());
            datForm = xml.CreateElement("ДанныеФормы");

            //делаем Состовителя
            root["Составитель"].RemoveChild(root.GetElementsByTagName("ГлавБух")[0]);

            XmlElement elemConst = xml.CreateElement("Контролер");
            // Placed right after Составитель's first child node.
            root["Составитель"].InsertAfter(elemConst, root["Составитель"].ChildNodes[0]);
            // ToInspector returns the name from field 4 and the post from field 5 of the same "Г"
            // line of F706_3.
            elemConst.SetAttribute("Должность", ToInspector()[1]);
            elemConst.SetAttribute("ФИО", ToInspector()[0]);

            // Must run before datForm is appended so the licence and organisation lists come first
            // in dat.
            makeData706_DOP();

            dat.AppendChild(datForm);

            // Each section is read from its own form block and is added to datForm only if it
            // yields at least one Итоги.
            makeData706_Section("1.1", "F706_11");//1.1
            makeData706_Section("1.2", "F706_12");
            makeData706_Section("2", "F706_2");

            makePoyasnLine();
            makeXmlProtocolLine();
            makeXmlInfPCLine();

            outl[0] = SaveXmlToLine();
            // Namespace declarations are stripped from the serialized text after saving.
            outl[0] = removeXmlnsLine(outl[0]);
        }

        /// <summary>
        /// Scans F706_3 up to the form end and fills two lists with separate counters. A line with
        /// field 1 set adds a licence, and a line with field 2 or 3 set adds an organisation, so
        /// one line can add to both. Example: three lines where only the first and third have a
        /// licence number give licences with Номер_ПП 1 and 2.
        /// </summary>
        private void makeData706_DOP() {
            string k;
            int numLic = 0, osNum = 0;
            XmlElement lic = xml.CreateElement("Лицензия");
            XmlElement os = xml.CreateElement("СаморегОрг");

            for (int i = seekFormLine("F706_3"); i < SolsavanStrings.Length; i++) {

                try {
                    k = SolsavanStrings[i];
                } catch { k = ""; }
                if (isEndForm(k)) { break; }

                if (getFieldComma(k, 1).Length > 0) {
                    numLic++;

                    XmlElement elem = xml.CreateElement("Номера_лицензий");
                    lic.AppendChild(elem);
                    elem.SetAttribute("Номер_ПП", numLic.ToString());
                    elem.SetAttribute("НомЛиц", getFieldComma(k, 1));
                }

                if (getFieldComma(k, 2).Length > 0 || getFieldComma(k, 3).Length > 0) {
                    osNum++;

                    XmlElement elem = xml.CreateElement("СаморегулируемыеОрганизации");
                    os.AppendChild(elem);
                    elem.SetAttribute("Номер_ПП", osNum.ToString());
                    // The input date is converted to the XML date form; CnvDisDateToStrDate
                    // reverses this in makeSolsavan_r3.
                    elem.SetAttribute("ДатаВступления", CnvStrDateToDisDate(getFieldComma(k, 2)));
                    elem.SetAttribute("Наименование", getFieldComma(k, 3));
                }
            }

            // Empty containers are left out of the document.
            if (lic.ChildNodes.Count > 0) { dat.AppendChild(lic); }
            if (os.ChildNodes.Count > 0) { dat.AppendChild(os); }
        }

        /// <summary>
        /// Lines flagged "Г" in field 10 start a new Итоги with the next Номер_ПП and reset the
        /// asset counter. Lines flagged "П" attach an Активы to the latest Итоги. Example: flags Г,
        /// П, П, Г, П give Итоги 1 with assets 1 and 2, then Итоги 2 with asset 1. Empty value
        /// fields produce no attribute.
        /// </summary>
        private void makeData706_Section(string NumSec, string NumForm) {
            string k;
            int numItog = 0, numAct = 0;
            XmlElement razd = xml.CreateElement("Разделы");
            razd.SetAttribute("Раздел", NumSec);
            XmlElement itog = null;

            for (int i = seekFormLine(NumForm); i < SolsavanStrings.Length; i++) {

                try {
                    k = SolsavanStrings[i];
                } catch { k = ""; }
                if (isEndForm(k)) { break; }

                if (getFieldComma(k, 10) == "Г") {

                    numItog++;
                    numAct = 0;

                    itog = xml.CreateElement("Итоги");
                    razd.AppendChild(itog);
                    itog.SetAttribute("Номер_ПП", numItog.ToString());
                    itog.SetAttribute("Номер_Строки", getFieldComma(k, 0));

                    if (getFieldComma(k, 4).Length > 0) { itog.SetAttribute("Собств_покупка", getFieldComma(k, 4)); }
                    if (getFieldComma(k, 5).Length > 0) { itog.SetAttribute("Собств_продажа", getFieldComma(k, 5)); }
                    if (getFieldComma(k, 6).Length > 0) { itog.SetAttribute("Клиент_покупка", getFieldComma(k, 6)); }
                    if (getFieldComma(k, 7).Length > 0) { itog.SetAttribute("Клиент_продажа", getFieldComma(k, 7)); }
                    if (getFieldComma(k, 8).Length > 0) { itog.SetAttribute("Учредитель_покупка", getFieldComma(k, 8)); }
                    if (getFieldComma(k, 9).Length > 0) { itog.SetAttribute("Учредитель_продажа", getFieldComma(k, 9)); }
                }

                // A "П" line before any "Г" line has no total to attach to and is skipped.
                if (getFieldComma(k, 10) == "П" && itog != null) {
                    numAct++;

                    XmlElement elem = xml.CreateElement("Активы");
                    itog.AppendChild(elem);
                    elem.SetAttribute("Номер_Актива", numAct.ToString());
                    elem.SetAttribute("Номер_Строки", getFieldComma(k, 0));
                    elem.SetAttribute("Наим_актива", getFieldComma(k, 1));

                    if (getFieldComma(k, 2).Length > 0) { elem.SetAttribute("Регистрационный_номер", getFieldComma(k, 2)); }
                    if (getFieldComma(k, 3).Length > 0) { elem.SetAttribute("ISIN", getFieldComma(k, 3)); }
                    if (getFieldComma(k, 4).Length > 0) { elem.SetAttribute("Собств_покупка", getFieldComma(k, 4)); }
                    if (getFieldComma(k, 5).Length > 0) { elem.SetAttribute("Собств_продажа", getFieldComma(k, 5)); }
                    if (getFieldComma(k, 6).Length > 0) { elem.SetAttribute("Клиент_покупка", getFieldComma(k, 6)); }
                    if (getFieldComma(k, 7).Length > 0) { elem.SetAttribute("Клиент_продажа", getFieldComma(k, 7)); }
                    if (getFieldComma(k, 8).Length > 0) { elem.SetAttribute("Учредитель_покупка", getFieldComma(k, 8)); }
                    if (getFieldComma(k, 9).Length > 0) { elem.SetAttribute("Учредитель_продажа", getFieldComma(k, 9)); }
                }
            }

            if (razd.ChildNodes.Count > 0) { datForm.AppendChild(razd); }
        }

        private string ToPresFeat() {
            string k, priz = "";

            for (int i = seekFormLine("F706_3"); i < SolsavanStrings.Length; i++) {

                try {
                    k = SolsavanStrings[i];
                } catch { k = ""; }
                if (isEndForm(k)) { break; }

                if (getFieldComma(k, 6) == "Г") {
                    priz = getFieldComma(k, 0);
                    break;
                }
            }

            return priz;
        }

        /// <summary>
        /// Element 0 is the name and element 1 the post; both stay null when F706_3 has no "Г" line
        /// in field 6.
        /// </summary>
        private string[] ToInspector() {
            string k;
            string[] itog = new string[2];

            for (int i = seekFormLine("F706_3"); i < SolsavanStrings.Length; i++) {
                try {
                    k = SolsavanStrings[i];
                } catch { k = ""; }
                if (isEndForm(k)) { break; }

                if (getFieldComma(k, 6) == "Г") {
                    itog[0] = getFieldComma(k, 4);
                    itog[1] = getFieldComma(k, 5);
                    break;
                }
            }

            return itog;
        }

        public override void makeSolsavanForm() {
            // When any НетДанных element is present, only form F706_FTX4 is written and the
            // section forms are skipped.
            if (xml.GetElementsByTagName("НетДанных").Count > 0) {
                makeFtx4("F706_FTX4");
                return;
            }

            makeSolsavan_r11("F706_11", "1.1", itogi11_flds, r11_text);
            makeSolsavan_r11("F706_12", "1.2", itogi11_flds, r11_text);
            makeSolsavan_r11("F706_2", "2", itogi11_flds, r2_text);
            makeSolsavan_r3("F706_3");
        }

        /// <summary>
        /// For each Разделы whose Раздел equals razd, walks r_text rows in order and, for each row,
        /// every child whose Номер_Строки equals that row. Each match writes a total line: number,
        /// caption, two "X", six values, "Г", "1", its position and an empty cell. Each of its
        /// assets then follows as ten fields, "П", "1", "0" and the total's position. Any exception
        /// is rethrown as a plain Exception carrying only the original message.
        /// </summary>
        private void makeSolsavan_r11(string form, string razd, string[] itogi_flds, string[,] r_text) {
            try {
                SolsavanForm f = new SolsavanForm(form);

                foreach (XmlElement data in xml.GetElementsByTagName("Разделы")) {

                    // Reset for each section element, so the last column of an asset line names
                    // its total's position. Example: totals 1 and 1.1 get 1 and 2, and assets
                    // under 1.1 carry 2.
                    int numAct = 0;

                    if (data != null && nvl(data, "Раздел") == razd) {
                        for (int i = 0; i < r_text.GetLength(0); i++) {
                            foreach (XmlNode xmlitogi in data.ChildNodes) {
                                if (r_text[i, 0] == nvl(xmlitogi, "Номер_Строки")) {
                                    numAct++;
                                    //записати строку Итог
                                    SolsavanLine l = new SolsavanLine();
                                    l.Add(r_text[i, 0]);
                                    l.Add(r_text[i, 1]);
                                    // Total lines carry "X" in the registration number and ISIN
                                    // columns.
                                    l.Add("X");
                                    l.Add("X");

                                    for (int j = 0; j < itogi_flds.Length; j++) {
                                        string s = nvl(xmlitogi, itogi_flds[j]);
                                        l.Add(s);
                                    }

                                    l.Add("Г");
                                    l.Add("1");
                                    l.Add(numAct.ToString());
                                    l.Add("");
                                    f.addLine(l);

                                    //записати строку Актив
                                    if (xmlitogi.ChildNodes.Count > 0) {
                                        foreach (XmlNode act in xmlitogi.ChildNodes) {
                                            SolsavanLine line = new SolsavanLine();

                                            for (int j = 0; j < act_flds.Length; j++) {
                                                string s = nvl(act, act_flds[j]);

                                                line.Add(s);
                                            }

                                            line.Add("П");
                                            line.Add("1");
                                            line.Add("0");
                                            line.Add(numAct.ToString());
                                            f.addLine(line);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                rep.AddForm(f);
            } catch (Exception ex) {
                throw new Exception("Ошибка чтения xml-файла\n" + ex.Message);
            }
        }
        /// <summary>
        /// Rebuilds F706_3 by pairing the licence list and the organisation list row by row, with
        /// as many rows as the longer list. Only the first row carries ПризнакПредст, the
        /// controller's name and post and the "Г" flag. Example: two licences and three
        /// organisations give three rows, and the third row has an empty licence cell.
        /// </summary>
        private void makeSolsavan_r3(string form) {

            SolsavanForm f = new SolsavanForm(form);

            XmlNode lic = xml.GetElementsByTagName("Лицензия")[0];
            XmlNodeList oss = null;
            try { oss = xml.GetElementsByTagName("СаморегОрг"); }
            catch {; }

            int osc = 0;
            XmlNode os = null;
            if (oss.Count > 0) {
                os = oss[0];
                osc = os.ChildNodes.Count;
            }

            XmlNode data = xml.GetElementsByTagName("Данные706")[0];
            XmlNode kontr = xml.GetElementsByTagName("Контролер")[0];

            // A missing Лицензия counts as zero licences.
            int licc = lic != null ? lic.ChildNodes.Count : 0;

            int MaxCount = 0;
            // When both lists are empty no row is written, so ПризнакПредст and the controller do
            // not reach the form.
            if (osc >= licc) { MaxCount = osc; } else { MaxCount = licc; }

            for (int j = 0; j < MaxCount; j++) {
                SolsavanLine line = new SolsavanLine();

                if (j == 0) {
                    line.Add(nvl(data, "ПризнакПредст"));
                } else {
                    line.Add("");
                }

                if (licc > j) {
                    XmlNode xlic = lic.ChildNodes[j];
                    line.Add(nvl(xlic, "НомЛиц"));
                } else {
                    line.Add("");
                }

                if (osc > j && osc > 0) {
                    XmlNode oslic = os.ChildNodes[j];
                    line.Add(CnvDisDateToStrDate(nvl(oslic, "ДатаВступления")));
                    line.Add(nvl(oslic, "Наименование"));
                } else {
                    line.Add("");
                    line.Add("");
                }

                if (j == 0) {
                    line.Add(nvl(kontr, "ФИО"));
                    line.Add(nvl(kontr, "Должность"));
                    line.Add("Г");
                    line.Add("1");
                    line.Add("1");
                    line.Add("");
                } else {
                    line.Add("");
                    line.Add("");
                    line.Add("П");
                    line.Add("1");
                    line.Add("0");
                    line.Add("1");
                }

                f.addLine(line);
            }

            rep.AddForm(f);
        }
    }
}
