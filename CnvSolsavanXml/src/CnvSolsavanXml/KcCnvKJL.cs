/*
 * Converts a report between Solsavan field-indexed text rows and the XML of form 0409170, in both
 * directions. ConvertToXmlLine splits the input into SolsavanStrings and builds the root and
 * service details. It then fills the data section in one of two layouts chosen by the report date,
 * and appends explanations, protocol and info. Errors go into serr and are thrown together before
 * serialization. makeSolsavanForm reads the shared xml back into NF170 form lines with the same
 * date split, and the two directions share the base converter's xml, SolsavanStrings, rep and
 * empty fields.
 */
using System;
using System.Windows.Forms;
using System.Xml;

namespace CnvSolsavanXml
{
	class KcCnvKJL : KcConverter
	{
		//----------
		public override void ConvertToXmlLine(string[] inl, out string[] outl)
		{
			// An exception anywhere in the build stops the remaining steps and its message is
			// appended to serr, and a non-empty serr is thrown once after the try.
			serr = "";  // накопитель ошибок
			String[] ou1Line = new string[1] { "" };
			ou1Line[0] = "";
			// Because outl is an out parameter, the caller sees this one-empty-string array if the
			// method throws before the final assignment.
			outl = ou1Line;  // заглушка

			// Only the first input string is used; every later step reads rows from
			// SolsavanStrings by index.
			GetSolsavanStrings(inl[0]);

			try
			{
				xml = new XmlDocument();  // пустой XML - документ
				createRoot("Ф0409170", "urn:cbr-ru:rep0409170:v0.1.4.5");

				servRekvLine();

				XmlElement root = xml.DocumentElement;  // корневой узел
				root.SetAttribute("КодФормы", "0409170");
				root.SetAttribute("ОКУД", "0409170");
				root.SetAttribute("ВидОтчета", "Основной");
				root.SetAttribute("Периодичность", "нерегулярная");

				// If Составитель or ГлавБух is absent, the resulting exception is swallowed, so
				// this step never adds to serr.
				try
				{
					XmlElement elem1 = root["Составитель"];
					XmlNode elem2 = elem1["ГлавБух"];
					elem1.RemoveChild(elem2);
				}
				catch { }

				if (PrgPubl.CurrentRepDate >= new DateTime(2019, 1, 1))
				{
					makeData170Line_v1045();
					xml.DocumentElement.SetAttribute("xmlns", "urn:cbr-ru:rep0409170:v1.0.4.5");
				}
				else
				{
					makeData170Line();
				}

				makePoyasnLine();
				makeProtLine();
				makeXmlInfPCLine();
			}
			catch (Exception ex) { serr += "\n" + ex.Message; }

			// Throwing here skips serialization, so outl keeps the stub.
			if (serr != "") throw new Exception(serr);

			// The document is serialized to one string, passed through removeXmlnsLine, and then
			// outErrorProtLine is called with the form code.
			ou1Line[0] = SaveXmlToLine();
			ou1Line[0] = removeXmlnsLine(ou1Line[0]);
			outl = ou1Line;
			outErrorProtLine("Ф0409170");

		}   // ConvertToXmlLine

		//----------
		void makeProtLine()   // создание элемента Протокол
		{
			makeXmlProtocolLine();  // все повторяющиеся элементы
		}   // makeProtLine

