using System;
using System.Collections.Generic;
using System.Xml;
using System.Windows.Forms;

namespace CnvSolsavanXml
{
    class KcCnvKME2 : KcConverter
    {
        /// <summary>
        /// Set by each ConvertToXmlLine call; the make* helpers need both root and dat to point
        /// into the current `xml`.
        /// </summary>
        XmlElement root;
        XmlElement dat;

        public KcCnvKME2()
        {
        }

        /// <summary>
        /// Ignores its argument and returns the same code for every input.
        /// </summary>
        public override  string GetSolsavanCode(string sXml)
        {
            return "KME";
        }

        public override void ConvertToXmlLine(string[] inl, out string[] outl)
        {
            #region В начало процедуры

            string[] tmpOut;
            // An out parameter must be assigned before the method can return, so outl points at
            // the one-element result array from the start; the XML text goes into element 0 at the
            // end.
            outl = tmpOut = new string[1];

            tmpOut[0] = "";
            outl = tmpOut;

            // Преобразовать входной массив строк в массив строк формата Solsavan
            GetSolsavanStrings(inl[0]);
            #endregion
            #region Создаем структуру XML
            xml = new System.Xml.XmlDocument();

            createRoot("Ф0409024", "urn:cbr-ru:rep0409024:v1.0.4.5");
            servRekvLine();

            root = xml.DocumentElement;
            //
            root.SetAttribute("ВидОЭС", "Отчетность КО");
            root.SetAttribute("КодФормы", "0409024");
            root.SetAttribute("Периодичность", "нерегулярная");

            root.SetAttribute("ВидОтчета", "КО");
            root.SetAttribute("ОКУД", "0409024");

            // Requires a ГлавБух element inside Составитель; only the first such element in the
            // document is removed.
            root["Составитель"].RemoveChild(root.GetElementsByTagName("ГлавБух")[0]);

            // dat is attached before it is filled, so makeDataCause's element becomes child 0 and
            // the organisations follow it; add_F024P reads child 0 and add_F024B starts at child 1
            // on that basis.
            dat = xml.CreateElement("Данные024");
            root.AppendChild(dat);

            makeDataCause();
            makeData024();
            makePoyasnLine();
            makeXmlProtocolLine();
            makeXmlInfPCLine();
            #endregion
            #region В конец процедуры

            // Сохранить XML-файл в память как массив строк
            tmpOut[0] = SaveXmlToLine();

            // Удалить лишние пространства имен
            tmpOut[0] = removeXmlnsLine(tmpOut[0]);

            outl = tmpOut;
            #endregion
        }

