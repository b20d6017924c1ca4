/*
 * Converts form 0403202 data in both directions between the line-based Solsavan layout and an XML
 * document. ConvertToXmlLine splits the first input string into SolsavanStrings, builds the root
 * and its Составитель header, and then has makeData202Line read the F202_D, F202_0, F202_13,
 * F202_4 and FTX sections into a Данные3202 element. Errors collected in serr stop the method
 * before the XML is serialized into a single output string. In the other direction,
 * makeSolsavanForm reads the same elements back from the inherited xml document: make_rkw fills
 * REKW and the bank number first, and make_solsavan202 then adds forms F202_0, F202_13 and F202_4
 * to rep. make_OED adds a header form built from the bank fields.
 */
using System;
using System.Xml;

namespace CnvSolsavanXml {
    /// <summary>
    /// Overrides the three KcConverter entry points. All of them share the inherited xml,
    /// SolsavanStrings, serr and rep state, so the reverse methods need xml to hold a Данные3202
    /// element already.
    /// </summary>
    class KcCnvKUM : KcConverter {
        //----------------------------------------------------------
        // преобразование регуляного массива строк из формата Кликов
        // в массив строк формата XML      
        //----------------------------------------------------------
        public override void ConvertToXmlLine(string[] inl, out string[] outl) {
            // serr gathers every error of this call. A non-empty value after the try block makes
            // the method throw instead of returning output.
            serr = "";
            outl = outl = new string[1];
            outl[0] = "";
            // Only inl[0] is used. An empty inl throws here, before the try block, so that failure
            // never reaches serr.
            GetSolsavanStrings(inl[0]);

            // Exceptions inside are turned into text appended to serr rather than propagated at
            // once.
            try {
                //-------------------
                //создаем SolsavanXml
                //-------------------
                xml = new XmlDocument();

                // The following code expects createRoot and servRekvLine to produce a Составитель
                // child with ВидОрг and КодОрг attributes. Without them the lines below throw a
                // NullReferenceException, which the outer catch records.
                createRoot("Ф0403202", vermeta);
                servRekvLine();
                //меняем требуемые реквизиты
                XmlElement oe = xml.DocumentElement;

                oe.SetAttribute("ВидОЭС", "Отчетность КО");
                oe.SetAttribute("КодФормы", "0403202");
                oe.SetAttribute("ОКУД", "0403202");
                oe.SetAttribute("ВидОтчета", "Основной");
                oe.SetAttribute("Периодичность", "нерегулярная");
                // These settings overwrite whatever values the root received from createRoot.
                oe.SetAttribute("ДатаВремяФормирования", getHeaderMakeDateLine());
                
                string s = SolsavanStrings[0];
                string kl  = getField(s, 2);
                //обработка составитель
                XmlNode noe;
                XmlElement xoe;

                noe = oe["Составитель"];
                xoe = (XmlElement)noe;
                noe.Attributes["ВидОрг"].Value = "ТУ";
                noe.Attributes["КодОрг"].Value = "45";
                // RemoveChild fails when ГлавБух is absent, and the empty catch lets processing
                // continue without it.
                try {
                    XmlNode nc;
                    nc = noe["ГлавБух"];
                    noe.RemoveChild(nc);
                } catch {
                }
                // All these steps share one try. If Исполнитель or its Факс attribute is missing,
                // the exception also skips the attribute removals and the ОКАТО setting.
                try {
                    XmlElement ie;
                    ie = noe["Исполнитель"];
                    if (ie.Attributes["Факс"].Value == "")
                        ie.RemoveAttribute("Факс");
                    xoe.RemoveAttribute("ОКПО");
                    xoe.RemoveAttribute("Адрес");
                    xoe.RemoveAttribute("СокрНаимен");
                    xoe.RemoveAttribute("БИК");
                    xoe.RemoveAttribute("КодТУ");
                    xoe.RemoveAttribute("ОГРН");
                    // ОКАТО keeps only the first two characters of the OKATO value. A shorter
                    // value throws and is skipped by the same catch.
                    xoe.SetAttribute("ОКАТО", getValueRekw("OED_UM", "OKATO").Substring(0, 2));
                } catch {
                }
                try {
                    XmlNode nc;
                    nc = noe["ОтчДата"];
                    noe.RemoveChild(nc);
                } catch {
                }
                // makeData202Line must run first because it appends Данные3202 and the Пояснение
                // elements to the root. The helpers after it add their parts to the same document.
                makeData202Line();
                makePoyasnLine();
                makeProtLine();
                makeXmlInfPCLine();
            } catch (Exception e) {
                serr = serr + "\n" + e.Message;
            }

            // Checked after the try so that any recorded error, including one a helper put in
            // serr, prevents serialization.
            if (serr != "")
                throw new Exception(serr);

            outl[0] = SaveXmlToLine();
            outl[0] = removeXmlnsLine(outl[0]);
            // Runs only after the XML string has been produced and stripped of namespaces.
            outErrorProtLine("Ф171");
        }