		//----------
		void makeData170Line()   // создание элемента Данные170
		{
			// naddr gives each КОНерезидент its ПНомОп, counting from 1; if it is still 0 after
			// the loop, the report has no data.
			int ii = 0, naddr = 0;
			XmlElement root = xml.DocumentElement;

			XmlElement el1 = xml.CreateElement("Данные170");
			root.AppendChild(el1);
			XmlElement el2 = xml.CreateElement("Сведения");
			el1.AppendChild(el2);

			// Rows run from the NF170 position up to the first end-of-form row; an index outside
			// SolsavanStrings yields an empty string that is still passed to isEndForm.
			ii = seekFormLine("NF170");
			for(; ii < SolsavanStrings.Length; ii++)
			{
				string s = ii >= 0 && ii < SolsavanStrings.Length ? SolsavanStrings[ii] : "";
				if (isEndForm(s)) break;
				XmlElement el22 = xml.CreateElement("КОНерезидент");
				el2.AppendChild(el22);
				el22.SetAttribute("ПНомОп", (++naddr).ToString());
				// Source field 12 goes to ТипОп and fields 3 and 4 to the two status dates; the
				// remaining fields 0 to 11 fill the other attributes, and dates pass through
				// CnvStrDateToDisDate.
				el22.SetAttribute("ТипОп", getFieldComma(s, 12));
				el22.SetAttribute("ДатаФактПриобСт", CnvStrDateToDisDate(getFieldComma(s, 3)));
				el22.SetAttribute("ДатаФактУтратыСт", CnvStrDateToDisDate(getFieldComma(s, 4)));
				el22.SetAttribute("НаимКОНерез", getFieldComma(s, 0));
				el22.SetAttribute("ДатаРазрешения", CnvStrDateToDisDate(getFieldComma(s, 1)));
				el22.SetAttribute("НомерРазрешения", getFieldComma(s, 2));
				el22.SetAttribute("СуммаУстКап", getFieldComma(s, 5));
				el22.SetAttribute("ДоляУстКап", getFieldComma(s, 6));
				el22.SetAttribute("АдресКОНерез", getFieldComma(s, 7));
				el22.SetAttribute("ТелКОНерез", getFieldComma(s, 8));
				el22.SetAttribute("ФРукКОНерез", getFieldComma(s, 9));
				el22.SetAttribute("ИРукКОНерез", getFieldComma(s, 10));
				el22.SetAttribute("ОРукКОНерез", getFieldComma(s, 11));

				// Every attribute except ПНомОп goes through RemoveIfEmptyXmlAttribute, so ПНомОп
				// is the one attribute kept unconditionally.
				RemoveIfEmptyXmlAttribute(el22, "ТипОп");
				RemoveIfEmptyXmlAttribute(el22, "ДатаФактПриобСт");
				RemoveIfEmptyXmlAttribute(el22, "ДатаФактУтратыСт");
				RemoveIfEmptyXmlAttribute(el22, "НаимКОНерез");
				RemoveIfEmptyXmlAttribute(el22, "ДатаРазрешения");
				RemoveIfEmptyXmlAttribute(el22, "НомерРазрешения");
				RemoveIfEmptyXmlAttribute(el22, "СуммаУстКап");
				RemoveIfEmptyXmlAttribute(el22, "ДоляУстКап");
				RemoveIfEmptyXmlAttribute(el22, "АдресКОНерез");
				RemoveIfEmptyXmlAttribute(el22, "ТелКОНерез");
				RemoveIfEmptyXmlAttribute(el22, "ФРукКОНерез");
				RemoveIfEmptyXmlAttribute(el22, "ИРукКОНерез");
				RemoveIfEmptyXmlAttribute(el22, "ОРукКОНерез");
			}
			// With no rows, Данные170 is replaced by НетДанных, whose КодНепредставления is field
			// 0 of the F170_FTX4 row, and empty is set to "0".
			if (naddr == 0)
			{
				empty = "0";
				RemoveIfEmptyXmlElement(root, "Данные170");
				XmlElement el3 = xml.CreateElement("НетДанных");
				root.AppendChild(el3);
				ii = seekFormLine("F170_FTX4");
				string s = ii >= 0 && ii < SolsavanStrings.Length ? SolsavanStrings[ii] : "";
				el3.SetAttribute("КодНепредставления", getFieldComma(s, 0));
			}

		}  // makeData170Line