        /// <summary>
        /// Walks the F024B lines, and the first character of field 12 picks the line type. An А
        /// line opens a new organisation. A Б line adds another SRO record. A 1 or 2 line adds a
        /// contract to the group for its report type (field 11). A Д line adds a service period to
        /// the group of the latest А/1/2 line. Pending SRO records and groups are flushed into the
        /// current organisation when the next А line or the end of the form arrives.
        /// </summary>
        private void makeData024()
        {
            //Создаем первый элемент данных для хранения
            XmlElement audOrg = xml.CreateElement("СведАудОрг");
            List<XmlElement> infSROList = new List<XmlElement>();
            
            // One group per report type; a second line with the same field 11 adds a Договор to
            // the existing group instead of creating a new one.
            Dictionary<string, ContractsChecksMess> contractsChecksMessList = new Dictionary<string, ContractsChecksMess>();

            //Переменные для запоминания вида отчетности и мессаги 
            string lastCode = "";

            string inLine = null;
            for (int i = seekFormLine("F024B"); i < SolsavanStrings.Length; ++i)
            {
                try
                {
                    inLine = SolsavanStrings[i];
                }
                catch
                {
                    inLine = "";
                }

                //Выход если конец формы
                if (isEndForm(inLine))
                {
                    foreach (XmlElement elm in infSROList)
                    {
                        audOrg.AppendChild(elm);
                    }
                    foreach (var it in contractsChecksMessList)
                    {
                        audOrg.AppendChild(it.Value.ContractsChecks);
                    }
                    break;
                }

                // Substring(0,1) throws ArgumentOutOfRangeException when field 12 is empty, so
                // every line in the block must carry a type; since only one character is compared,
                // at most one of the four branches matches a line.
                if(getFieldComma(inLine, 12).Substring(0,1) == "А")
                {
                    foreach (XmlElement elm in infSROList)
                    {
                        audOrg.AppendChild(elm);
                    }
                    foreach (var it in contractsChecksMessList)
                    {
                        audOrg.AppendChild(it.Value.ContractsChecks);
                    }

                    // The new organisation is appended to dat before it is filled, so the output
                    // order follows the input order.
                    audOrg = xml.CreateElement("СведАудОрг");
                    dat.AppendChild(audOrg);

                    infSROList.Clear();
                    // An А line also carries the organisation's first SRO (fields 6, 7, 9) and its
                    // first contract, so both are built from this same line.
                    infSROList.Add(getInfSRO(inLine));

                    contractsChecksMessList.Clear();
                    lastCode = getFieldComma(inLine, 11);
                    // Add cannot hit a duplicate key here because the dictionary was just cleared.
                    contractsChecksMessList.Add(getFieldComma(inLine, 11), new ContractsChecksMess(getContractsChecks(inLine), getExpMessage(inLine)));
                    
                    audOrg.SetAttribute("Аудитор", getFieldComma(inLine, 0));
                    audOrg.SetAttribute("Наименование", getFieldComma(inLine, 1));
                    audOrg.SetAttribute("ПредНаименов", getFieldComma(inLine, 2));
                    audOrg.SetAttribute("ОГРН", getFieldComma(inLine, 3));
                    audOrg.SetAttribute("ЮридичАдрес", getFieldComma(inLine, 4));
                    audOrg.SetAttribute("ФактичАдрес", getFieldComma(inLine, 5));
                }
                if(getFieldComma(inLine, 12).Substring(0,1) == "Б")
                {
                    infSROList.Add(getInfSRO(inLine));
                }
                // Example: the lines А(type X), 1(type X), 2(type Y) give group X with two Договор
                // elements and group Y with one; the note in field 17 of the second X line is
                // appended to X's note.
                if(getFieldComma(inLine, 12).Substring(0,1) == "1" || getFieldComma(inLine, 12).Substring(0,1) == "2")
                {
                    lastCode = getFieldComma(inLine, 11);
                    if (contractsChecksMessList.ContainsKey(getFieldComma(inLine, 11)))
                        contractsChecksMessList[getFieldComma(inLine, 11)].AppendChild(getContract(inLine), getFieldComma(inLine, 17));
                    else
                        contractsChecksMessList.Add(getFieldComma(inLine, 11), 
                                                    new ContractsChecksMess(getContractsChecks(inLine), 
                                                        getExpMessage(inLine)
                                                    )
                                                );
                }
                if(getFieldComma(inLine, 12).Substring(0,1) == "Д")
                {
                    // The indexer returns a copy of the struct, but addService only follows its
                    // element references, so the shared XML tree is still changed.
                    contractsChecksMessList[lastCode].addService(getProvService(inLine));
                }
            }
        }

        /// <summary>
        /// Pairs a ДоговораиПроверки element with its note element. Both fields hold references, so
        /// copies taken from the dictionary still modify the same XML; only reassigning a field
        /// through a copy would be lost.
        /// </summary>
        private struct ContractsChecksMess
        {
            XmlElement expMess; 
            XmlElement contractsChecks;

            public XmlElement ContractsChecks
            {
                get
                {
                    // The getter has a side effect: it moves the note element into the group, and
                    // only when the note text is non-empty. Because AppendChild moves an existing
                    // child, reading the property twice does not duplicate the note.
                    if(!String.IsNullOrEmpty(expMess.Attributes["Примечание"].Value))
                        contractsChecks.AppendChild(expMess);
                    return contractsChecks;
                }
                set
                {
                    contractsChecks = value;
                }
            }

