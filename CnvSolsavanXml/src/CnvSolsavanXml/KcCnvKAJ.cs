/*
 * Converts UP1 deal reports between positional text rows and XML, in both directions.
 * ConvertToXmlLine parses the input into SolsavanStrings, builds an XmlDocument rooted at ФUP1
 * through helpers that share the xml field, and returns the serialized text as a one-element
 * array. makeSolsavanForm walks the same xml field back into an UP1A form that is added to rep.
 * Both directions use one column layout: six direct fields, two columns for the counterparty code
 * chosen by УслИдентКод, then nine more fields, with the execution date switched between
 * dd.mm.yyyy and yyyy-mm-dd.
 */
using System;
using System.Xml;

namespace CnvSolsavanXml
{
    class KcCnvKAJ : KcConverter
    {
        #region Конвертация ВХ->XML для формата КАЖ
        public override void ConvertToXmlLine(string[] inl, out string[] outl)
        {
            // serr must start empty, because any text left in it after the try block raises an
            // exception instead of returning output.
            serr = "";
            string[] ll = new string[1] { "" };
            ll[0] = ""; outl = ll;
            // Must run before the XML is built, since make_UP1A reads its rows from
            // SolsavanStrings.
            GetSolsavanStrings(inl[0]);

            // Формирование XML
            try
            {
                // A fresh document on each call, so the helpers below append only to this
                // conversion's tree.
                xml = new XmlDocument();   // пустой документ

                createRoot("ФUP1", "urn:cbr-ru:repUP1:v1.1.4.5");

                servRekvLine();                                        // Служебные реквизиты
                                                                       // сведения об отчете
                XmlElement rt = xml.DocumentElement;
                rt.SetAttribute("ВидОЭС", "Отчетность КО");
                rt.SetAttribute("КодФормы", "UP1");
                rt.SetAttribute("ОКУД", "0409999");
                rt.SetAttribute("ВидОтчета", "Отчет о сделках, предполагаемых к совершению");
                rt.SetAttribute("Периодичность", "нерегулярная");
                rt.SetAttribute("ДатаВремяФормирования", getHeaderMakeDateLine());

                makeDataUP1Line();
                makePoyasnLine();
                makeProtLine();
                makeXmlInfPCLine();

            }
            catch (Exception ex)
            {
                // Any exception, including a malformed date in make_UP1A, becomes text here so it
                // is thrown below together with earlier errors in serr.
                serr += "\n" + ex.Message;
            }

            if (serr != "") throw new Exception(serr);
            ll[0] = SaveXmlToLine();
            ll[0] = removeXmlnsLine(ll[0]); // удаление излишнего xmlns
            outl = ll;
        }
        private void makeProtLine()
        {
            makeXmlProtocolLine();
        }
        public string dd_mm_yyyy_to_ddmmyyyy(string d)
        {
            // Removes every dot, so a dd.mm.yyyy value becomes eight digits with no separators.
            return d.Replace(".", "");
        }

        private void makeDataUP1Line()
        {
            XmlElement rt = xml.DocumentElement;

            //Первоначальный запрос
            XmlElement fd = xml.CreateElement("ДанныеUP1"); fd.SetAttribute("Ид", "1"); rt.AppendChild(fd);
            XmlElement fd1 = xml.CreateElement("СведенияОСделках"); fd.AppendChild(fd1);
            make_UP1A(fd1, "1");
        }

        private void make_UP1A(XmlElement dat, string num)
        {
            // Columns 0-5 and 8-16 of a row map to these names by index. Columns 6 and 7 hold the
            // counterparty code, whose attribute name depends on УслИдентКод, so the loops below
            // never use the names at 6 and 7.
            string[] tp = new string[] {"НомерСделки","НаименованиеНИ","ВидСделки","СделкаИное","УслИдентКод","НаименованиеКА",
                                        "ОГРН_КА","СВИФТ_КА","СтоимостьБал","СтоимостьОцен","ЦенаСделки","СрокИспол","Ставка","ПериодичВыплат","ВыплатыИное",
                                        "ВидЗалога","БалСтоим"};

            string ml;
            string f = "UP1A";
            // Rows start at the position found for the UP1A form and run until an end-of-form row
            // or the end of SolsavanStrings.
            int l = seekFormLine(f);
            int l1 = 1;
            while (l < SolsavanStrings.Length)
            {
                try { ml = SolsavanStrings[l]; }
                catch { ml = ""; }
                if (isEndForm(ml)) break;
                XmlElement c = xml.CreateElement("Сделка");
                dat.AppendChild(c);

                string uic = "";
                // Empty fields add no attribute. Field 4 is also kept as uic, which picks the
                // attribute name for the code.
                for (int i = 0; i < 6; i++)
                {
                    string ff = getFieldComma(ml, i);
                    if (tp[i] == "УслИдентКод") uic = ff;
                    if (ff != "") c.SetAttribute(tp[i], ff);
                }
                string stp, rc;
                stp = ""; rc = "";

                switch (uic)
                {
                    case "1": stp = "ОГРН_КА"; rc = getFieldComma(ml, 6); break;
                    case "2": stp = "РНКО_КА"; rc = getFieldComma(ml, 6); break;
                    case "3": stp = "НР_КА"; rc = getFieldComma(ml, 6); break;
                    // A SWIFT code is stored in two fields and rejoined here, so an 8-character
                    // part plus a 3-character part give an 11-character value.
                    case "4": stp = "СВИФТ_КА"; rc = getFieldComma(ml, 6) + getFieldComma(ml, 7); break;
                    case "5": stp = "ИНН_КА"; rc = getFieldComma(ml, 6); break;

                }
                // Any other uic writes no code attribute, while a matched uic writes it even when
                // the value is empty.
                if (stp != "") { c.SetAttribute(stp, rc); };

                for (int i = 8; i < tp.Length; i++)
                {
                    string ff = getFieldComma(ml, i);
                    if (ff != "")
                    {
                        if (tp[i] == "СрокИспол")
                        {
                            string[] lldd = ff.Split(new char[] { '.' });
                            // Turns day.month.year into year-month-day. A value without three
                            // dot-separated parts throws, and ConvertToXmlLine reports that
                            // through serr.
                            ff = lldd[2] + "-" + lldd[1] + "-" + lldd[0];
                        }
                        c.SetAttribute(tp[i], ff);
                    }
                }
                l++;
                l1++;
            }
        }