		//----------
		void makeData170Line_v1045()   // формат дс 4.5
		{
			XmlElement root = xml.DocumentElement;

			// Each SOD_JL row sets ВидОтчета from its field 4, so the last row before end-of-form
			// wins; with no such rows the "Основной" value set earlier stays.
			for (int ii = seekFormLine("SOD_JL"); ii < SolsavanStrings.Length; ii++)
			{
				string s = ii >= 0 && ii < SolsavanStrings.Length ? SolsavanStrings[ii] : "";
				if (isEndForm(s)) break;
				root.SetAttribute("Периодичность", "нерегулярная");
				root.SetAttribute("ВидОтчета", getFieldComma(s, 4));
			}

			int ii1 = 0;
			// Unlike the older layout, КОНерезидент elements sit directly under Данные170, with no
			// Сведения level.
			XmlElement el1 = xml.CreateElement("Данные170");
			root.AppendChild(el1);
			int naddr = 0;

			ii1 = seekFormLine("NF170");
			for (; ii1 < SolsavanStrings.Length; ii1++)
			{
				string s = ii1 >= 0 && ii1 < SolsavanStrings.Length ? SolsavanStrings[ii1] : "";
				if (isEndForm(s)) break;
				// naddr counts every row, including rows with an empty field 0 that produce no
				// element, so НетДанных is written only when the section has no rows at all.
				naddr++;
				if (getFieldComma(s, 0).Length > 0)
				{
					XmlElement el2 = xml.CreateElement("КОНерезидент");
					el1.AppendChild(el2);
					// Each digit 1, 2 or 3 found in field 8 sets its own attribute; for example,
					// "1;3" gives ПрямоеУчастие="1" and ИноеУчастие="3".
					string s7 = getFieldComma(s, 8);
					el2.SetAttribute("ИндКод", getFieldComma(s, 0));
					// Field 16 later sorts rows into the four sections built by make_str; field 15
					// is never read.
					el2.SetAttribute("ПризнакПредставления", getFieldComma(s, 16));
					el2.SetAttribute("НаимКОНерез", getFieldComma(s, 1));
					el2.SetAttribute("КодОКСМ", getFieldComma(s, 2));
					el2.SetAttribute("АдресКОНерез", getFieldComma(s, 3));
					el2.SetAttribute("ПризнакРазрешения", getFieldComma(s, 6));
					el2.SetAttribute("ДатаРазрешения", CnvStrDateToDisDate(getFieldComma(s, 4)));
					el2.SetAttribute("НомерРазрешения", getFieldComma(s, 5));
					el2.SetAttribute("ДатаПриобрСтатуса", CnvStrDateToDisDate(getFieldComma(s, 7)));
					if (s7.Length > 0)
					{
						if (s7.IndexOf("1") != -1) el2.SetAttribute("ПрямоеУчастие", "1");
						if (s7.IndexOf("2") != -1) el2.SetAttribute("КосвенноеУчастие", "2");
						if (s7.IndexOf("3") != -1) el2.SetAttribute("ИноеУчастие", "3");
					}
					el2.SetAttribute("СуммаУчастия", getFieldComma(s, 9));
					el2.SetAttribute("Валюта", getFieldComma(s, 10));
					el2.SetAttribute("ДоляУчастия", getFieldComma(s, 11));
					el2.SetAttribute("ПризнакКО", getFieldComma(s, 12));
					el2.SetAttribute("ДатаУтратыСтатуса", CnvStrDateToDisDate(getFieldComma(s, 13)));
					el2.SetAttribute("Примечание", getFieldComma(s, 14));

					// Only these seven attributes go through RemoveIfEmptyXmlAttribute; the rest
					// stay even when their values are empty.
					RemoveIfEmptyXmlAttribute(el2, "ДатаРазрешения");
					RemoveIfEmptyXmlAttribute(el2, "НомерРазрешения");
					RemoveIfEmptyXmlAttribute(el2, "СуммаУчастия");
					RemoveIfEmptyXmlAttribute(el2, "Валюта");
					RemoveIfEmptyXmlAttribute(el2, "ДоляУчастия");
					RemoveIfEmptyXmlAttribute(el2, "ДатаУтратыСтатуса");
					RemoveIfEmptyXmlAttribute(el2, "Примечание");
				}
			}
			if (naddr == 0)
			{
				empty = "0";
				RemoveIfEmptyXmlElement(root, "Данные170");
				XmlElement el3 = xml.CreateElement("НетДанных");
				root.AppendChild(el3);
				ii1 = seekFormLine("F170_FTX4");
				string s = ii1 >= 0 && ii1 < SolsavanStrings.Length ? SolsavanStrings[ii1] : "";
				el3.SetAttribute("КодНепредставления", getFieldComma(s, 0));
			}

		}  // makeData170Line_v1045

