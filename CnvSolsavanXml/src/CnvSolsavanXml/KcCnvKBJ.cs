/*
 * Converts the UP1 deals report between Solsavan text lines and XML. ConvertToXmlLine sets the
 * header and calls makeDataUP1Line, where make_UP1B turns each UP1B line into one Сделка element.
 * makeSolsavanForm reads those elements back into a UP1B form in the same field order. The
 * counterparty identifier is the only part not mapped one-to-one: field 4 holds a type code that
 * picks both the attribute name and how fields 6 and 7 are used.
 */
using System;
using System.Windows.Forms;
using System.Xml;

namespace CnvSolsavanXml {
	class KcCnvKBJ : KcConverter {
        /// <summary>
        /// serr is cleared first, and any exception during the build is appended to it. A non-empty
        /// serr then aborts with one exception, so no output is returned for a failed document.
        /// </summary>
        public override void ConvertToXmlLine(string[] inl, out string[] outl) {
			serr = "";
            outl = new string[1]{""};
			outl[0] = "";
           	GetSolsavanStrings(inl[0]);
            try {
            	xml = new XmlDocument();
            	createRoot("ФUP1", "urn:cbr-ru:repUP1:v1.1.4.5");
            	servRekvLine();
            	XmlElement doc = xml.DocumentElement;
            	doc.SetAttribute("ВидОЭС", "Отчетность КО");
            	doc.SetAttribute("КодФормы", "UP1");
            	doc.SetAttribute("ОКУД", "0409999");
            	doc.SetAttribute("ВидОтчета", "Отчет о совершенных сделках");
            	doc.SetAttribute("Периодичность", "нерегулярная");
            	doc.SetAttribute("ДатаВремяФормирования", getHeaderMakeDateLine());
            	makeDataUP1Line();
            	makePoyasnLine();
            	makeProtLine();
            	makeXmlInfPCLine();
            }
            catch (Exception ex) {
            	serr = serr + "\n" + ex.Message;
            }
            if (serr != "") throw new Exception(serr);
            outl[0] = SaveXmlToLine();
            outl[0] = removeXmlnsLine(outl[0]);
        }
        
		private void makeProtLine() {
			makeXmlProtocolLine();	
		}
        
		/// <summary>
		/// Removes every dot, so dd.mm.yyyy becomes ddmmyyyy.
		/// </summary>
		public string dd_mm_yyyy_to_ddmmyyyy(string d) {
			return d.Replace(".", "");
		}
		
        private void makeDataUP1Line() {
            XmlElement doc = xml.DocumentElement;
            XmlElement dcl = xml.CreateElement("ДанныеUP1");
            dcl.SetAttribute("Ид", "1");
            doc.AppendChild(dcl);
            XmlElement xlist = xml.CreateElement("СведенияОСделках");
            dcl.AppendChild(xlist);
            make_UP1B(xlist, "1");
        }
        
		/// <summary>
		/// Every line from the UP1B start until the end marker becomes a Сделка, even a line with
		/// all fields empty. Fields 0–5 map to the first six names and are set only when non-empty.
		/// Field 4 is also kept in ss1 to select the identifier.
		/// </summary>
		private void make_UP1B(XmlElement dat, string num) {
			string line;
			string ss = "UP1B";
			
    		string[] F_nam = { "НомерСделки", "НаименованиеНИ", "ВидСделки", "СделкаИное", 
    		                   "УслИдентКод", "НаименованиеКА", "ОГРН_КА", "СВИФТ_КА", 
    		                   "СтоимостьБал", "СтоимостьОцен", "ЦенаСделки", "СрокИспол", 
    		                   "Ставка", "ПериодичВыплат", "ВыплатыИное", 
    		                   "ВидЗалога", "БалСтоим", 
    		                   "ОтчДатаПлан", "НомСделкиПлан", 
    		                   "ПризПролонг", "ОтчДатаПролонг", "НомСделкиПролонг" };

            int i = seekFormLine(ss);
            int n = 1;

            while (i < SolsavanStrings.Length) {
            	try { line = SolsavanStrings[i]; } catch { line=""; }
            	
            	if (isEndForm(line)) break;

            	XmlElement xst = xml.CreateElement("Сделка");
                dat.AppendChild(xst);
                
                
                string ss1 = "";
                // строка 1 : поля F_nam[0..5]
                for (int j = 0; j < 6; j++) {
                	string ss_r = getFieldComma(line, j);
                    if (F_nam[j] == "УслИдентКод") {
                		ss1 = ss_r;
                	}
                    	
                    if (ss_r != "") xst.SetAttribute(F_nam[j], ss_r);

                }
                string ss2, ss3;
                ss2 = ""; ss3 = "";
                // Codes 1, 2, 3 and 5 store field 6 under their own attribute. Code 4 joins fields
                // 6 and 7 into one SWIFT value. Any other code, including an empty one, adds no
                // identifier attribute.
                switch (ss1) {
                	case "1": ss2="ОГРН_КА"; ss3=getFieldComma(line, 6); break;
                	case "2": ss2="РНКО_КА"; ss3=getFieldComma(line, 6); break;
                	case "3": ss2="НР_КА"; ss3=getFieldComma(line, 6); break;
                	case "4": ss2="СВИФТ_КА"; ss3=getFieldComma(line, 6) + getFieldComma(line, 7); break;
                	case "5": ss2="ИНН_КА"; ss3=getFieldComma(line, 6); break;
                }

				if (ss2!="") xst.SetAttribute(ss2, ss3);

                // Fields from index 8 map directly to F_nam, so the names at 6 and 7 are never
                // used in this loop. The three date fields pass through dd_mm_yyyy_to_yyyy_mm_dd.
                for (int j = 8; j < F_nam.Length; j++) {
    				ss1 = getFieldComma(line, j);
    				if (ss1 != "") {
    					if (F_nam[j] == "СрокИспол") ss1 = dd_mm_yyyy_to_yyyy_mm_dd(ss1); 
    					if (F_nam[j] == "ОтчДатаПлан") ss1 = dd_mm_yyyy_to_yyyy_mm_dd(ss1); 
    					if (F_nam[j] == "ОтчДатаПролонг") ss1 = dd_mm_yyyy_to_yyyy_mm_dd(ss1); 
	   					
    					xst.SetAttribute(F_nam[j], ss1);
    				}

                }

                i++;
                n++;
			}
		}
		
		 
		
