/*
 * Converts one SOLSAVAN report for form 0409025 into an XML string, and turns that XML back into
 * an SVR form. ConvertToXmlLine parses the input text and builds the root and service details
 * through base-class helpers. It then trims the Составитель element, and makeDataF025 turns the
 * SVR rows into Раздел1Данные elements with nested Раздел2Данные children. Protocol and info parts
 * are added after that, and the document is serialised. makeSolsavanForm reads the same
 * Данные025/Раздел1и2 tree from the shared xml field and writes one line per section-1 element,
 * then one line per child, padded to the column positions the parser reads.
 */
using System.Xml;

namespace CnvSolsavanXml
{
    /// <summary>
    /// //Формы отчетности 0409025 "Сведения об акционерах" с кодами ОКУД 0409025
    /// </summary>
    class KcCnvKVP1 : KcConverter
    {
        /// <summary>
        /// Working form and current line; both are reassigned on every makeSolsavan025 call and
        /// nothing else reads them.
        /// </summary>
        private SolsavanForm fm;
        private SolsavanLine l;

        /// <summary>
        /// Only inl[0] is read, and outl always ends up as a one-element array.
        /// </summary>
        public override void ConvertToXmlLine(string[] inl, out string[] outl)
        {
            string[] omsgbody = new string[1] { "" };
            omsgbody[0] = "";
            outl = omsgbody;

            // Parses the first input string; makeDataF025 later reads its rows through
            // SolsavanStrings, so this must run first.
            GetSolsavanStrings(inl[0]);

            // A new document on each call, so nothing from an earlier conversion stays in the
            // shared xml field that makeSolsavanForm later reads.
            xml = new System.Xml.XmlDocument();
            createRoot("Ф0409025", "urn:cbr-ru:rep0409025:v0.1.4.5");
            
            servRekvLine();

            
            XmlElement F025 = xml.DocumentElement;
            F025.SetAttribute("ВидОЭС", "Отчетность КО");
            F025.SetAttribute("КодФормы","0409025");
            F025.SetAttribute("ОКУД","0409025");
            F025.SetAttribute("Периодичность","квартальная");
            F025.SetAttribute("ВидОтчета","КО");
            F025.SetAttribute("ДатаВремяФормирования", getHeaderMakeDateLine());

            // Assumes servRekvLine left a Составитель child; without one, the next indexer call
            // throws NullReferenceException. Руководитель and ГлавБух are removed only when
            // present, and removing a missing ОГРН attribute does nothing.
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

            // The serialised text passes through removeXmlnsLine before it becomes the single
            // output string.
            omsgbody[0] = SaveXmlToLine();
            omsgbody[0]=removeXmlnsLine(omsgbody[0]);
            
            outl = omsgbody;
        }
        private void makeDataF025()
        {
            XmlElement F025 = xml.DocumentElement;
            
            // Ид is fixed at "1", so exactly one Данные025 block is produced per report.
            XmlElement Data025 = xml.CreateElement("Данные025");
            Data025.SetAttribute("Ид", "1");
            F025.AppendChild(Data025);

            XmlElement RZ025 = xml.CreateElement("Раздел1и2");
            
            Data025.AppendChild(RZ025);
            RZ025.SetAttribute("ДатаСобр", "20160101");
            Data025.AppendChild(RZ025);

            XmlElement r10 = null;
            XmlElement r20 = null;
            // Scans from the line seekFormLine returns for SVR up to the line whose first field is
            // END_FORM; if no such line follows, the index runs past SolsavanStrings and throws.
            // The terminator is tested with getField, while data fields are read with
            // getFieldComma.
            for (int i = seekFormLine("SVR"); getField(SolsavanStrings[i],0) !="END_FORM"; i++)
            {
                
                // A non-empty first field starts a section-1 record. Rows with an empty first
                // field are section-2 entries nested under the latest record, so the first SVR row
                // must be a section-1 row for r10 to be set.
                if (getFieldComma(SolsavanStrings[i], 0) !="")
                {
                    r10 = xml.CreateElement("Раздел1Данные");
                    RZ025.AppendChild(r10);
                    r10.SetAttribute("НомПрот", getFieldComma(SolsavanStrings[i],2));
                    // Reorders a DD.MM.YYYY field into YYYYMMDD: characters 6–9 give the year, 3–4
                    // the month and 0–1 the day. A value shorter than ten characters throws
                    // ArgumentOutOfRangeException.
                    r10.SetAttribute("ДатаПрот", getFieldComma(SolsavanStrings[i], 3).Substring(6,4) +  getFieldComma(SolsavanStrings[i], 3).Substring(3,2) +  getFieldComma(SolsavanStrings[i], 3).Substring(0,2));
                    r10.SetAttribute("ПризПринРеш", getFieldComma(SolsavanStrings[i], 1));
                    r10.SetAttribute("ОбщКолГол", getFieldComma(SolsavanStrings[i], 4));
                    r10.SetAttribute("КолГолОблАкц", getFieldComma(SolsavanStrings[i], 5));
                    r10.SetAttribute("КолГолПрогАкц", getFieldComma(SolsavanStrings[i], 6));
                }
                else 
                {
                    r20 = xml.CreateElement("Раздел2Данные");
                    r10.AppendChild(r20);
                    // Section-2 fields run from index 7 to 18, matching the seven blank leading
                    // fields that makeSolsavan025 writes back.
                    r20.SetAttribute("ПорНомАкц", getFieldComma(SolsavanStrings[i], 7));
                    r20.SetAttribute("ТипКодАкц", getFieldComma(SolsavanStrings[i], 8));
                    r20.SetAttribute("ТипАкц", getFieldComma(SolsavanStrings[i], 9));
                    string tmptip =getFieldComma(SolsavanStrings[i], 9);
                    r20.SetAttribute("ПолнНаимАкц", getFieldComma(SolsavanStrings[i], 10));
                    // The identifier in field 11 is stored under an attribute chosen by field 9:
                    // "1" ОГРН, "2" РегНом, "3" КодСВИФТ, "4" or "6" КодНерезидент, "5" ИНН, "7"
                    // ОГРНИП. Any other value writes no identifier attribute.
                    switch (tmptip)
                    { 
                        case "1" :
                            r20.SetAttribute("ОГРН", getFieldComma(SolsavanStrings[i], 11));
                            break;
                        case "2":
                            r20.SetAttribute("РегНом", getFieldComma(SolsavanStrings[i], 11));
                            break;
                        case "3":
                            r20.SetAttribute("КодСВИФТ", getFieldComma(SolsavanStrings[i], 11));
                            break;
                        case "4":
                        case "6":
                            r20.SetAttribute("КодНерезидент", getFieldComma(SolsavanStrings[i], 11));
                            break;
                        case "5":
                            r20.SetAttribute("ИНН", getFieldComma(SolsavanStrings[i], 11));
                            break;
                        case "7":
                            r20.SetAttribute("ОГРНИП", getFieldComma(SolsavanStrings[i], 11));
                            break;
                    }
                    r20.SetAttribute("КодСтраны", getFieldComma(SolsavanStrings[i], 12));
                    r20.SetAttribute("МестоНахожд", getFieldComma(SolsavanStrings[i], 13));
                    r20.SetAttribute("Адрес", getFieldComma(SolsavanStrings[i], 14));
                    r20.SetAttribute("КодДок", getFieldComma(SolsavanStrings[i], 15));
                    r20.SetAttribute("НомДок", getFieldComma(SolsavanStrings[i], 16));
                    r20.SetAttribute("РеквДок", getFieldComma(SolsavanStrings[i], 17));
                    r20.SetAttribute("КолГолПринАкц", getFieldComma(SolsavanStrings[i], 18));
                }
            }
        }
        
