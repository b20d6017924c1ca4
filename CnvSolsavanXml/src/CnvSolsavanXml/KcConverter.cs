/*
 * Shared base for converters between the SOLSAVAN text report and XML. For XML to SOLSAVAN,
 * ConvertFromXmlLine loads the document, copies its report attributes into the public fields, then
 * builds the report forms in a fixed order; derived classes supply makeSolsavanForm and
 * makePrivate_REKW. For SOLSAVAN to XML, GetSolsavanStrings splits the report into lines and reads
 * header and REKW values. The reading helpers then find forms between BEGIN_FORM and END_FORM
 * lines and pick quoted comma fields, and the XML helpers add the standard root, Составитель,
 * protocol and explanation parts. The current report code is shared through PrgPubl.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml;

namespace CnvSolsavanXml
{
    /// <summary>
    /// Базовый класс конвертеров SOLSAVAN <-> XML
    /// </summary>
    public class KcConverter
    {
        // XML-документ (SOLSAVAN->XML - формируемый, XML->SOLSAVAN - входной)
        public XmlDocument xml;
        // Формируемый отчет SOLSAVAN
        public SolsaVanReport rep;
        // Накопитель ошибок
        public string serr = "";
        // Строки входного отчета SOLSAVAN
        public string[] SolsavanStrings = new string[0];
        // Пространство имен (версия метаструктуры), ОКУД, вид отчета, периодичность
        public string vermeta = "";
        public string formokud = "";
        /// <summary>
        /// reptype and period come from the root's ВидОтчета and Периодичность and are written into
        /// the SOD form.
        /// </summary>
        public string reptype = "";
        public string period = "";
        // "0" - нет данных (заполнена форма FTX4)
        public string empty = "";
        // Пояснение
        public string poyasn_str = "";
        /// <summary>
        /// Filled from the REKW key BNK_TYPE when a SOLSAVAN report is read.
        /// </summary>
        public string bnk_type = "";
        public string bnk_state = "";
        // Даты отчета, формирования, версии ПО
        public DateTime dRepDate;
        /// <summary>
        /// Falls back to the current time when the XML has no ДатаВремяФормирования.
        /// </summary>
        public DateTime dtRepMake;
        /// <summary>
        /// Set from ДатаВерсииМета only for XML whose ИмяПК is SOLSAVAN; otherwise it is a far
        /// future date.
        /// </summary>
        public DateTime dVersPO;
        // Реквизиты составителя
        public string sBnkRegN = "";
        /// <summary>
        /// Empty when there is no branch number; OED then writes RNKO as the registration number
        /// alone.
        /// </summary>
        public string sBnkFilN = "";
        public string sNameKo = "";
        public string sBnkBic = "";
        public string sBnkName = "";
        public string sBnkOKPO = "";
        public string sBnkSOATO = "";
        public string sBnkCountry = "";
        // Входной XML (строка или file://путь)
        public string xmlstr;
        // Каталог данных (с разделителем в конце)
        public string DataPath = "";
        // Имена выходных файлов
        public List<string> OutFileNames = new List<string>();
        // Ошибки протокола контроля
        public string ErrorProt = "";

        // Реквизиты REKW -> Составитель (атрибут или Элемент/атрибут)
        static readonly string[,] rekvSost = {
            { "BNK_REGN", "КодОрг" }, { "BNK_MNSNUM", "ОГРН" }, { "BNK_BIK", "БИК" }, { "BNK_SNAME", "СокрНаимен" },
            { "BNK_ADRF", "Адрес" }, { "BNK_OKPO", "ОКПО" }, { "BNK_SOATO", "ОКАТО" }, { "BNK_KOD_KP", "КодТУ" },
            { "BNK_RUKDLG", "Руководитель/Должность" }, { "BNK_RUK_FIO", "Руководитель/ФИО" },
            { "BNK_BUHDLG", "ГлавБух/Должность" }, { "BNK_BUH_FIO", "ГлавБух/ФИО" },
            { "BNK_RUKSUR_FIO", "РукСлУпрРиск/ФИО" }, { "BNK_RUKSUR", "РукСлУпрРиск/Должность" },
            { "REP_OI_DOLG", "Исполнитель/Должность" }, { "REP_OI_FIO", "Исполнитель/ФИО" }, { "REP_OI_PHONE", "Исполнитель/Телефон" } };

        #region Переопределяемые методы
        /// <summary>SOLSAVAN -> XML</summary>
        public virtual void ConvertToXmlLine(string[] inl, out string[] outl)
        {
            // The base always throws; derived converters that support this direction override it.
            throw new ArgumentNullException("inl", "Преобразование SOLSAVAN -> XML не поддерживается");
        }

        /// <summary>XML -> SOLSAVAN</summary>
        public virtual void ConvertFromXmlLine(string[] inl, out string[] outl)
        {
            try
            {
                // Both calls share one catch. Any failure is rethrown as a plain Exception that
                // carries only the original message after the prefix.
                LoadXmlNew(inl[0]);
                ReadRepParamsFromXmlLine(inl[0]);
            }
            catch (Exception e)
            {
                throw new Exception("Ошибка чтения xml-файла\n" + e.Message);
            }
            // Must run after ReadRepParamsFromXmlLine, which sets CurrentXmlCode from the root
            // name.
            PrgPubl.CurrentSolsavanCode = GetSolsavanCode(PrgPubl.CurrentXmlCode);
            rep = new SolsaVanReport(PrgPubl.CurrentSolsavanCode, dRepDate, dtRepMake, dVersPO, sBnkRegN, sBnkFilN, sNameKo);
            // Order matters. REKW is built first so makePrivate_REKW and makeSolsavanForm can edit
            // it, then come the data forms, then OED and SOD, the protocol, and last FTX, which is
            // skipped if a data form already added one.
            make_REKW();
            makePrivate_REKW();
            makeSolsavanForm();
            make_OED();
            make_SOD();
            makeSolsavanProtocolLine(inl[0]);
            makeSolsavanPoyasnLine2(inl[0]);
            // The whole report becomes a single output string, re-encoded by win2dos.
            outl = new string[] { win2dos(rep.ToString()) };
        }

        /// <summary>Формы данных отчета</summary>
        public virtual void makeSolsavanForm()
        {
        }

        /// <summary>Правка REKW после формирования</summary>
        public virtual void makePrivate_REKW()
        {
        }

        /// <summary>Форма OED_xx</summary>
        public virtual void make_OED()
        {
            // With report code "KQX" the form is named "OED_QX".
            SolsavanForm f = new SolsavanForm("OED_" + codeSuffix());
            rep.AddForm(f);
            f.addLine(new SolsavanLine("OKUD", formokud));
            f.addLine(new SolsavanLine("OKATO", sBnkSOATO));
            f.addLine(new SolsavanLine("OKPO", sBnkOKPO));
            // Registration number "1234" with branch "5" gives "1234/5".
            f.addLine(new SolsavanLine("RNKO", sBnkFilN.Length < 1 ? sBnkRegN : sBnkRegN + "/" + sBnkFilN));
            f.addLine(new SolsavanLine("BIKKO", sBnkBic));
            // DTMO and DTME both take the report date; DTMF is the moment of conversion.
            f.addLine(new SolsavanLine("DTMO", dRepDate.ToString("yyyyMMdd")));
            f.addLine(new SolsavanLine("DTME", dRepDate.ToString("yyyyMMdd")));
            f.addLine(new SolsavanLine("DTMF", DateTime.Now.ToString("yyyyMMddHHmmss")));
        }

        /// <summary>Код формы XML -> код отчета SOLSAVAN</summary>
        public virtual string GetSolsavanCode(string sXml)
        {
            return PrgPubl.CurrentSolsavanCode;
        }

        /// <summary>Код отчета SOLSAVAN -> код формы XML</summary>
        public virtual string GetXmlCode(string sRep)
        {
            return PrgPubl.CurrentXmlCode;
        }
        #endregion

        #region Чтение отчета SOLSAVAN
        /// <summary>Разбор текста отчета (866, прочитанного как 1251) на строки и реквизиты</summary>
        public void GetSolsavanStrings(string text)
        {
            SolsavanStrings = dos2win(text).Split(new string[] { "\r\n", "\n" }, StringSplitOptions.None);
            PrgPubl.CurrentSolsavanCode = getField(SolsavanStrings[0], 1);
            DateTime d;
            // An unreadable date leaves dRepDate and CurrentRepDate as they were.
            if (DateTime.TryParseExact(getField(SolsavanStrings[0], 2), "dd.MM.yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out d))
                PrgPubl.CurrentRepDate = dRepDate = d;
            // Reset so values from an earlier report do not survive a scan that finds nothing.
            empty = "";
            vermeta = "";
            for (int i = 0; i < SolsavanStrings.Length; i++)
            {
                if (!SolsavanStrings[i].StartsWith("BEGIN_FORM ")) continue;
                string nm = getField(SolsavanStrings[i], 1);
                // first is the form's first data line, or null when the form is empty or the text
                // ends.
                string first = i + 1 < SolsavanStrings.Length && !isEndForm(SolsavanStrings[i + 1]) ? SolsavanStrings[i + 1] : null;
                // Any non-empty form whose name ends in FTX4 marks the report as having no data.
                // vermeta takes field 2 of the first data line of the last non-empty SOD_ form
                // found.
                if (nm.EndsWith("FTX4") && first != null) empty = "0";
                if (nm.StartsWith("SOD_") && first != null) vermeta = getFieldComma(first, 2);
            }
            // Each value is "" when the key or the REKW form is absent.
            bnk_type = getValueRekw("REKW", "BNK_TYPE");
            sBnkRegN = getValueRekw("REKW", "BNK_REGN");
            sBnkFilN = getValueRekw("REKW", "BNK_FILN");
            sBnkBic = getValueRekw("REKW", "BNK_BIK");
            sNameKo = getValueRekw("REKW", "BNK_SNAME");
            sBnkName = getValueRekw("REKW", "BNK_NAME");
            sBnkOKPO = getValueRekw("REKW", "BNK_OKPO");
            sBnkSOATO = getValueRekw("REKW", "BNK_SOATO");
        }

        /// <summary>Номер первой строки после BEGIN_FORM формы; длина массива, если формы нет</summary>
        public int seekFormLine(string form)
        {
            // Only the first form of that name counts. Returning the array length for a missing
            // form makes loops that start from the result run zero times.
            for (int i = 0; i < SolsavanStrings.Length; i++)
            {
                if (SolsavanStrings[i].StartsWith("BEGIN_FORM ") && getField(SolsavanStrings[i], 1) == form)
                    return i + 1;
            }
            return SolsavanStrings.Length;
        }

        public bool isEndForm(string line)
        {
            // A null or empty line ends a form, just as END_FORM does.
            return string.IsNullOrEmpty(line) || line.StartsWith("END_FORM");
        }

        public bool containsSolsavanForm(string form)
        {
            return seekFormLine(form) < SolsavanStrings.Length;
        }

        /// <summary>Первая строка данных формы, null если формы нет или она пустая</summary>
        public string getFirstFormLine(string form)
        {
            int i = seekFormLine(form);
            return i < SolsavanStrings.Length && !isEndForm(SolsavanStrings[i]) ? SolsavanStrings[i] : null;
        }

        /// <summary>Первая строка FTX4 (нет данных) заполнена</summary>
        public bool FTX4IsEmpty(string form)
        {
            // True when the form has at least one data line.
            return getFirstFormLine(form) != null;
        }

        /// <summary>Значение параметра key формы вида "ПАРАМЕТР","ЗНАЧЕНИЕ"</summary>
        public string getValueRekw(string form, string key)
        {
            // The first line whose field 0 equals key wins.
            for (int i = seekFormLine(form); i < SolsavanStrings.Length && !isEndForm(SolsavanStrings[i]); i++)
            {
                if (getFieldComma(SolsavanStrings[i], 0) == key)
                    return getFieldComma(SolsavanStrings[i], 1);
            }
            return "";
        }

        /// <summary>i-е поле строки "f0","f1",... (~^ -> ", ~~ -> ~); "" если поля нет</summary>
        public string getFieldComma(string line, int i)
        {
            // A line that does not start with a quote yields "" for every field.
            if (line == null || !line.StartsWith("\"")) return "";
            line = line.TrimEnd();
            // Trailing whitespace is trimmed, then the outer quotes are removed; the closing one
            // is removed only if present.
            line = line.Substring(1, line.Length - (line.Length > 1 && line.EndsWith("\"") ? 2 : 1));
            // Fields are split on the quote-comma-quote separator, so a plain comma inside a field
            // stays in that field.
            string[] f = line.Split(new string[] { "\",\"" }, StringSplitOptions.None);
            if (i < 0 || i >= f.Length) return "";
            StringBuilder sb = new StringBuilder(f[i].Length);
            for (int k = 0; k < f[i].Length; k++)
            {
                char c = f[i][k];
                // Escapes are decoded left to right: ~^ gives a quote, ~~ gives a tilde, and any
                // other tilde is kept. For example, field text B~^C~x gives B"C~x.
                if (c == '~' && k + 1 < f[i].Length && (f[i][k + 1] == '~' || f[i][k + 1] == '^'))
                    c = f[i][++k] == '^' ? '"' : '~';
                sb.Append(c);
            }
            return sb.ToString();
        }

        /// <summary>i-е слово строки (через пробел); "" если слова нет</summary>
        public string getField(string line, int i)
        {
            // Repeated spaces count as one separator.
            string[] w = (line ?? "").Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            return i < w.Length ? w[i] : "";
        }

        public string getFieldOut(string line, int i)
        {
            return getField(line, i);
        }

        /// <summary>ДатаВремяФормирования из заголовка: yyyy-MM-ddTHH:mm:00</summary>
        public string getHeaderMakeDateLine()
        {
            // Turns the header's dd.MM.yyyy and HH:mm words into yyyy-MM-ddTHH:mm:00. A date word
            // that is not 10 characters long leaves only the part from T onward.
            return CnvStrDateToDisDate(getField(SolsavanStrings[0], 3)) + "T" + getField(SolsavanStrings[0], 4) + ":00";
        }

        /// <summary>Отчетная дата из заголовка (dd.MM.yyyy)</summary>
        public string getHeaderRepDateLine()
        {
            return getField(SolsavanStrings[0], 2);
        }

        public bool isQuarter(string date)
        {
            DateTime d;
            return DateTime.TryParseExact(date, "dd.MM.yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out d) && isQuarter(d);
        }

        /// <summary>Отчетная дата - конец квартала (или первое число следующего за ним месяца)</summary>
        public bool isQuarter(DateTime date)
        {
            // A first day of a month steps back one day, so the day after a quarter end also
            // counts. Otherwise the date itself must be the last day of month 3, 6, 9 or 12.
            DateTime e = date.Day == 1 ? date.AddDays(-1) : date;
            return e.Month % 3 == 0 && e.AddDays(1).Day == 1;
        }

        /// <summary>Код отчета из первой строки файла</summary>
        public static string GetRepCodeFromFile(string path)
        {
            try
            {
                using (StreamReader sr = new StreamReader(path, Encoding.GetEncoding(1251)))
                {
                    // Returns the second word only when the first word is BEGIN_REPORT. An empty
                    // file, any other first line, or an IOException gives "".
                    string[] w = (sr.ReadLine() ?? "").Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                    return w.Length > 1 && w[0] == "BEGIN_REPORT" ? w[1] : "";
                }
            }
            catch (IOException)
            {
                return "";
            }
        }
        #endregion

        #region Формирование XML
        public void createRoot(string root, string ns)
        {
            // The declaration names windows-1251; xml must already hold an XmlDocument.
            xml.LoadXml("<?xml version=\"1.0\" encoding=\"windows-1251\"?><" + root + "></" + root + ">");
            // Elements created later without this namespace get xmlns="" on output, which
            // removeXmlnsLine strips.
            xml.DocumentElement.SetAttribute("xmlns", ns);
        }

        /// <summary>ОтчДата, ОКУД и Составитель из заголовка, OED_ и REKW</summary>
        public void servRekvLine()
        {
            XmlElement root = xml.DocumentElement;
            root.SetAttribute("ОтчДата", CnvStrDateToDisDate(getHeaderRepDateLine()));
            string oed = formByPrefix("OED_");
            string okud = oed == null ? "" : getValueRekw(oed, "OKUD");
            // OKUD comes from the first OED_ form, cut to 7 characters; no attribute is set when
            // it is empty.
            if (okud != "") root.SetAttribute("ОКУД", okud.Length > 7 ? okud.Substring(0, 7) : okud);

            XmlElement sost = xml.CreateElement("Составитель");
            root.AppendChild(sost);
            // The three children are created first, in this order, so the REKW loop can fill them
            // and Исполнитель always exists for the lines at the end.
            foreach (string ch in new string[] { "Руководитель", "ГлавБух", "Исполнитель" })
                sost.AppendChild(xml.CreateElement(ch));
            for (int i = seekFormLine("REKW"); i < SolsavanStrings.Length && !isEndForm(SolsavanStrings[i]); i++)
            {
                string key = getFieldComma(SolsavanStrings[i], 0), val = getFieldComma(SolsavanStrings[i], 1);
                for (int k = 0; k < rekvSost.GetLength(0); k++)
                {
                    // A REKW key mapped to a plain name sets an attribute of Составитель, even
                    // when the value is empty. A key mapped to Element/attribute is written only
                    // when non-empty, into the first child of that name or a newly appended one;
                    // for example, BNK_RUK_FIO fills ФИО on Руководитель.
                    if (rekvSost[k, 0] != key) continue;
                    string[] p = rekvSost[k, 1].Split('/');
                    if (p.Length == 1)
                        sost.SetAttribute(p[0], val);
                    else if (val != "")
                    {
                        XmlElement el = sost[p[0]] ?? (XmlElement)sost.AppendChild(xml.CreateElement(p[0]));
                        el.SetAttribute(p[1], val);
                    }
                }
            }
            // ВидОрг is always КО, and ЭлПочта and Факс of Исполнитель are always present and
            // empty.
            sost.SetAttribute("ВидОрг", "КО");
            sost["Исполнитель"].SetAttribute("ЭлПочта", "");
            sost["Исполнитель"].SetAttribute("Факс", "");
        }

        /// <summary>ПротоколКонтроля из формы КОД_PROT</summary>
        public void makeXmlProtocolLine()
        {
            // The protocol form is the report code plus "_PROT"; without that form no
            // ПротоколКонтроля is added.
            string form = getField(SolsavanStrings[0], 1) + "_PROT";
            if (!containsSolsavanForm(form)) return;
            XmlElement prot = xml.CreateElement("ПротоколКонтроля");
            XmlElement last = null;
            int maxSt = 0;
            for (int i = seekFormLine(form); i < SolsavanStrings.Length && !isEndForm(SolsavanStrings[i]); i++)
            {
                string s = getFieldComma(SolsavanStrings[i], 0), code;
                if (s.StartsWith("**")) continue;   // информационные сообщения не переносим
                int st = protStatus(s, out code);
                // A continuation line is appended to the previous message's text with no
                // separator; one that comes before any message is dropped.
                if (st < 0)
                {
                    if (last != null) last.InnerText += s;
                    continue;
                }
                last = xml.CreateElement("Сообщение");
                last.SetAttribute("Код", code);
                last.SetAttribute("Статус", st.ToString());
                last.InnerText = s;
                prot.AppendChild(last);
                maxSt = Math.Max(maxSt, st);
            }
            XmlElement res = xml.CreateElement("Сообщение");
            // A summary message with status 0 closes the protocol: code 000001 if there was any
            // error, 000002 if there were only warnings, 000003 otherwise.
            res.SetAttribute("Код", maxSt == 2 ? "000001" : maxSt == 1 ? "000002" : "000003");
            res.InnerText = maxSt == 2 ? "Были ошибки" : maxSt == 1 ? "Были предупреждения" : "Ошибок нет";
            res.SetAttribute("Статус", "0");
            prot.AppendChild(res);
            xml.DocumentElement.AppendChild(prot);
        }

        /// <summary>Статус строки протокола (2 - ошибка, 1 - предупреждение, 0), -1 - продолжение сообщения</summary>
        int protStatus(string s, out string code)
        {
            string[] w = s.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            code = "";
            // A line whose first word has no colon is a continuation. With a colon, a line
            // starting with E1 is an error with code 100000. Otherwise the first letter of the
            // second word sets the status (E error, W warning, anything else 0), and the rest of
            // that word is the code, so "12:00 W045 text" gives status 1 and code "045". A single
            // word gives status 0 with an empty code.
            if (w.Length == 0 || w[0].IndexOf(':') < 0) return -1;
            if (s.StartsWith("E1")) { code = "100000"; return 2; }
            if (w.Length < 2) return 0;
            code = w[1].Substring(1);
            return w[1][0] == 'E' ? 2 : w[1][0] == 'W' ? 1 : 0;
        }

        /// <summary>Ошибки протокола контроля (по строке) для выходного протокола</summary>
        public void outErrorProtLine(string formCode)
        {
            // Collects only error lines, each followed by CRLF, and replaces ErrorProt.
            StringBuilder sb = new StringBuilder();
            string form = getField(SolsavanStrings[0], 1) + "_PROT", code;
            for (int i = seekFormLine(form); i < SolsavanStrings.Length && !isEndForm(SolsavanStrings[i]); i++)
            {
                string s = getFieldComma(SolsavanStrings[i], 0);
                if (protStatus(s, out code) == 2) sb.Append(s).Append("\r\n");
            }
            ErrorProt = sb.ToString();
        }

        /// <summary>ИнфПК (и УникИдОЭС) из формы SOD_</summary>
        public void makeXmlInfPCLine()
        {
            string sod = formByPrefix("SOD_");
            string l = sod == null ? null : getFirstFormLine(sod);
            if (l == null) return;
            // Field indexes match the line written by make_SOD: 12 identifier, 10 and 9 program
            // date and number, 8 and 7 metadata date and number, 6 program name.
            if (getFieldComma(l, 12) != "") xml.DocumentElement.SetAttribute("УникИдОЭС", getFieldComma(l, 12));
            XmlElement inf = xml.CreateElement("ИнфПК");
            inf.SetAttribute("ДатаВерсииПК", CnvStrDateToDisDate(getFieldComma(l, 10)));
            inf.SetAttribute("НомерВерсииПК", getFieldComma(l, 9));
            inf.SetAttribute("ДатаВерсииМета", CnvStrDateToDisDate(getFieldComma(l, 8)));
            inf.SetAttribute("НомерВерсииМета", getFieldComma(l, 7));
            inf.SetAttribute("ИмяПК", getFieldComma(l, 6));
            xml.DocumentElement.AppendChild(inf);
        }

        /// <summary>Пояснение из poyasn_str и формы FTX</summary>
        public void makePoyasnLine()
        {
            string s = poyasn_str;
            // FTX lines are joined without separators after poyasn_str. An existing Пояснение gets
            // the text after a space; otherwise a new one is added.
            for (int i = seekFormLine("FTX"); i < SolsavanStrings.Length && !isEndForm(SolsavanStrings[i]); i++)
                s += getFieldComma(SolsavanStrings[i], 0);
            if (s == "") return;
            XmlElement p = xml.DocumentElement["Пояснение"];
            if (p != null)
                p.InnerText += " " + s;
            else
                xml.DocumentElement.AppendChild(xml.CreateElement("Пояснение")).InnerText = s;
        }

        /// <summary>НетДанных (и Пояснение для кода 2) по форме FTX4</summary>
        public void makeNoDataXML(string ftx4Form, out bool noData)
        {
            string l = getFirstFormLine(ftx4Form);
            // noData is true when the FTX4 form has a data line. Its field 0 is the code, and for
            // code "2" field 1 also becomes a Пояснение.
            noData = l != null;
            if (!noData) return;
            XmlElement nd = xml.CreateElement("НетДанных");
            nd.SetAttribute("КодНепредставления", getFieldComma(l, 0));
            xml.DocumentElement.AppendChild(nd);
            if (getFieldComma(l, 0) == "2")
                xml.DocumentElement.AppendChild(xml.CreateElement("Пояснение")).InnerText = getFieldComma(l, 1);
        }

        /// <summary>XML в строку с объявлением windows-1251</summary>
        public string SaveXmlToLine()
        {
            StringBuilder sb = new StringBuilder();
            using (XmlTextWriter w = new XmlTextWriter(new StringWriter(sb)))
            {
                // Indented output, written into the string builder.
                w.Formatting = Formatting.Indented;
                xml.WriteTo(w);
            }
            return sb.ToString();
        }

        /// <summary>Удаление пустых xmlns="" у дочерних элементов</summary>
        public string removeXmlnsLine(string s)
        {
            return s.Replace(" xmlns=\"\"", "");
        }

        public void addOutFileName(string name)
        {
            OutFileNames.Add(name);
        }

        public void RemoveIfEmptyXmlAttribute(XmlElement e, string name)
        {
            // Also harmless when the attribute is absent, since GetAttribute then returns "".
            if (e.GetAttribute(name) == "") e.RemoveAttribute(name);
        }

        public void RemoveIfEmptyXmlElement(XmlElement parent, string child)
        {
            XmlElement c = parent[child];
            // Removes only the first child of that name, and only if it has neither attributes nor
            // content.
            if (c != null && !c.HasAttributes && !c.HasChildNodes) parent.RemoveChild(c);
        }

        public void SetOptAttribute(XmlElement e, string name, string value)
        {
            e.SetOptAttribute(name, value);
        }

        public void dropChild(XmlElement e, string name)
        {
            XmlElement c = e[name];
            if (c != null) e.RemoveChild(c);
        }

        public void set_sBnkRegN(string s)
        {
            sBnkRegN = s;
        }
        #endregion

        #region Формирование отчета SOLSAVAN
        public void LoadXmlNew(string s)
        {
            // The input text is kept in xmlstr so a converter can read it again as a stream, as
            // KcCnvKN does.
            xmlstr = s;
            xml = new XmlDocument();
            using (XmlReader r = ReadXml.GetXmlReader(s))
                xml.Load(r);
        }

        /// <summary>Реквизиты отчета из корня, Составитель и ИнфПК</summary>
        public void ReadRepParamsFromXmlLine(string s)
        {
            // nvl returns "" for a missing node, so XML without Составитель or ИнфПК leaves the
            // bank fields empty instead of failing.
            XmlElement root = xml.DocumentElement, sost = root["Составитель"], inf = root["ИнфПК"];
            PrgPubl.CurrentXmlCode = root.LocalName;
            vermeta = root.NamespaceURI;
            // A missing or unreadable ОтчДата gives DateTime.MinValue.
            PrgPubl.CurrentRepDate = dRepDate = xmlDate(nvl(root, "ОтчДата"), DateTime.MinValue);
            dtRepMake = xmlDate(nvl(root, "ДатаВремяФормирования"), DateTime.Now);
            dVersPO = nvl(inf, "ИмяПК") == "SOLSAVAN" ? xmlDate(nvl(inf, "ДатаВерсииМета"), DateTime.MinValue) : new DateTime(2099, 12, 31);
            // ОКУД falls back to КодФормы.
            formokud = nvl(root, "ОКУД") != "" ? nvl(root, "ОКУД") : nvl(root, "КодФормы");
            PrgPubl.CurrentRepType = reptype = nvl(root, "ВидОтчета");
            period = nvl(root, "Периодичность");
            // КодОрг "1234/5" gives registration "1234" and branch "5"; without a slash the branch
            // is "".
            string[] org = nvl(sost, "КодОрг").Split('/');
            sBnkRegN = org[0];
            sBnkFilN = org.Length > 1 ? org[1] : "";
            // The short name serves as both the full and the short name.
            sBnkName = sNameKo = nvl(sost, "СокрНаимен");
            sBnkBic = nvl(sost, "БИК");
            sBnkOKPO = nvl(sost, "ОКПО");
            sBnkSOATO = nvl(sost, "ОКАТО");
        }

        static DateTime xmlDate(string s, DateTime def)
        {
            DateTime d;
            // Parses with the invariant culture; anything TryParse rejects, including "", gives
            // the default.
            return DateTime.TryParse(s, CultureInfo.InvariantCulture, DateTimeStyles.None, out d) ? d : def;
        }

        /// <summary>Форма REKW из Составитель и ИнфПК</summary>
        public void make_REKW()
        {
            XmlElement root = xml.DocumentElement, sost = root["Составитель"], inf = root["ИнфПК"];
            // The first present of four manager element names is used. With no Составитель all of
            // them are null, and their lines get "".
            XmlElement ruk = sost?["Руководитель"] ?? sost?["Уполномоченное_лицо"] ?? sost?["ДолжнЛицоУполнПодпОтчет"] ?? sost?["Рук"];
            XmlElement buh = sost?["ГлавБух"], isp = sost?["Исполнитель"], risk = sost?["РукСлУпрРиск"];
            SolsavanForm f = new SolsavanForm("REKW");
            rep.AddForm(f);
            // Lines appear in the order of the kv calls below.
            Action<string, string> kv = (k, v) => f.addLine(new SolsavanLine(k, v));
            kv("BNK_MNSNUM", nvl(sost, "ОГРН"));
            kv("BNK_REGN", sBnkRegN);
            kv("BNK_FILN", sBnkFilN);
            // BNK_BIK is written only when known; BNK_NAME is the short name in upper case.
            if (sBnkBic != "") kv("BNK_BIK", sBnkBic);
            kv("BNK_NAME", sNameKo.ToUpper());
            kv("BNK_SNAME", sNameKo);
            kv("BNK_ADRJ", nvl(sost, "Адрес"));
            kv("BNK_ADRF", nvl(sost, "Адрес"));
            kv("BNK_OKPO", sBnkOKPO);
            kv("BNK_SOATO", sBnkSOATO);
            kv("BNK_KOD_KP", nvl(sost, "КодТУ"));
            kv("BNK_TYPE", "");
            kv("BNK_STATE", "");
            kv("BNK_RUKDLG", nvl(ruk, "Должность"));
            kv("BNK_RUK_FIO", nvl(ruk, "ФИО"));
            kv("BNK_BUHDLG", nvl(buh, "Должность"));
            kv("BNK_BUH_FIO", nvl(buh, "ФИО"));
            kv("REP_OI_DOLG", nvl(isp, "Должность"));
            kv("REP_OI_FIO", nvl(isp, "ФИО"));
            kv("REP_OI_PHONE", nvl(isp, "Телефон"));
            // The risk manager lines are written only when that element exists.
            if (risk != null)
            {
                kv("BNK_RUKSVK", "");
                kv("BNK_RUKSUR_FIO", nvl(risk, "ФИО"));
                kv("BNK_RUKSUR", nvl(risk, "Должность"));
            }
            // The position in the list plus one: ТУ gives "2", and an unknown kind gives "".
            int vid = Array.IndexOf(new string[] { "КО", "ТУ", "УБР", "СПС" }, nvl(sost, "ВидОрг"));
            kv("BNK_VID_ORG", vid < 0 ? "" : (vid + 1).ToString());
            // Dates go back to dd.MM.yyyy, or "" when shorter than 10 characters.
            kv("EXE_DATE", CnvDisDateToStrDate(nvl(inf, "ДатаВерсииПК")));
            kv("EXE_VERS", nvl(inf, "НомерВерсииПК"));
            kv("BNK_TASK", "ОДНООКНО");
        }

        /// <summary>Форма SOD_xx (сведения об ОЭС)</summary>
        public void make_SOD()
        {
            XmlElement root = xml.DocumentElement, inf = root["ИнфПК"];
            SolsavanForm f = new SolsavanForm("SOD_" + codeSuffix());
            rep.AddForm(f);
            // The field order matches what GetSolsavanStrings (field 2) and makeXmlInfPCLine
            // (fields 6 to 10 and 12) read back.
            f.addLine(new SolsavanLine(nvl(root, "КодФормы"), formokud, vermeta, nvl(root, "ВидОЭС"), reptype, period,
                nvl(inf, "ИмяПК"), nvl(inf, "НомерВерсииМета"), CnvDisDateToStrDate(nvl(inf, "ДатаВерсииМета")),
                nvl(inf, "НомерВерсииПК"), CnvDisDateToStrDate(nvl(inf, "ДатаВерсииПК")), "", nvl(root, "УникИдОЭС"), "N", ""));
        }

        /// <summary>Форма КОД_PROT из ПротоколКонтроля (без итоговых сообщений 000001-000003)</summary>
        public void makeSolsavanProtocolLine(string s)
        {
            XmlElement prot = xml.DocumentElement["ПротоколКонтроля"];
            if (prot == null) return;
            SolsavanForm f = new SolsavanForm(PrgPubl.CurrentSolsavanCode.Trim() + "_PROT");
            rep.AddForm(f);
            foreach (XmlNode m in prot.ChildNodes)
            {
                string kod = nvl(m, "Код");
                // The three summary codes are skipped because makeXmlProtocolLine writes them
                // anew.
                if (m.LocalName != "Сообщение" || kod == "000001" || kod == "000002" || kod == "000003") continue;
                string v = m.InnerText;
                // Text is cut into 254-character lines: 600 characters give 254, 254 and 92. An
                // empty text still gives one empty line.
                for (; v.Length > 254; v = v.Substring(254))
                    f.addLine(new SolsavanLine(v.Substring(0, 254)));
                f.addLine(new SolsavanLine(v));
            }
        }

        /// <summary>Форма FTX из Пояснение</summary>
        public void makeSolsavanPoyasnLine2(string s)
        {
            XmlElement p = xml.DocumentElement["Пояснение"];
            // Skipped when an FTX form has already been added.
            if (p == null || rep.getForm("FTX") != null) return;
            SolsavanForm f = new SolsavanForm("FTX");
            f.addLine(new SolsavanLine(p.InnerText));
            rep.AddForm(f);
        }

        /// <summary>Форма НЕТ ДАННЫХ с полным именем</summary>
        public void makeFtx4(string fullFormName)
        {
            SolsavanForm f = new SolsavanForm(fullFormName);
            rep.AddForm(f);
            // One line per НетДанных anywhere in the document. Codes 0, 1 and 2 map to a third
            // field of 1, 2 and 3, and other codes add nothing. For code 2 the explanation has
            // CRLF replaced by spaces and is cut to 254 characters.
            foreach (XmlNode n in xml.GetElementsByTagName("НетДанных"))
            {
                string kod = nvl(n, "КодНепредставления");
                if (kod == "0") f.addLine(new SolsavanLine("0", "", "1", "1", ""));
                else if (kod == "1") f.addLine(new SolsavanLine("1", "", "2", "1", ""));
                else if (kod == "2")
                {
                    string exp = nvl(xml.DocumentElement["Пояснение"]).Replace("\r\n", " ");
                    f.addLine(new SolsavanLine("2", exp.Length > 254 ? exp.Substring(0, 254) : exp, "3", "1", ""));
                }
            }
        }

        /// <summary>Форма НЕТ ДАННЫХ: имя формы + "_FTX4"</summary>
        public void makeFTX4(string baseName)
        {
            makeFtx4(baseName + "_FTX4");
        }

        /// <summary>Перекодировка 1251 -> 866 (запись через 1251 дает файл в 866)</summary>
        public string win2dos(string s)
        {
            Encoding w = Encoding.GetEncoding(1251);
            // Converts the 1251 bytes to 866 and reads them back as 1251, so writing the result in
            // 1251 puts 866 bytes on disk.
            return w.GetString(Encoding.Convert(w, Encoding.GetEncoding(866), w.GetBytes(s)));
        }

        /// <summary>Обратная перекодировка: текст 866, прочитанный как 1251</summary>
        public static string dos2win(string s)
        {
            // The inverse step: the text's 1251 bytes are read as 866.
            return Encoding.GetEncoding(866).GetString(Encoding.GetEncoding(1251).GetBytes(s));
        }
        #endregion

        #region Значения
        public string nvl(XmlNode n)
        {
            return n == null ? "" : n.InnerText;
        }

        public string nvl(XmlNode n, string attr)
        {
            // Returns "" when the node, its attribute list or the attribute is missing.
            return n?.Attributes?[attr]?.Value ?? "";
        }

        public string nvl(string s)
        {
            return s ?? "";
        }

        public string nvl0(string s)
        {
            // nvl0 and nvl00 turn null or "" into "0" and "0.00".
            return string.IsNullOrEmpty(s) ? "0" : s;
        }

        public string nvl00(string s)
        {
            return string.IsNullOrEmpty(s) ? "0.00" : s;
        }

        public static int str2int(string s)
        {
            int i;
            // Anything unparseable, including overflow, gives 0.
            return int.TryParse(s, out i) ? i : 0;
        }
        #endregion

        #region Даты
        /// <summary>yyyy-MM-dd -> dd.MM.yyyy</summary>
        public static string CnvDisDateToStrDate(string s)
        {
            // Uses fixed positions within the first 10 characters, so a value with a time part
            // converts too; shorter input gives "".
            return s == null || s.Length < 10 ? "" : s.Substring(8, 2) + "." + s.Substring(5, 2) + "." + s.Substring(0, 4);
        }

        /// <summary>dd.MM.yyyy -> yyyy-MM-dd</summary>
        public static string CnvStrDateToDisDate(string s)
        {
            // Requires exactly 10 characters; anything else gives "".
            return s == null || s.Length != 10 ? "" : s.Substring(6, 4) + "-" + s.Substring(3, 2) + "-" + s.Substring(0, 2);
        }

        public static string dd_mm_yyyy_to_yyyy_mm_dd(string s)
        {
            return CnvStrDateToDisDate(s);
        }

        public static string yyyy_mm_dd_to_dd_mm_yyyy(string s)
        {
            return CnvDisDateToStrDate(s);
        }

        /// <summary>yyyy-MM-dd -> yyyyMMdd</summary>
        public static string CnvDelimDateToPlainDate(string s)
        {
            return (s ?? "").Replace("-", "");
        }
        #endregion

        /// <summary>Суффикс служебных форм: KQX -> QX</summary>
        string codeSuffix()
        {
            string c = PrgPubl.CurrentSolsavanCode ?? "";
            // Takes characters 2 and 3 of the code after padding to three: "KQX" gives "QX", "KN"
            // gives "N", "K" gives "".
            return c.PadRight(3).Substring(1, 2).Trim();
        }

        /// <summary>Имя первой формы, начинающейся с prefix</summary>
        string formByPrefix(string prefix)
        {
            foreach (string l in SolsavanStrings)
            {
                // Returns the first matching form in file order, or null when there is none.
                if (l.StartsWith("BEGIN_FORM ") && getField(l, 1).StartsWith(prefix)) return getField(l, 1);
            }
            return null;
        }
    }

    public static class XmlElementExtension
    {
        /// <summary>Атрибут записывается только непустым</summary>
        public static void SetOptAttribute(this XmlElement e, string name, string value)
        {
            // null or "" leaves the element unchanged, including any existing attribute of that
            // name.
            if (!string.IsNullOrEmpty(value)) e.SetAttribute(name, value);
        }
    }
}
