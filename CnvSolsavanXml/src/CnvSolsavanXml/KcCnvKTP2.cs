/*
 * Converts report form 0409714 between Solsavan text lines and XML, in both directions.
 * ConvertToXmlLine splits the input into SolsavanStrings and builds the root through the base
 * class. makeDataF714 then fills one "Данные714" element whose eight sections come from helpers;
 * each helper rescans a form section, located with seekFormLine, up to its end marker.
 * makeSolsavanForm goes the other way, writing the forms F714_01, F714_1 and F714_2 into rep from
 * the shared xml document. It puts each value at the field position the reading helpers expect, so
 * a field moved on one side has to be moved on the other.
 */
using System;
using System.Xml;

namespace CnvSolsavanXml
{
    class KcCnvKTP2 : KcConverter
    {

        /// <summary>
        /// Only inl[0] is read, so the whole report must arrive in that one string, and the result
        /// is a single XML string in outl[0]. The order of steps matters: the root and service
        /// attributes must exist before form attributes are set on them, and the data, protocol and
        /// ИнфПЦ elements are appended afterwards, so their order in the document follows the call
        /// order.
        /// </summary>
        public override void ConvertToXmlLine(string[] inl, out string[] outl)
        {
            outl = new string[] { "" };
            outl[0] = "";

            GetSolsavanStrings(inl[0]);

            xml = new XmlDocument();
            createRoot("Ф0409714", "urn:cbr-ru:rep0409714:v0.1.4.5");

            // Служебные реквизиты файла XML
            servRekvLine();

            // Здесь пишем индивидуальные реквизиты отчета
            XmlElement xmlRoot = xml.DocumentElement;

            xmlRoot.SetAttribute("ВидОЭС", "Отчетность КО");
            xmlRoot.SetAttribute("КодФормы", "0409714");
            xmlRoot.SetAttribute("ОКУД", "0409714");
            xmlRoot.SetAttribute("Периодичность", "нерегулярная");
            xmlRoot.SetAttribute("ВидОтчета", "КО");
            xmlRoot.SetAttribute("ДатаВремяФормирования", getHeaderMakeDateLine());

            // "Составитель" is expected to exist at this point; its "ГлавБух" child is removed
            // only when present, so a root built without it passes through unchanged.
            XmlNode nodeSos = xmlRoot["Составитель"];
            XmlNode rb = nodeSos["ГлавБух"];
            if (rb != null) nodeSos.RemoveChild(rb);

            makeDataF714();

            // Формируем протокол
            makeXmlProtocolLine();

            // Формируем ИнфПЦ
            makeXmlInfPCLine();

            outl[0] = SaveXmlToLine();

            // Проверяет если xmlns="urn:cbr-ru:rep0409714:v0.1.4.5"
            outl[0] = removeXmlnsLine(outl[0]);
        }

        /// <summary>
        /// The argument is ignored; the same form code is returned for any input.
        /// </summary>
        public override string GetXmlCode(string sXml)
        {
            return "Ф0409714";
        }