		/// <summary>
		/// Each Сделка yields a line of six leading fields, two identifier fields chosen by
		/// УслИдентКод, and then fields 8–21, with the three dates passed through
		/// yyyy_mm_dd_to_dd_mm_yyyy. НомерСделки is read directly, so every deal needs it. Any
		/// failure is rethrown with a Solsavan error prefix. The form is added only when
		/// СведенияОСделках exists.
		/// </summary>
		public override void makeSolsavanForm() {
			try {
				XmlNodeList xnodes = xml.GetElementsByTagName("ДанныеUP1");
				if (xnodes != null && xnodes.Count > 0) {
					XmlNode xnode = xnodes[0];
					XmlNode xSdel = xnode["СведенияОСделках"];
					SolsavanForm f001 = new SolsavanForm("UP1B");
					SolsavanLine sdat; // заполняемая строка
					
               		if (xSdel != null) {
							foreach (XmlNode x in xSdel.ChildNodes) {
								string s_N = x.Attributes["НомерСделки"].Value;
		    					string[] F_nam = { "НомерСделки", "НаименованиеНИ", "ВидСделки", "СделкаИное", 
		    		                   "УслИдентКод", "НаименованиеКА", "ОГРН_КА", "СВИФТ_КА", 
		    		                   "СтоимостьБал", "СтоимостьОцен", "ЦенаСделки", "СрокИспол", 
		    		                   "Ставка", "ПериодичВыплат", "ВыплатыИное", 
		    		                   "ВидЗалога", "БалСтоим", 
		    		                   "ОтчДатаПлан", "НомСделкиПлан", 
		    		                   "ПризПролонг", "ОтчДатаПролонг", "НомСделкиПролонг" };
							
								sdat = new SolsavanLine(); // инициализация заполняемой строки
								string s0 = "";
								for (int i = 0; i < 6; i++) {
									string s1 = nvl(x.Attributes[F_nam[i]]);
									if (F_nam[i] == "УслИдентКод") s0 = s1;
									sdat.Add(s1); // заполняем поля с индексами 0, 1, 2, 3, 4, 5
								}
              						
		    					switch (s0) {
		                			case "1": 
		                				sdat.Add(nvl(x.Attributes["ОГРН_КА"]));
		                				sdat.Add("");
		                				break;
		                			case "2": 
		                				sdat.Add(nvl(x.Attributes["РНКО_КА"]));
		                				sdat.Add("");
		                				break;
		                			case "3": 
		                				sdat.Add(nvl(x.Attributes["НР_КА"]));
		                				sdat.Add("");
		                				break;
		                			// Reverses the join done in make_UP1B: the first 8 characters
		                			// go to one field and up to 3 more to the next. An
		                			// 11-character value gives 8 and 3, and characters past the
		                			// eleventh are dropped.
		                			case "4": 
		                				string s1 = nvl(x.Attributes["СВИФТ_КА"]);
		                				sdat.Add(s1.Length > 8 ? s1.Substring(0, 8) : s1);
		                				sdat.Add(s1.Length > 8 ? s1.Substring(8, Math.Min(3, s1.Length - 8)) : "");
		                				break;
		                			case "5": 
		                				sdat.Add(nvl(x.Attributes["ИНН_КА"]));
		                				sdat.Add("");
		                				break;
		                			// Other codes still add two empty fields, so the later fields
		                			// keep their positions.
		                			default:
		                				sdat.Add("");
		                				sdat.Add("");
		                				break;
		             			}
		                             
								for (int i = 8; i < F_nam.Length; i++) {
									string s1 = nvl(x.Attributes[F_nam[i]]);
    								if (s1 != "") {
    									if (F_nam[i] == "СрокИспол") s1 = yyyy_mm_dd_to_dd_mm_yyyy(s1); 
    									if (F_nam[i] == "ОтчДатаПлан") s1 = yyyy_mm_dd_to_dd_mm_yyyy(s1); 
    									if (F_nam[i] == "ОтчДатаПролонг") s1 = yyyy_mm_dd_to_dd_mm_yyyy(s1); 
    									
    				   					sdat.Add(s1);
    				   				}
    								else 
    									sdat.Add(s1);
								}
								
								f001.addLine(sdat);
		                    } // добавили все строки в SolsavanForm
		                    rep.AddForm(f001);
						}
					}
			}
			catch (Exception xe) {
				throw new Exception("Ошибка формирования отчета Solsavan : \n" + xe.Message);
			}
		}
		
    }
}
