/*
 * Converts a SOLSAVAN report for form 0409025 to XML and back, driving field placement from
 * parallel name and index tables. ConvertToXmlLine builds the root and service parts; makeDataF025
 * adds Данные025, and F025 fills it from the SVR rows. get_s and get_i turn failed reads into
 * empty strings. In the other direction, makeSolsavanForm reads Данные025 from the shared xml
 * field, and add_SVR writes one section-1 line per Раздел1Данные followed by one line per nested
 * Раздел2Данные.
 */
using System;
using System.Xml;
using System.Xml.Schema;
using csdll.Properties;

namespace CnvSolsavanXml
{
    /// <summary>
    /// //Формы отчетности 0409025 "Сведения об акционерах" с кодами ОКУД 0409025
    /// </summary>
    internal class KcCnvKVP2 : KcConverter
    {
        private SolsavanForm dat025;
        /// <summary>
        /// Current output line; add_SVR replaces it for every line it writes.
        /// </summary>
        private SolsavanLine line_ap;

        /// <summary>
        /// Only inl[0] is read, and the result is a one-element array holding the serialised XML
        /// after removeXmlnsLine.
        /// </summary>
        public override void ConvertToXmlLine(string[] inl, out string[] outl)
        {
            string[] omsgbody = new string[1] { "" };
            omsgbody[0] = "";
            outl = omsgbody;

            GetSolsavanStrings(inl[0]);

            xml = new System.Xml.XmlDocument();
            createRoot("Ф0409025", "urn:cbr-ru:rep0409025:v0.1.4.5");

            servRekvLine();


            XmlElement F025 = xml.DocumentElement;
            F025.SetAttribute("ВидОЭС", "Отчетность КО");
            F025.SetAttribute("КодФормы", "0409025");
            F025.SetAttribute("ОКУД", "0409025");
            F025.SetAttribute("Периодичность", "квартальная");
            F025.SetAttribute("ВидОтчета", "КО");
            F025.SetAttribute("ДатаВремяФормирования", getHeaderMakeDateLine());

            // Relies on servRekvLine having created Составитель; Руководитель and ГлавБух are
            // removed only when present, and ОГРН is dropped from it.
            XmlElement Sostavitel = F025["Составитель"];
            XmlNode Ruk = Sostavitel["Руководитель"];
            if (Ruk != null)
                Sostavitel.RemoveChild(Ruk);
            XmlNode GlavBuh = Sostavitel["ГлавБух"];
            if (GlavBuh != null)
                Sostavitel.RemoveChild(GlavBuh);

            Sostavitel.RemoveAttribute("ОГРН");

            makeDataF025();

            makeXmlProtocolLine();
            makeXmlInfPCLine();

            omsgbody[0] = SaveXmlToLine();
            omsgbody[0] = removeXmlnsLine(omsgbody[0]);

            outl = omsgbody;
        }
        private void makeDataF025()
        {
            XmlElement F025Node = xml.DocumentElement;

            XmlElement Data025 = xml.CreateElement("Данные025");
            Data025.SetAttribute("Ид", "1");
            F025Node.AppendChild(Data025);

            // F025 builds Раздел1и2 separately and attaches it to Данные025 only after all rows
            // are processed.
            F025(Data025);
        }