        private void makeProtLine() {
            makeXmlProtocolLine();     
        }

        /// <summary>
        /// Each section is found with seekFormLine, and its lines are read until isEndForm reports
        /// the end. Every loop below follows this pattern, with a catch that turns an index outside
        /// the array into an empty line.
        /// </summary>
        private void makeData202Line() {
            string s;
            int n;
            //заполняем Данные3202
            XmlElement oe = xml.DocumentElement;

            n = seekFormLine("F202");
            try {
                s = SolsavanStrings[n];
            } catch {
                s = "";
            }
            XmlElement dan = xml.CreateElement("Данные3202");
            oe.AppendChild(dan);

            n = seekFormLine("F202_D");
            // The try covers indexes that the loop condition does not exclude, such as a negative
            // start. The empty string then goes to isEndForm.
            for (; n < SolsavanStrings.Length ; n++) {
                try {
                    s = SolsavanStrings[n];
                } catch {
                    s = "";
                }
                if (isEndForm(s))
                    break;
                // ТипОтчОпер is set from field 0 of every line where that field is non-empty, so
                // the last such line wins. Only type "1" also adds РегНомер and КодБИК.
                if (getFieldComma(s, 0).Length > 0)
                    dan.SetAttribute("ТипОтчОпер", getFieldComma(s, 0));
                if (getFieldComma(s, 0) == "1") {
                    dan.SetAttribute("РегНомер", getValueRekw("REKW", "BNK_REGN"));
                    dan.SetAttribute("КодБИК", getValueRekw("REKW", "BNK_BIK"));
                }
                
            } //for

            // These four attributes are always taken from REKW, whatever the F202_D lines
            // contained.
            dan.SetAttribute("КодОпер", getValueRekw("REKW", "BNK_REGN"));
            dan.SetAttribute("КодОКПО", getValueRekw("REKW", "BNK_OKPO"));
            dan.SetAttribute("НаимОтчОпер", getValueRekw("REKW", "BNK_NAME"));
            dan.SetAttribute("ПочтАдрес", getValueRekw("REKW", "BNK_ADRF"));
            // ispc turns true at the first line whose field 2 is "ОПС" and stays true. A type "2"
            // line therefore sets РегНомерОПС only from that line onward. For the line "2,,ОПС"
            // the value itself is "ОПС".
            bool ispc = false;
            n = seekFormLine("F202_0");
            for (; n < SolsavanStrings.Length; n++) {
                try {
                    s = SolsavanStrings[n];
                } catch {
                    s = "";
                }
                if (isEndForm(s))
                    break;
                if (getFieldComma(s, 2) == "ОПС") { 
                    ispc = true;
                }
                if (getFieldComma(s, 0) == "2") {
                    if (ispc) {
                        dan.SetAttribute("РегНомерОПС", getFieldComma(s, 2));
                    }
                }
                // A line becomes a child element only if field 2 is non-empty and field 3 is "S"
                // or "P". Field 0 chooses the element. For example, "3,,1234,P" yields СтрокаIII
                // with РегНомOПС3="1234". Codes other than 1, 3 and 4 are ignored here.
                if (getFieldComma(s, 2).Length>0) { 
                    if (getFieldComma(s, 0) == "1"){
                        if (getFieldComma(s, 3) == "S" || getFieldComma(s, 3) == "P" ) { 
                            XmlElement stI = xml.CreateElement("СтрокаI");
                            dan.AppendChild(stI);
                            stI.SetAttribute("СубНПС", getFieldComma(s, 2));
                            RemoveIfEmptyXmlElement(dan, "СтрокаI");
                        }
                    }
                    if (getFieldComma(s, 0) == "3"){
                        if (getFieldComma(s, 3) == "S" || getFieldComma(s, 3) == "P" ) { 
                            XmlElement stIII = xml.CreateElement("СтрокаIII");
                            dan.AppendChild(stIII);
                            stIII.SetAttribute("РегНомOПС3", getFieldComma(s, 2));
                            RemoveIfEmptyXmlElement(dan, "СтрокаIII");
                        }
                    }
                    if (getFieldComma(s, 0) == "4"){
                        if (getFieldComma(s, 3) == "S" || getFieldComma(s, 3) == "P" ) { 
                            XmlElement stIV = xml.CreateElement("СтрокаIV");
                            dan.AppendChild(stIV);
                            stIV.SetAttribute("РегНомOПС4", getFieldComma(s, 2));
                            RemoveIfEmptyXmlElement(dan, "СтрокаIV");
                        }
                    }


                }
            }//for
            //Строки1-3
            XmlElement str13 = xml.CreateElement("Строки1-3");
            dan.AppendChild(str13);
            n = seekFormLine("F202_13");
            for (; n < SolsavanStrings.Length; n++) {
                try {
                    s = SolsavanStrings[n];
                } catch {
                    s = "";
                }
                if (isEndForm(s))
                    break;
                if (getFieldComma(s, 1).Length > 0) {
                    if (getFieldComma(s, 0) == "1") 
                        str13.SetAttribute("ПокEV1ps", getFieldComma(s, 1));
                    if (getFieldComma(s, 0) == "2") 
                        str13.SetAttribute("ПокEV2ps", getFieldComma(s, 1));
                    if (getFieldComma(s, 0) == "3") 
                        str13.SetAttribute("ПокRps", getFieldComma(s, 1));
                }
            }
            RemoveIfEmptyXmlElement(dan, "Строки1-3");

            //Строка4
            n = seekFormLine("F202_4");
            for (; n < SolsavanStrings.Length; n++) {
                try {
                    s = SolsavanStrings[n];
                } catch {
                    s = "";
                }
                if (isEndForm(s))
                    break;
                XmlElement stV = xml.CreateElement("Строка4");
                dan.AppendChild(stV);
                //вешаем реквизиты
                if (getFieldComma(s, 2) == "0")
                    stV.SetAttribute("КодС", "С");
                if (getFieldComma(s, 3).Length > 0) 
                    stV.SetAttribute("КодОКПО4", getFieldComma(s, 3));

                if (getFieldComma(s, 4).Length > 0)
                    stV.SetAttribute("НаимОрг", getFieldComma(s, 4));
                RemoveIfEmptyXmlElement(dan, "Строка4");
            }

            //заполняем пояснения  
            n = seekFormLine("FTX");
            for (; n < SolsavanStrings.Length; n++) {
                try {
                    s = SolsavanStrings[n];
                } catch {
                    s = "";
                }
                if (isEndForm(s))
                    break;
                XmlElement stP = xml.CreateElement("Пояснение");
                oe.AppendChild(stP);
                //вешаем реквизиты
                if (getFieldComma(s, 4).Length > 0)
                    stP.InnerText = getFieldComma(s, 0);
                if (stP.InnerText.ToString() == "")
                    RemoveIfEmptyXmlElement(oe, "Пояснение");
            }//for
        }
    
