/*
 * Converts the 0409610 report between Solsavan text lines and XML in both directions.
 * ConvertToXmlLine loads the lines, builds the header, and has makeDataF610 turn each
 * comma-separated form section into XML rows. makeSolsavanForm reads the same element names from
 * xml back into Solsavan forms added to rep. Both directions handle sections 1, 1.1, 2, 3, 4 and
 * 5, their reference blocks, and then the explanatory messages, in the same order.
 */
using System.Windows.Forms;
using System.Xml;

namespace CnvSolsavanXml {
    class KcCnvKBE : KcConverter {
		/// <summary>
		/// Returns an empty string instead of throwing when reading line i fails.
		/// </summary>
		private string get_s(int i) {
			try {
				return SolsavanStrings[i];
			}
			catch {
				return "";
			}
		}
		
		public override void ConvertToXmlLine(string[] inl, out string[] outl) {
			outl = new string[1]{""};
			outl[0] = "";
			
			GetSolsavanStrings(inl[0]);
			
            xml = new XmlDocument();
            createRoot("Ф0409610", "urn:cbr-ru:rep0409610:v0.1.4.5");
            servRekvLine();
            XmlElement doc = xml.DocumentElement;
            doc.SetAttribute("ВидОЭС", "Отчетность КО");
            doc.SetAttribute("КодФормы", "0409610");
            doc.SetAttribute("ОКУД", "0409610");
            doc.SetAttribute("Периодичность", "месячная");
            doc.SetAttribute("ВидОтчета", "Сводный по КО");
            
            // The signer block is rebuilt: the manager and chief accountant children are removed,
            // and one authorised-signatory element filled from BNK_RUKDLG and BNK_RUK_FIO is put
            // first. Any exception here, such as one raised when Составитель is absent, is
            // swallowed. Steps already done stay in place and the report is still built.
            XmlNode xcomp = doc["Составитель"];
            try {
                XmlNode xruk = xcomp["Руководитель"]; 
                xcomp.RemoveChild(xruk);

                XmlNode xglavb = xcomp["ГлавБух"];
                xcomp.RemoveChild(xglavb);

                XmlElement xelem_der = xml.CreateElement("ДолжнЛицоУполнПодпОтчет");
                xelem_der.SetAttribute("Должность", getValueRekw("REKW", "BNK_RUKDLG"));
                xelem_der.SetAttribute("ФИО", getValueRekw("REKW", "BNK_RUK_FIO"));
                xcomp.InsertBefore(xelem_der, xcomp.FirstChild);
            }
            catch {
            }
            
			makeDataF610(doc);
			
            makePoyasnLine();
            makeXmlProtocolLine();
			makeXmlInfPCLine();
			
			outl[0] = SaveXmlToLine();
			outl[0] = removeXmlnsLine(outl[0]);
        }
		
		/// <summary>
		/// makeNoDataXML sets so for F610_FTX4, and only when so is false is Данные610 built. A
		/// section element is attached only if it received rows. Each Раздел{n}Справ follows its
		/// section, so the order is 1, 1.1, 1Справ, 2, 2Справ, 3, 3Справ, 4, 4Справ, 5. The
		/// messages go under the root, not under Данные610.
		/// </summary>
		private void makeDataF610(XmlElement xdoc) {
			bool so;
			makeNoDataXML("F610_FTX4", out so);
			if (!so) {
				XmlElement Otchet = xml.CreateElement("Данные610");
				Otchet.SetAttribute("Ид", "1");
				xdoc.AppendChild(Otchet);
				XmlElement x1 = xml.CreateElement("Раздел1");
				F610_R1(x1, "F610_R1", "Раздел1Данные");
				if (x1.ChildNodes.Count > 0) Otchet.AppendChild(x1);
				XmlElement x11 = xml.CreateElement("Подраздел1.1");
				F610_R1(x11, "F610_R11", "Подраздел1.1Данные");
				if (x11.ChildNodes.Count > 0) Otchet.AppendChild(x11);
				F610_S1(Otchet, "1");
				XmlElement x2 = xml.CreateElement("Раздел2");
				F610_R1(x2, "F610_R2", "Раздел2Данные");
				if (x2.ChildNodes.Count > 0) Otchet.AppendChild(x2);
				F610_S1(Otchet, "2");
				XmlElement x3 = xml.CreateElement("Раздел3");
				F610_R1(x3, "F610_R3", "Раздел3Данные");
				if (x3.ChildNodes.Count > 0) Otchet.AppendChild(x3);
				F610_S1(Otchet, "3");
				XmlElement x4 = xml.CreateElement("Раздел4");
				F610_R1(x4, "F610_R4", "Раздел4Данные");
				if (x4.ChildNodes.Count > 0) Otchet.AppendChild(x4);
				F610_S1(Otchet, "4");
				XmlElement x5 = xml.CreateElement("Раздел5");
				F610_R1(x5, "F610_R5", "Раздел5Данные");
				if (x5.ChildNodes.Count > 0) Otchet.AppendChild(x5);
				F610_PS(xdoc);
			}
		}
		
