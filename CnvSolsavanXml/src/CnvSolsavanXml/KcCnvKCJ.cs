/*
 * Converts a UP2 guarantee report in both directions between the comma-separated Solsavan text
 * form and XML. ConvertToXmlLine parses the first input string into SolsavanStrings and builds a
 * new document in the shared xml field: first the root and service block, then the data block via
 * makeDataUP2Line and make_UP2A, then the remaining blocks, and finally it serializes the result.
 * Each UP2A text line becomes a Сделка element unless its second column is "K", in which case it
 * adds numbered ВД attributes to the preceding deal. makeSolsavanForm reads the document held in
 * xml back into lines with the same column positions and adds the resulting UP2A form to rep.
 */
using System.Xml;
using System;
using System.Xml.Schema;
using System.Windows.Forms;

namespace CnvSolsavanXml
{
    /// <summary>
    /// Form-specific converter built on the members it shares with KcConverter (xml, serr,
    /// SolsavanStrings, rep); the column layout of a deal line is written in make_UP2A and again in
    /// makeSolsavanForm, so a change to one must be mirrored in the other.
    /// </summary>
    class KcCnvKCJ : KcConverter
    {

        /// <summary>
        /// Converts the text form lines into the UP2 XML report
        /// </summary>
        /// <param name="inl">Input text lines</param>
        public override void ConvertToXmlLine(string[] inl, out string[] outl)
        {
            // serr collects error text for the whole call, so it is cleared here to keep text from
            // an earlier call on this instance out of this call's result.
            serr = "";
            // outl always holds exactly one element, and it stays "" if the exception below is
            // thrown.
            outl = new string[] { "" };

            //Read input strings in Solsavan structure
            GetSolsavanStrings(inl[0]);

            // Only the XML building is guarded; the parsing just above reads only inl[0], and
            // anything it throws reaches the caller directly.
            try
            {
                // A fresh document is made on every call, and every make*Line helper below writes
                // into this shared field.
                xml = new XmlDocument();

                // Создаем корневой элемент документа
                createRoot("ФUP2","urn:cbr-ru:repUP2:v1.0.4.5");
                servRekvLine();    // Make XML service block
                // Root attributes are set after createRoot and servRekvLine, on the element those
                // calls left as DocumentElement.
                XmlElement elemRoot = xml.DocumentElement;
                elemRoot.SetAttribute("ВидОЭС", "Отчетность КО");
                elemRoot.SetAttribute("КодФормы", "UP2");
                elemRoot.SetAttribute("ОКУД", "0409999");
                elemRoot.SetAttribute("ВидОтчета", "Операции, предполагаемые к совершению");
                elemRoot.SetAttribute("Периодичность", "нерегулярная");
                elemRoot.SetAttribute("ДатаВремяФормирования", getHeaderMakeDateLine());
                
                // The data block comes from the UP2A lines found in SolsavanStrings; the remaining
                // blocks follow it in this fixed order.
                makeDataUP2Line();

                makePoyasnLine();
                makeProtLine();
                makeXmlInfPCLine();

            }
            catch (Exception e)
            {
                // Any exception is folded into serr after a newline, together with whatever text
                // helpers may already have stored there, and it is reported once below.
                serr = serr + "\n" + e.Message;
            }
            if (serr != "")
            {
                // When there are errors, nothing is serialized: the caller gets a single Exception
                // carrying only the collected text, and outl stays [""].
                throw new Exception(serr);
            }

            // The document is saved to one string, and removeXmlnsLine then post-processes that
            // string before it is returned.
            outl[0] = SaveXmlToLine();
            outl[0] = removeXmlnsLine(outl[0]);
        }


        /// <summary>
        /// Thin wrapper so that ConvertToXmlLine calls every block through a make*Line name.
        /// </summary>
        private void  makeProtLine()
        {
            makeXmlProtocolLine();
        }