        /// <summary>
        /// make_rkw runs before the НетДанных test, so REKW and the bank registration number are
        /// filled in either case. With НетДанных present, only F202_FTX4 is produced.
        /// </summary>
        public override void makeSolsavanForm() {
            make_rkw();
            if (xml.GetElementsByTagName("НетДанных").Count > 0) {
                makeFtx4("F202_FTX4");
                return;
            }

            make_solsavan202();
        }

        /// <summary>
        /// Rebuilds forms F202_0, F202_13 and F202_4 from Данные3202. Each section of F202_0 emits
        /// a titled "S" line first and untitled "P" continuation lines after it.
        /// </summary>
        private void make_solsavan202() {
            SolsavanForm krep = new SolsavanForm("F202");
            XmlNode oedat = xml.DocumentElement["Данные3202"];
            //F202_0
            SolsavanForm krepf0 = new SolsavanForm("F202_0");
            // The "P" test comes before the "S" test, so the element that sets a flag is not also
            // emitted as a continuation. Two СтрокаI with 111 and 222 give "1,I. …,111,S,1,1," and
            // then "1,,222,P,1,0,1".
            bool isNPS = false;
            bool isOPS3 = false;
            bool isOPS4 = false;
            foreach (XmlNode stat in oedat) {
                if (stat.Name == "СтрокаI" & isNPS) {
                    SolsavanLine fstr1 = new SolsavanLine();
                    fstr1.Add("1");
                    fstr1.Add("");
                    fstr1.Add(nvl(stat.Attributes["СубНПС"]));
                    fstr1.Add("P");
                    fstr1.Add("1");
                    fstr1.Add("0");
                    fstr1.Add("1");
                    krepf0.addLine(fstr1);
                }
                if (stat.Name == "СтрокаI" && !isNPS) {
                    SolsavanLine fstr1 = new SolsavanLine();
                    fstr1.Add("1");
                    fstr1.Add("I. Субъект национальной платежной системы");
                    fstr1.Add(nvl(stat.Attributes["СубНПС"]));
                    fstr1.Add("S");
                    fstr1.Add("1");
                    fstr1.Add("1");
                    fstr1.Add("");
                    krepf0.addLine(fstr1);
                    isNPS = true;
                }
            }
            // Section II always gets exactly one line, holding the РегНомерОПС attribute of
            // Данные3202.
            SolsavanLine fstr2 = new SolsavanLine();
            fstr2.Add("2");
            fstr2.Add("II. Регистрационный номер оператора платежной системы");
            fstr2.Add(nvl(oedat.Attributes["РегНомерОПС"]));
            fstr2.Add("S");
            fstr2.Add("1");
            fstr2.Add("2");
            fstr2.Add("");
            krepf0.addLine(fstr2);

            foreach (XmlNode stat in oedat) {
                if (stat.Name == "СтрокаIII" & isOPS3) {
                    SolsavanLine fstr1 = new SolsavanLine();
                    fstr1.Add("3");
                    fstr1.Add("");
                    fstr1.Add(nvl(stat.Attributes["РегНомOПС3"]));
                    fstr1.Add("P");
                    fstr1.Add("1");
                    fstr1.Add("0");
                    fstr1.Add("3");
                    krepf0.addLine(fstr1);
                }
                if (stat.Name == "СтрокаIII" && !isOPS3) {
                    SolsavanLine fstr1 = new SolsavanLine();
                    fstr1.Add("3");
                    fstr1.Add("III. Предоставление услуг платежной инфраструктуры");
                    fstr1.Add(nvl(stat.Attributes["РегНомOПС3"]));
                    fstr1.Add("S");
                    fstr1.Add("1");
                    fstr1.Add("3");
                    fstr1.Add("");
                    krepf0.addLine(fstr1);
                    isOPS3 = true;
                }
            }
            // Unlike section I, sections III and IV always get at least a titled line, with an
            // empty number when no matching element exists.
            if (!isOPS3) {
                SolsavanLine fstr1 = new SolsavanLine();
                fstr1.Add("3");
                fstr1.Add("III. Предоставление услуг платежной инфраструктуры");
                fstr1.Add("");
                fstr1.Add("S");
                fstr1.Add("1");
                fstr1.Add("3");
                fstr1.Add("");
                krepf0.addLine(fstr1);
                isOPS3 = true;
            }
            foreach (XmlNode stat in oedat) {
                if (stat.Name == "СтрокаIV" & isOPS4) {
                    SolsavanLine fstr1 = new SolsavanLine();
                    fstr1.Add("4");
                    fstr1.Add("");
                    fstr1.Add(nvl(stat.Attributes["РегНомOПС4"]));
                    fstr1.Add("P");
                    fstr1.Add("1");
                    fstr1.Add("0");
                    fstr1.Add("4");
                    krepf0.addLine(fstr1);
                }
                if (stat.Name == "СтрокаIV" && !isOPS4) {
                    SolsavanLine fstr1 = new SolsavanLine();
                    fstr1.Add("4");
                    fstr1.Add("IV. Участие в платежных системах");
                    fstr1.Add(nvl(stat.Attributes["РегНомOПС4"]));
                    fstr1.Add("S");
                    fstr1.Add("1");
                    fstr1.Add("4");
                    fstr1.Add("");
                    krepf0.addLine(fstr1);
                    isOPS4 = true;
                }
            }
            if (!isOPS4) {
                SolsavanLine fstr1 = new SolsavanLine();
                fstr1.Add("4");
                fstr1.Add("IV. Участие в платежных системах");
                fstr1.Add("");
                fstr1.Add("S");
                fstr1.Add("1");
                fstr1.Add("4");
                fstr1.Add("");
                krepf0.addLine(fstr1);
                isOPS4 = true;
            }

            rep.AddForm(krepf0);
         
        //F202_13
        SolsavanForm krepf13 = new SolsavanForm("F202_13");
        // Codes 1 to 3 carry back the three attributes written from the F202_13 section.
        XmlNode str13 = oedat["Строки1-3"];
        SolsavanLine fstr = new SolsavanLine();
        fstr.Add("1");
        fstr.Add(nvl(str13, "ПокEV1ps"));
        krepf13.addLine(fstr);
        fstr.Clear();
        fstr.Add("2");
        fstr.Add(nvl(str13, "ПокEV2ps"));
        krepf13.addLine(fstr);
        fstr.Clear();
        fstr.Add("3");
        fstr.Add(nvl(str13, "ПокRps"));
        krepf13.addLine(fstr);

        rep.AddForm(krepf13);

       //F202_4
        SolsavanForm krepf4 = new SolsavanForm("F202_4");
        // The indexer returns only the first Строка4 child, so additional Строка4 elements do not
        // reach F202_4.
        XmlNode str4 = oedat["Строка4"];

      
        SolsavanLine fstr4 = new SolsavanLine();
        fstr4.Add("4");
        fstr4.Add("Проведение оценки выполнения требований к обеспечению защиты информации при осуществлении переводов денежных средств");
          if (nvl(str4, "КодС") == "С") {
            fstr4.Add("0");
          } else {
            fstr4.Add("1");
          }

        fstr4.Add(nvl(str4, "КодОКПО4"));
        fstr4.Add(nvl(str4, "НаимОрг"));
        fstr4.Add("S");
        fstr4.Add("1");
        fstr4.Add("1");
        fstr4.Add("");
        krepf4.addLine(fstr4);

        
        rep.AddForm(krepf4);
         
        }
        /// <summary>
        /// Copies Данные3202 attributes into the REKW form. НаимОтчОпер feeds both BNK_NAME and
        /// BNK_SNAME, and ПочтАдрес feeds both addresses. Every call, including a later failure,
        /// assumes REKW exists in rep.
        /// </summary>
        private void make_rkw() {
            SolsavanForm rrkw = rep.getForm("REKW");
            XmlNode oedat = xml.GetElementsByTagName("Данные3202")[0];
            rrkw.replaceParamValueByAttr("BNK_NAME", nvl(oedat, "НаимОтчОпер"));
            rrkw.replaceParamValueByAttr("BNK_SNAME", nvl(oedat, "НаимОтчОпер"));
            rrkw.replaceParamValueByAttr("BNK_OKPO", nvl(oedat, "КодОКПО"));
            rrkw.replaceParamValueByAttr("BNK_ADRJ", nvl(oedat, "ПочтАдрес"));
            rrkw.replaceParamValueByAttr("BNK_ADRF", nvl(oedat, "ПочтАдрес"));
            string BNK_REGN = nvl(oedat, "КодОпер");
            string BNK_VID_ORG = nvl(oedat, "ТипОтчОпер");
            rrkw.replaceParamValueByAttr("BNK_VID_ORG", BNK_VID_ORG);
            // The resulting number is stored in rep, in the converter and in REKW, so all three
            // agree.
            if (BNK_VID_ORG == "1") {
                rep.set_bnkRegn(BNK_REGN);
                set_sBnkRegN(BNK_REGN);
            } else {
                // Any type other than "1" gets 400000 added, so КодОпер "1234" becomes "401234".
                // An empty or non-numeric КодОпер makes Int32.Parse throw.
                BNK_REGN = (400000 + Int32.Parse(BNK_REGN)).ToString();
                rep.set_bnkRegn(BNK_REGN);
                set_sBnkRegN(BNK_REGN);
            }
            rrkw.replaceParamValueByAttr("BNK_REGN", BNK_REGN);
        }