		//-----------
		public override void makeSolsavanForm()   // создание данных в виде формы
		{
			SolsavanForm form = new SolsavanForm("NF170");

			// empty is recomputed from the XML itself, so any НетДанных element means no data
			// whatever value the build left.
			empty = "";

			XmlNodeList lst2 = xml.GetElementsByTagName("НетДанных");
			if (lst2.Count > 0) empty = "0";
			else empty = "";

			// With no data, the NF170 form is still added with no lines, followed by
			// makeFTX4("F170").
			if (empty == "0") // нет данных
			{
				rep.AddForm(form);
				makeFTX4("F170");

				return;
			}

			// This is the same date test as in ConvertToXmlLine, so the document is read back in
			// the layout it was built with as long as CurrentRepDate is unchanged.
			if (PrgPubl.CurrentRepDate >= new DateTime(2019, 1, 1))
			{
				form170_v1045(form);
				makePrivate_SOD();
			}
			else
			{
				form170(form);
			}

		}   //makeSolsavanForm

		//-----------
		void form170(SolsavanForm dat170)
		{
			// flds lists the attributes in source-field order 0 to 12, so each line rebuilds a row
			// as makeData170Line read it; ПНомОп is not carried back.
			string[] flds = new string[13]{ "НаимКОНерез","ДатаРазрешения","НомерРазрешения","ДатаФактПриобСт",
		 	"ДатаФактУтратыСт","СуммаУстКап","ДоляУстКап","АдресКОНерез","ТелКОНерез","ФРукКОНерез","ИРукКОНерез",
			"ОРукКОНерез","ТипОп"};
			XmlNode datN = xml.GetElementsByTagName("Данные170")[0]["Сведения"];
			for (int jj = 0; jj < datN.ChildNodes.Count; jj++)  // строки, перечисленные в flds
			{
				SolsavanLine klsd170 = new SolsavanLine();
				for (int ii = 0; ii < flds.Length; ii++)
				{
					String fs;
					try 
					{
						// Dates are converted back with CnvDisDateToStrDate; a missing attribute
						// makes .Value throw, and the catch turns that into an empty field.
						if (flds[ii] == "ДатаРазрешения" || flds[ii] == "ДатаФактПриобСт" || flds[ii] == "ДатаФактУтратыСт") 
							fs = CnvDisDateToStrDate(datN.ChildNodes[jj].Attributes[flds[ii]].Value);
						else
							fs = datN.ChildNodes[jj].Attributes[flds[ii]].Value;
					}
					catch { fs = ""; }
					klsd170.Add(fs);
				}
				// A trailing empty field follows the 13 values.
				klsd170.Add("");
				dat170.addLine(klsd170);
			}

			rep.AddForm(dat170);
		}//form170

		//-----------
		void form170_v1045(SolsavanForm dat170)
		{
			// flds follows source fields 0 to 14 of makeData170Line_v1045; "S7" is not an
			// attribute but a marker for rebuilding field 8 from the three participation flags.
			string[] flds = new string[15]{ "ИндКод", "НаимКОНерез", "КодОКСМ", "АдресКОНерез", 
				"ДатаРазрешения","НомерРазрешения","ПризнакРазрешения","ДатаПриобрСтатуса",
				"S7","СуммаУчастия","Валюта","ДоляУчастия","ПризнакКО","ДатаУтратыСтатуса","Примечание"};

			XmlNode datN = xml.GetElementsByTagName("Данные170")[0];

			// There is one call per ПризнакПредставления value, 1 to 4, each writing a header line
			// and then its matching rows, so rows with any other value are left out.
			make_str(dat170, flds, datN, "1");
			make_str(dat170, flds, datN, "2");
			make_str(dat170, flds, datN, "3");
			make_str(dat170, flds, datN, "4");
			rep.AddForm(dat170);

		}  // form170_v1045