        private void F025(XmlElement dat)
        {
            XmlElement rez = xml.CreateElement("Раздел1и2");
            rez.SetAttribute("ДатаСобр", "20160101");

            XmlElement d1 = null;
            XmlElement d2 = null;
            // a1 and t1 are parallel arrays: attribute a1[j] takes field t1[j]. So НомПрот comes
            // from field 2, ДатаПрот from 3, ПризПринРеш from 1, and the three vote counts from
            // 4–6.
            string[] a1 = new string[] { "НомПрот", "ДатаПрот", "ПризПринРеш", "ОбщКолГол", "КолГолОблАкц", "КолГолПрогАкц" };
            int[] t1 = new int[] { 2, 3, 1, 4, 5, 6 };
            // a2[j] takes field j+7; the empty name at position 4 (field 11) is replaced by an
            // identifier name chosen from the share type.
            string[] a2 = new string[] { "ПорНомАкц", "ТипКодАкц", "ТипАкц", "ПолнНаимАкц", "", "КодСтраны", "МестоНахожд", "Адрес", "КодДок", "НомДок", "РеквДок", "КолГолПринАкц" };

            string ss = string.Empty;
            // Stops at the END_FORM line or at the end of SolsavanStrings, whichever comes first.
            for (int i = seekFormLine("SVR"); i < SolsavanStrings.Length; i++)
            {
               
                ss = get_s(i);
                if (isEndForm(ss))
                    break;
                // A row whose first field is non-empty opens a new Раздел1Данные; other rows
                // become Раздел2Данные under the latest one, so an earlier row must have set d1.
                if (get_i(ss, 0) != "")
                {
                    d1 = xml.CreateElement("Раздел1Данные");
                    for (int j = 0; j < a1.Length; j++)
                    {
                        string s = get_i(ss, t1[j]);
                        // Only the ДатаПрот position (j == 1) goes through CnvStrDateToDisDate;
                        // the other values are copied as read.
                        d1.SetAttribute(a1[j], (j == 1 ? CnvStrDateToDisDate(s) : s));
                    }
                    rez.AppendChild(d1);
                }

                else
                {
                    d2 = xml.CreateElement("Раздел2Данные");
                    string[] a3 = new string[] { "ОГРН", "РегНом", "КодСВИФТ", "КодНерезидент", "ИНН", "КодНерезидент", "ОГРНИП" };
                    // Field 9 values 1–7 map to a3[0..6]: "5" gives ii = 4 and writes the
                    // identifier as ИНН, while 4 and 6 both give КодНерезидент. An empty or
                    // non-numeric value makes Convert.ToInt32 throw FormatException, and a value
                    // outside 1–7 throws IndexOutOfRangeException.
                    int ii = Convert.ToInt32(get_i(ss, 9)) - 1;
                    for (int j = 0; j < a2.Length; j++)
                    {
                        string s = get_i(ss, j + 7);
                        d2.SetAttribute((j == 4 ? a3[ii] : a2[j]), s);
                    }
                    d1.AppendChild(d2);
                }
            }
            dat.AppendChild(rez);
        }

        /// <summary>
        /// An index outside SolsavanStrings yields an empty string instead of an exception, and
        /// isEndForm then sees that empty string.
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
        /// Any exception from getFieldComma, such as a field index past the end of the row, comes
        /// back as an empty string.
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
        /// создать формы од xml
        /// </summary>
        public override void makeSolsavanForm()
        {
            
            // Splitting on spaces allows a list of form names; this list holds only SVR.
            string[] f025Names = "SVR".Split(new char[] { ' ' });

            // Проверить наличии данных для файла с КО (если таковых нет, то КО не формируем)
            try
            {
                //создание формы 025 SVR
                XmlNode data025 = xml.GetElementsByTagName("Данные025")[0];

                // The node list indexer gives null when there is no Данные025; a missing or empty
                // Данные025 produces no forms and leaves formokud unchanged.
                if (data025 == null) return;
                if (data025.ChildNodes.Count == 0) return;

                foreach (string solsavanFormType in f025Names)
                {
                    SolsavanForm solsavanForm = new SolsavanForm(solsavanFormType);
                    // If Раздел1и2 is absent, the foreach over a null node throws, and the wrapper
                    // below reports it.
                    foreach (XmlNode data in data025["Раздел1и2"])
                    {
                        if (solsavanFormType == "SVR")
                            add_SVR(solsavanForm, data);
                    }
                    rep.AddForm(solsavanForm);
                }
                // Set only after every form has been added, so a failure part-way leaves formokud
                // unchanged.
                formokud = "0409025";
            }

            catch (Exception e)
            {
                // Any failure is rethrown as a plain Exception whose message puts a prefix before
                // the original message; the original exception object is not attached.
                throw new Exception("Ошибка формирования отчета Solsavan : \n" + e.Message);
            }
        }
        /// <summary>
        /// добавить SVR
        /// </summary>
        private void add_SVR(SolsavanForm dat025, XmlNode dd)
        {

            // The first four fields are the child count, ПризПринРеш, НомПрот and ДатаПрот as
            // converted by CnvDisDateToStrDate. The non-empty count is what marks the line as
            // section 1 when it is read back.
            line_ap = new SolsavanLine(dd.ChildNodes.Count.ToString(), nvl(dd, "ПризПринРеш"), nvl(dd, "НомПрот"), CnvDisDateToStrDate(nvl(dd, "ДатаПрот")));

            string[] rez = new string[] { "ОбщКолГол", "КолГолОблАкц", "КолГолПрогАкц" };
            for (int j = 0; j < rez.Length; j++)
            {
                line_ap.Add(nvl(dd, rez[j]));
            }
            // Twelve blanks fill fields 7–18, so both kinds of line end with the four trailing
            // markers at the same positions.
            for (int i = 0; i < 12; i++)
            {
                line_ap.Add(string.Empty);
            }
            line_ap.Add("D");
            line_ap.Add("1");
            line_ap.Add("1");
            line_ap.Add(string.Empty);
            dat025.addLine(line_ap);
            for (int j = 0; j < dd.ChildNodes.Count; j++)
            {
                line_ap = new SolsavanLine();
                XmlNode dt = dd.ChildNodes[j];

                for (int i = 0; i < 7; i++)
                    line_ap.Add(string.Empty);

                string[] s = new string[] { "ПорНомАкц", "ТипКодАкц", "ТипАкц", "ПолнНаимАкц", "", "КодСтраны", "МестоНахожд", "Адрес", "КодДок", "НомДок", "РеквДок", "КолГолПринАкц" };
                string[] sa = new string[] { "ОГРН", "РегНом", "КодСВИФТ", "КодНерезидент", "ИНН", "КодНерезидент", "ОГРНИП" };
                // Position 4 reads the identifier attribute named by ТипАкц, so "2" reads РегНом.
                // ТипАкц is parsed again for every column, and a non-numeric value or one outside
                // 1–7 throws, which makeSolsavanForm then wraps.
                for (int i = 0; i < s.Length; i++)
                    line_ap.Add(nvl(dt, i == 4 ? sa[Convert.ToInt32(nvl(dt, "ТипАкц")) - 1] : s[i]));

                line_ap.Add("U");
                line_ap.Add("1");
                // The first child gets "2" and an empty last field; later children get "0" and
                // "2".
                line_ap.Add((j == 0 ? "2" : "0"));
                line_ap.Add((j == 0 ? string.Empty : "2"));

                dat025.addLine(line_ap);
            }
        } 
        /// <summary>
        /// для добавления пустых строк в solsavan файл
        /// </summary>
        /// <param name="line_ap">строка к которой нужно добавить</param>
        /// <param name="cnt"> кол-во пустых строк</param>
        private void line_ap_add_empty(SolsavanLine line_ap, int cnt)
        {
            for (int i = 0; i < cnt; i++)
            {
                line_ap.Add(string.Empty);
            }
        }