        /// <summary>
        /// Strips every dot with no format check, so "dd.mm.yyyy" becomes "ddmmyyyy".
        /// </summary>
        public string dd_mm_yyyy_to_ddmmyyyy(string d)
        {
            return d.Replace(".", "");
        }


        /// <summary>
        /// Builds the chain root → ДанныеUP2 (Ид="1") → Гарантии, and make_UP2A then appends one
        /// Сделка per deal under Гарантии.
        /// </summary>
        private void makeDataUP2Line()
        {
            // UP2A  Get UP2A form
            XmlElement e = xml.DocumentElement;
            
            XmlElement dp2Ps = xml.CreateElement("ДанныеUP2");
            dp2Ps.SetAttribute("Ид", "1");
            e.AppendChild(dp2Ps);

            XmlElement gar = xml.CreateElement("Гарантии");
            dp2Ps.AppendChild(gar);

            make_UP2A(gar, "1");
        }



        /// <summary>
        /// Walks the UP2A lines from the position given by seekFormLine until isEndForm or the end
        /// of the array. A main line opens a new Сделка, and each following "K" line adds ВД
        /// attributes to that same Сделка.
        /// </summary>
        private void make_UP2A(XmlElement dat, string num)
        {
            // Index equals column number in the comma-separated line. Indexes 3, 4, 13 and 14 are
            // skipped by the loops, because the identifier attribute name is chosen by the type
            // switches instead.
            string[] fieldNames = new string[] {
                "ПНомСделки","ТипПринципала","Наим_Принципала","ОГРН_Принципала","SWIFTкод_Принципала","ВД1_П","КодОтношПринципала_сКО",
                "КодВидаОбяз_П","РасшИ_П","ЦельКредита_П","СуммаОбяз_Принципала",
                "ТипБенефициара","Наим_Бенефициара","ОГРН_Бенефициара","SWIFTкод_Бенефициара","ВД1_Б","КодОтношБенефициара_сКО",
                "СрокГарантии","СуммаГарантии","ВидГарантии","РазмерВознаграждения"};
            // Holds the most recent Сделка so that continuation lines attach to it.
            XmlElement el1 = null;
            // Next ВД suffix. It is reset to 2 for each deal because ВД1 comes from columns 5 and
            // 15 of the main line itself.
            int VD_no = 0;  // Count of "ВД" blocks

            int pos = seekFormLine("UP2A");
            string s;
            int sId = 1;  // Начинаем с 1го вхождения формы в форму выгрузки Solsavan
            while (pos < SolsavanStrings.Length)
            {
                try
                {
                    s = SolsavanStrings[pos];
                }
                catch
                {
                    s = "";
                }
                // Stops at the form's end marker, so lines of later forms are not read as deals.
                if (isEndForm(s)) break;
                string val;
                // On a main line, column 1 is the principal type; the value "K" there marks a
                // continuation line instead.
                val = getFieldComma(s, 1);
                if (val != "K")
                {
                    el1 = xml.CreateElement("Сделка");
                    dat.AppendChild(el1);
                }
                if (val != "K")
                {
                    VD_no = 2;
                    string SubjType = "";
                    string BenType = "";

                    // Columns 0–2 are copied, and column 1 is kept as the principal type; empty
                    // values produce no attribute at all.
                    for (int j = 0; j < 3; j++)
                    {
                        
                        val = getFieldComma(s, j);
                        if (fieldNames[j] == "ТипПринципала")
                        {
                            SubjType = val;
                        }
                        if (val != "") el1.SetAttribute(fieldNames[j], val);
                    }
                    string fieldName = "";
                    string fieldValue = "";
                    // Column 3 holds the principal identifier, and its attribute name depends on
                    // the type. For type "4", columns 3 and 4 are joined, e.g. "ABCDEFGH" + "XXX"
                    // gives "ABCDEFGHXXX". Any other type writes no identifier attribute.
                    switch (SubjType)
                    {
                        case "1":
                            fieldName = "ОГРН_Принципала";
                            fieldValue = getFieldComma(s, 3);
                            break;
                        case "2":
                            fieldName = "РНКО_Принципала";
                            fieldValue = getFieldComma(s, 3);
                            break;
                        case "3":
                            fieldName = "НР_Принципала";
                            fieldValue = getFieldComma(s, 3);
                            break;
                        case "4":
                            fieldName = "SWIFTкод_Принципала";
                            fieldValue = getFieldComma(s, 3)+ getFieldComma(s, 4);
                         break;
                        case "5":
                            fieldName = "ИНН_Принципала";
                            fieldValue = getFieldComma(s, 3);
                            break;
                    }
                    if (fieldName != "") el1.SetAttribute(fieldName, fieldValue);

                    // Columns 5–12: column 5 becomes ВД1_П and column 11 supplies the beneficiary
                    // type.
                    for (int j = 5; j < 13; j++)
                    {
                        val = getFieldComma(s, j);
                        if (fieldNames[j] == "ТипБенефициара")
                        {
                            BenType = val;
                        }
                        if (val != "") el1.SetAttribute(fieldNames[j], val);
                    }
                    fieldName = "";
                    fieldValue = "";
                    // The same type-to-name scheme as for the principal, using columns 13 and 14.
                    switch (BenType)
                    {
                        case "1":
                            fieldName = "ОГРН_Бенефициара";
                            fieldValue = getFieldComma(s, 13);
                            break;
                        case "2":
                            fieldName = "РНКО_Бенефициара";
                            fieldValue = getFieldComma(s, 13);
                            break;
                        case "3":
                            fieldName = "НР_Бенефициара";
                            fieldValue = getFieldComma(s, 13);
                            break;
                        case "4":
                            fieldName = "SWIFTкод_Бенефициара";
                            fieldValue = getFieldComma(s, 13) + getFieldComma(s, 14);
                            break;
                        case "5":
                            fieldName = "ИНН_Бенефициара";
                            fieldValue = getFieldComma(s, 13);
                            break;
                    }
                    if (fieldName != "") el1.SetAttribute(fieldName, fieldValue);

                    // Columns 15–20. СрокГарантии is reordered from dd.mm.yyyy to yyyy-mm-dd by
                    // reversing the dot-split parts; a value without two dots throws, and that
                    // exception ends up in serr.
                    for (int j = 15; j < fieldNames.Length; j++)
                    {
                        val = getFieldComma(s, j);
                        if (val != "")
                        {
                            if (fieldNames[j] == "ОтчДатаПлан")
                            {
                                string[] vs = val.Split('.');
                                val = vs[2] + "-" + vs[1] + "-" + vs[0];
                            }
                            if (fieldNames[j] == "ОтчДатаПролонгируемойСделки")
                            {
                                string[] vs = val.Split('.');
                                val = vs[2] + "-" + vs[1] + "-" + vs[0];
                            }
                            if (fieldNames[j] == "СрокГарантии")
                            {
                                string[] vs = val.Split('.');
                                val = vs[2] + "-" + vs[1] + "-" + vs[0];
                            }
                            el1.SetAttribute(fieldNames[j], val);
                        }
                    }
                }
                else
                {
                    // Continuation line: column 5 goes to ВДn_П and column 15 to ВДn_Б. For
                    // example, the first "K" line after a deal, with values "A" and "", sets
                    // ВД2_П="A", and VD_no becomes 3. A value of only spaces writes no attribute
                    // but still advances the number.
                    string s1 = getFieldComma(s, 5);
                    string s2 = getFieldComma(s, 15);
                    if (s1.Trim() != "") el1.SetAttribute("ВД" + VD_no.ToString() + "_П", s1);
                    if (s2.Trim() != "") el1.SetAttribute("ВД" + VD_no.ToString() + "_Б", s2);
                    if (s1 != "" || s2 != "") VD_no++;
                }
                pos += 1;
                sId++;
            }
        }
        /// <summary>
        /// Конвертация неформального представления отчетности в КЛИКО-форму
        /// </summary>
        public override void makeSolsavanForm()
        {
           // Reverse direction: every child of the first Гарантии becomes one main line of 24
           // columns plus up to four "K" lines.
           try
            {
                XmlNodeList dp2Ps = xml.GetElementsByTagName("ДанныеUP2");
                // Without a data block, the method returns without adding any form to rep.
                if (dp2Ps == null || dp2Ps.Count <= 0) return;

                // Only the first ДанныеUP2 is used, and the indexer yields null when it has no
                // Гарантии child.
                XmlNode gar = dp2Ps[0]["Гарантии"];
                SolsavanForm frm = new SolsavanForm("UP2A");

                if (gar != null)
                {
                    // Every child node is treated as a deal; its name is not checked.
                    foreach (XmlNode d in gar.ChildNodes)
                    {
                        // Must list the same names in the same positions as make_UP2A, so that
                        // columns line up on the round trip.
                        string[] fieldNames = new string[] {
    "ПНомСделки","ТипПринципала","Наим_Принципала","ОГРН_Принципала","SWIFTкод_Принципала","ВД1_П","КодОтношПринципала_сКО",
    "КодВидаОбяз_П","РасшИ_П","ЦельКредита_П","СуммаОбяз_Принципала",
    "ТипБенефициара","Наим_Бенефициара","ОГРН_Бенефициара","SWIFTкод_Бенефициара","ВД1_Б","КодОтношБенефициара_сКО",
    "СрокГарантии","СуммаГарантии","ВидГарантии","РазмерВознаграждения"};
                        SolsavanLine kl = new SolsavanLine();

                        string sPrincType = "";
                        string sBenType = "";
                        for (int i = 0; i < 3; i++)
                        {
                            string attrValue = nvl(d.Attributes[fieldNames[i]]);
                            if (fieldNames[i] == "ТипПринципала")
                            {
                                sPrincType = attrValue;
                            }
                            kl.Add(attrValue);
                        }
                        // Two identifier columns (3 and 4) are always added, with an unknown type
                        // giving two empties, so that later columns keep their positions.
                        switch (sPrincType)
                        {
                            case "1":
                                kl.Add(nvl(d.Attributes["ОГРН_Принципала"]));
                                kl.Add("");
                                break;
                            case "2":
                                kl.Add(nvl(d.Attributes["РНКО_Принципала"]));
                                kl.Add("");
                                break;
                            case "3":
                                kl.Add(nvl(d.Attributes["НР_Принципала"]));
                                kl.Add("");
                                break;
                            case "4":
                                // Splits the SWIFT value into the first 8 characters and up to 3
                                // more, e.g. "ABCDEFGHXXX" → "ABCDEFGH", "XXX". A value of 8
                                // characters or fewer goes whole into column 3, with "" in column
                                // 4.
                                string swift = nvl(d.Attributes["SWIFTкод_Принципала"]);
                                kl.Add(swift.Length > 8 ? swift.Substring(0, 8) : swift);
                                kl.Add(swift.Length > 8 ? swift.Substring(8, Math.Min(3, swift.Length - 8)) : "");
                                break;
                            case "5":
                                kl.Add(nvl(d.Attributes["ИНН_Принципала"]));
                                kl.Add("");
                                break;
                            default:
                                kl.Add("");
                                kl.Add("");
                                break;
                        }

                        // Columns 5–12, including ВД1_П at column 5 and the beneficiary type at
                        // column 11.
                        for (int i = 5; i < 13; i++)
                        {
                            string attrValue = nvl(d.Attributes[fieldNames[i]]);
                            if (fieldNames[i] == "ТипБенефициара")
                            {
                                sBenType = attrValue;
                            }
                            kl.Add(attrValue);
                        }
                        // Beneficiary identifier in columns 13 and 14, following the same rules as
                        // the principal switch.
                        switch (sBenType)
                        {
                            case "1":
                                kl.Add(nvl(d.Attributes["ОГРН_Бенефициара"]));
                                kl.Add("");
                                break;
                            case "2":
                                kl.Add(nvl(d.Attributes["РНКО_Бенефициара"]));
                                kl.Add("");
                                break;
                            case "3":
                                kl.Add(nvl(d.Attributes["НР_Бенефициара"]));
                                kl.Add("");
                                break;
                            case "4":
                                string swift = nvl(d.Attributes["SWIFTкод_Бенефициара"]);
                                kl.Add(swift.Length > 8 ? swift.Substring(0, 8) : swift);
                                kl.Add(swift.Length > 8 ? swift.Substring(8, Math.Min(3, swift.Length - 8)) : "");
                                break;
                            case "5":
                                kl.Add(nvl(d.Attributes["ИНН_Бенефициара"]));
                                kl.Add("");
                                break;
                            default:
                                kl.Add("");
                                kl.Add("");
                                break;
                        }
                        // Columns 15–20, with non-empty СрокГарантии converted back to dd.mm.yyyy.
                        for (int i = 15; i < fieldNames.Length; i++)
                        {
                            string attrValue = nvl(d.Attributes[fieldNames[i]]);
                            if (attrValue != "")
                            {
                                if (fieldNames[i] == "СрокГарантии")
                                {
                                    attrValue = KcConverter.yyyy_mm_dd_to_dd_mm_yyyy(attrValue);
                                }
                                if (fieldNames[i] == "ОтчДатаПлан")
                                {
                                    attrValue = KcConverter.yyyy_mm_dd_to_dd_mm_yyyy(attrValue);
                                }
                                if (fieldNames[i] == "ОтчДатаПролонгируемойСделки")
                                {
                                    attrValue = KcConverter.yyyy_mm_dd_to_dd_mm_yyyy(attrValue);
                                }
                            }
                            kl.Add(attrValue);
                        }

                        // Three fixed trailing columns (21–23) bring the main line to 24 columns;
                        // continuation lines end with a different fixed triple.
                        kl.Add("1");
                        kl.Add("1");
                        kl.Add("");
                        frm.addLine(kl);

                        // Only ВД2 to ВД5 are read back, so a deal gets at most four "K" lines; a
                        // pair that is blank after trimming produces no line.
                        for (int i = 2; i < 6; i++)
                        {
                            string s1 = nvl(d.Attributes["ВД" + i.ToString() + "_П"]);
                            string s2 = nvl(d.Attributes["ВД" + i.ToString() + "_Б"]);
                            if (s1.Trim() != "" || s2.Trim() != "")
                            {
                                // Layout: column 0 is "", column 1 is "K", columns 2–4 are empty,
                                // column 5 is s1, columns 6–14 are empty, column 15 is s2, columns
                                // 16–20 are empty, then the three fixed values. That gives 24
                                // columns, with s1 and s2 at the positions make_UP2A reads.
                                kl = new SolsavanLine();
                                kl.Add("");
                                kl.Add("K");
                                for (int j = 3; j < 6; j++)
                                {
                                    kl.Add("");
                                }
                                kl.Add(s1);
                                for (int j = 7; j < 16; j++)
                                {
                                    kl.Add("");
                                }
                                kl.Add(s2);
                                for (int j = 17; j < 22; j++)
                                {
                                    kl.Add("");
                                }
                                kl.Add("1");
                                kl.Add("0");
                                kl.Add("1");
                                frm.addLine(kl);
                            }
                        }
                    }
                    // One UP2A form holding all deals is added, but only when Гарантии exists.
                    this.rep.AddForm(frm);
                }

            }
            catch (Exception e)
            {
                // The message is wrapped with a report-level prefix; the original exception type
                // and stack are not kept.
                throw new Exception("Ошибка формирования отчета Solsavan : \n" + e.Message);
            }
        }
    }
}
