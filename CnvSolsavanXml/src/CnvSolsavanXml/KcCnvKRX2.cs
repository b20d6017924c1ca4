/*
 * Converts form 0409410 between a Solsavan text report and its XML form, in both directions.
 * ConvertToXmlLine splits the input text into SolsavanStrings and builds the root element with its
 * fixed attributes. It takes the report kind from the SOD_RX block, lets makeDataF410 turn the
 * KRX_OKOPF and F410_R1–R5 blocks into a Данные410 element, then adds the protocol and InfPC parts
 * and serializes the document. makeSolsavanForm goes the other way: it reads the loaded xml and
 * adds to rep either a F410_FTX4 no-data form or the five section forms plus KRX_OKOPF, and then
 * always PERIOD_RX. The field positions written by r1–r5 match the positions read by makeDataF410,
 * so the two directions stay symmetric.
 */
using System.Xml;
using System.Windows.Forms;
using System.Xml.Schema;

namespace CnvSolsavanXml
{
    /// <summary>
    /// Converter for form 0409410. It relies on the base class for the parsed SolsavanStrings, the
    /// xml document, the rep report and the block search helpers.
    /// </summary>
    class KcCnvKRX2 : KcConverter
    {
        /// <summary>
        /// Scratch form shared by the XML-to-Solsavan builders. Each builder assigns a new
        /// SolsavanForm before filling it, so nothing carries over between calls.
        /// </summary>
        SolsavanForm fm;
        /// <summary>
        /// Scratch line shared by r1, r3, r4, r5, MakeData, MakeNoData and makeSolsavan410. r2
        /// declares its own local l instead.
        /// </summary>
        SolsavanLine l;

        /// <summary>
        /// Only inl[0] is read. The result is always a single-element array holding the serialized
        /// XML with namespace declarations stripped.
        /// </summary>
        public override void ConvertToXmlLine(string[] inl, out string[] outl)
        {
            string[] outll = new string[] { "" };
            outll[0] = "";
            // The out parameter gets the array here and again at the end. Both times it is the
            // same array, whose only element is filled after serialization.
            outl = outll;
            GetSolsavanStrings(inl[0]);

            xml = new XmlDocument();
            // The root name and namespace set here are what makeSolsavan410 later finds with
            // GetElementsByTagName("Ф0409410").
            createRoot("Ф0409410", "urn:cbr-ru:rep0409410:v3.0.4.5");

            //Добавление реквизитов сервиса
            servRekvLine();

            XmlElement xel = xml.DocumentElement;
            xel.SetAttribute("ВидОЭС", "Отчетность КО");
            xel.SetAttribute("КодФормы", "0409410");
            xel.SetAttribute("ОКУД", "0409410");
            xel.SetAttribute("Периодичность", "квартальная");

            string sPeriod = "";

            string sr = string.Empty;

            // Every line of the SOD_RX block overwrites sPeriod, so the report kind comes from
            // field 4 of the last line before the end-of-form marker. It stays empty if the block
            // has no lines.
            for (int i = seekFormLine("SOD_RX"); i < SolsavanStrings.Length; i++)
            {
                sr = get_s( i );
                if (isEndForm(sr))
                    break;
                sPeriod = getFieldComma(sr, 4);
            }

            xel.SetAttribute("ВидОтчета", sPeriod);
            xel.SetAttribute("ДатаВремяФормирования", getHeaderMakeDateLine());

            // The ГлавБух child is removed from Составитель when present. This runs after
            // servRekvLine, which is where the Составитель element must already exist.
            XmlNode xsostav = xel["Составитель"];
            XmlNode xplace = xsostav["ГлавБух"];
            if (xplace != null)
                xsostav.RemoveChild(xplace);

            // The data element is built before the protocol and InfPC parts, so it comes before
            // them among the root's children.
            makeDataF410();
            
            makeXmlProtocolLine();

            makeXmlInfPCLine();

            outll[0] = SaveXmlToLine();
            outll[0] = removeXmlnsLine(outll[0]);
            outl = outll;
        }

