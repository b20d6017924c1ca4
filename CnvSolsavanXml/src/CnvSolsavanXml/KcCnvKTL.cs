/*
 * Turns the comma-separated lines of a report's forms into an XML document with root Ф0409406, and
 * rebuilds those forms from such a document. ConvertToXmlLine reads the input text and builds the
 * root and service requisites. It trims the Составитель attributes and takes ВидОтчета and
 * Периодичность from PERIOD_TL. makeDataF406 then adds the branch count and the F406 records,
 * unless the no-data marker is produced. makeSolsavanForm works from the shared xml field in the
 * other direction and adds F406, F406_FL and PERIOD_TL to rep. The column index F406 reads for
 * each attribute is the position at which Make_f406 writes it back.
 */
using System;
using System.Xml;
using System.Windows.Forms;

namespace CnvSolsavanXml
{
    class KcCnvKTL : KcConverter
    {
        /// <summary>
        /// Returns the i-th stored input line, or an empty string when any exception is thrown (an
        /// index past the end, for example), so callers hand the empty string on to isEndForm
        /// instead of failing.
        /// </summary>
        private string get_s(int i)
        {
            try { return SolsavanStrings[i]; }
            catch { return String.Empty; }
        }

        public override void ConvertToXmlLine(string[] inl, out string[] outl)
        {
            string[] ss = { "" };
            ss[0] = "";
            outl = ss;
            // Only the first element of inl is used; it is parsed here before any seekFormLine
            // loop reads SolsavanStrings.
            GetSolsavanStrings(inl[0]);
            // Replaces the shared xml field, so a document left by an earlier call is dropped
            // before the new root is created.
            xml = new XmlDocument();
            createRoot("Ф0409406", "urn:cbr-ru:rep0409406:v1.0.4.5");

            servRekvLine();

            XmlElement root = xml.DocumentElement;
            root.SetAttribute("ВидОЭС", "Отчетность КО");
            root.SetAttribute("КодФормы", "0409406");
            root.SetAttribute("ОКУД", "0409406");


            // The indexer returns null when servRekvLine made no Составитель child, and the
            // SetAttribute calls below would then throw NullReferenceException.
            XmlElement sost = ((XmlElement)root["Составитель"]);

            // Each attribute is set to an empty value first, so the matching
            // RemoveIfEmptyXmlAttribute call below sees it empty whatever servRekvLine wrote. Only
            // ДатаПодписания keeps a value: today's date in yyyy-MM-dd form.
            sost.SetAttribute("ОГРН", "");
            sost.SetAttribute("КодТУ", "");
            sost.SetAttribute("БИК", "");
            sost.SetAttribute("СокрНаимен", "");
            sost.SetAttribute("Адрес", "");
            sost.SetAttribute("ОКПО", "");
            sost.SetAttribute("ДатаПодписания", DateTime.Now.ToString("yyyy-MM-dd"));

            RemoveIfEmptyXmlAttribute(sost, "ОГРН");
            RemoveIfEmptyXmlAttribute(sost, "КодТУ");
            RemoveIfEmptyXmlAttribute(sost, "БИК");
            RemoveIfEmptyXmlAttribute(sost, "СокрНаимен");
            RemoveIfEmptyXmlAttribute(sost, "Адрес");
            RemoveIfEmptyXmlAttribute(sost, "ОКПО");

            XmlElement ispolnitel = ((XmlElement)sost["Исполнитель"]);
            ispolnitel.SetAttribute("Факс", "");
            RemoveIfEmptyXmlAttribute(ispolnitel, "Факс");

            // If there is no ГлавБух child, glbux is null and RemoveChild throws; the empty catch
            // makes a missing element harmless.
            try
            {
                XmlNode glbux = sost["ГлавБух"];
                sost.RemoveChild(glbux);
            }
            catch { }

            string r = string.Empty;
            //Определим значения атребутов внутри формы
            for (int j = seekFormLine("PERIOD_TL"); j < SolsavanStrings.Length; j++)
            {
                r = get_s(j);

                if (isEndForm(r))
                    break;

                root.SetAttribute("ВидОтчета", getFieldComma(r, 1));
                root.SetAttribute("Периодичность", getFieldComma(r, 2));
            }


            // Runs after the period attributes are set, so those root attributes come before the
            // data element in the output.
            makeDataF406(root);

            // These three helpers append their own parts after the data element; their order sets
            // the element order in the saved text.
            makePoyasnLine();
            makeXmlProtocolLine();
            makeXmlInfPCLine();

            ss[0] = SaveXmlToLine();
            ss[0] = removeXmlnsLine(ss[0]);

            outl = ss;
        }