        /// <summary>
        /// Sections are appended in the order of sn_Data714, which fixes their order under
        /// "Данные714". Each section element is appended empty and then filled by the helper its
        /// name selects, so a helper that finds no matching lines leaves an empty element. The
        /// default branch is reached only if a name is added to the array without a matching case.
        /// </summary>
        private void makeDataF714()
        {
            string[] sn_Data714 = {
                "Данные_Лицензий",
                "Данные_Организаций",
                "Сведения_об_обязательствах",
                "Итого_фин_инстр",
                "Итого_ден_средства",
                "Раздел_2",
                "Достаточность_ден_средства",
                "Достаточность_иное"
            };

            XmlElement root = xml.DocumentElement;
            XmlElement dat714 = xml.CreateElement("Данные714");
            dat714.SetAttribute("Ид", "1");

            root.AppendChild(dat714);

            foreach (string sn in sn_Data714)
            {
                XmlElement dat = xml.CreateElement(sn);
                dat714.AppendChild(dat);
                switch (sn)
                {
                    case "Данные_Лицензий":
                        makeDataF714_0(dat);
                        break;
                    case "Данные_Организаций":
                        makeDataF714_1(dat);
                        break;
                    case "Сведения_об_обязательствах":
                        makeDataF714_2(dat);
                        break;
                    case "Итого_фин_инстр":
                        makeDataF714_3(dat);
                        break;
                    case "Итого_ден_средства":
                        makeDataF714_4(dat);
                        break;
                    case "Раздел_2":
                        makeDataF714_5(dat); break;
                    case "Достаточность_ден_средства":
                        makeDataF714_6(dat); break;
                    case "Достаточность_иное":
                        makeDataF714_7(dat); break;
                    default:
                        break;
                }
            }
        }
        /// <summary>
        /// Reads license rows from F714_01. A row counts only when field 1 is non-empty.
        /// Organization rows written by add_F714_01 have an empty field 1: the first line of each
        /// pair holds only the number in field 0, and the second starts with three empty fields. So
        /// those rows are skipped here, and only field 2 goes through CnvStrDateToDisDate.
        /// </summary>
        private void makeDataF714_0(XmlElement dt)
        {
            string sl;

            for (int i = seekFormLine("F714_01"); i < SolsavanStrings.Length; i++)
            {
                sl = get_s(i);

                if (isEndForm(sl))
                    break;

                if (!string.IsNullOrEmpty(get_i(sl, 1)))
                {
                    XmlElement el = xml.CreateElement("Лицензии");
                    dt.AppendChild(el);

                    string[] sefi = { "Ном_лиц_пп", "Номер_лицензии", "Дата_отзыва_лиц" };

                    for (int j = 0; j < sefi.Length; j++)
                    {
                        // Values go through SetAttribute directly rather than SetAtr, so empty
                        // fields still produce empty attributes; for example fields "3", "12" and
                        // a date give Ном_лиц_пп="3", Номер_лицензии="12" and the converted date.
                        el.SetAttribute(sefi[j],
                            j < 2 ? get_i(sl, j) : CnvStrDateToDisDate(get_i(sl, j)));
                            
                    }
                }
            }
        }

        /// <summary>
        /// Reads organization rows from the same F714_01 section by taking rows whose field 0 is
        /// empty. In add_F714_01's layout that is the second line of each organization pair, with
        /// the number in field 3, the date in field 4 and the name in field 5. The pair's first
        /// line and license rows have field 0 filled and are skipped.
        /// </summary>
        private void makeDataF714_1(XmlElement dt)
        {
            string sl;

            for (int i = seekFormLine("F714_01"); i < SolsavanStrings.Length; i++)
            {
                sl = get_s(i);

                if (isEndForm(sl))
                    break;

                if (string.IsNullOrEmpty(get_i(sl, 0)))
                {
                    XmlElement el = xml.CreateElement("Организации");
                    dt.AppendChild(el);
                    
                    el.SetAttribute("Ном_орг_пп", 
                        get_i(sl, 3));
                    el.SetAttribute("Наим_Орг", 
                        get_i(sl, 5));
                    el.SetAttribute("Дата_вступления", 
                        CnvStrDateToDisDate(get_i(sl, 4)));
                }
            }
        }