		private void F610_R1(XmlElement h, string form_name, string r1_d) {
			string s = "";
			for (int i = seekFormLine(form_name); i < SolsavanStrings.Length; i++) {
				s = get_s(i);
				if (isEndForm(s)) break;
				if (form_name != "F610_R5") {
					if (getFieldComma(s, 0) != "") {
					r1_material(h, s, 1, 2, r1_d, "Золото");
					r1_material(h, s, 3, 4, r1_d, "Серебро");
					r1_material(h, s, 5, 6, r1_d, "Платина");
					r1_material(h, s, 7, 8, r1_d, "Палладий");	
					}
				}
				else {
					if (getFieldComma(s, 0) != "") {
					r5_material(h, s, 1, r1_d, "Золото");
					r5_material(h, s, 2, r1_d, "Серебро");
					r5_material(h, s, 3, r1_d, "ДругМет");
					}
				}
			}
		}	
		/// <summary>
		/// An empty mass attribute is dropped, while cost is kept even if empty. The row is added
		/// only when mass or cost has a value.
		/// </summary>
		private void r1_material(XmlElement h, string s, int i1, int i2, string r1_d, string material) {
			XmlElement xelem = xml.CreateElement(r1_d);
			xelem.SetAttribute( "НомерСтроки", getFieldComma(s, 0) );
			xelem.SetAttribute( "ПризМет", material );
			xelem.SetAttribute( "Масса", getFieldComma(s, i1) );
			xelem.SetAttribute( "Стоим", getFieldComma(s, i2) );
			RemoveIfEmptyXmlAttribute(xelem, "Масса");
			if (nvl(xelem, "Масса") != "" || nvl(xelem, "Стоим") != "") h.AppendChild(xelem);					
		}
		private void r5_material(XmlElement h, string s, int i1, string r1_d, string material) {
			XmlElement xelem = xml.CreateElement(r1_d);
			xelem.SetAttribute( "НомерСтроки", getFieldComma(s, 0) );
			xelem.SetAttribute( "ПризМетР5", material );
			xelem.SetAttribute( "Стоим", getFieldComma(s, i1) );
			if (nvl(xelem, "Стоим") != "") h.AppendChild(xelem);					
		}
				
		/// <summary>
		/// Field 0 is the balance account, 1 the debit turnover and 2 the credit turnover, and each
		/// is set only when non-empty. A line with an account but no turnovers adds nothing. The
		/// block is attached only if it has rows.
		/// </summary>
		private void F610_S1(XmlElement h, string r1_d) {
			XmlElement xelem_s = xml.CreateElement("Раздел" + r1_d + "Справ");
			string s = "";
			for (int i = seekFormLine("F610_S" + r1_d); i < SolsavanStrings.Length; i++) {
				s = get_s(i);
				if (isEndForm(s)) break;
				if (getFieldComma(s, 0) != "" || getFieldComma(s, 1) != "" || getFieldComma(s, 2) != "") {
					// только ОбДеб и ОбКр значимые поля, остальные рассчитываются в этом и других отчетах
					
					XmlElement xelem = xml.CreateElement("Р" + r1_d + "СправДанные");
					if (getFieldComma(s, 0) != "") xelem.SetAttribute("БалСчет", getFieldComma(s, 0));
					if (getFieldComma(s, 1) != "") xelem.SetAttribute("ОбДеб", getFieldComma(s, 1));
					if (getFieldComma(s, 2) != "") xelem.SetAttribute("ОбКр", getFieldComma(s, 2));
					if (nvl(xelem, "ОбДеб") != "" || nvl(xelem, "ОбКр") != "") xelem_s.AppendChild(xelem);
				}
			}
			if (xelem_s.ChildNodes.Count > 0) h.AppendChild(xelem_s);
		}
        