        /// <summary>
        /// makeNoDataXML sets b for the F406_FTX4 form, and Данные406 is built only when b is
        /// false. Each child is appended only if it got content, so input with no F406_FL or F406
        /// lines yields a bare Данные406 Ид="1".
        /// </summary>
        private void makeDataF406(XmlElement d_)
        {
            bool b;
            makeNoDataXML("F406_FTX4", out b);

            if (b == false)
            {
                XmlElement data = xml.CreateElement("Данные406");
                data.SetAttribute("Ид", "1");
                d_.AppendChild(data);

                XmlElement _count = xml.CreateElement("КоличествоФил");
                F406_FL(_count, "F406_FL");
                if (_count.ChildNodes.Count > 0)
                    data.AppendChild(_count);
                
                XmlElement razdel = xml.CreateElement("Раздел");
                F406(razdel, "F406");
                if (razdel.ChildNodes.Count > 0)
                    data.AppendChild(razdel);
            }
        }

        /// <summary>
        /// Reads one value from field 0 of each of the first three lines of the form. For lines
        /// "5", "3" and an empty one, the result is КолФил=5, КолФилВкл=3 and ПризнНулПоказ=1.
        /// </summary>
        private void F406_FL(XmlElement d_, string form_name)
        {
            string r = string.Empty;
            XmlElement _count = xml.CreateElement("КолФилКО");


            //Количество полей в форме
            int _field = 0;

            //Проходим по всей форме
            for (int j = seekFormLine(form_name); j < SolsavanStrings.Length; j++)
            {
                r = get_s(j);

                if (isEndForm(r))
                    break;

                // Counts every line read, blank or not, so a value's position in the form decides
                // which attribute it fills. Lines after the third are read but ignored.
                _field++;

                string value = getFieldComma(r, 0);

                if (_field == 1)
                    _count.SetAttribute("КолФил", value);

                if (_field == 2)
                    _count.SetAttribute("КолФилВкл", value);

                // An empty third value becomes "1"; Make_f406_FL turns "1" back into an empty
                // value.
                if (_field == 3)
                {
                    if (value == "")
                        value = "1";
                    _count.SetAttribute("ПризнНулПоказ", value);
                }
            }

            // SetAttribute adds the attribute even for an empty value, so the element is kept
            // whenever at least one form line was read.
            if (_count.HasAttributes)
                //Добавляем дочерний узел в объект Data
                d_.AppendChild(_count);
        }