        private void makeSolsavan025()
        {
            XmlNodeList Elts = xml.GetElementsByTagName("Ф0409025");
            XmlElement DataF = xml.DocumentElement["Данные025"]["Раздел1и2"];


            dat025 = new SolsavanForm("SVR");
            foreach (XmlNode DataRZ in DataF)
            {
                line_ap = new SolsavanLine(DataRZ.ChildNodes.Count.ToString(), nvl(DataRZ, "ПризПринРеш"), nvl(DataRZ, "НомПрот"), CnvDisDateToStrDate(nvl(DataRZ, "ДатаПрот")));

                string[] s1 = new string[] { "ОбщКолГол", "КолГолОблАкц", "КолГолПрогАкц" };
                for (int j = 0; j < s1.Length; j++)
                {
                    line_ap.Add(nvl(DataRZ, s1[j]));
                }
                for (int i = 0; i < 12; i++)
                {
                    line_ap.Add(string.Empty);
                }
                line_ap.Add("D");
                line_ap.Add("1");
                line_ap.Add("1");
                line_ap.Add(string.Empty);

                for (int j = 0; j < DataRZ.ChildNodes.Count; j++)
                {
                    line_ap = new SolsavanLine();
                    XmlNode dt = DataRZ.ChildNodes[j];

                    for (int i = 0; i < 7; i++)
                    {
                        line_ap.Add(string.Empty);
                    }

                    string[] s = new string[] { "ПорНомАкц", "ТипКодАкц", "ТипАкц", "ПолнНаимАкц", "", "КодСтраны", "МестоНахожд", "Адрес", "КодДок", "НомДок", "РеквДок", "КолГолПринАкц" };

                    string[] sa = new string[] { "ОГРН", "РегНом", "КодСВИФТ", "КодНерезидент", "ИНН", "КодНерезидент", "ОГРНИП" };
                    for (int i = 0; i < s.Length; i++)
                    {
                        line_ap.Add(i == 4 ? sa[Convert.ToInt32(nvl(dt, "ТипАкц")) - 1] : s[i]);
                    }
                    line_ap.Add("U");
                    line_ap.Add("1");
                    line_ap.Add(j == 0 ? "2" : "0");
                    line_ap.Add(j == 0 ? string.Empty : "2");

                    dat025.addLine(line_ap);
                }
                dat025.addLine(line_ap);
            }
            rep.AddForm(dat025);
        }
    }
}
