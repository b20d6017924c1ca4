/*
 * Converts comma-separated report lines, grouped into SOD_HC, F051 and F052 sections, into an XML
 * document with a ФAFL root that lists affiliated persons and the links between them, and converts
 * such XML back into F051 and F052 forms. ConvertToXmlLine drives the forward path: it builds the
 * root and service details, makeData051Line reads both sections into Форма051 and Форма052, and
 * the remaining steps finish the document before it is saved to one string. makeSolsavanForm
 * drives the reverse path from the xml field. On that path, make_str puts each element's
 * attributes back into column positions that match the field numbers read on the forward path.
 * Both directions share the inherited xml, SolsavanStrings, empty and serr state, so
 * makeSolsavanForm needs xml to be loaded first.
 */
using System;
using System.Windows;
using System.Xml;
using System.Windows.Forms;

namespace CnvSolsavanXml
{
    /// <summary>
    /// Overrides the two KcConverter entry points, ConvertToXmlLine and makeSolsavanForm; all other
    /// members are private steps or header setters called from them.
    /// </summary>
    class KcCnvKHC : KcConverter
    {
        public override void ConvertToXmlLine(string[] inl, out string[] outl)
        {
            // serr collects error text for this run; resetting it keeps errors from an earlier
            // conversion from making this one throw.
            serr = "";
            outl = new string[] { "" };
            outl[0] = "";
            // Only the first input element is read; the section loops below scan the
            // SolsavanStrings it fills.
            GetSolsavanStrings(inl[0]);
            try
            {
                xml = new XmlDocument();
                
                // The root starts with this namespace, and its xmlns attribute is overwritten with
                // another value once the form data has been built.
                createRoot("ФAFL", "urn:cbr-ru:repAFL:v1.0.4.5");
                                
                servRekvLine();
                XmlElement rootElem = xml.DocumentElement;
                // If Составитель or its ГлавБух child is missing, the lookup or RemoveChild throws
                // and the empty catch ignores it, so the removal is best effort.
                try
                {
                    XmlElement xmlElem1 = (XmlElement) rootElem["Составитель"];
                    XmlNode xmlElemDel = xmlElem1["ГлавБух"];
                    xmlElem1.RemoveChild(xmlElemDel);
                }
                catch
                {
                }
                
                makeData051Line();
                
                makeData052Line();
                
                // Set after all data elements are appended; removeXmlnsLine then works on the
                // saved text.
                xml.DocumentElement.SetAttribute("xmlns", "urn:cbr-ru:repAFL:v1.1.4.5");
                    
                makePoyasnLine();
                makeProtLine();
                makeXmlInfPCLine();
            }
            catch (Exception e1)
            {
                // A failure in any build step is added to serr instead of being thrown at once, so
                // messages that helper steps already placed in serr are kept with it.
                serr = serr + "\n" + e1.Message;
            }
            // On any error this throws before saving, so the caller gets no XML and outl holds
            // only the single empty string.
            if (serr != "")
                throw new Exception(serr);
            
            outl[0] = SaveXmlToLine();
            outl[0] = removeXmlnsLine(outl[0]);
        }
        