        /// <summary>
        /// Unlike the other scans, this one stops at the first line whose field 0 is empty, so only
        /// the unbroken run of numbered rows at the start of F714_1 is taken.
        /// </summary>
        private void makeDataF714_2(XmlElement dt)
        {
            string sl;
            for (int i = seekFormLine("F714_1"); i < SolsavanStrings.Length; i++)
            {
                sl = get_s(i);

                if (isEndForm(sl))
                    break;

                if (string.IsNullOrEmpty(get_i(sl, 0)))
                    break;

                XmlElement el = xml.CreateElement("Обязательства");
                dt.AppendChild(el);

                // Array index equals field position; an empty name makes SetAtr drop that field,
                // so fields 8, 9, 10 and 12 are not written. For example, field 3 of the line
                // becomes ИНН.
                string[] sf = {
                    "Номер_стр_пп",
                    "Тип_клиента",
                    "Наименование",
                    "ИНН",
                    "ОГРН",
                    "Вид_договора",
                    "Код_имущества",
                    "Код_валюты",
                    "", // Эмитент
                    "", // Рег_ном_ЦБ
                    "", // ИСИН
                    "Сумма_требований",
                    "", // Колич_ЦБ
                    "Наименование_ЮЛ",
                    "ИНН_ЮЛ",
                    "ОГРН_ЮЛ"
                };
                for (int j = 0; j < sf.Length; j++)
                {
                    SetAtr(el, sf[j], get_i(sl, j));
                }
            }
        }

        /// <summary>
        /// num serves only as a flag. A line whose field 2 equals a category name sets it, and a
        /// line with an empty field 11 clears it. While it is set, every line with a non-empty
        /// field 11 yields a "Фин_инстр", including lines after the category line that repeat no
        /// name. The element's number comes from the current line's field 0, not from num. Only
        /// fields 0 and 11 to 15 are mapped.
        /// </summary>
        private void makeDataF714_3(XmlElement dt)
        {
            string num = string.Empty;

            for (int i = seekFormLine("F714_1"); i < SolsavanStrings.Length; i++)
            {
                string sl = get_s(i);

                if (isEndForm(sl))
                    break;

                string[] fis = { "акции", "облигации", "инвестиционные паи", "депозитарные расписки", "закладные"
                    , "производные финансовые инструменты", "иностранные финансовые инструменты", "иное" };

                for (int k = 0; k < fis.Length; k++)
                {
                    if (get_i(sl, 2) == fis[k])
                    {
                        num = get_i(sl, 0);
                        break;
                    }
                }

                if (!string.IsNullOrEmpty(num) && !string.IsNullOrEmpty(get_i(sl, 11)))
                {
                    XmlElement el = xml.CreateElement("Фин_инстр");
                    dt.AppendChild(el);

                    string[] sf = { "Номер_инстр_пп", "", "", "", "", "", "", "", "", "", "",
                    "Сумма_требований", "Колич_ЦБ" , "Наименование_ЮЛ", "ИНН_ЮЛ", "ОГРН_ЮЛ" };

                    for (int j = 0; j < sf.Length; j++)
                    {
                        SetAtr(el, sf[j], get_i(sl, j));
                    }
                }
                else
                {
                    num = string.Empty;
                }
            }
        }