        /// <summary>
        /// Builds Данные410 only when makeNoDataXML reports that the F410_FTX4 block does not mark
        /// the report as having no data. Each section element is created detached and attached only
        /// if it got at least one row. This keeps the order Раздел1 to Раздел5 and omits empty
        /// sections.
        /// </summary>
        private void makeDataF410()
        {
            bool isNoData;
            // isNoData decides between the no-data representation made by the base class and the
            // full data element below.
            makeNoDataXML("F410_FTX4", out isNoData);
            if (!isNoData)
            {
                XmlElement xroot = xml.DocumentElement;
                XmlElement xd410 = xml.CreateElement("Данные410");
                // Ид is always "1"; only one Данные410 element is ever produced.
                xd410.SetAttribute("Ид", "1");
                string sOKOPF = "";
                string sSvift = "";
                string sr = string.Empty;
                // The KRX_OKOPF block tells its lines apart only by field 0. A line with a
                // non-empty field 0 carries ОКОПФ in that field, and a line with an empty field 0
                // carries СВИФТ in field 1. Later lines overwrite earlier ones. MakeData writes
                // exactly this two-line shape.
                for (int i = seekFormLine("KRX_OKOPF"); i < SolsavanStrings.Length; i++)
                {
                    sr = get_s( i );
                    if (isEndForm(sr))
                        break;
                    if (getFieldComma(sr, 0) != "")
                    {
                        sOKOPF = getFieldComma(sr, 0);
                    }
                    else if (getFieldComma(sr, 0) == "")
                    {
                        sSvift = getFieldComma(sr, 1);
                    }
                }
                xd410.SetAttribute("ОКОПФ", sOKOPF);
                xd410.SetAttribute("СВИФТ", sSvift);
                // Данные410 is attached to the root now; the sections are appended to it by
                // reference further down.
                xroot.AppendChild(xd410);

                XmlElement xr1 = xml.CreateElement("Раздел1");
                for (int i = seekFormLine("F410_R1"); i < SolsavanStrings.Length; i++)
                {
                    sr = get_s( i );
                    if (isEndForm(sr))
                        break;

                    // Lines whose field 0 is "ST" are group header lines written by r1 (code, then
                    // empty fields), so they are skipped. Every other line becomes a row.
                    if (getFieldComma(SolsavanStrings[i], 0) != "ST")
                    {
                        XmlElement xelstr = xml.CreateElement("строка");
                        xr1.AppendChild(xelstr);

                        // Field positions used for sections 1–3: 1 = asset code, 2 = claim code, 3
                        // = sector, 4 = country, 5 = currency, 6 = term, 7 = amount.
                        xelstr.SetAttribute("КодАктива", getFieldComma(SolsavanStrings[i], 1));
                        xelstr.SetOptAttribute("КодСектора", getFieldComma(SolsavanStrings[i], 3));  //Необязательный
                        xelstr.SetOptAttribute("КодСтраны", getFieldComma(SolsavanStrings[i], 4));   //Необязательный
                        xelstr.SetOptAttribute("Валюта", getFieldComma(SolsavanStrings[i], 5));      //Необязательный
                        xelstr.SetOptAttribute("КодСрочн", getFieldComma(SolsavanStrings[i], 6));      //Необязательный
                        xelstr.SetAttribute("сумма", getFieldComma(SolsavanStrings[i], 7));
                    }
                }

                XmlElement xr2 = xml.CreateElement("Раздел2");
                for (int i = seekFormLine("F410_R2"); i < SolsavanStrings.Length; i++)
                {
                    sr = get_s( i );
                    if (isEndForm(sr))
                        break;

                    // Section 2 uses the same "ST" header convention as section 1. Only asset
                    // code, sector, currency and amount are read, which matches the empty country
                    // and term positions that r2 writes.
                    if (getFieldComma(SolsavanStrings[i], 0) != "ST")
                    {
                        XmlElement xelstr = xml.CreateElement("строка");
                        xr2.AppendChild(xelstr);

                        xelstr.SetAttribute("КодАктива", getFieldComma(SolsavanStrings[i], 1));
                        xelstr.SetOptAttribute("КодСектора", getFieldComma(SolsavanStrings[i], 3));  //Необязательный
                        xelstr.SetOptAttribute("Валюта", getFieldComma(SolsavanStrings[i], 5)   );   //Необязательный
                        xelstr.SetAttribute("сумма", getFieldComma(SolsavanStrings[i], 7));
                    }
                }

                XmlElement xr3 = xml.CreateElement("Раздел3");
                for (int i = seekFormLine("F410_R3"); i < SolsavanStrings.Length; i++)
                {
                    sr = get_s( i );
                    if (isEndForm(sr))
                        break;

                    // Section 3 has no header lines. A line becomes a row only when its claim code
                    // in field 2 is non-empty.
                    if (getFieldComma(SolsavanStrings[i], 2) != "")
                    {
                        XmlElement xelstr = xml.CreateElement("строка");
                        xr3.AppendChild(xelstr);

                        xelstr.SetAttribute("КодТреб", getFieldComma(SolsavanStrings[i], 2));
                        xelstr.SetOptAttribute("КодСектора", getFieldComma(SolsavanStrings[i], 3));  //Необязательный
                        xelstr.SetOptAttribute("КодСтраны", getFieldComma(SolsavanStrings[i], 4));   //Необязательный
                        xelstr.SetOptAttribute("Валюта", getFieldComma(SolsavanStrings[i], 5));      //Необязательный
                        xelstr.SetOptAttribute("КодСрочн", getFieldComma(SolsavanStrings[i], 6));      //Необязательный
                        xelstr.SetAttribute("сумма", getFieldComma(SolsavanStrings[i], 7));
                    }
                }

                XmlElement xr4 = xml.CreateElement("Раздел4");
                for (int i = seekFormLine("F410_R4"); i < SolsavanStrings.Length; i++)
                {
                    sr = get_s( i );
                    if (isEndForm(sr))
                        break;

                    string kod = getFieldComma(SolsavanStrings[i], 0);
                    // "ST" lines are skipped in section 4. Every other line gives only term (field
                    // 6) and amount (field 7).
                    if (kod == "ST")
                    {
                        string blk = getFieldComma(SolsavanStrings[i], 1);
                    }
                    else
                    {
                        XmlElement xelstr = xml.CreateElement("строка");
                        xr4.AppendChild(xelstr);
                        xelstr.SetAttribute("КодСрочн", getFieldComma(SolsavanStrings[i], 6));
                        xelstr.SetAttribute("сумма", getFieldComma(SolsavanStrings[i], 7));
                    }
                }

                XmlElement xr5 = xml.CreateElement("Раздел5");
                // Section 5 has no filter: every line before the end marker becomes an Инвестор
                // with sector (field 3) and country (field 4).
                for (int i = seekFormLine("F410_R5"); i < SolsavanStrings.Length; i++)
                {
                    sr = get_s( i );
                    if (isEndForm(sr))
                        break;

                    XmlElement xelstr = xml.CreateElement("Инвестор");
                    xr5.AppendChild(xelstr);
                    xelstr.SetAttribute("КодСектора", getFieldComma(SolsavanStrings[i], 3));
                    xelstr.SetAttribute("КодСтраны", getFieldComma(SolsavanStrings[i], 4));
                }

                // Sections are attached in fixed order and only when they got rows, so a block
                // with no usable lines leaves no empty section element.
                if (xr1.HasChildNodes)
                    xd410.AppendChild(xr1);
                if (xr2.HasChildNodes)
                    xd410.AppendChild(xr2);
                if (xr3.HasChildNodes)
                    xd410.AppendChild(xr3);
                if (xr4.HasChildNodes)
                    xd410.AppendChild(xr4);
                if (xr5.HasChildNodes)
                    xd410.AppendChild(xr5);
            }
        }