		/// <summary>
		/// A message starts on a line with an error code in field 0 and "100" in field 2. The
		/// following lines with "200" in field 2 extend its text, joined with a space. The outer
		/// loop later reaches those continuation lines but skips them, because their field 2 is not
		/// "100". The container is always appended to the root and then passed to
		/// RemoveIfEmptyXmlElement.
		/// </summary>
		private void F610_PS(XmlElement xdoc ) {
			string s = "";
			XmlElement x_poysn = xml.CreateElement("ПоясСообщ");
			for (int i = seekFormLine("F610_PS"); i < SolsavanStrings.Length; i++) {
				s = get_s(i);
				if (isEndForm(s)) break;
				if (getFieldComma(s, 0) != "" && getFieldComma(s, 2) == "100") {
					XmlElement h = xml.CreateElement("ПоясСообщДанные");
					x_poysn.AppendChild(h);
					h.SetAttribute("КодОшПред", getFieldComma(s, 0));
					h.SetAttribute("ПояснитСообщ", getFieldComma(s, 1));
					// обработка расширенных строк ошибок
					bool lend = true; int k = i + 1;
					while (lend) {
						if (getFieldComma ( SolsavanStrings[k], 2) == "200") {
							h.SetAttribute ("ПояснитСообщ", nvl(h, "ПояснитСообщ") + " "+ getFieldComma ( SolsavanStrings[k], 1));
							k++;
						}
						else lend = false;
					}

					
				}
			}
			xdoc.AppendChild(x_poysn);
			RemoveIfEmptyXmlElement(xdoc, "ПоясСообщ");
		}
		
		
		