            public ContractsChecksMess(XmlElement xmlEl, XmlElement xmlMess)
            {
                expMess = xmlMess;
                contractsChecks = xmlEl;
            }

            public void AppendChild(XmlElement xmlEl, String mess)
            {
                contractsChecks.AppendChild(xmlEl);
                if(!String.IsNullOrEmpty(mess))
                    expMess.Attributes["Примечание"].Value += mess;
            }

            public void addService(XmlElement xmlEl)
            {
                // Goes to the last Договор, then to its last child, which is the
                // ПроверкипоДоговору that getContract created, and adds the service period there.
                contractsChecks.LastChild.LastChild.AppendChild(xmlEl);
            }
        }

        /// <summary>
        /// Reads fields 6, 7 and 9 only; the NomерСРОвГР and НомерАОвРУФО attributes that add_F024B
        /// reads are not set here.
        /// </summary>
        private XmlElement getInfSRO(string s)
        {
            XmlElement infSRO = xml.CreateElement("СведоСРО");

            infSRO.SetAttribute("ДатаПриема", CnvStrDateToDisDate(getFieldComma(s, 6)));
            infSRO.SetAttribute("НаименованиеСРО", getFieldComma(s, 7));
            infSRO.SetAttribute("НомерАОвРСО", getFieldComma(s, 9));
            return infSRO;
        }

        private XmlElement getContractsChecks(string s)
        {
            XmlElement contractsChecks = xml.CreateElement("ДоговораиПроверки");

            contractsChecks.SetAttribute("ВидОтчетности", getFieldComma(s, 11));
            contractsChecks.AppendChild(getContract(s));
            return contractsChecks;
        }

        /// <summary>
        /// Builds the chain Договор → ПроверкипоДоговору → ПредоставлУслуги from one line; under
        /// ДоговораиПроверки this puts each service four levels below СведАудОрг.
        /// </summary>
        private XmlElement getContract(string s)
        {
            XmlElement cont = xml.CreateElement("Договор");
            // An А line counts as document type "1"; any other line keeps the first character of
            // field 12 ("1" or "2").
            if(getFieldComma(s, 12).Substring(0, 1) == "А")
            {
                cont.SetAttribute("ВидДокумента", "1");
            }
            else
            {
                cont.SetAttribute("ВидДокумента", getFieldComma(s, 12).Substring(0, 1));
            }
            cont.SetAttribute("ДатаЗаключ", CnvStrDateToDisDate(getFieldComma(s, 14)));
            cont.AppendChild(getChecks(s));
            return cont;
        }

        private XmlElement getChecks(string s)
        {
            XmlElement checks = xml.CreateElement("ПроверкипоДоговору");

            checks.SetAttribute("ПериодОтчетности", getFieldComma(s, 13));
            checks.AppendChild(getProvService(s));
            return checks;
        }

        private XmlElement getProvService(string s)
        {
            XmlElement provServ = xml.CreateElement("ПредоставлУслуги");

            provServ.SetAttribute("ДатаНачала", CnvStrDateToDisDate(getFieldComma(s, 15)));
            provServ.SetAttribute("ДатаОконч", CnvStrDateToDisDate(getFieldComma(s, 16)));
            return provServ;
        }

        private XmlElement getExpMessage(string s)
        {
            XmlElement xEl = xml.CreateElement("ПримечаниеГр12");
            xEl.SetAttribute("Примечание", getFieldComma(s, 17));
            return xEl; 
        }
       
        

        /// <summary>
        /// Every F024P line whose field 0 is non-empty overwrites the attribute, so the last such
        /// line wins, and only its first character is kept ("2 - …" gives "2"). The element is
        /// added even when no line matches.
        /// </summary>
        private void makeDataCause()
        {
            XmlElement cause = xml.CreateElement("КодПричиныПредст");
            dat.AppendChild(cause);

            string inLine = null;
            for (int i = seekFormLine("F024P"); i < SolsavanStrings.Length; ++i)
            {
                try
                {
                    inLine = SolsavanStrings[i];
                }
                catch
                {
                    inLine = "";
                }

                //Выход если конец формы
                if (isEndForm(inLine))
                {
                    break;
                }
                if(!String.IsNullOrEmpty(getFieldComma(inLine, 0)))
                {
                    cause.SetAttribute("ПричинаПредст", getFieldComma(inLine, 0).Substring(0, 1));
                }
            }
        }