        /// <summary>
        /// Entry point for the XML-to-Solsavan direction. It expects xml to be already loaded with
        /// a Ф0409410 root.
        /// </summary>
        public override void makeSolsavanForm()
        {
            makeSolsavan410();
        }

        /// <summary>
        /// Reads the periodicity and report kind from the first Ф0409410 element before any forms
        /// are built. The presence of any НетДанных element anywhere in the document selects the
        /// no-data path. PERIOD_RX is added last, after the data or no-data forms.
        /// </summary>
        private void makeSolsavan410()
        {

            XmlNodeList ndf = xml.GetElementsByTagName("Ф0409410");
            string sPeriodv = ndf.Item(0).Attributes["Периодичность"].Value;
            string sPeriodo = ndf.Item(0).Attributes["ВидОтчета"].Value;

            ndf = xml.GetElementsByTagName("НетДанных");
            if (ndf.Count > 0)
            {
                MakeNoData(ndf);
            }
            else
            {
                MakeData();
            }

            fm = new SolsavanForm("PERIOD_RX");
            l = new SolsavanLine();
            // Only the two listed report kinds get a numeric code in front. For any other value no
            // code is added, so the line starts with the report kind itself and has three fields
            // instead of four.
            switch (sPeriodo)
            {
                case "Основной отчет":
                    l.Add("1");
                    break;
                case "Исправленный отчет КО":
                    l.Add("2");
                    break;
            }
            l.Add(sPeriodo);
            l.Add(sPeriodv);
            l.Add("");
            fm.addLine(l);
            rep.AddForm(fm);
        }