        /// <summary>
        /// Uses the same scan and flag logic as makeDataF714_3, with "РОССИЙСКИЙ РУБЛЬ" as the only
        /// category name; fields 0, 2, 7, 11 and 13 to 15 are mapped into "Ден_средства".
        /// </summary>
        private void makeDataF714_4(XmlElement dt)
        {
            string num = string.Empty;

            for (int i = seekFormLine("F714_1"); i < SolsavanStrings.Length; i++)
            {
                string sl = get_s(i);

                if (isEndForm(sl))
                    break;

                string[] fis = { "РОССИЙСКИЙ РУБЛЬ" };

                for (int k = 0; k < fis.Length; k++)
                {
                    if (get_i(sl, 2) == fis[k])
                    {
                        num = get_i(sl, 0);
                        break;
                    }
                }

                if (!string.IsNullOrEmpty(num) && !string.IsNullOrEmpty(get_i(sl, 11)))
                {
                    XmlElement el = xml.CreateElement("Ден_средства");
                    dt.AppendChild(el);

                    string[] sf = { "Номер_валюты_пп", "", "Наимен_валюты", "", "", "", "", "Код_валюты", "", "", "",
                    "Сумма_требований", "", "Наименование_ЮЛ", "ИНН_ЮЛ", "ОГРН_ЮЛ" };

                    for (int j = 0; j < sf.Length; j++)
                    {
                        SetAtr(el, sf[j], get_i(sl, j));
                    }
                }
                else
                {
                    num = string.Empty;
                }
            }
        }
        /// <summary>
        /// Only the length of fis is used: categories are numbered "1" to "8" by position, and a
        /// line belongs to category n when field 0 is non-empty and field 1 equals n. isTyp first
        /// confirms that such a line exists, so categories without securities get no
        /// "Достаточность_1". F714_2 is then rescanned once per category present.
        /// </summary>
        private void makeDataF714_5(XmlElement dt)
        {

            string[] fis = { "акции", "облигации", "инвестиционные паи", "депозитарные расписки", "закладные"
                    , "производные финансовые инструменты", "иностранные финансовые инструменты", "иное" };

            for (int k = 0; k < fis.Length; k++)
            {
                string num = (k + 1).ToString();

                if (isTyp(num))
                {
                    XmlElement el = xml.CreateElement("Достаточность_1");
                    el.SetAttribute("Номер_инстр_пп", num);
                    dt.AppendChild(el);

                    for (int i = seekFormLine("F714_2"); i < SolsavanStrings.Length; i++)
                    {
                        string sl = get_s(i);

                        if (isEndForm(sl))
                            break;

                        // add_F714_2_0_0's category header also carries the number in field 1 but
                        // has an empty field 0, so this check keeps headers out and lets only
                        // security lines through.
                        if (!string.IsNullOrEmpty(get_i(sl, 0)))
                            if (get_i(sl, 1) == num)
                            {
                                XmlElement dd = xml.CreateElement("Ценные_бумаги");
                                el.AppendChild(dd);

                                // Positions follow add_F714_2_0_1's layout. Fields 4 to 6 go to
                                // Эмитент, Рег_ном_ЦБ and ИСИН, field 7 to Обяз_депозит, 10 to
                                // Налич_депозит and 13 to Ед_изм. Positions 1 to 3 (the category
                                // number and two blanks) are named empty so SetAtr skips them.
                                string[] slfi = {
                                "Номер_ЦБ_пп",
                                "",  // Эмитент
                                "",  // Рег_ном_ЦБ
                                "",  // ИСИН
                                "Эмитент",
                                "Рег_ном_ЦБ",
                                "ИСИН",
                                "Обяз_депозит",
                                "",  // Обяз_брокер
                                "",  // Действ_дата
                                "Налич_депозит",
                                "",  // Налич_брокер
                                "",  // Действ_дата
                                "Ед_изм"
                                };

                                for (int j = 0; j < slfi.Length; j++)
                                {
                                    SetAtr(dd, slfi[j],
                                        get_i(sl, j));
                                }
                            }
                    }
                }

            }


        }

        /// <summary>
        /// Any line whose field 2 equals the currency name qualifies; positions 0, 2, 3, 7, 9, 10,
        /// 12 and 13 are mapped, matching the layout add_F714_2_1 writes.
        /// </summary>
        private void makeDataF714_6(XmlElement dt)
        {
            for (int i = seekFormLine("F714_2"); i < SolsavanStrings.Length; i++)
            {
                string sl = get_s(i);

                if (isEndForm(sl))
                    break;

                if (get_i(sl, 2) == "РОССИЙСКИЙ РУБЛЬ")
                {
                    XmlElement el = xml.CreateElement("Ден_средства");
                    dt.AppendChild(el);

                    string[] sf = {
                        "Номер_валюты_пп",
                        "",  // Эмитент
                        "Наимен_валюты",
                        "Код_валюты",
                        "", // Рег_ном_ЦБ
                        "", // ИСИН
                        "",  // Действ_дата
                        "Обяз_депозит",
                        "",
                        "Обяз_брокер",
                        "Налич_депозит",
                        "",
                        "Налич_брокер",
                        "Ед_изм"
                    };

                    for (int j = 0; j < sf.Length; j++)
                    {
                        SetAtr(el, sf[j],
                            get_i(sl, j));
                    }
                }
            }
        }

