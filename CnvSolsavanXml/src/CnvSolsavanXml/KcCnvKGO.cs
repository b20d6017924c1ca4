/*
 * Converts one Solsavan text report into a ФFO_BH XML document and returns it as a single string.
 * GetSolsavanStrings loads the source lines, and the helpers then read them through
 * getFirstFormLine, seekFormLine and SolsavanStrings. The document is held in the shared xml
 * field: the root is built first, then the Составитель attributes are adjusted, then the data,
 * explanation, protocol and info sections are added. Any exception raised while the document is
 * being built is recorded in serr and rethrown.
 */
using System;
using System.Xml;

namespace CnvSolsavanXml
{
	class KcCnvKGO:KcConverter
	{

		public override void ConvertToXmlLine(String[] inl, out String[] outl)
		{
			// serr must be cleared first, because the check after the try block throws whenever
			// serr is non-empty.
			serr = "";
			String[] outputLine = { "" };
			outputLine[0] = "";
			outl = outputLine;

			GetSolsavanStrings(inl[0]);

	// ******* формируем XML-документ
			try 
			{
			    xml = new XmlDocument();

				createRoot("ФFO_BH", "urn:cbr-ru:repFO_BH:v0.1.4.5");
				servRekvLine();

				XmlElement root = xml.DocumentElement;
				root.SetAttribute("ДатаВремяФормирования", getHeaderMakeDateLine());
				// Each edit has its own empty catch, so a missing attribute or a null Составитель
				// element skips only that edit and the rest still run.
				try {root.RemoveAttribute("ОКУД");} catch {}
				XmlElement sostav = root["Составитель"];
				try {sostav.RemoveAttribute("СокрНаимен");} catch {}
				try {sostav.RemoveAttribute("Адрес");} catch {}
				try {sostav.RemoveAttribute("ОКПО");} catch {}
				// КодТУ is copied into КодОрг before КодТУ is removed below, so these two steps
				// must stay in this order.
				try {sostav.Attributes["КодОрг"].Value = sostav.Attributes["КодТУ"].Value;} catch {}
				try {sostav.Attributes["ВидОрг"].Value = "ТУ";} catch {}
				try {sostav.RemoveAttribute("КодТУ");} catch {}

				makeDataLine();
				makePoyasnLine();
				makeProtLine();
				makeXmlInfPCLine();

			} catch (Exception e) { serr += "\n" + e.Message; }

			if (serr != "")  throw new Exception(serr);

			outputLine[0] = SaveXmlToLine();
			outputLine[0] = removeXmlnsLine(outputLine[0]);
		    outl = outputLine;

			outErrorProtLine("ФFO_BH");
		}

		// ******* формируем раздел Прот
		private void makeProtLine()
		{
			makeXmlProtocolLine();
		}
		// ******* формируем раздел Данные
		private void makeDataLine()
		{
			XmlElement root = xml.DocumentElement;
			String srcStr = getFirstFormLine("KGO_OP2");

			XmlElement dat = xml.CreateElement("ДанныеFO_BH");
			dat.SetAttribute("Ид", "1");
			// Field 1 of the first KGO_OP2 line is the ОГРН, and the value НР is turned into an
			// empty string.
			String rez = getFieldComma(srcStr, 1);
			if (rez == "НР") rez = "";
			SetOptAttribute(dat, "ОГРН", rez);
			SetOptAttribute(dat, "РегНомУпКО", getFieldComma(srcStr, 7));
			root.AppendChild(dat);

			XmlElement orh = xml.CreateElement("БХОписание");
			dat.AppendChild(orh);
			orh.SetAttribute("ОКПО", sBnkOKPO);
			orh.SetAttribute("КодСтраны", sBnkCountry);
			orh.SetAttribute("НаимБХ", sBnkName);
			orh.SetAttribute("ПояснениеБХ", "");

			XmlElement ot = xml.CreateElement("ДанныеОтчет");
			dat.AppendChild(ot);
			// Each line from the KGO_OP form up to its end marker becomes one ИнфФайл. Field 0 is
			// the sequence number, fields 1 and 2 are the name and type (the type in lower case),
			// field 3 is the byte count and field 4 is the note.
			for(int i = seekFormLine("KGO_OP"); i < SolsavanStrings.Length; i++)
			{
				try { srcStr = SolsavanStrings[i]; } catch { srcStr = ""; }
				if(isEndForm(srcStr))break;

				XmlElement fi = xml.CreateElement("ИнфФайл");
				ot.AppendChild(fi);
				fi.SetAttribute("ИмяФайла", getFieldComma(srcStr, 1));
				fi.SetAttribute("ТипФайла", getFieldComma(srcStr, 2).ToLower());
				fi.SetAttribute("КолБайт", getFieldComma(srcStr, 3));
				fi.SetAttribute("ПорНомерФайла", getFieldComma(srcStr, 0));
				fi.SetAttribute("ПояснениеОтчет", getFieldComma(srcStr, 4));
			}
		}
	}
}