        /// <summary>
        /// Fixed order of asset and liability codes used by r1 and r2. Rows come out grouped by
        /// these codes in this order, whatever their order in the XML. A row whose КодАктива is not
        /// listed is never written.
        /// </summary>
        string[] rap1 = new string[] { "А1","А2","А3","А4","А5","А6","А7","А8","А9","А10","А11","А12","А13","А14","А15","А15.1","А15.2","А15.3","А15.4","А15.5","А16","А17","А18","А19",
                                       "П1","П2","П3","П4","П5","П6","П7","П8","П9","П10","П11","П12","П13","П14","П14.1","П14.2","П14.3","П14.4","П14.5","П15","П16","П17","П18"};

        /// <summary>
        /// The five section forms are added to rep before KRX_OKOPF, each through its own r method.
        /// The ОКОПФ and СВИФТ values are read up front from Данные410.
        /// </summary>
        private void MakeData()
        {
            XmlNode nf = xml.DocumentElement["Данные410"];
            string SOKOPF = nvl(nf, "ОКОПФ");
            string SSVIFT = nvl(nf, "СВИФТ");
            r1(nf);
            r2(nf);
            r3(nf);
            r4(nf);
            r5(nf);

            // Two lines are written: (ОКОПФ, "") and ("", СВИФТ). The reading side in makeDataF410
            // tells them apart by whether field 0 is empty.
            fm = new SolsavanForm("KRX_OKOPF");
            l = new SolsavanLine();
            l.Add(SOKOPF);
            l.Add("");
            fm.addLine(l);

            l = new SolsavanLine();
            l.Add("");
            l.Add(SSVIFT);
            fm.addLine(l);

            rep.AddForm(fm);
        }

        /// <summary>
        /// Walks rap1 and, for each code, scans every row of Раздел1. The first match emits an "ST"
        /// header line followed by a data line, and later matches emit data lines only. k runs
        /// across all codes, so numbering is continuous. Example: XML rows А2, А1, А2 give ST А1,
        /// 1.1 (А1), ST А2, 1.2 (first А2), 1.3 (second А2). The form is added to rep even when
        /// Раздел1 is absent.
        /// </summary>
        private void r1(XmlNode dat)
        {


            XmlNode nf = dat["Раздел1"];
            fm = new SolsavanForm("F410_R1");

            int k = 1;
            string kstr = "1.";
            string rns = "";

            if (nf != null)
            foreach (string s in rap1)
            {
                // l2 is reset for each code, so it only tracks whether a header has already been
                // written for the current code.
                int l2 = 1;
                foreach (XmlNode n in nf.ChildNodes)
                {
                    l = new SolsavanLine();
                    string ns = nvl(n, "КодАктива");
                    if (ns == s && l2 == 1)
                    {
                        // Header line layout: "ST", the code, six empty fields, then "1","1","".
                        // makeDataF410 skips such lines by their "ST" field 0.
                        l.Add("ST");
                        l.Add(ns);
                        l.Add("");
                        l.Add("");
                        l.Add("");
                        l.Add("");
                        l.Add("");
                        l.Add("");
                        l.Add("1");
                        l.Add("1");
                        l.Add("");
                        fm.addLine(l);

                        l = new SolsavanLine();
                        rns = kstr + k.ToString();
                        // Data line layout follows the positions read back by makeDataF410:
                        // number, asset code, empty claim code, sector, country, currency, term,
                        // amount, then the flags "1","0","1".
                        l.Add(rns);
                        l.Add(ns);
                        l.Add("");
                        l.Add(nvl(n, "КодСектора"));
                        l.Add(nvl(n, "КодСтраны"));
                        l.Add(nvl(n, "Валюта"));
                        l.Add(nvl(n, "КодСрочн"));
                        l.Add(nvl(n, "сумма"));
                        l.Add("1");
                        l.Add("0");
                        l.Add("1");
                        fm.addLine(l);
                        ++k;
                        ++l2;
                    }
                    else if (ns == s && l2 > 1)
                    {
                        rns = kstr + k.ToString();
                        l.Add(rns);
                        l.Add(ns);
                        l.Add("");
                        l.Add(nvl(n, "КодСектора"));
                        l.Add(nvl(n, "КодСтраны"));
                        l.Add(nvl(n, "Валюта"));
                        l.Add(nvl(n, "КодСрочн"));
                        l.Add(nvl(n, "сумма"));
                        l.Add("1");
                        l.Add("0");
                        l.Add("1");
                        fm.addLine(l);
                        ++k;
                    }
                }
            }
            rep.AddForm(fm);
        }