        /// <summary>
        /// Builds one Запись per form line, reading fields 0 to 22 by position. Optional attributes
        /// are written only when their field is non-empty, and the others are always written, empty
        /// or not.
        /// </summary>
        private void F406(XmlElement d_, string form_name)
        {
            string r = string.Empty;
            int i = 0;

            for (int j = seekFormLine(form_name); j < SolsavanStrings.Length; j++)
            {
                r = get_s(j);

                if (isEndForm(r))
                    break;

                // Lines with an empty field 0 are skipped and do not use a record number, so
                // НомЗаписи runs 1, 2, 3 with no gaps.
                if (getFieldComma(r, 0) != "")
                {
                    XmlElement zap = xml.CreateElement("Запись");
                    ++i;
                    zap.SetAttribute("НомЗаписи", i.ToString());
                    zap.SetAttribute("РегнКОФил", getFieldComma(r, 0));
                    // The date is converted here and converted back in Make_f406 with
                    // CnvDisDateToStrDate.
                    zap.SetAttribute("ДатаОпер", KcConverter.CnvStrDateToDisDate(getFieldComma(r, 1)));
                    zap.SetAttribute("КодОпер", getFieldComma(r, 2));
                    if (getFieldComma(r, 3) != "")
                        zap.SetAttribute("Описание", getFieldComma(r, 3));
                    zap.SetAttribute("КодВал", getFieldComma(r, 4));
                    zap.SetAttribute("ПлатежНерезид", getFieldComma(r, 5));
                    zap.SetAttribute("ПлатежОтНерез", getFieldComma(r, 6));
                    if (getFieldComma(r, 7) != "")
                        zap.SetAttribute("БИК", getFieldComma(r, 7));
                    // Fields 8 and 9 are joined into one СВИФТ value; Make_f406 splits it again
                    // after 8 characters. For example, "AAAABBCC" and "DDD" give "AAAABBCCDDD",
                    // which goes back as "AAAABBCC" and "DDD".
                    if (getFieldComma(r, 9) != "" || getFieldComma(r, 8) != "")
                        zap.SetAttribute("СВИФТ", getFieldComma(r, 8) + getFieldComma(r, 9));
                    if (getFieldComma(r, 10) != "")
                        zap.SetAttribute("КодСтрБНрзд", getFieldComma(r, 10));
                    zap.SetAttribute("НаимРез", getFieldComma(r, 11));

                    if (getFieldComma(r, 12) != "")
                    {
                        string val = "";

                        // Codes 1 to 4 map to names. Any other non-empty code leaves val empty, so
                        // ВидРез is still written, with an empty value.
                        switch (getFieldComma(r, 12))
                        {
                            case "1":
                                val = "ЮРЛИЦО";
                                break;
                            case "2":
                                val = "КО";
                                break;
                            case "3":
                                val = "ИП";
                                break;
                            case "4":
                                val = "ФИЗЛИЦО";
                                break;
                        }
                        
                        zap.SetAttribute("ВидРез", val);
                    }

                    zap.SetAttribute("КодРез", getFieldComma(r, 13));

                    if (getFieldComma(r, 14) != "")
                    {
                        // Lowercases the value and capitalises its first letter, so "aBC" becomes
                        // "Abc"; the check above means Substring always has at least one
                        // character.
                        string pp = getFieldComma(r, 14).ToLower();
                        pp = pp.Substring(0, 1).ToUpper()  + pp.Substring(1);

                        zap.SetAttribute("ПокупПрод", pp);
                    }
                    zap.SetAttribute("НаимНерез", getFieldComma(r, 15));
                    zap.SetAttribute("КодНерез", getFieldComma(r, 16));
                    zap.SetAttribute("КодТипаНерез", getFieldComma(r, 17));
                    zap.SetAttribute("КодВидаКонтр", getFieldComma(r, 18));
                    zap.SetAttribute("ТипКонтр", getFieldComma(r, 19));

                    if (getFieldComma(r, 20) != "")
                        zap.SetAttribute("Прим15", getFieldComma(r, 20));
                    if (getFieldComma(r, 21) != "")
                        zap.SetAttribute("Прим16", getFieldComma(r, 21));
                    if (getFieldComma(r, 22) != "")
                        zap.SetAttribute("Прим", getFieldComma(r, 22));


                    d_.AppendChild(zap);
                }
            }  //j - Конец цикла по строкам 
        }



        /// <summary>
        /// Reads the xml field, which a converter must have loaded first. When any НетДанных
        /// element exists, only F406_FTX4 and PERIOD_TL are added to rep.
        /// </summary>
        public override void makeSolsavanForm()
        {
            if (xml.GetElementsByTagName("НетДанных").Count > 0)
            {
                makeFtx4("F406_FTX4");
                Make_period();
                return;
            }

            // Sets the order in which forms reach rep: F406, then F406_FL, then PERIOD_TL.
            Make_f406();
            Make_f406_FL();

            Make_period();
        }