        /// <summary>
        /// The arrays list every row number each section gets, in order, so the output rows are
        /// fixed whether or not the XML contains them. m1 and m2 pair each metal name with mass and
        /// cost slots that make_Razdel overwrites. When any НетДанных element exists, only makeFTX4
        /// is called.
        /// </summary>
        public override void makeSolsavanForm() {
			string[] f610_r1 = {"1","2","3","3.1","3.1.1","3.1.1.1","3.1.1.2",
			"3.1.1.3","3.1.1.4","3.1.1.4.1","3.1.1.4.2","3.1.1.5","3.1.2","3.2",
			"3.2.1","3.2.1.1","3.2.1.2","3.2.1.3","3.2.1.3.1","3.2.1.3.2","3.2.1.4",
			"3.2.2","3.3","3.3.1","3.3.1.1","3.3.1.2","3.3.1.3","3.3.1.3.1","3.3.1.3.2",
			"3.3.1.4","3.3.2","3.4","3.4.1","3.4.1.1","3.4.1.2","3.4.1.3","3.4.1.4",
			"3.4.1.4.1","3.4.1.4.2","3.4.1.5","3.4.2","3.5","3.6",
			"4","4.1","4.1.1","4.1.1.1","4.1.1.2",
			"4.1.1.3","4.1.1.4","4.1.1.4.1","4.1.1.4.2","4.1.1.5","4.1.2","4.2",
			"4.2.1","4.2.1.1","4.2.1.2","4.2.1.3","4.2.1.3.1","4.2.1.3.2","4.2.1.4",
			"4.2.2","4.3","4.3.1","4.3.1.1","4.3.1.2","4.3.1.3","4.3.1.3.1","4.3.1.3.2",
			"4.3.1.4","4.3.2","4.4","4.4.1","4.4.1.1","4.4.1.2","4.4.1.3","4.4.1.4",
			"4.4.1.4.1","4.4.1.4.2","4.4.1.5","4.4.2","4.5","4.6","5","6"};
			string[] f610_r11 = {"1","2","2.1","2.1.1","2.1.2","2.1.3"};
			string[] f610_r2 = {"1","2","2.1","2.2","2.3","2.4","2.5","2.6","2.7",
			"2.8","2.9","2.10","2.11","2.12","3","3.1",
			"4","4.1","4.2","4.3","4.4","4.5","4.6","4.7",
			"4.8","4.9","4.10","4.11","4.12","5","5.1","6"};
			string[] f610_r3 = {"1","2","2.1","2.2","2.3","2.4","2.5","2.6","2.7",
			"2.8","2.9","2.10","2.11","2.12","3","3.1",
			"4","4.1","4.2","4.3","4.4","4.5","4.6",
			"5","5.1","5.2","5.3","5.4","5.5","5.6","5.7",
			"5.8","5.9","5.10","5.11","5.12","6","6.1",
			"7","7.1","7.2","7.3","7.4","7.5","7.6","8"};
			string[] f610_r4 = {"1","2","2.1","2.1.1","2.1.2","2.1.3","2.1.4","2.2",
			"2.2.1","2.2.2","2.2.3","2.2.4","3","3.1","3.1.1","3.1.2","3.1.3","3.1.4",
			"3.2","3.2.1","3.2.2","3.2.3","3.2.4","4"};
			string[] f610_r5 = {"1","1.1","1.2","2","2.1","2.1.1","2.1.1.1","2.1.1.2",
			"2.1.1.3","2.1.1.3.1","2.1.1.4","2.1.2","2.1.2.1","2.1.2.2","2.1.2.3","2.1.3",
			"2.2","2.2.1","2.2.1.1","2.2.1.2","2.2.1.2.1","2.2.1.3","2.2.2","2.2.2.1",
			"2.2.2.2","2.2.2.3","2.2.3","2.3","3","3.1","3.1.1","3.1.1.1","3.1.1.2",
			"3.1.1.2.1","3.1.1.3","3.1.2","3.1.2.1","3.1.2.2","3.1.2.3","3.1.3","3.2",
			"3.2.1","3.2.1.1","3.2.1.2","3.2.1.2.1","3.2.1.3","3.2.2","3.2.2.1",
			"3.2.2.2","3.2.2.3","3.2.3","3.3","4","4.1","4.2"};
			string[,] m1 = {{"Золото","",""},{"Серебро","",""},{"Платина","",""},{"Палладий","",""}};
			string[,] m2 = {{"Золото","",""},{"Серебро","",""},{"ДругМет","",""}};
			
			if (xml.GetElementsByTagName("НетДанных").Count > 0)
				empty = "0"; else empty = "";
			if (empty == "0")
				makeFTX4("F610");
			else {
				make_Razdel("F610_R1", "Раздел1", f610_r1, m1);
				make_Razdel("F610_R11", "Подраздел1.1", f610_r11, m1);
				make_rSprav("F610_S1", "Раздел1Справ");
				make_Razdel("F610_R2", "Раздел2", f610_r2, m1);
				make_rSprav("F610_S2", "Раздел2Справ");
				make_Razdel("F610_R3", "Раздел3", f610_r3, m1);
				make_rSprav("F610_S3", "Раздел3Справ");
				make_Razdel("F610_R4", "Раздел4", f610_r4, m1);
				make_rSprav("F610_S4", "Раздел4Справ");
				make_Razdel("F610_R5", "Раздел5", f610_r5, m2);
				make_PS();
			}

		}
		