        /// <summary>
        /// Reads the SOD_HC, F051 and F052 sections of SolsavanStrings, so it fills both Форма051
        /// and Форма052; each loop runs from the line seekFormLine returns until isEndForm reports
        /// the section end.
        /// </summary>
        private void makeData051Line()
        {
            XmlElement datOtch = xml.DocumentElement;
            
            // Each SOD_HC line overwrites the same two root attributes, so the report kind comes
            // from field 4 of the last line before the end marker.
            for (int n = seekFormLine("SOD_HC"); n < SolsavanStrings.Length; n++)
            {
                string sSod = "";
                try
                {
                    sSod = SolsavanStrings[n];
                }
                catch
                {
                    sSod = "";
                }
                if (isEndForm(sSod))
                    break;
                
                datOtch.SetAttribute("Периодичность", "нерегулярная");
                datOtch.SetAttribute("ВидОтчета", getFieldComma(sSod, 4));
            }
            
            int i = 0;
            // ДанныеAFL and both form elements are created before any section line is read, so
            // they exist even when a section is empty.
            XmlElement AFL = xml.CreateElement("ДанныеAFL");
            datOtch.AppendChild(AFL);
            XmlElement Data051 = xml.CreateElement("Форма051");
            AFL.AppendChild(Data051);
            XmlElement Data052 = xml.CreateElement("Форма052");
            AFL.AppendChild(Data052);
            
            // Counts every F051 line read, main or continuation; zero means the section is empty
            // and triggers the НетДанных case at the end.
            int i_f051 = 0;
            
            i = seekFormLine("F051");
            for (; i < SolsavanStrings.Length; i++)
            {
                string s;
                try
                {
                    s = SolsavanStrings[i];
                }
                catch
                {
                    s = "";
                }
                if (isEndForm(s))
                    break;
                
                i_f051 = i_f051 + 1;
                // A non-empty field 0 (change code) starts a new affiliated person; a line with an
                // empty field 0 is a continuation that can only add another basis to the previous
                // person.
                if (getFieldComma(s, 0).Length > 0)
                {
                    XmlElement AfLico = xml.CreateElement("АффилированноеЛицо");
                    Data051.AppendChild(AfLico);
                    // The type is tested with IndexOf, so a value containing both "1" and "2"
                    // receives both attribute sets.
                    string Affkod = getFieldComma(s, 3);
                    
                    AfLico.SetAttribute("ИндивидуальныйКод", getFieldComma(s, 2));
                    AfLico.SetAttribute("КодИзмененийАЛ", getFieldComma(s, 0));
                    AfLico.SetAttribute("ДатаИзмененийАЛ", CnvStrDateToDisDate(getFieldComma(s,1)));
                    AfLico.SetAttribute("ТипКодаАффилЛица", getFieldComma(s, 3));
                    
                    //код типа аффилированного лица
                    if (Affkod.Length > 0)
                    {
                        if (Affkod.IndexOf("1") != -1)
                        {
                            // Legal-entity data comes from fields 4 to 7, 9 and 10, and field 8 is
                            // not read; each attribute is removed again if empty, so the element
                            // keeps only filled values.
                            AfLico.SetAttribute("КраткоеНаименованиеЮрЛица", getFieldComma(s, 4));
                            AfLico.SetAttribute("ПолноеНаименованиеЮрЛица", getFieldComma(s, 5));
                            AfLico.SetAttribute("ЮрАдрес", getFieldComma(s, 6));
                            AfLico.SetAttribute("ПочтАдрес", getFieldComma(s, 7));
                            AfLico.SetAttribute("КодОКПО", getFieldComma(s, 9));
                            AfLico.SetAttribute("КодИНН", getFieldComma(s, 10));
                            
                            RemoveIfEmptyXmlAttribute(AfLico, "КраткоеНаименованиеЮрЛица");
                            RemoveIfEmptyXmlAttribute(AfLico, "ПолноеНаименованиеЮрЛица");
                            RemoveIfEmptyXmlAttribute(AfLico, "ЮрАдрес");
                            RemoveIfEmptyXmlAttribute(AfLico, "ПочтАдрес");
                            RemoveIfEmptyXmlAttribute(AfLico, "КодОКПО");
                            RemoveIfEmptyXmlAttribute(AfLico, "КодИНН");
                        }
                        if (Affkod.IndexOf("2") != -1)
                        {
                            // Individual-person data takes fields 4 to 10 without a gap.
                            AfLico.SetAttribute("ФамилияФизЛица", getFieldComma(s, 4));
                            AfLico.SetAttribute("ИмяОтчФизЛица", getFieldComma(s, 5));
                            AfLico.SetAttribute("Гражданство", getFieldComma(s, 6));
                            AfLico.SetAttribute("МестоЖительства", getFieldComma(s, 7));
                            AfLico.SetAttribute("КодДокумента", getFieldComma(s, 8));
                            AfLico.SetAttribute("СерияДокумента", getFieldComma(s, 9));
                            AfLico.SetAttribute("НомерДокумента", getFieldComma(s, 10));
                            
                            RemoveIfEmptyXmlAttribute(AfLico, "ФамилияФизЛица");
                            RemoveIfEmptyXmlAttribute(AfLico, "ИмяОтчФизЛица");
                            RemoveIfEmptyXmlAttribute(AfLico, "Гражданство");
                            RemoveIfEmptyXmlAttribute(AfLico, "МестоЖительства");
                            RemoveIfEmptyXmlAttribute(AfLico, "КодДокумента");
                            RemoveIfEmptyXmlAttribute(AfLico, "СерияДокумента");
                            RemoveIfEmptyXmlAttribute(AfLico, "НомерДокумента");
                        }
                    }
                    
                    AfLico.SetAttribute("АкцииАффЛица", getFieldComma(s, 14));
                    AfLico.SetAttribute("АкцииКО", getFieldComma(s, 15));
                    
                    RemoveIfEmptyXmlAttribute(AfLico, "АкцииАффЛица");
                    RemoveIfEmptyXmlAttribute(AfLico, "АкцииКО");
                    
                    //1-ое основание 
                    XmlElement Osnov = xml.CreateElement("Основание");
                    // Every new person gets a first Основание from fields 11 to 13 even when they
                    // are blank; only Примечания is dropped when empty, while the date and code
                    // stay.
                    AfLico.AppendChild(Osnov);                    
                    Osnov.SetAttribute("ДатаНаступленияОснования", CnvStrDateToDisDate(getFieldComma(s, 11)));
                    Osnov.SetAttribute("КодОснования", getFieldComma(s, 12));
                    Osnov.SetAttribute("Примечания", getFieldComma(s, 13));
                    
                    RemoveIfEmptyXmlAttribute(Osnov, "Примечания");
                }
                else if (getFieldComma(s, 11).Length > 0)
                {
                    XmlElement Osnov = xml.CreateElement("Основание");
                    // A continuation line must follow a main line, since LastChild is the person
                    // it attaches to. Example: a main line followed by a line with an empty field
                    // 0 and a filled field 11 gives one АффилированноеЛицо with two Основание
                    // children.
                    Data051.LastChild.AppendChild(Osnov);
                    Osnov.SetAttribute("ДатаНаступленияОснования", CnvStrDateToDisDate(getFieldComma(s, 11)));
                    Osnov.SetAttribute("КодОснования", getFieldComma(s, 12));                                        
                    Osnov.SetAttribute("Примечания", getFieldComma(s, 13));
                    
                    RemoveIfEmptyXmlAttribute(Osnov, "Примечания");
                }           
            }
            
            int i_f052 = 0;
            string sDa;
            
            i = seekFormLine("F052");
            for (; i < SolsavanStrings.Length; i++)
            {
                try
                {
                    sDa = SolsavanStrings[i];
                }
                catch
                {
                    sDa = "";
                }
                if (isEndForm(sDa))
                    break;
                
                i_f052 = i_f052 + 1;
                if (getFieldComma(sDa, 0).Length > 0)
                {
                    // СуммарныйПроцент comes only from field 7 of the first F052 line, and only
                    // when that line is a main line; field 7 of later lines is ignored.
                    if (i_f052 == 1)
                    {
                        Data052.SetAttribute("СуммарныйПроцент", getFieldComma(sDa, 7));
                        
                        RemoveIfEmptyXmlAttribute(Data052, "СуммарныйПроцент");
                    }
                    
                    XmlElement VzLico = xml.CreateElement("Взаимосвязь");
                    Data052.AppendChild(VzLico);
                    // Field 6 decides whether the link gets its first КодОснованияПринадлежности
                    // child.
                    string affG = getFieldComma(sDa, 6);
                    VzLico.SetAttribute("НомерВзаимосвязи", getFieldComma(sDa, 2));
                    VzLico.SetAttribute("КодИзмененийГЛ", getFieldComma(sDa, 0));
                    VzLico.SetAttribute("ДатаИзмененийГЛ",CnvStrDateToDisDate(getFieldComma(sDa, 1)));
                    VzLico.SetAttribute("КодАффЛица2", getFieldComma(sDa, 3));
                    VzLico.SetAttribute("КодАффЛица3", getFieldComma(sDa, 4));
                    VzLico.SetAttribute("ПроцентГолосов", getFieldComma(sDa, 5));
					
					// Only ПроцентГолосов is pruned when empty; the other link attributes stay
					// even if blank.
					RemoveIfEmptyXmlAttribute(VzLico, "ПроцентГолосов");
					
                    if (affG.Length > 0)
                    {
                        XmlElement Osn = xml.CreateElement("КодОснованияПринадлежности");
                        VzLico.AppendChild(Osn);      
                        Osn.SetAttribute("КодОснованияГруппа", getFieldComma(sDa, 6));
                    }
                }
                else if (getFieldComma(sDa, 6).Length > 0)
                {
                    // A continuation line adds another group code to the most recent Взаимосвязь;
                    // a line with both field 0 and field 6 empty is counted but adds nothing.
                    XmlElement Osn = xml.CreateElement("КодОснованияПринадлежности");
                    Data052.LastChild.AppendChild(Osn);
                    Osn.SetAttribute("КодОснованияГруппа", getFieldComma(sDa, 6));
                }
            }
            
            // Only the F051 count decides the no-data case; F052 lines are ignored. The НетДанных
            // element placed inside ДанныеAFL is the marker that makeSolsavanForm looks for.
            if (i_f051 == 0)
            {
                empty = "0";
                RemoveIfEmptyXmlElement(AFL, "ДанныеAFL");
                
                XmlElement NetDannyh = xml.CreateElement("НетДанных");
                AFL.AppendChild(NetDannyh);                                
            }
        }
        /// <summary>
        /// Nothing happens here, because makeData051Line already fills Форма052.
        /// </summary>
        private void makeData052Line()
        {
        }
        /// <summary>
        /// Rebuilds the forms from xml. The no-data case is decided by whether a НетДанных element
        /// exists anywhere in the document, not by the current empty value, so it also holds for
        /// XML that this class did not build.
        /// </summary>
        public override void makeSolsavanForm()
        {
            SolsavanForm datKHC1 = new SolsavanForm("F051");
            SolsavanForm datKHC2 = new SolsavanForm("F052");
            
            if (xml.GetElementsByTagName("НетДанных").Count > 0)
                empty = "0";
            else
                empty = "";
            if (empty == "0")
            {
                // With no data, both forms are added without lines and makeFTX4 receives the
                // combined form name.
                rep.AddForm(datKHC1);
                rep.AddForm(datKHC2);
                
                makeFTX4("F051-052");
            }
            else
            {
                form051(datKHC1);
                form052(datKHC2);
                
                // Header fields are filled only when there is data.
                makePrivate_SOD();
            }
        }
        
