/*
 * Converts a UP1 deal report between a line-based Solsavan text layout and XML, in both
 * directions. ConvertToXmlLine parses one input text and builds an XmlDocument rooted at ФUP1 with
 * fixed header attributes. It then appends either a no-data element or one Сделка per UP1B line,
 * adds the protocol and representative sections, and returns the serialized XML as a single
 * string. makeSolsavanForm works the other way: it reads the document held in the inherited xml
 * field and adds a UP1B form to rep. Both directions share one 22-column layout per deal, in which
 * columns 6 and 7 hold the counterparty identifier chosen by the code in column 4.
 */
using System;
using System.Xml;
using System.Windows.Forms;

namespace CnvSolsavanXml
{
    class KcCnvKBJ1 : KcConverter
    {
        /// <summary>
        /// Form assembled by makeSolsavanUP1; it is created anew on each call and then handed to
        /// rep.
        /// </summary>
        SolsavanForm fm;
        /// <summary>
        /// Line being filled for the current deal; it is replaced for every child element before
        /// being added to fm.
        /// </summary>
        SolsavanLine l;
        public override void ConvertToXmlLine(string[] inl, out string[] outl)
        {
            // An out parameter must be assigned before the method returns, so outl gets a
            // one-element array with an empty string up front; the same array later carries the
            // XML.
            string[] s = new string[1];
            s[0] = "";
            outl = s;
            // Only inl[0] is used, and it is parsed here, before any of the form lookups in
            // makeDataFUP1.
            GetSolsavanStrings(inl[0]);
            xml = new XmlDocument();
            createRoot("ФUP1", "urn:cbr-ru:repUP1:v1.1.4.5");
            // ЭД
            servRekvLine();
            // Сведения о документе
            XmlElement root = xml.DocumentElement;
            // Header attributes are constants; only the creation time varies between runs.
            root.SetAttribute("ВидОЭС", "Отчетность КО");
            root.SetAttribute("КодФормы", "UP1");
            root.SetAttribute("ОКУД", "0409999");
            root.SetAttribute("Периодичность", "нерегулярная");
            root.SetAttribute("ВидОтчета", "Отчет о совершенных сделках");
            root.SetAttribute("ДатаВремяФормирования", getHeaderMakeDateLine());
            // Данные отчета UP1
            makeDataFUP1();
            // Протокол проверки
            makeXmlProtocolLine();
            // информация о представителе КО
            makeXmlInfPCLine();

            // записать XML в строку
            s[0] = SaveXmlToLine();
            // The serialized text goes through removeXmlnsLine before the caller sees it.
            s[0] = removeXmlnsLine(s[0]);
            outl = s;
        }