		/// <summary>
		/// For each expected row number, the slots are cleared first so values never carry over
		/// from the previous row. Each child of the first r_name element with that НомерСтроки then
		/// fills its metal's slots. Sections 1–4 add mass and cost per metal, and section 5 adds
		/// cost only. For example, row 3.1 with gold 10 and 500 gets 10, 500 and six empty values.
		/// If r_name is absent, a new childless element is scanned, so every row is written blank.
		/// </summary>
		private void make_Razdel(string f_name, string r_name, string[] str_flds_, string[,] materials_dat_) {
				SolsavanForm ff610 = new SolsavanForm(f_name);
				XmlNode xNodes = xml.GetElementsByTagName(r_name)[0] ?? xml.CreateElement(r_name);
				for (int i=0; i < str_flds_.Length; i++) {
					SolsavanLine lf610 = new SolsavanLine(str_flds_[i]);
					for (int j=0; j < materials_dat_.GetLength(0); j++) {
						materials_dat_[j, 1] = "";
						materials_dat_[j, 2] = "";
					}
					foreach (XmlNode x in xNodes.ChildNodes) {
						if (str_flds_[i] == nvl(x,"НомерСтроки")) {
							for (int j=0; j < materials_dat_.GetLength(0); j++) {
								if (r_name == "Раздел5") {
									if (nvl(x,"ПризМетР5") == materials_dat_[j, 0]) {
										materials_dat_[j, 2] = nvl(x,"Стоим");
									}
								}
								else {
									if (nvl(x,"ПризМет") == materials_dat_[j, 0]) {
										materials_dat_[j, 1] = nvl(x,"Масса");
										materials_dat_[j, 2] = nvl(x,"Стоим");
									}
								}
							}
						}
					}
					
					for (int j=0; j < materials_dat_.GetLength(0); j++) {
						if (r_name == "Раздел5") {
							lf610.Add(materials_dat_[j, 2]);
						}
						else {
							lf610.Add(materials_dat_[j, 1]);
							lf610.Add(materials_dat_[j, 2]);
						}
					}
					ff610.addLine(lf610);

				}
				rep.AddForm(ff610);
		}
			
		/// <summary>
		/// Reference blocks have no fixed rows: one account, debit and credit line is written per
		/// child, in document order.
		/// </summary>
		private void make_rSprav(string f_name, string r_name) {
			SolsavanForm ff610 = new SolsavanForm(f_name);
			XmlNode xNodes = xml.GetElementsByTagName(r_name)[0] ?? xml.CreateElement(r_name);
			foreach (XmlNode x in xNodes.ChildNodes) {
					SolsavanLine lfx = new SolsavanLine();
					lfx.Add(nvl(x, "БалСчет"));
					lfx.Add(nvl(x, "ОбДеб"));
					lfx.Add(nvl(x, "ОбКр"));
					ff610.addLine(lfx);
				}
			rep.AddForm(ff610);
		}
			
			/// <summary>
			/// Messages longer than 250 characters are cut into pieces. The first piece keeps the
			/// error code with flags 100, 1, 1 and an empty last field. Each later piece has no
			/// code and flags 200, 1, 0, 1. A 600-character text gives pieces of 250, 250 and 100.
			/// A 500-character text gives two pieces, because the loop stops at 250 and the final
			/// check writes the rest. No form is added when ПоясСообщ is absent.
			/// </summary>
			void make_PS() {
				SolsavanForm f = new SolsavanForm("F610_PS");
				XmlNode x = xml.GetElementsByTagName("ПоясСообщ")[0];
				if (x != null) {
					foreach (XmlNode p in x.ChildNodes) {
						int linelen = 250; // максимально допустимая длина строки
						string s1 = nvl(p,"ПояснитСообщ");
						if (s1.Length <= linelen) {
							SolsavanLine l = new SolsavanLine();
							l.Add(nvl(p, "КодОшПред"));
							l.Add(s1);
							l.Add("100");
							l.Add("1");
							l.Add("1");
							l.Add("");
							f.addLine(l);
						}
						else {
							string pf = nvl(p, "КодОшПред");
							string rek = "100";
							string frm = "1";
							string pr = "1";
							string n = "";
							while (s1.Length > linelen) {
							    SolsavanLine l = new SolsavanLine(pf, s1.Substring(0, linelen), rek, frm);
							    l.Add(pr);
							    l.Add(n);
							    f.addLine(l);
							    s1 = s1.Substring(linelen);
							    pf = ""; rek = "200"; frm = "1"; pr = "0"; n = "1";
							}
							if (s1.Length <= linelen) {
								SolsavanLine l = new SolsavanLine(pf, s1, rek, frm);
								l.Add(pr);
							    l.Add(n);
							    f.addLine(l);
							}
						}
					}
					rep.AddForm(f);
				}
			}			
    }
}