        private void form051(SolsavanForm datKHC)
        {
            // "s4" is not an attribute: make_str replaces it with the seven type-dependent columns
            // 4 to 10.
            string[] flds = new string[] { "КодИзмененийАЛ", "ДатаИзмененийАЛ",
                "ИндивидуальныйКод", "ТипКодаАффилЛица", "s4"};
            XmlNode  dat = xml.GetElementsByTagName("Форма051")[0];
                
            make_str(datKHC, flds, dat, 51);

            rep.AddForm(datKHC);
        }

        private void form052(SolsavanForm datKHC)
        {
            string[] flds = new string[] {"КодИзмененийГЛ", "ДатаИзмененийГЛ",
                "НомерВзаимосвязи", "КодАффЛица2", "КодАффЛица3", "ПроцентГолосов" };
            XmlNode  dat = xml.GetElementsByTagName("Форма052")[0];
            
            // Without a Форма052 element the F052 form is not added at all.
            if (dat != null)
            {
                make_str(datKHC, flds, dat, 52);
                
                rep.AddForm(datKHC);
            }
        }
        
        /// <summary>
        /// Turns each child of dat into one or more SolsavanLine rows, and n1 (51 or 52) selects
        /// the layout. Column positions mirror the field numbers read in makeData051Line, so any
        /// change must keep both sides in step.
        /// </summary>
        private void make_str(SolsavanForm datKHC, string[] flds, XmlNode dat, int n1)
        {
            if (n1 == 51)
            {
                for (int i = 0; i < dat.ChildNodes.Count; i++)
                {
                    SolsavanLine line1 = new SolsavanLine();
                    for (int j = 0; j < flds.Length; j++)
                    {
                        if (flds[j] == "s4")
                        {
                            // Here the type must equal "1" or "2" exactly, while the forward read
                            // uses IndexOf; for any other value no columns are added and every
                            // later column moves left.
                            if (nvl(dat.ChildNodes[i], flds[3]) == "1")
                            {
                                string[]  flds1 = new string[] {
                                    "КраткоеНаименованиеЮрЛица",
                                    "ПолноеНаименованиеЮрЛица",
                                    "ЮрАдрес",
                                    "ПочтАдрес",
                                    "КодОКПО",
                                    "КодИНН"};
                                // The six attributes plus the inserted blank give seven cells:
                                // short name, full name, legal address, postal address, blank,
                                // OKPO, INN. They land in columns 4 to 10 with column 8 blank,
                                // matching the forward read that skips field 8.
                                for (int k1 = 0; k1 < 6; k1++)
                                {
                                    if (k1 == 4)//код в ОКПО, который отсутствует в xmle
                                        line1.Add("");
                                    nvl(dat.ChildNodes[i], flds1[k1]);
                                    line1.Add(nvl(dat.ChildNodes[i], flds1[k1]));
                                }
                            }
                            else if (nvl(dat.ChildNodes[i], flds[3]) == "2")
                            {
                                string[]  flds1 = new string[] {
                                    "ФамилияФизЛица",
                                    "ИмяОтчФизЛица",
                                    "Гражданство",
                                    "МестоЖительства",
                                    "КодДокумента",
                                    "СерияДокумента",
                                    "НомерДокумента"};
                                for (int k1 = 0; k1 < 7; k1++)
                                {
                                    nvl(dat.ChildNodes[i], flds1[k1]);
                                    line1.Add(nvl(dat.ChildNodes[i], flds1[k1]));
                                }
                            }                          
                        
                        }
                        else
                        {
                            string sS;
                            // Dates are turned back from the XML form by CnvDisDateToStrDate;
                            // other attributes are copied as nvl returns them.
                            if ((flds[j] == "ДатаИзмененийАЛ")
                                ||(flds[j] == "ДатаНаступленияОснования") 
                                ) 
                                sS = CnvDisDateToStrDate(nvl(dat.ChildNodes[i], flds[j]));
                            else 
                                sS = nvl(dat.ChildNodes[i], flds[j]);
                            line1.Add(sS);
                        }
                    }
                
                    // The children are the Основание elements: the first one completes line1, and
                    // each further one becomes a row of its own.
                    if (dat.ChildNodes[i].HasChildNodes)
                    {
                        for (int j = 0; j < dat.ChildNodes[i].ChildNodes.Count; j++)
                        {
                            XmlNode dat1 = dat.ChildNodes[i].ChildNodes[j];
                        
                            if (j == 0)
                            {
                                // Head row width: 4 fixed columns, 7 type columns, 3 basis
                                // columns, 2 share columns and 3 trailing values give 19 columns.
                                line1.Add(CnvDisDateToStrDate(nvl(dat1,"ДатаНаступленияОснования")));
                                line1.Add(nvl(dat1,"КодОснования"));
                                line1.Add(nvl(dat1,"Примечания"));
                                
                                line1.Add(nvl(dat.ChildNodes[i], "АкцииАффЛица"));
                                line1.Add(nvl(dat.ChildNodes[i], "АкцииКО"));
                                
                                // The trailing values differ between the head row (1, 1, blank)
                                // and the extra basis rows (1, 0, 1).
                                line1.Add("1");
                                line1.Add("1");
                                line1.Add("");
                                datKHC.addLine(line1);
                            }
                            else
                            {
                                SolsavanLine line2 = new SolsavanLine();
                                // Eleven blanks pad columns 0 to 10, so the basis lands in columns
                                // 11 to 13 as in the head row; the share columns stay blank, for
                                // 19 columns in total.
                                for (int k = 0; k < 11; k++)
                                {
                                    line2.Add("");
                                }
                                line2.Add(CnvDisDateToStrDate(nvl(dat1,"ДатаНаступленияОснования")));
                                line2.Add(nvl(dat1,"КодОснования"));
                                line2.Add(nvl(dat1,"Примечания"));
                                line2.Add("");
                                line2.Add("");
                                line2.Add("1");
                                line2.Add("0");
                                line2.Add("1");
                                datKHC.addLine(line2);
                            }
                        }
                    }
                    else
                    {
                        // With no basis children the row has no basis columns, so the shares shift
                        // to columns 11 and 12; XML built by makeData051Line always has at least
                        // one Основание, so this occurs only for other input.
                        line1.Add(nvl(dat.ChildNodes[i], "АкцииАффЛица"));
                        line1.Add(nvl(dat.ChildNodes[i], "АкцииКО"));
                        
                        line1.Add("1");
                        line1.Add("1");
                        line1.Add("");
                        datKHC.addLine(line1);
                    }
                }
            }
            
            if (n1 == 52)
            {
                // The total percentage is read once and repeated in column 7 of every head row,
                // while the forward read took it only from the first line.
                string sPr = nvl(dat, "СуммарныйПроцент");
                
                for (int i = 0; i < dat.ChildNodes.Count; i++)
                {
                    SolsavanLine line1 = new SolsavanLine();
                    for (int j = 0; j < flds.Length; j++)
                    {
                        string s = nvl(dat.ChildNodes[i], flds[j]);
                        if (flds[j] == "ДатаИзмененийГЛ")
                            line1.Add(CnvDisDateToStrDate(s));
                        else
                            line1.Add(s);
                    }
                
                    if (dat.ChildNodes[i].HasChildNodes)
                    {
                        for (int j = 0; j < dat.ChildNodes[i].ChildNodes.Count; j++)
                        {
                            XmlNode dat1 = dat.ChildNodes[i].ChildNodes[j];
                        
                            if (j == 0)
                            {
                                // Head row: link fields in columns 0 to 5, group code in 6, total
                                // percentage in 7, then three trailing values, giving 11 columns.
                                line1.Add(nvl(dat1,"КодОснованияГруппа"));
                                line1.Add(sPr);
                                line1.Add("1");
                                line1.Add("1");
                                line1.Add("");
                                datKHC.addLine(line1);
                            }
                            else
                            {
                                SolsavanLine line2 = new SolsavanLine();
                                // Six blanks pad columns 0 to 5, so the extra group code lands in
                                // column 6 and column 7 stays blank.
                                for (int k = 0; k < 6; k++)
                                {
                                    line2.Add("");
                                }
                                line2.Add(nvl(dat1,"КодОснованияГруппа"));
                                line2.Add("");
                                line2.Add("1");
                                line2.Add("0");
                                line2.Add("1");
                                datKHC.addLine(line2);
                            }
                        }
                    }
                    else
                    {
                        // A link without a group code leaves column 6 blank but still carries the
                        // total percentage.
                        line1.Add("");
                        line1.Add(sPr);
                        line1.Add("1");
                        line1.Add("1");
                        line1.Add("");
                        datKHC.addLine(line1);
                    }
                }
            }
        }
        
        /// <summary>
        /// Fills the report header fields from the root; formokud is always set, while reptype and
        /// period are set only when a ФAFL root exists.
        /// </summary>
        public void makePrivate_SOD()
        {
            XmlNode rootElem = xml.GetElementsByTagName("ФAFL")[0];
            
            formokud = "0409051";
            
            if (rootElem != null)
            {
                reptype = nvl(rootElem, "ВидОтчета");
                
                // The same fixed value that the forward path writes to Периодичность.
                period = "нерегулярная";
            }
        }
        private void makeProtLine()
        {
    		makeXmlProtocolLine();
        }
    }
}