        /// <summary>
        /// Uses only the first КолФилКО in the document and writes its three values as three
        /// one-field lines, in the order F406_FL reads them.
        /// </summary>
        private void Make_f406_FL()
        {
            XmlNodeList _count = xml.GetElementsByTagName("КолФилКО");

            if (_count[0] != null)
            {
                SolsavanForm form = new SolsavanForm("F406_FL");
                SolsavanLine line = new SolsavanLine();

                line.Add(nvl(_count[0], "КолФил"));
                form.addLine(line);
                line.Clear();

                line.Add(nvl(_count[0], "КолФилВкл"));
                form.addLine(line);
                line.Clear();

                // Undoes the default from F406_FL: a stored "1" goes back as an empty value, so an
                // explicit "1" in the input also comes back empty.
                if (nvl(_count[0], "ПризнНулПоказ") == "1")
                    line.Add("");
                else
                    line.Add(nvl(_count[0], "ПризнНулПоказ"));

                form.addLine(line);
                rep.AddForm(form);
            }
        }

        private void Make_f406()
        {
            // GetElementsByTagName searches the whole document, so every Запись is taken, in
            // document order, whatever its parent.
            XmlNodeList zap_list = xml.GetElementsByTagName("Запись");
            

            if (zap_list.Count > 0)
            {
                SolsavanForm form = new SolsavanForm("F406");

                foreach (XmlNode zap in zap_list)
                {
                    SolsavanLine line = new SolsavanLine();

                    line.Add(nvl(zap, "РегнКОФил"));
                    line.Add(KcConverter.CnvDisDateToStrDate(nvl(zap, "ДатаОпер")));
                    line.Add(nvl(zap, "КодОпер"));
                    line.Add(nvl(zap, "Описание"));
                    line.Add(nvl(zap, "КодВал"));
                    line.Add(nvl(zap, "ПлатежНерезид"));
                    line.Add(nvl(zap, "ПлатежОтНерез"));
                    line.Add(nvl(zap, "БИК"));
                    // Substring(0, 8) throws for values shorter than 8 characters, and the catch
                    // then writes the whole value. For "ABC" the two columns become "ABC" and "".
                    try
                    {
                        line.Add(nvl(zap, "СВИФТ").Substring(0, 8));
                    }
                    catch { line.Add(nvl(zap, "СВИФТ")); }
                    // Substring(8) returns an empty string at exactly 8 characters and throws for
                    // shorter values; both cases give an empty second column.
                    try
                    {
                        line.Add(nvl(zap, "СВИФТ").Substring(8));
                    }
                    catch { line.Add(""); }
                    line.Add(nvl(zap, "КодСтрБНрзд"));
                    line.Add(nvl(zap, "НаимРез"));
                    
                    // Reverses the code mapping in F406; an unmatched or empty ВидРез is written
                    // as an empty column.
                    string val = "";
                    switch (nvl(zap, "ВидРез"))
                    {
                        case "ЮРЛИЦО":
                            val = "1";
                            break;
                        case "КО":
                            val = "2";
                            break;
                        case "ИП":
                            val = "3";
                            break;
                        case "ФИЗЛИЦО":
                            val = "4";
                            break;
                    }

                    line.Add(val);
                    line.Add(nvl(zap, "КодРез"));
                    line.Add(nvl(zap, "ПокупПрод"));
                    line.Add(nvl(zap, "НаимНерез"));
                    line.Add(nvl(zap, "КодНерез"));
                    line.Add(nvl(zap, "КодТипаНерез"));
                    line.Add(nvl(zap, "КодВидаКонтр"));
                    line.Add(nvl(zap, "ТипКонтр"));
                    line.Add(nvl(zap, "Прим15"));
                    line.Add(nvl(zap, "Прим16"));
                    line.Add(nvl(zap, "Прим"));

                    form.addLine(line);
                }

                rep.AddForm(form);
            }
        }

        /// <summary>
        /// Writes a single PERIOD_TL line: a fixed "1", the two root attributes read in
        /// ConvertToXmlLine, and a trailing empty field.
        /// </summary>
        private void Make_period()
        {
            SolsavanForm form = new SolsavanForm("PERIOD_TL");
            SolsavanLine line = new SolsavanLine();

            // The root is looked up by the name createRoot used; any other root name gives null
            // here.
            XmlElement xml_form = (XmlElement)xml["Ф0409406"];

            line.Add("1");
            line.Add(nvl(xml_form, "ВидОтчета"));
            line.Add(nvl(xml_form, "Периодичность"));
            line.Add("");

            form.addLine(line);
            rep.AddForm(form);
        }
    }
}