        /// <summary>
        /// A line qualifies when field 0 is non-empty and field 17 is "11", the marker add_F714_2_2
        /// writes there. Security rows carry 2 to 9 in that field and currency rows 10, so only
        /// other-asset rows match, and the block header is excluded by its empty field 0.
        /// </summary>
        private void makeDataF714_7(XmlElement dt)
        {
            for (int i = seekFormLine("F714_2"); i < SolsavanStrings.Length; i++)
            {
                string sl = get_s(i);

                if (isEndForm(sl))
                    break;

                if (!string.IsNullOrEmpty(get_i(sl, 0)) && get_i(sl, 17) == "11")
                {
                    XmlElement el = xml.CreateElement("Иное");
                    dt.AppendChild(el);

                    string[] sf = {
                        "Номер_актива_пп",
                        "",
                        "Актив",
                        "",
                        "",
                        "",
                        "",
                        "Обяз_депозит",
                        "",
                        "Обяз_брокер",
                        "Налич_депозит",
                        "",
                        "Налич_брокер",
                        "Ед_изм"
                    };

                    for (int j = 0; j < sf.Length; j++)
                    {
                        SetAtr(el, sf[j],
                            get_i(sl, j));
                    }
                }
            }
        }

        /// <summary>
        /// isT is reassigned on every line, so the break is what keeps a found match; the result is
        /// false when the section has no line with a non-empty field 0 and field 1 equal to n.
        /// </summary>
        private bool isTyp(string n)
        {
            bool isT = false;

            for (int i = seekFormLine("F714_2"); i < SolsavanStrings.Length; i++)
            {
                string sl = get_s(i);

                if (isEndForm(sl))
                    break;

                isT = (!string.IsNullOrEmpty(get_i(sl, 0)) && get_i(sl, 1) == n);
                
                if (isT)
                    break;
            }

            return isT;
        }

        public override string GetSolsavanCode(string sXml)
        {
            return "KTP";
        }