        public override void make_OED() {
            //тип ОЭС необходимо задавать в соответствии с кодом формы
            string ocode = GetSolsavanCode(PrgPubl.CurrentXmlCode);
            if (ocode.Length > 2)
                ocode = ocode.Substring(1, 2).Trim();
            SolsavanForm oxrb = new SolsavanForm("OED_" + ocode);
            rep.AddForm(oxrb);
            oxrb.addLine(new SolsavanLine("OKUD", formokud));

            string vatoforcorr;
            // With a BIC longer than four characters, OKATO is its third and fourth characters, so
            // "041234567" gives "12". Otherwise the first two SOATO characters are used, and a
            // SOATO shorter than two throws.
            if (sBnkBic.Length > 4) {
                vatoforcorr = sBnkBic.Substring(2, 2);
            } else {
                vatoforcorr = sBnkSOATO.Substring(0,2);
            }
            oxrb.addLine(new SolsavanLine("OKATO", vatoforcorr));
            oxrb.addLine(new SolsavanLine("OKPO", sBnkOKPO));
            // RNKO is the registration number alone, or "number/branch" when a branch number
            // exists.
            if (sBnkFilN.Length < 1) {
                oxrb.addLine(new SolsavanLine("RNKO", sBnkRegN));
            } else {
                oxrb.addLine(new SolsavanLine("RNKO", sBnkRegN + "/" + sBnkFilN));
            }
            oxrb.addLine(new SolsavanLine("BIKKO", sBnkBic));
            // DTMO and DTME both carry the report date. DTMF is the current local time down to
            // seconds.
            oxrb.addLine(new SolsavanLine("DTMO", dRepDate.ToString("yyyyMMdd")));
            oxrb.addLine(new SolsavanLine("DTME", dRepDate.ToString("yyyyMMdd")));
            oxrb.addLine(new SolsavanLine("DTMF", DateTime.Now.ToString("yyyyMMddHHmmss")));

        }

    }
}
