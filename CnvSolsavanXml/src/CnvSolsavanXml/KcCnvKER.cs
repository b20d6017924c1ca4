/*
 * Converts report form 0409159 between Solsavan comma-separated form lines and XML, in both
 * directions. ConvertToXmlLine builds the root and service parts, then makeData159Line writes
 * either a НетДанных marker or sections 1–3 through make_159_R, and the document is then saved to
 * one string. makeSolsavanForm goes the other way: it reads the xml document and adds forms F159_1
 * to F159_4 to rep. Both directions share the flds12 and flds3 column lists, and the empty flag
 * picks the no-data or the data path.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using System.Windows.Forms;

namespace CnvSolsavanXml
{
    internal class KcCnvKER : KcConverter
    {
        // Переменные
        public int num_ul; // счетчик юл

         // Преобразование строк Solsavan в строки xml
        public override void ConvertToXmlLine(string[] inl, out string[] outl)
        {
            // serr is cleared first, so only errors from this call decide whether the exception
            // below is thrown.
            serr = "";
            outl = new string[] { "" };
            // Only inl[0] is read; the form lines that the helpers below look up come from it.
            GetSolsavanStrings(inl[0]);

            try
            {
                // дальше обрабатываем запись
                xml = new XmlDocument();

                createRoot("Ф0409159", "urn:cbr-ru:rep0409159:v1.0.4.5");

                servRekvLine();

                XmlElement root = xml.DocumentElement;

                root.SetAttribute("ВидОЭС", "Отчетность КО");
                root.SetAttribute("КодФормы", "0409159");
                root.SetAttribute("ОКУД", "0409159");
                root.SetAttribute("ВидОтчета", "сводный КО");
                root.SetAttribute("Периодичность", "квартальная");
                root.SetAttribute("ДатаВремяФормирования", getHeaderMakeDateLine());

                // от Составителя дополнительно убираем ГлавБух
                XmlNode sost = root["Составитель"];
                // If Составитель or ГлавБух is absent, the lookup or the removal fails, and the
                // empty catch leaves the document as it was.
                try
                {
                    XmlNode fio = sost["ГлавБух"];
                    sost.RemoveChild(fio);
                }
                catch { }

                // These calls run in this order, so whatever each one appends to the root comes
                // after the output of the previous one.
                makeData159Line();
                makePoyasnLine();
                makeProtLine();

                makeXmlInfPCLine();

            }
            catch (Exception e)
            {
                // The message is collected rather than rethrown, so the check below reports it
                // together with any other text already in serr.
                serr += "\n" + e.Message;
            }

            if (serr != "")
            {
                // On any error nothing is saved, and outl keeps its single empty string.
                throw new Exception(serr);
            }

            outl[0] = SaveXmlToLine();

            // удаляем все кроме одного у xmlns
            outl[0] = removeXmlnsLine(outl[0]);


        }

        private void makeProtLine()
        {
            makeXmlProtocolLine();
        }
        private void makeData159Line()
        {
            // тут возможны одна из двух версий
            // либо НетДанных
            // либо раздел с данными
            XmlElement root = xml.DocumentElement;

            // empty equal to "0" means a report without data; the non-submission code is field 0
            // of the first line of form F159_FTX4.
            if (empty == "0")
            {
                // данных нет КодНепредставления в первой форме
                string f1 = getFirstFormLine("F159_FTX4");
                string kodn = getFieldComma(f1, 0);

                XmlElement nd = xml.CreateElement("НетДанных");
                nd.SetAttribute("КодНепредставления", kodn);
                root.AppendChild(nd);

                return;
            }
            XmlElement dat = xml.CreateElement("Данные159");
            dat.SetAttribute("Ид", "1");
            root.AppendChild(dat);
            XmlElement dat159 = xml.CreateElement("Ф0409159");
            dat.AppendChild(dat159);

            // The counter is reset only here, not for each section, so НомерЮЛ keeps counting
            // across sections 1–3: two entities in section 1 make the first entity of section 2
            // number 3.
            num_ul = 0;
            make_159_R(dat159, "1");
            make_159_R(dat159, "2");
            make_159_R(dat159, "3");
        }

        // формирование xml для страниц F159_n
        private void make_159_R(XmlElement dat, string num)
        {
            string l;
            string form_ch = "F159_" + num;
            string[] fields = null;
 
            // Sections 1 and 2 share one column list; any other num leaves fields null, and the
            // method returns without adding anything.
            if (num == "1"){fields = flds12; }
            if (num == "2") {fields = flds12; }
            if (num == "3") { fields = flds3; }
            if (fields == null) {return; }

            
            string pogrn = "";
           
            XmlElement razd = xml.CreateElement("Раздел");
            razd.SetAttribute("Раздел", num);

            XmlElement uld = null;


            // Rows start at the line that seekFormLine finds for F159_n and stop at the form-end
            // marker or at the end of SolsavanStrings.
            for (int i = seekFormLine(form_ch); i < SolsavanStrings.Length; i++)
            {
                try
                {
                    l = SolsavanStrings[i];
                }
                catch
                {
                    l = "";

                }

                if (isEndForm(l)) { break; }

                // A non-empty first column opens a new ЮрЛицо, but its value is not copied; the
                // running num_ul is written instead.
                XmlElement nyl;
                 // если первое поле не пустое, в нем номерЮЛ и появляется новый ЮЛ
                if (getFieldComma(l, 0) != "")
                {
                    nyl = xml.CreateElement("ЮрЛицо");
                    uld = nyl;
                    razd.AppendChild(nyl);

                    num_ul++;
                    nyl.SetAttribute("НомерЮЛ", num_ul.ToString());

                    for (int j = 1; j < 4; j++)
                    {
                        string fld = getFieldComma(l,j);
                        // An empty ОГРНЮЛ reuses the last non-empty one in this section: a row
                        // with ОГРН X followed by a new entity with an empty ОГРН gives both
                        // entities X.
                        if (fields[j] == "ОГРНЮЛ")
                        {
                            if (fld == "") { fld = pogrn; }
                            else { pogrn = fld; }
                        }
                        nyl.SetAttribute(fields[j], fld);
                    }
                }
                else
                {
                    // Continuation rows that come before any entity in this section are skipped.
                    if (uld == null) { continue; }
                    nyl = uld;
                }

                // Every row, whether it opens an entity or continues one, becomes one ДанныеЛС
                // under the current ЮрЛицо.
                XmlElement dan_ls = xml.CreateElement("ДанныеЛС");
                nyl.AppendChild(dan_ls);

                // flds3 has no Призн column, so the value for section 3 is set here.
                if (num == "3") { dan_ls.SetAttribute("Призн", "1"); } // признак доп в 3 разделе всегда 1

                // Columns from index 4 map by position onto the attribute names. Dates lose their
                // dots before they are written.
                for (int j = 4; j < fields.Length; j++)
                {
                    string fld = getFieldComma(l,j);
                    if (fields[j] == "ДатаОткр" || fields[j] == "ДатаЗакр" )
                    {
                        fld = dd_mm_yyyy_to_ddmmyyyy(fld);
                    }
                        SetOptAttribute(dan_ls, fields[j], fld);
                }
 
            }
            // A section with no rows is left out of Ф0409159.
            if (razd.HasChildNodes)
            {
                dat.AppendChild(razd);
            }
        }

        public string dd_mm_yyyy_to_ddmmyyyy(string d)
        {
            // "01.02.0003" becomes "01020003"; any other text just has its dots removed.
            return d.Replace(".", "");
        }

        public string ddmmyyyy_to_dd_mm_yyyy(string d)
        {
            // Null or text shorter than eight characters gives ""; longer text uses only its first
            // eight characters, so "01020003" becomes "01.02.0003".
            if (d == null || d.Length < 8) return "";
            return d.Substring(0, 2) + "." + d.Substring(2, 2) + "." + d.Substring(4, 4);
        }

        public override void makeSolsavanForm()
        {
            try
            {

                // empty is worked out again from the document, not kept from an earlier
                // conversion.
                if (xml.GetElementsByTagName("НетДанных").Count > 0) { empty = "0"; }
                else { empty = ""; }

                SolsavanForm f;

                // On the no-data path, forms 1–3 are added with no lines, F159_4 gets one line
                // "0","1","1","", and the F159_FTX4 form is built.
                if (empty == "0")
                {
                    f = new SolsavanForm("F159_1");
                    rep.AddForm(f);
                    f = new SolsavanForm("F159_2");
                    rep.AddForm(f);
                    f = new SolsavanForm("F159_3");
                    rep.AddForm(f);
                    f = new SolsavanForm("F159_4");
                    SolsavanLine klinf4 = new SolsavanLine("0", "1", "1","");
                    f.addLine(klinf4);
                    rep.AddForm(f);
                    makeFtx4("F159_FTX4");
                    return;
                }


                // Only the first Данные159 element is read.
                XmlNodeList decl = xml.GetElementsByTagName("Данные159");

                if (decl == null || decl.Count == 0) { return; }

                XmlNode d = decl[0];
                XmlNode ul = d["Ф0409159"];

                if (d != null)
                {
                    // Each child of Ф0409159 is treated as a section, and its Раздел attribute
                    // picks the column list.
                    foreach (XmlNode r in ul.ChildNodes)
                    {
                        string rn = r.Attributes["Раздел"].Value;
                        if (rn != null)
                        {
                            string[] flds = null;
                            if (rn == "1") { flds = flds12; }
                            if (rn == "2") { flds = flds12; }
                            if (rn == "3") { flds = flds3; }
                            if (flds != null)
                            {
                                f = new SolsavanForm("F159_" + rn);

                                string pogrn = "";
                                // Here entities are numbered from 1 within each section, unlike
                                // the running НомерЮЛ in the XML.
                                int num = 0;

                                foreach (XmlNode y in r.ChildNodes)
                                {
                                    SolsavanLine kln = new SolsavanLine();
                                    bool b;
                                    string ogrn = nvl(y.Attributes["ОГРНЮЛ"]);
                                    // An entity whose ОГРНЮЛ matches the previous entity's is
                                    // written as a continuation: its number and ОГРН columns stay
                                    // empty, and b is true from the start.
                                    if (ogrn == pogrn)
                                    {
                                        kln.Add("");
                                        kln.Add(nvl(y.Attributes["НаимЮЛ"]));
                                        kln.Add(""); // повтор ОГРНЮЛ не нужен
                                        b = true;
                                    }
                                    else
                                    {
                                        pogrn = ogrn;
                                        num++;
                                        kln.Add(num.ToString());
                                        kln.Add(nvl(y.Attributes["НаимЮЛ"]));
                                        kln.Add(ogrn);
                                        b = false;                                    }
                                    kln.Add(nvl(y.Attributes["ИННЮЛ"]));
                                    // Each ДанныеЛС gives one line. When b is true, a new line
                                    // with four empty head columns replaces the one built above,
                                    // so only the first account of a newly numbered entity carries
                                    // its number, name, ОГРН and ИНН.
                                    foreach ( XmlNode dan in y.ChildNodes)
                                    {
                                        if (b) { kln = new SolsavanLine("", "", "", ""); }

                                        for (int i = 4; i < flds.Length; i++)
                                        {
                                            string fld = nvl(dan.Attributes[flds[i]]);
                                            if (flds[i] == "ДатаОткр" || flds[i] == "ДатаЗакр")
                                            {
                                                fld = ddmmyyyy_to_dd_mm_yyyy(fld);
                                            }
                                            kln.Add(fld);
                                        }
                                        // Continuation lines end with "П","1","0","1", and the
                                        // head line ends with "Г","1","1","". b is then set, so
                                        // the entity's later accounts become continuation lines.
                                        if (b)
                                        {
                                            kln.Add("П");
                                            kln.Add("1");
                                            kln.Add("0");
                                            kln.Add("1");
                                        }
                                        else
                                        {
                                            kln.Add("Г");
                                            kln.Add("1");
                                            kln.Add("1");
                                            kln.Add("");
                                            b = true;
                                        }
                                        f.addLine(kln);
                                    }
                                }
                                rep.AddForm(f);
                            }
                        }
                    }
                }
                // The data path always finishes with F159_4 holding the single line
                // "1","2","1","".
                f = new SolsavanForm("F159_4");
                SolsavanLine klin4 = new SolsavanLine("1", "2", "1", "");
                f.addLine(klin4);
                rep.AddForm(f);
            }
            catch (Exception e2)
            {
                // Any failure is rethrown as a new exception whose message has a prefix added.
                throw new Exception("Ошибка формирования отчета Solsavan : \n" + e2.Message);
            }
        }

        // общие поля
        string[] flds12 = new string[15] { "НомерЮЛ", "НаимЮЛ", "ОГРНЮЛ", "ИННЮЛ", "ЛСЮЛ", "Призн", "КодВал", "ДатаОткр", "ОстНаНачало", "Зачисление", "Списание", "ОстНаКонец", "ПризнакОткр", "ДатаЗакр", "Прим" };
        /// <summary>
        /// Both lists work by position: index 0 stands for the number column and is never read as
        /// an attribute, indices 1–3 go on ЮрЛицо, and index 4 onward go on ДанныеЛС. flds3 has no
        /// Призн and adds ПризнакДоп and Акт.
        /// </summary>
        string[] flds3 =  new string[16] { "НомерЮЛ", "НаимЮЛ", "ОГРНЮЛ", "ИННЮЛ", "ЛСЮЛ", "КодВал", "ДатаОткр", "ОстНаНачало", "Зачисление", "Списание", "ОстНаКонец", "ПризнакОткр", "ДатаЗакр" ,"ПризнакДоп", "Акт", "Прим" };
    }
}