        /// <summary>
        /// Adds no forms when "Данные024" is missing or has no children. Any failure is rethrown as
        /// a new Exception that carries only the original message.
        /// </summary>
        public override void makeSolsavanForm()
        {
            string[] fl = new string[] { "F024B", "F024P" };
            try
            {
                // This local shadows the dat field and is found by tag name in `xml`.
                XmlNode dat = xml.GetElementsByTagName("Данные024")[0];
                if (dat == null) return;
                if (dat.ChildNodes.Count == 0) return;
                foreach (string s in fl)
                {
                    // Создать форму
                    SolsavanForm f = new SolsavanForm(s);
                    switch (s)
                    {
                        case "F024B":
                            add_F024B(f, dat);
                            break;
                        case "F024P":
                            add_F024P(f, dat);
                            break;
                    }

                    // Сохранить форму в отчете
                    rep.AddForm(f);
                }
            }
            catch (Exception e)
            {
                throw new Exception("Ошибка формирования отчета Solsavan : \n" + e.Message);
            }

        }

        /// <summary>
        /// Starts at child 1 because child 0 is the cause element. Each organisation produces one
        /// output line per ПредоставлУслуги found at depth four; СведоСРО and ПримечаниеГр12 have
        /// no children, so that path never matches them.
        /// </summary>
        private void add_F024B(SolsavanForm dat024, XmlNode dat)
        {
            for (int n = 1; n < dat.ChildNodes.Count; n++)
            {
                XmlNode audOrg = dat.ChildNodes[n];
                //
                string[] ss = new string[] { 
                    "Аудитор", 
                    "Наименование", 
                    "ПредНаименов",
                    "ОГРН",
                    "ЮридичАдрес", 
                    "ФактичАдрес"};
                string[] s2 = new string[ss.Length];
                for (int i = 0; i < ss.Length; i++) s2[i] = nvl(audOrg, ss[i]);
                //
                XmlNode infSro = audOrg.ChildNodes[0];
                ss= new string[] { 
                    "ДатаПриема", 
                    "НаименованиеСРО", 
                    "НомерСРОвГР",
                    "НомерАОвРСО", 
                    "НомерАОвРУФО"};
                string[] sro = new string[ss.Length];
                //
                for (int i = 0; i < ss.Length; i++) sro[i] = (i == 0)? CnvDisDateToStrDate(nvl(infSro, ss[i])):nvl(infSro, ss[i]);

                // k counts the service lines of the current organisation; k == 1 marks its first
                // line.
                int k = 1;
                foreach (XmlNode provServ in audOrg.SelectNodes("*/*/*/*"))
                {
                    XmlNode agrKdx = provServ.ParentNode.ParentNode.ParentNode;
                    string Comment = nvl(agrKdx,"ВидОтчетности");
                    XmlNode contract = provServ.ParentNode.ParentNode;
                    //
                    ss = new string[] { 
                    "ВидДокумента", 
                    "ДатаЗаключ"};
                    string[] cch = new string[ss.Length];
                    for (int i = 0; i < ss.Length; i++) cch[i] = (i == 1)? CnvDisDateToStrDate(nvl(contract, ss[i])):nvl(contract, ss[i]);

                    XmlNode checks = provServ.ParentNode;
                    string PeriodOtch = nvl(checks, "ПериодОтчетности");

                    ss = new string[] { 
                    "ДатаНачала", 
                    "ДатаОконч"};
                    string[] psv = new string[ss.Length];
                    for (int i = 0; i < ss.Length; i++) psv[i] = CnvDisDateToStrDate(nvl(provServ, ss[i]));

                    
                    //Поля первой строки
                    for (int i = 0; i < s2.Length; i++)
                        s2[i] = zer(k - 1, s2[i]);
                    //Поля с 6 по 11
                    for (int i = 0; i < sro.Length; i++)
                        sro[i] = zer(k - 1, sro[i]);

                    //Вывод формы
                    SolsavanLine kl = new SolsavanLine(s2[0], s2[1], s2[2], s2[3]);
                    line_ap_add_3(kl, s2[4], s2[5], sro[0]);
                    line_ap_add_3(kl, sro[1], sro[2], sro[3]);
                    // Line-type column: the first line gets "А - …". A later service that has a
                    // previous sibling (one added by a Д line) gets "Д". Otherwise the column
                    // follows ВидДокумента; for example, k = 2 with ВидДокумента "2" gives "2 -
                    // Данные по дополнительному соглашению…".
                    line_ap_add_3(kl, sro[4], Comment, (k > 1 && provServ.PreviousSibling != null)? "Д" : ((k > 1 && cch[0] == "1")? "1 - Данные только по договору" : (k > 1 && cch[0] == "2")? "2 - Данные по дополнительному соглашению к договору" : "А - Данные по договору и аудиторской организации"));
                    line_ap_add_3(kl, PeriodOtch, cch[1], psv[0]);
                    // The note is written only on the first service of the first contract in a
                    // group. The last column is "1" for the first organisation; for later ones it
                    // is "4" when ВидДокумента is "2" and "3" otherwise.
                    line_ap_add_3(kl, psv[1], (contract.PreviousSibling == null && provServ.PreviousSibling == null)? nvl(agrKdx["ПримечаниеГр12"], "Примечание") : "", n == 1 ? "1" : (cch[0] == "1" ? "3" : (cch[0] == "2" ? "4" : "3") ));
                    kl.Add("1");
                    kl.Add("");
                    dat024.addLine(kl);

                    // Другие СРО аудиторской организации - строки "Б" после первой строки
                    for (int b = 1; k == 1 && b < audOrg.ChildNodes.Count && audOrg.ChildNodes[b].LocalName == "СведоСРО"; b++)
                    {
                        XmlNode sroB = audOrg.ChildNodes[b];
                        kl = new SolsavanLine("", "", "", "");
                        line_ap_add_3(kl, "", "", CnvDisDateToStrDate(nvl(sroB, "ДатаПриема")));
                        line_ap_add_3(kl, nvl(sroB, "НаименованиеСРО"), nvl(sroB, "НомерСРОвГР"), nvl(sroB, "НомерАОвРСО"));
                        line_ap_add_3(kl, nvl(sroB, "НомерАОвРУФО"), "", "Б");
                        line_ap_add_3(kl, "", "", "");
                        line_ap_add_3(kl, "", "", n == 1 ? "1" : "3");
                        kl.Add("1");
                        kl.Add("");
                        dat024.addLine(kl);
                    }
                    k++;
                }
            }
        }

        /// <summary>
        /// Returns s only when i is 0, and an empty string otherwise.
        /// </summary>
        private string zer(int i, string s)
        {
            if (i != 0)
                return "";
            return s;
        }

        /// <summary>
        /// Child 0 of "Данные024" is the КодПричиныПредст element, which becomes a single-column
        /// line.
        /// </summary>
        private void add_F024P(SolsavanForm dat024, XmlNode dat)
        {
            XmlNode data = dat.ChildNodes[0];
            SolsavanLine kl = new SolsavanLine(nvl(data, "ПричинаПредст"));
            dat024.addLine(kl);
            
        }

        /// <summary>
        /// Appends cnt empty columns; when cnt is zero or negative it appends nothing.
        /// </summary>
        private void line_ap_add_empty(SolsavanLine line_ap, int cnt)
        {
            for (int i = 0; i < cnt; i++)
                line_ap.Add("");
        }

        /// <summary>
        /// Appends three columns in argument order, so the field positions in add_F024B line up in
        /// groups of three.
        /// </summary>
        private void line_ap_add_3(SolsavanLine line_ap, string s0, string s1, string s2)
        {
            line_ap.Add(s0);
            line_ap.Add(s1);
            line_ap.Add(s2);
        }
    }

    
}