        /// <summary>
        /// Fills the report body from the parsed lines. It writes either a single НетДанных element
        /// or a ДанныеУП1 block with one Сделка per line of the UP1B form.
        /// </summary>
        private void makeDataFUP1()
        {
            // s names the 20 non-identifier columns in array order. s1 names the five counterparty
            // identifier attributes, where code 1 maps to s1[0] and code 5 maps to s1[4].
            string[] s = new string[] { "НомерСделки", "НаименованиеНИ", "ВидСделки", "СделкаИное", "УслИдентКод", "НаименованиеКА", "СтоимостьБал", "СтоимостьОцен", "ЦенаСделки", "СрокИспол", "Ставка", "ПериодичВыплат", "ВыплатыИное", "ВидЗалога", "БалСтоим", "ОтчДатаПлан", "НомСделкиПлан", "ПризПролонг", "ОтчДатаПролонг", "НомСделкиПролонг" };
            string[] s1 = new string[] { "ОГРН_КА", "РНКО_КА", "НР_КА", "СВИФТ_КА", "ИНН_КА" };
            string note;
            XmlElement el;

            // When a FUP1B_FTX4 form is present, the report has no deals, and only the
            // non-submission code is written.
            if (getFirstFormLine("FUP1B_FTX4") != null)
            {
                note = "";
                // note is overwritten on every line, so the last line before END_FORM wins; if
                // END_FORM comes first, the attribute is written empty.
                for (int i = seekFormLine("FUP1B_FTX4"); getField(SolsavanStrings[i], 0) != "END_FORM"; i++)
                {
                    note = getFieldComma(SolsavanStrings[i], 0);
                }
                XmlElement root = xml.DocumentElement;
                el = xml.CreateElement("НетДанных");
                el.SetAttribute("КодНепредставления", note);
                root.AppendChild(el);
                return;
            }
            XmlElement root1 = xml.DocumentElement;
            XmlElement DanUP1 = xml.CreateElement("ДанныеUP1");
            root1.AppendChild(DanUP1);
            // The data block always gets the fixed id "1".
            DanUP1.SetAttribute("Ид", "1");
            XmlElement DataUP1 = xml.CreateElement("СведенияОСделках");
            DanUP1.AppendChild(DataUP1);
            // Each line up to END_FORM becomes one Сделка. Fields 0–5 map to s[0..5], fields 8–12
            // to s[6..10], and fields 13–21 to s[11..19]; fields 6 and 7 feed the identifier
            // switch.
            for (int i = seekFormLine("UP1B"); getField(SolsavanStrings[i], 0) != "END_FORM"; i++)
            {
                XmlElement el1 = xml.CreateElement("Сделка");
                DataUP1.AppendChild(el1);
                // XmlDocument writes attributes in the order they are set, so this sequence fixes
                // the output order. Columns 0, 2, 4, 13, 1 and 5 are written even when empty; the
                // rest are written only when non-empty.
                el1.SetAttribute(s[0], getFieldComma(SolsavanStrings[i], 0));
                el1.SetAttribute(s[2], getFieldComma(SolsavanStrings[i], 2));
                if (getFieldComma(SolsavanStrings[i], 3) != "")
                    el1.SetAttribute(s[3], getFieldComma(SolsavanStrings[i], 3));
                string sdk = getFieldComma(SolsavanStrings[i], 4);
                el1.SetAttribute(s[4], getFieldComma(SolsavanStrings[i], 4));
                // Only codes "1" to "5" produce an identifier attribute; any other value leaves
                // the deal without one.
                switch (sdk)
                {
                    case "1":
                        el1.SetAttribute(s1[0], getFieldComma(SolsavanStrings[i], 6));
                        break;
                    case "2":
                        el1.SetAttribute(s1[1], getFieldComma(SolsavanStrings[i], 6));
                        break;
                    case "3":
                        el1.SetAttribute(s1[2], getFieldComma(SolsavanStrings[i], 6));
                        break;
                    case "4":
                        // The SWIFT value is fields 6 and 7 joined, e.g. an 8-character code plus
                        // a 3-character branch gives 11 characters; makeSolsavanUP1 splits it back
                        // at position 8.
                        el1.SetAttribute(s1[3], getFieldComma(SolsavanStrings[i], 6) + getFieldComma(SolsavanStrings[i], 7));
                        break;
                    case "5":
                        el1.SetAttribute(s1[4], getFieldComma(SolsavanStrings[i], 6));
                        break;

                }
                el1.SetAttribute(s[11], getFieldComma(SolsavanStrings[i], 13));
                // The free-text payment note is written only when the periodicity code in field 13
                // is "5".
                if (getFieldComma(SolsavanStrings[i], 13) == "5")
                    el1.SetAttribute(s[12], getFieldComma(SolsavanStrings[i], 14));
                el1.SetAttribute(s[1], getFieldComma(SolsavanStrings[i], 1));
                el1.SetAttribute(s[5], getFieldComma(SolsavanStrings[i], 5));
                if (getFieldComma(SolsavanStrings[i], 8) != "")
                    el1.SetAttribute(s[6], getFieldComma(SolsavanStrings[i], 8));
                if (getFieldComma(SolsavanStrings[i], 9) != "")
                    el1.SetAttribute(s[7], getFieldComma(SolsavanStrings[i], 9));
                if (getFieldComma(SolsavanStrings[i], 10) != "")
                    el1.SetAttribute(s[8], getFieldComma(SolsavanStrings[i], 10));
                if (getFieldComma(SolsavanStrings[i], 11) != "")
                {
                    // Reverses dd.mm.yyyy into yyyy-mm-dd by swapping the dot-separated parts, so
                    // the value must have three parts.
                    string[] s2 = getFieldComma(SolsavanStrings[i], 11).Split('.');
                    string nz = s2[2] + "-" + s2[1] + "-" + s2[0];
                    el1.SetAttribute(s[9], nz);
                }
                if (getFieldComma(SolsavanStrings[i], 12) != "")
                    el1.SetAttribute(s[10], getFieldComma(SolsavanStrings[i], 12));
                if (getFieldComma(SolsavanStrings[i], 15) != "")
                    el1.SetAttribute(s[13], getFieldComma(SolsavanStrings[i], 15));
                if (getFieldComma(SolsavanStrings[i], 16) != "")
                    el1.SetAttribute(s[14], getFieldComma(SolsavanStrings[i], 16));
                if (getFieldComma(SolsavanStrings[i], 17) != "")
                    el1.SetAttribute(s[15], dd_mm_yyyy_to_yyyy_mm_dd(getFieldComma(SolsavanStrings[i], 17)));
                if (getFieldComma(SolsavanStrings[i], 18) != "")
                    el1.SetAttribute(s[16], getFieldComma(SolsavanStrings[i], 18));
                if (getFieldComma(SolsavanStrings[i], 19) != "")
                    el1.SetAttribute(s[17], getFieldComma(SolsavanStrings[i], 19));
                if (getFieldComma(SolsavanStrings[i], 20) != "")
                    el1.SetAttribute(s[18], dd_mm_yyyy_to_yyyy_mm_dd(getFieldComma(SolsavanStrings[i], 20)));
                if (getFieldComma(SolsavanStrings[i], 21) != "")
                    el1.SetAttribute(s[19], getFieldComma(SolsavanStrings[i], 21));
            }
        }