        /// <summary>
        /// Same grouping and numbering as r1, with the prefix "2.". Country and term are written as
        /// empty, since section 2 carries neither.
        /// </summary>
        private void r2(XmlNode dat)
        {
            XmlNode nf = dat["Раздел2"];
            fm = new SolsavanForm("F410_R2");

            int k = 1;
            string kstr = "2.";
            string rns = "";
            if (nf != null)
            foreach (string s in rap1)
            {
                int l2 = 1;

                foreach (XmlNode n in nf.ChildNodes)
                {
                    SolsavanLine l = new SolsavanLine();
                    string ns = nvl(n, "КодАктива");
                    if (ns == s && l2 == 1)
                    {
                        l.Add("ST");
                        l.Add(ns);
                        l.Add("");
                        l.Add("");
                        l.Add("");
                        l.Add("");
                        l.Add("");
                        l.Add("");
                        l.Add("1");
                        l.Add("1");
                        l.Add("");
                        fm.addLine(l);
                        // The header line object is cleared and refilled as the data line, instead
                        // of a new SolsavanLine being created as in r1.
                        l.Clear();
                        rns = kstr + k.ToString();
                        l.Add(rns);
                        l.Add(ns);
                        l.Add("");
                        l.Add(nvl(n, "КодСектора"));
                        l.Add("");
                        l.Add(nvl(n, "Валюта"));
                        l.Add("");
                        l.Add(nvl(n, "сумма"));
                        l.Add("1");
                        l.Add("0");
                        l.Add("1");
                        fm.addLine(l);
                        ++k;
                        ++l2;
                    }
                    else if (ns == s && l2 > 1)
                    {
                        rns = kstr + k.ToString();
                        l.Add(rns);
                        l.Add(ns);
                        l.Add("");
                        l.Add(nvl(n, "КодСектора"));
                        l.Add("");
                        l.Add(nvl(n, "Валюта"));
                        l.Add("");
                        l.Add(nvl(n, "сумма"));
                        l.Add("1");
                        l.Add("0");
                        l.Add("1");
                        fm.addLine(l);
                        ++k;
                    }
                }
            }
            rep.AddForm(fm);
        }

        /// <summary>
        /// Rows are written in XML order with numbers 3.1, 3.2 and so on, without "ST" headers. The
        /// claim code goes in field 2, where makeDataF410 looks for it.
        /// </summary>
        private void r3(XmlNode dat)
        {

            XmlNode nf = dat["Раздел3"];
            XmlNodeList ndf = xml.GetElementsByTagName("Раздел3");

            fm = new SolsavanForm("F410_R3");

            string kstr = "3.";
            string rns = "";
            int k = 1;
            // The check uses a document-wide search for Раздел3, while the rows are taken from the
            // Раздел3 child of dat.
            if (ndf.Count > 0)
            {
                foreach (XmlNode n in nf.ChildNodes)
                {
                    l = new SolsavanLine();
                    rns = kstr + k.ToString();
                    l.Add(rns);
                    l.Add("");
                    l.Add(nvl(n, "КодТреб"));
                    l.Add(nvl(n, "КодСектора"));
                    l.Add(nvl(n, "КодСтраны"));
                    l.Add(nvl(n, "Валюта"));
                    l.Add(nvl(n, "КодСрочн"));
                    l.Add(nvl(n, "сумма"));
                    l.Add("1");
                    l.Add("1");
                    l.Add("");
                    fm.addLine(l);
                    ++k;
                }
            }
            rep.AddForm(fm);
        }