        /// <summary>
        /// Entry point for the XML-to-SOLSAVAN direction; it expects xml to already hold a
        /// Данные025/Раздел1и2 tree.
        /// </summary>
        public override void makeSolsavanForm()
        {
            makeSolsavan025();
        }
        private void makeSolsavan025()
        {
            XmlNodeList Elts = xml.GetElementsByTagName("Ф0409025");
            // Throws NullReferenceException if either Данные025 or Раздел1и2 is missing.
            XmlElement DataF = xml.DocumentElement["Данные025"]["Раздел1и2"];
            fm = new SolsavanForm("SVR");
                foreach (XmlNode DataRZ in DataF)
                {
                    l = new SolsavanLine();
                    // Field 0 of a section-1 line is the number of child entries; a record with
                    // three Раздел2Данные children writes "3". That non-empty value is what
                    // makeDataF025 uses to recognise section-1 rows on the way back in.
                    l.Add(DataRZ.ChildNodes.Count.ToString());
                    l.Add(DataRZ.Attributes["ПризПринРеш"].Value);
                    l.Add(DataRZ.Attributes["НомПрот"].Value);
                    // Turns YYYYMMDD into YYYY-MM-DD for yyyy_mm_dd_to_dd_mm_yyyy; a stored value
                    // shorter than eight characters throws here.
                    string dt1a = DataRZ.Attributes["ДатаПрот"].Value.Substring(0, 4) + "-" +  DataRZ.Attributes["ДатаПрот"].Value.Substring(4, 2)  + "-" + DataRZ.Attributes["ДатаПрот"].Value.Substring(6,2);
                    l.Add(yyyy_mm_dd_to_dd_mm_yyyy(dt1a));
                    l.Add(DataRZ.Attributes["ОбщКолГол"].Value);
                    l.Add(DataRZ.Attributes["КолГолОблАкц"].Value);
                    l.Add(DataRZ.Attributes["КолГолПрогАкц"].Value);
                    // Twelve blanks fill fields 7–18, so the four trailing markers fall at fields
                    // 19–22 on section-1 and section-2 lines alike.
                    for (int i = 0; i < 12; i++)
                    {
                        l.Add(string.Empty);
                    }
                    l.Add("D"); l.Add("1"); l.Add("1"); l.Add("");
                    fm.addLine(l);
                    for (int j=0; j < DataRZ.ChildNodes.Count; j++)
                    {
                        l = new SolsavanLine();
                        // Seven blanks keep field 0 empty, so the line reads back as a section-2
                        // row, and place ПорНомАкц at field 7.
                        for (int i = 0; i < 7; i++)
                        {
                            l.Add(string.Empty);
                        }
                        l.Add(DataRZ.ChildNodes[j].Attributes["ПорНомАкц"].Value);
                        l.Add(DataRZ.ChildNodes[j].Attributes["ТипКодАкц"].Value);
                        string tmptip = DataRZ.ChildNodes[j].Attributes["ТипАкц"].Value;
                        l.Add(DataRZ.ChildNodes[j].Attributes["ТипАкц"].Value);
                        l.Add(DataRZ.ChildNodes[j].Attributes["ПолнНаимАкц"].Value);

                        // Every attribute is read through .Value, so a missing attribute throws
                        // NullReferenceException. A ТипАкц outside 1–7 adds no identifier, and the
                        // later fields shift one position left.
                        switch (tmptip)
                        {
                            case "1":
                                l.Add(DataRZ.ChildNodes[j].Attributes["ОГРН"].Value);
                                break;
                            case "2":
                                l.Add(DataRZ.ChildNodes[j].Attributes["РегНом"].Value);
                                break;
                            case "3":
                                l.Add(DataRZ.ChildNodes[j].Attributes["КодСВИФТ"].Value);
                                break;
                            case "4":
                            case "6":
                                l.Add(DataRZ.ChildNodes[j].Attributes["КодНерезидент"].Value);
                                break;
                            case "5":
                                l.Add(DataRZ.ChildNodes[j].Attributes["ИНН"].Value);
                                break;
                            case "7":
                                l.Add(DataRZ.ChildNodes[j].Attributes["ОГРНИП"].Value);
                                break;
                        }
                        l.Add(DataRZ.ChildNodes[j].Attributes["КодСтраны"].Value);
                        l.Add(DataRZ.ChildNodes[j].Attributes["МестоНахожд"].Value);
                        l.Add(DataRZ.ChildNodes[j].Attributes["Адрес"].Value);
                        l.Add(DataRZ.ChildNodes[j].Attributes["КодДок"].Value);
                        l.Add(DataRZ.ChildNodes[j].Attributes["НомДок"].Value);
                        l.Add(DataRZ.ChildNodes[j].Attributes["РеквДок"].Value);
                        l.Add(DataRZ.ChildNodes[j].Attributes["КолГолПринАкц"].Value);
                        l.Add("U"); l.Add("1");
                        // The first child carries "2" and an empty last field; every later child
                        // carries "0" and "2".
                        if (j == 0)
                        { l.Add("2");
                          l.Add("");
                        }
                        else
                        {l.Add("0");
                         l.Add("2");
                        }
                        fm.addLine(l);
                    }
                }
                // One SVR form holding every line from all records is added to rep.
                rep.AddForm(fm);
        }
    }
}