        /// <summary>
        /// Entry point for the XML-to-form direction; all the work is in makeSolsavanUP1.
        /// </summary>
        public override void makeSolsavanForm()
        {
            makeSolsavanUP1();
        }

        private void makeSolsavanUP1()
        {
            XmlNodeList ed = xml.GetElementsByTagName("ФUP1");
            // Sets the same OKUD code that ConvertToXmlLine writes into the header.
            formokud = "0409999";
            fm = new SolsavanForm("UP1B");
            // In the no-data case, an empty UP1B form is added and makeFTX4 builds the FUP1B text
            // form instead of deal lines.
            if (xml.GetElementsByTagName("НетДанных").Count > 0)
            {
                fm = new SolsavanForm("UP1B");
                rep.AddForm(fm);
                makeFTX4("FUP1B");
                return;
            }
            // Expects the ДанныеUP1/СведенияОСделках path to exist; each child node becomes one
            // line.
            XmlNode el = xml.DocumentElement["ДанныеUP1"]["СведенияОСделках"];
            string s;
            for (int i = 0; i < el.ChildNodes.Count; i++)
            {
                XmlNode ip = el.ChildNodes[i];
                l = new SolsavanLine();
                // The identifier code is read first because it decides which attribute fills
                // columns 6 and 7.
                s = nvl(ip, "УслИдентКод");
                l.Add(nvl(ip, "НомерСделки"));
                l.Add(nvl(ip, "НаименованиеНИ"));
                l.Add(nvl(ip, "ВидСделки"));
                l.Add(nvl(ip, "СделкаИное"));
                l.Add(nvl(ip, "УслИдентКод"));
                l.Add(nvl(ip, "НаименованиеКА"));
                // Every branch adds exactly two columns, so all later values keep the same
                // positions as in makeDataFUP1.
                switch (s)
                {
                    case "1":
                        l.Add(nvl(ip, "ОГРН_КА"));
                        l.Add("");
                        break;
                    case "2":
                        l.Add(nvl(ip, "РНКО_КА"));
                        l.Add("");
                        break;
                    case "3":
                        l.Add(nvl(ip, "НР_КА"));
                        l.Add("");
                        break;
                    case "4":
                        string swift = nvl(ip, "СВИФТ_КА");
                        // Splits SWIFT at position 8. An 11-character value gives its first 8 and
                        // last 3 characters; 8 or fewer characters give the whole value and an
                        // empty column; characters beyond the eleventh are dropped.
                        l.Add(swift.Length > 8 ? swift.Substring(0, 8) : swift);
                        l.Add(swift.Length > 8 ? swift.Substring(8, Math.Min(3, swift.Length - 8)) : "");
                        break;
                    case "5":
                        l.Add(nvl(ip, "ИНН_КА"));
                        l.Add("");
                        break;
                    default:
                        l.Add("");
                        l.Add("");
                        break;
                }
                l.Add(nvl(ip, "СтоимостьБал"));
                l.Add(nvl(ip, "СтоимостьОцен"));
                l.Add(nvl(ip, "ЦенаСделки"));
                // Dates are converted back with CnvDisDateToStrDate, mirroring the reformatting
                // done when the XML was built.
                l.Add(KcConverter.CnvDisDateToStrDate(nvl(ip, "СрокИспол")));
                l.Add(nvl(ip, "Ставка"));
                // Read through the attribute indexer instead of nvl; the indexer returns null for
                // a missing attribute, so ПериодичВыплат must be present.
                l.Add(ip.Attributes["ПериодичВыплат"].Value);
                l.Add(nvl(ip, "ВыплатыИное"));
                l.Add(nvl(ip, "ВидЗалога"));
                l.Add(nvl(ip, "БалСтоим"));
                l.Add(KcConverter.CnvDisDateToStrDate(nvl(ip, "ОтчДатаПлан")));
                l.Add(nvl(ip, "НомСделкиПлан"));
                l.Add(nvl(ip, "ПризПролонг"));
                l.Add(KcConverter.CnvDisDateToStrDate(nvl(ip, "ОтчДатаПролонг")));
                l.Add(nvl(ip, "НомСделкиПролонг"));
                fm.addLine(l);
            }
            // The form is registered with rep only after every deal line has been added.
            rep.AddForm(fm);
        }
    }
}