        /// <summary>
        /// Returns without adding any form when there is no "Данные714" element (the XmlNodeList
        /// indexer yields null past the end) or when it has no children. Otherwise the three forms
        /// are built and added to rep in the order of nf. Any exception is replaced by one carrying
        /// only the original message.
        /// </summary>
        public override void makeSolsavanForm()
        {
            string[] nf = { "F714_01", "F714_1", "F714_2" };
            try
            {
                XmlNode n714 = 
                    xml.GetElementsByTagName("Данные714")[0];
                if (n714 == null)
                    return;
                if (n714.ChildNodes.Count == 0)
                    return;

                foreach (string e in nf)
                {
                    SolsavanForm d714 = new SolsavanForm(e);
                    switch (e)
                    {
                        case "F714_01":
                            add_F714_01(d714, n714); break;
                        case "F714_1":
                            add_F714_1(d714, n714); break;
                        case "F714_2":
                            add_F714_2(d714, n714); break;
                    }
                    rep.AddForm(d714);
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Ошибка формирования отчета Solsavan : \n" + ex.Message);
            }
        }

        /// <summary>
        /// Writes organizations first, then licenses, and every line here has ten fields. An
        /// organization takes two lines: its number alone in field 0 padded with the "L" tail, then
        /// three empty fields, number, converted date and name, "S", "2", "1" and an empty field.
        /// Both sections are expected under dat.
        /// </summary>
        void add_F714_01(SolsavanForm dat714, XmlNode dat)
        {
            XmlNode nOrg = dat["Данные_Организаций"];
            for (int i = 0; i < nOrg.ChildNodes.Count; i++)
            {
                XmlNode nn = nOrg.ChildNodes[i];
                SolsavanLine line;

                string[] fn = { "Ном_орг_пп", "Наим_Орг", "Дата_вступления" };
                string[] fv = new string[fn.Length];
                for (int j = 0; j < fn.Length; j++)
                {
                    fv[j] = nvl(nn, fn[j]);
                    if (j == 2)
                    {
                        fv[j] = CnvDisDateToStrDate(fv[j]);
                    }
                }

                line = new SolsavanLine(fv[0]);
                line_ap_add_eol(line, 5);
                dat714.addLine(line);

                line = new SolsavanLine("", "", "");

                line_ap_add_3(line, fv[0], fv[2], fv[1]);

                line_ap_add_3(line, "S", "2","1");

                line.Add("");

                dat714.addLine(line);
            }
            
            nOrg = null;

            nOrg = dat["Данные_Лицензий"];
            for (int i = 0; i < nOrg.ChildNodes.Count; i++)
            {
                XmlNode nn = nOrg.ChildNodes[i];
                SolsavanLine line;

                string[] fn = { "Ном_лиц_пп", "Номер_лицензии", "Дата_отзыва_лиц" };
                string[] fv = new string[fn.Length];
                for (int j = 0; j < fn.Length; j++)
                {
                    fv[j] = nvl(nn, fn[j]);
                    if (j == 2)
                    {
                        fv[j] = CnvDisDateToStrDate(fv[j]);
                    }
                }

                line = new SolsavanLine(fv[0], fv[1], fv[2]);
                line_ap_add_eol(line, 3);
                dat714.addLine(line);
            }
        }
        /// <summary>
        /// Each obligation becomes the sixteen fn values followed by "S", "1", "1" and an empty
        /// field, twenty in all. The fn order must match the positions makeDataF714_2 reads,
        /// including fields it does not map. A missing section leaves the form without lines.
        /// </summary>
        void add_F714_1(SolsavanForm dat714, XmlNode dat)
        {
            string[] fn = {
                "Номер_стр_пп",
                "Тип_клиента",
                "Наименование",
                "ИНН",
                "ОГРН",
                "Вид_договора",
                "Код_имущества",
                "Код_валюты",
                "Эмитент",
                "Рег_ном_ЦБ",
                "ИСИН",
                "Сумма_требований",
                "Колич_ЦБ",
                "Наименование_ЮЛ",
                "ИНН_ЮЛ",
                "ОГРН_ЮЛ", };

            XmlNode nOP = dat["Сведения_об_обязательствах"];
            if(nOP != null)
            {
                for (int i = 0; i < nOP.ChildNodes.Count; i++)
                {
                    XmlNode nn = nOP.ChildNodes[i];
                    SolsavanLine line = new SolsavanLine();

                    for (int j = 0; j < fn.Length; j++)
                    {
                        line.Add(nvl(nn, fn[j]));
                    }

                    line_ap_add_3(line, "S", "1", "1");

                    line.Add("");
                    dat714.addLine(line);
                }

            }

        }
        void add_F714_2(SolsavanForm dat714, XmlNode dat)
        {
            add_F714_2_0(dat714, dat);
            add_F714_2_1(dat714, dat);
            add_F714_2_2(dat714, dat);
        }

        /// <summary>
        /// Writes the block header, then for each of the eight categories its header line followed
        /// by the securities of every "Раздел_2" child whose Номер_инстр_пп equals the category
        /// number. Categories without securities still get a header, and since children are matched
        /// by value, their XML order does not change the output order.
        /// </summary>
        private void add_F714_2_0(SolsavanForm dat714, XmlNode dat)
        {
            SolsavanLine line = new SolsavanLine("", "", "Финансовые инструменты");
            line_ap_add_empty(line, 11);
            line_ap_add_3(line, "B", "1", "1");
            line.Add("");
            dat714.addLine(line);
            XmlNode ndat = dat["Раздел_2"];
            for (int i = 0; i < 8; i++)
            {
                add_F714_2_0_0(dat714, i);

                foreach (XmlNode n in ndat)
                {
                    string num = nvl(n, "Номер_инстр_пп");

                    if (num == (i + 1).ToString())
                    {
                        foreach (XmlNode dd in n.ChildNodes)
                        {
                            add_F714_2_0_1(dat714, dd, i, num);
                        }
                    }
                }
            }

        }

        /// <summary>
        /// Lays out one security as eighteen fields. Fields 0 to 3 hold the number, the category
        /// number and two blanks, and 4 to 7 hold Эмитент, Рег_ном_ЦБ, ИСИН and Обяз_депозит. Then
        /// come two blanks and Налич_депозит (8 to 10), two blanks and Ед_изм (11 to 13), and
        /// finally "F", "1", "0" and i + 2.
        /// </summary>
        private void add_F714_2_0_1(SolsavanForm dat714, XmlNode dd, int i, string num)
        {
            string[] fn = {
                                    "Номер_ЦБ_пп",
                                    "Эмитент",
                                    "Рег_ном_ЦБ",
                                    "ИСИН",
                                    "Обяз_депозит",
                                    "Налич_депозит",
                                    "Ед_изм" };

            string[] fv = new string[fn.Length];
            for (int j = 0; j < fn.Length; j++)
            {
                fv[j] = nvl(dd, fn[j]);
            }

            SolsavanLine line = new SolsavanLine(fv[0], num, "", "");

            for (int j = 0; j < fn.Length - 3; j++)
            {
                line.Add(fv[j + 1]);
            }

            for (int j = 0; j < 2; j++)
            {
                line_ap_add_3(line, "", "", fv[fn.Length - 2 + j]);
            }

            line_ap_add_3(line, "F", "1", "0");
            // Category i gets marker i + 2, from 2 for the first category to 9 for the eighth,
            // which keeps these rows apart from the 10 and 11 used by the other two blocks.
            line.Add((i + 2).ToString());
            dat714.addLine(line);
        }

        /// <summary>
        /// The header line has an empty field 0, number i + 1, the category name, eleven blanks,
        /// then "Z", "1", i + 2 and a blank; an i outside 0 to 7 gives an empty name.
        /// </summary>
        private void add_F714_2_0_0(SolsavanForm dat714, int i)
        {
            string a = "";
            string num = (i + 1).ToString();
            string act;
            switch (i)
            {
                case 0:
                    act = "акции"; break;
                case 1:
                    act = "облигации"; break;
                case 2:
                    act = "инвестиционные паи"; break;
                case 3:
                    act = "депозитарные расписки"; break;
                case 4:
                    act = "закладные"; break;
                case 5:
                    act = "производные финансовые инструменты"; break;
                case 6:
                    act = "иностранные финансовые инструменты"; break;
                case 7:
                    act = "иное"; break;
                default:
                    act = string.Empty;
                    break;
            }

            SolsavanLine line = new SolsavanLine(a, num, act);
            line_ap_add_empty(line, 11);
            line_ap_add_3(line, "Z", "1", (i + 2).ToString());
            line.Add("");
            dat714.addLine(line);
        }
        /// <summary>
        /// The fn indexes differ from the line positions. fv[6] goes to field 7, fv[3] and fv[7] to
        /// 9 and 10, fv[4] and fv[5] to 12 and 13, then "D" and "1", "0", "10" fill 14 to 17, the
        /// positions makeDataF714_6 reads.
        /// </summary>
        private void add_F714_2_1(SolsavanForm dat714, XmlNode dat)
        {
            SolsavanLine line = new SolsavanLine("", "", "Денежные средства");
            line_ap_add_empty(line, 12);
            line_ap_add_3(line, "1", "10", "");
            dat714.addLine(line);
            XmlNode ndat = dat["Достаточность_ден_средства"];
            for (int i = 0; i < ndat.ChildNodes.Count; i++)
            {
                XmlNode nn = ndat.ChildNodes[i];
                string[] fn = {
                                    "Номер_валюты_пп",
                                    "Наимен_валюты",
                                    "Код_валюты",
                                    "Обяз_брокер",
                                    "Налич_брокер",
                
                                    "Ед_изм",
                                    "Обяз_депозит",
                                    "Налич_депозит" };

                string[] fv = new string[fn.Length];
                for (int j = 0; j < fn.Length; j++)
                {
                    fv[j] = nvl(nn, fn[j]);
                }

                line = new SolsavanLine(fv[0], "", fv[1], fv[2]);
                line_ap_add_empty(line, 3);
                line.Add(fv[6]);
                line.Add("");
                line_ap_add_3(line, fv[3], fv[7], "");
                line_ap_add_3(line, fv[4], fv[5], "D");
                line_ap_add_3(line, "1", "0", "10");
                dat714.addLine(line);
            }
        }

        /// <summary>
        /// Uses the same layout as add_F714_2_1, with Актив in field 2, field 3 left empty and "11"
        /// in field 17. Обяз_депозит goes to 7, Обяз_брокер and Налич_депозит to 9 and 10, and
        /// Налич_брокер and Ед_изм to 12 and 13.
        /// </summary>
        private void add_F714_2_2(SolsavanForm dat714, XmlNode dat)
        {
            SolsavanLine line = new SolsavanLine("", "", "Иное");
            line_ap_add_empty(line, 12);
            line_ap_add_3(line, "1", "11", "");
            dat714.addLine(line);
            XmlNode ndat = dat["Достаточность_иное"];
            for (int i = 0; i < ndat.ChildNodes.Count; i++)
            {
                XmlNode nn = ndat.ChildNodes[i];
                string[] fn = {
                                    "Номер_актива_пп",
                                    "Актив",
                                    "Обяз_депозит",
                                    "Обяз_брокер",
                                    "Налич_депозит",
                                    "Налич_брокер",
                                    "Ед_изм" };

                string[] fv = new string[fn.Length];
                for (int j = 0; j < fn.Length; j++)
                {
                    fv[j] = nvl(nn, fn[j]);
                }

                line = new SolsavanLine(fv[0], "", fv[1], "");
                line_ap_add_empty(line, 3);
                line.Add(fv[2]);
                line.Add("");
                line_ap_add_3(line, fv[3], fv[4], "");
                line_ap_add_3(line, fv[5], fv[6], "D");
                line_ap_add_3(line, "1", "0", "11");
                dat714.addLine(line);

            }
        }

        private void line_ap_add_empty(SolsavanLine line_ap, int cnt)
        {
            for (int i = 0; i < cnt; i++)
                line_ap.Add("");

        }
        private void line_ap_add_3(SolsavanLine line_ap, string s0, string s1, string s2)
        {
            line_ap.Add(s0);
            line_ap.Add(s1);
            line_ap.Add(s2);
        }
        private void line_ap_add_eol(SolsavanLine line_ap, int cnt)
        {
            line_ap_add_empty(line_ap, cnt);
            line_ap_add_3(line_ap, "L", "1", "1");
            line_ap.Add("");
        }
        
        /// <summary>
        /// An index outside SolsavanStrings gives an empty string instead of an exception, so
        /// callers treat it like a blank line.
        /// </summary>
        private string get_s(int i)
        {
            try
            {
                return SolsavanStrings[i];
            }
            catch
            {
                return string.Empty;
            }

        }

        /// <summary>
        /// Any exception from getFieldComma becomes an empty string, so the tests here treat a
        /// field that cannot be read the same as an empty one.
        /// </summary>
        private string get_i(string s, int i)
        {
            try
            {
                return getFieldComma(s, i);
            }
            catch
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// The mapping arrays rely on this check to drop a position by giving it an empty name, and
        /// an empty input field leaves no attribute rather than an empty one.
        /// </summary>
        private void SetAtr(XmlElement el, string Name, string Val)
        {

            if (!string.IsNullOrEmpty(Name) && !string.IsNullOrEmpty(Val))
            {
                el.SetAttribute(Name, Val);
            }
        }

    }
}