		//-----------
		void make_str(SolsavanForm dat170, string[] flds, XmlNode datN, string n1)
		{
			// The header holds the section caption and 13 empty fields, followed by "Г", the code,
			// "1", the code and an empty field.
			SolsavanLine klsd170 = new SolsavanLine("");
			if (n1 == "1") klsd170.Add("Приобретен статус дочерней организации");
			if (n1 == "2") klsd170.Add("Внесены изменения в существующие реквизиты");
			if (n1 == "3") klsd170.Add("Без изменений");
			if (n1 == "4") klsd170.Add("Утрачен статус дочерней организации (в прошлых отчетах)");
			for (int ii = 1; ii <= 13; ii++) klsd170.Add("");
			klsd170.Add("Г");
			klsd170.Add(n1);
			klsd170.Add("1");
			klsd170.Add(n1);
			klsd170.Add("");
			dat170.addLine(klsd170);

			for (int jj = 0; jj < datN.ChildNodes.Count; jj++)  // строки, перечисленные в flds
			{
				// The value is compared with n1 as text, so a value such as "01" matches no
				// section.
				String nS = nvl(datN.ChildNodes[jj], "ПризнакПредставления");
				if(nS == n1)
				{
					SolsavanLine klsd170v2 = new SolsavanLine();
					for (int ii = 0; ii < flds.Length; ii++)
					{
						String fs = "";
						if(flds[ii] == "S7")
						{
							String s1 = nvl(datN.ChildNodes[jj], "ПрямоеУчастие");
							String s2 = nvl(datN.ChildNodes[jj], "КосвенноеУчастие");
							String s3 = nvl(datN.ChildNodes[jj], "ИноеУчастие");
							// Present flags are joined with ";" and a trailing separator is
							// trimmed: flags 1 and 2 give "1;2;" and then "1;2", flag 3 alone
							// gives "3", and no flags give "".
							if (s1 != "") fs = "1;";
							if (s2 != "") fs += "2;";
							if (s3 != "") fs += "3";
							if (fs.EndsWith(";")) fs = fs.Substring(0, fs.Length - 1);
						}
						else
						{
							try
							{
								if (flds[ii] == "ДатаРазрешения" || flds[ii] == "ДатаПриобрСтатуса" || flds[ii] == "ДатаУтратыСтатуса")
									fs = CnvDisDateToStrDate(datN.ChildNodes[jj].Attributes[flds[ii]].Value);
								else
									fs = datN.ChildNodes[jj].Attributes[flds[ii]].Value;
							}
							catch { fs = ""; }
						}
						klsd170v2.Add(fs);
					}
					// After the 15 values come "П", then the code at position 16, where
					// makeData170Line_v1045 reads ПризнакПредставления, then "1", "0" and the code
					// again.
					klsd170v2.Add("П");
					klsd170v2.Add(n1);
					klsd170v2.Add("1");
					klsd170v2.Add("0");
					klsd170v2.Add(n1);
					dat170.addLine(klsd170v2);
				}
			}
		}  // make_str

		//-----------
		public override void makePrivate_REKW() // справочники отчета
		{
			// An empty REKW form is added only when rep has none; an existing one is left
			// untouched.
			SolsavanForm formP = rep.getForm("REKW");
			if (formP == null)
			{
				formP = new SolsavanForm("REKW");
				rep.AddForm(formP);
			}

		}   //makePrivate_REKW

		//-----------
		public void makePrivate_SOD() //формат 4.5
		{
			// The XmlNodeList indexer yields null when there is no such root, hence the check;
			// reptype takes the root's ВидОтчета, while period is fixed.
			XmlNode datN = xml.GetElementsByTagName("Ф0409170")[0];
			if (datN != null)
			{
				reptype = nvl(datN, "ВидОтчета");
				period = "нерегулярная";
			}

		} // makePrivate_SOD

		//-----------
		public override string GetSolsavanCode(string sXml)
		{
			// sXml - образец XML-данных
			return "KJL";
		}  // GetSolsavanCode

	}  // class KcCnvKJL
}
