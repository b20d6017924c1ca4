/*
 * Converts the FMSG1 decision form to a ФMSG1 XML document, and back again through
 * makeSolsavanForm. The root and dat fields are set by ConvertToXmlLine and then used by
 * makeDataMSG1_R1, so the data section can only be built after dat has been created and appended.
 * Unlike KcCnvKGO, there is no error collection here, so exceptions reach the caller directly.
 */
using System;
using System.Xml;

namespace CnvSolsavanXml
{
	//******************************************************************
	// Конвертация формы FMSG1 решения БР

	class KcCnvKGU:KcConverter
	{
		private XmlElement root;
		private XmlElement dat;

		// ******* конвертация строки из формата клико в XML
		public override void ConvertToXmlLine(String[] inl, out String[] outl)
		{
			String[] outputLine = { "" };
			outputLine[0] = "";
			outl = outputLine;

			GetSolsavanStrings(inl[0]);

			// ******* формируем XML-документ
			xml = new XmlDocument();

			createRoot("ФMSG1", "urn:cbr-ru:repMSG1:v1.0.4.5");
			servRekvLine();

			root = xml.DocumentElement;
			root.SetAttribute("Периодичность", "нерегулярная");
			root.SetAttribute("ВидОтчета", "КО");
			root.RemoveAttribute("ОКУД");
   
			// Removes the first ГлавБух element in the document. RemoveChild requires that element
			// to be a direct child of Составитель.
			root["Составитель"].RemoveChild(root.GetElementsByTagName("ГлавБух")[0]);

			dat = xml.CreateElement("ДанныеMSG1");
			root.AppendChild(dat);
			dat.SetAttribute("Ид", "1");

			makeDataMSG1_R1();
			makePoyasnLine();
			makeXmlProtocolLine();
			makeXmlInfPCLine();

			outputLine[0] = SaveXmlToLine();
			outputLine[0] = removeXmlnsLine(outputLine[0]);
		    outl = outputLine;           
		}

		// ******* формируем раздел
		private void makeDataMSG1_R1()
		{
			XmlElement sobRes = xml.CreateElement("СообщениеОрешении");
			dat.AppendChild(sobRes);

			String srcLine = null;

			for (int i = seekFormLine("FMSG1_R1"); i < SolsavanStrings.Length; i++)
			{
				try { srcLine = SolsavanStrings[i]; }
				catch { srcLine = ""; }
				if (isEndForm(srcLine)) break;
				// A row becomes a НормАкт only if at least one of fields 1 to 4 is non-empty, so a
				// row holding just a number in field 0 is skipped.
				if (getFieldComma(srcLine, 1).Length > 0 || getFieldComma(srcLine, 2).Length > 0 || getFieldComma(srcLine, 3).Length > 0 || getFieldComma(srcLine, 4).Length > 0)
				{
					XmlElement norm = xml.CreateElement("НормАкт");
					sobRes.AppendChild(norm);
					norm.SetAttribute("НомПП", getFieldComma(srcLine, 0));
					norm.SetAttribute("Решение", getFieldComma(srcLine, 2));
					// ОтчетДата is written only when field 3 has a value, after date conversion,
					// and ОтсутОтчДата only when field 1 has a value.
					if (getFieldComma(srcLine, 3).Length > 0)
						norm.SetAttribute("ОтчетДата", KcConverter.CnvStrDateToDisDate(getFieldComma(srcLine, 3)));
					if (getFieldComma(srcLine, 1).Length > 0)
						norm.SetAttribute("ОтсутОтчДата", getFieldComma(srcLine, 1));
					norm.SetAttribute("Основание", getFieldComma(srcLine, 4));
				}
			}
		}

		// ******* формируем форму Клико
		public override void makeSolsavanForm()
		{
			// Works as the reverse of makeDataMSG1_R1. It puts each child of the first
			// СообщениеОрешении back into a line in the same field order 0 to 4, using nvl for the
			// two optional attributes. It needs an existing СообщениеОрешении element, and НомПП,
			// Решение and Основание must be present on every child.
			root = xml.DocumentElement;

			SolsavanForm kf = new SolsavanForm("FMSG1_R1");

			foreach (XmlNode xn in xml.GetElementsByTagName("СообщениеОрешении")[0].ChildNodes)
			{
				SolsavanLine kl = new SolsavanLine();
				kl.Add(xn.Attributes["НомПП"].Value);
				kl.Add(nvl(xn.Attributes["ОтсутОтчДата"]));
				kl.Add(xn.Attributes["Решение"].Value);
				kl.Add(CnvDisDateToStrDate(nvl(xn.Attributes["ОтчетДата"])));
				kl.Add(xn.Attributes["Основание"].Value);
				kf.addLine(kl);
			}
			rep.AddForm(kf);            
		}
	}
}