        #endregion Конвертация ВХ->XML для формата КАЖ

        #region формирование внутреннего формата клико
        public override void makeSolsavanForm()
        {
            try
            {
                XmlNodeList xnl = xml.GetElementsByTagName("ДанныеUP1");
                // Without a ДанныеUP1 element nothing is added to rep. Only the first such element
                // is read.
                if (xnl == null || xnl.Count <= 0) return;
                XmlNode xn, xn1;
                xn = xnl[0];
                xn1 = xn["СведенияОСделках"];

                // The form is added to rep even when СведенияОСделках is missing, and then it has
                // no lines.
                SolsavanForm kf = new SolsavanForm("UP1A");
                if (xn1 != null)
                {
                    foreach (XmlNode xn2 in xn1.ChildNodes)

                    {
                        string[] tp = new string[] {"НомерСделки","НаименованиеНИ","ВидСделки","СделкаИное","УслИдентКод","НаименованиеКА",
                                        "ОГРН_КА","СВИФТ_КА","СтоимостьБал","СтоимостьОцен","ЦенаСделки","СрокИспол","Ставка","ПериодичВыплат","ВыплатыИное",
                                        "ВидЗалога","БалСтоим"};
                        SolsavanLine kl = new SolsavanLine();
                        string uic = "";
                        // Fills the row in the column order that make_UP1A reads, so a converted
                        // line maps back to the same attributes.
                        for (int i = 0; i < 6; i++)
                        {
                            string zz = nvl(xn2.Attributes[tp[i]]);
                            if (tp[i] == "УслИдентКод") uic = zz;
                            kl.Add(zz);
                        }
                        switch (uic)
                        {
                            case "1": {
                                kl.Add(nvl(xn2.Attributes["ОГРН_КА"]));
                                kl.Add(""); }
                                break;
                            case "2": {
                                kl.Add(nvl(xn2.Attributes["РНКО_КА"]));
                                kl.Add(""); };
                                break;
                            case "3": {
                                kl.Add(nvl(xn2.Attributes["НР_КА"]));
                                kl.Add(""); };
                                break;
                            case "4": {
                                string strw = nvl(xn2.Attributes["СВИФТ_КА"]);
                                // The SWIFT value is split back into two columns: the first 8
                                // characters, then at most 3 more. An 11-character value splits 8
                                // and 3, characters past 11 are dropped, and 8 or fewer leave the
                                // second column empty.
                                kl.Add(strw.Length > 8 ? strw.Substring(0, 8) : strw);
                                kl.Add(strw.Length > 8 ? strw.Substring(8, Math.Min(3, strw.Length - 8)) : ""); };
                                break;
                            case "5": {
                                kl.Add(nvl(xn2.Attributes["ИНН_КА"]));
                                kl.Add(""); };
                                break;
                            default:
                                // An unknown or absent uic still adds two empty columns, so the
                                // later fields keep positions 8-16.
                                kl.Add("");
                                kl.Add("");
                                break;
                        }
                        for (int i = 8; i < tp.Length; i++)
                        {
                            string zz = nvl(xn2.Attributes[tp[i]]);
                            // Reverses the date change made in make_UP1A, so yyyy-mm-dd goes back
                            // to dd.mm.yyyy.
                            if (tp[i] == "СрокИспол") zz = yyyy_mm_dd_to_dd_mm_yyyy(zz);
                            kl.Add(zz);
                        }
                        kf.addLine(kl);
                    }
                }
                rep.AddForm(kf);
            }
            catch (Exception e)
            {
                // Wraps any failure in a new exception that adds a report-level prefix and keeps
                // only the original message.
                throw new Exception("Ошибка формирования отчета Solsavan : \n" + e.Message);
            }
        }

        #endregion формирование внутреннего формата клико

    }
}