        /// <summary>
        /// Rows are written in XML order as 4.1, 4.2 and so on. Only term (field 6) and amount
        /// (field 7) are filled, matching what makeDataF410 reads for section 4.
        /// </summary>
        private void r4(XmlNode dat)
        {

            XmlNode nf = dat["Раздел4"];
            XmlNodeList ndf = xml.GetElementsByTagName("Раздел4");
            fm = new SolsavanForm("F410_R4");

            string kstr = "4.";
            string rns = "";
            int k = 1;
            if (ndf.Count > 0)
            {
                foreach (XmlNode n in nf.ChildNodes)
                {
                    l = new SolsavanLine();
                    rns = kstr + k.ToString();
                    l.Add(rns);
                    l.Add("");
                    l.Add("");
                    l.Add("");
                    l.Add("");
                    l.Add("");
                    l.Add(nvl(n, "КодСрочн"));
                    l.Add(nvl(n, "сумма"));
                    l.Add("1");
                    l.Add("1");
                    l.Add("");
                    fm.addLine(l);
                    ++k;
                }
            }
            rep.AddForm(fm);
        }

        /// <summary>
        /// Each Инвестор becomes a line numbered 5.1, 5.2 and so on, carrying only sector (field 3)
        /// and country (field 4). The form is added even when Раздел5 is absent.
        /// </summary>
        private void r5(XmlNode dat)
        {

            XmlNode nf = dat["Раздел5"];
            XmlNodeList ndf = xml.GetElementsByTagName("Раздел5");
            fm = new SolsavanForm("F410_R5");

            string kstr = "5.";
            string rns = "";
            int k = 1;
            if (ndf.Count > 0)
            {
                foreach (XmlNode n in nf.ChildNodes)
                {
                    l = new SolsavanLine();
                    rns = kstr + k.ToString();
                    l.Add(rns);
                    l.Add("");
                    l.Add("");
                    l.Add(nvl(n, "КодСектора"));
                    l.Add(nvl(n, "КодСтраны"));
                    l.Add("");
                    l.Add("");
                    l.Add("");
                    l.Add("1");
                    l.Add("1");
                    l.Add("");
                    fm.addLine(l);
                    ++k;
                }
            }
            rep.AddForm(fm);
        }

        /// <summary>
        /// Only the first НетДанных element's КодНепредставления is used. Codes "0", "1" and "2"
        /// give a five-field line (code, text, "1","1",""), and only "2" carries an explanatory
        /// text. Any other code leaves the line empty, but it is still added to the form.
        /// </summary>
        private void MakeNoData(XmlNodeList ndl)
        {
            fm = new SolsavanForm("F410_FTX4");
            string s = ndl.Item(0).Attributes["КодНепредставления"].Value;
            l = new SolsavanLine();
            switch (s)
            {
                case "0":
                    l.Add("0");
                    l.Add("");
                    l.Add("1");
                    l.Add("1");
                    l.Add("");
                    break;
                case "1":
                    l.Add("1");
                    l.Add("");
                    l.Add("1");
                    l.Add("1");
                    l.Add("");
                    break;
                case "2":
                    l.Add("2");
                    l.Add("Пояснения в пояснительной записке");
                    l.Add("1");
                    l.Add("1");
                    l.Add("");
                    break;
            }
            fm.addLine(l);
            rep.AddForm(fm);
        }

        /// <summary>
        /// Returns the line at index i, or an empty string when the access throws, for example for
        /// an index outside the array.
        /// </summary>
        private string get_s( int i )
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

    }
}
