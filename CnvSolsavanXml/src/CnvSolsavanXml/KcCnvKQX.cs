/*
 * Converts an F602 text report into a Ф0409602 XML document and rebuilds F602 lines from that
 * document. ConvertToXmlLine loads the text and builds the root with fixed attributes. It then
 * appends one Данные602 section, which makeData602Line and makeRazdel fill, adds the protocol and
 * InfPC parts, and returns the saved XML as one string. makeSolsavanForm walks the Данные602
 * elements of the shared xml document and rebuilds lines using the same ten field positions that
 * makeRazdel reads.
 */
using System;

namespace CnvSolsavanXml
{
    class KcCnvKQX : KcConverter
    {

        public override void ConvertToXmlLine(string[] inl, out string[] outl)
        {
            // serr is cleared first so errors left by an earlier call cannot abort this one. Any
            // exception in the try is appended to serr after a newline, and a non-empty serr then
            // raises one combined exception before anything is saved.
            serr = "";
            outl = new string[1] { "" };

            GetSolsavanStrings(inl[0]);

            try
            {
                xml = new System.Xml.XmlDocument();
                createRoot("Ф0409602", "urn:cbr-ru:rep0409602:v1.0.4.5");
                servRekvLine();
                // Доп.реквизиты
                System.Xml.XmlElement ExtRoot = xml.DocumentElement;
                // ВидОЭС
                ExtRoot.SetAttribute("ВидОЭС", "Отчетность КО");

                // КодФормы
                ExtRoot.SetAttribute("КодФормы", "0409602");
                ExtRoot.SetAttribute("ОКУД", "0409602");
                ExtRoot.SetAttribute("ВидОтчета", "КО");

                ExtRoot.SetAttribute("ДатаВремяФормирования", getHeaderMakeDateLine());

                ExtRoot.SetAttribute("Периодичность", "нерегулярная");
                // ГлавБух
                System.Xml.XmlNode xSostav = ExtRoot["Составитель"];
                // ГлавБух is removed from Составитель only when it is present, so a header without
                // it passes through unchanged.
                System.Xml.XmlNode xGlavBuh = xSostav["ГлавБух"];
                if (xGlavBuh != null)
                    xSostav.RemoveChild(xGlavBuh);

                ExtRoot.AppendChild(makeData602Line());
                makeXmlProtocolLine();
                makeXmlInfPCLine();
            }
            catch (Exception e)
            {
                serr = serr + "\n" + e.Message;
            }
            if (serr != "") throw new Exception(serr);

            outl[0] = SaveXmlToLine();

            outl[0] = removeXmlnsLine(outl[0]);

            outl = outl;
            // This call is reached only after the XML string is built, so it never runs when serr
            // caused the throw above.
            outErrorProtLine("Ф602");
        }

        /// <summary>
        /// Builds the Данные602 element with a fixed Ид of 1 and a single ИнфОрг child, which
        /// makeRazdel fills row by row.
        /// </summary>
        System.Xml.XmlElement makeData602Line()
        {
            System.Xml.XmlElement xRet;
            // Раздел ЭОС
            xRet = xml.CreateElement("Данные602");
            xRet.SetAttribute("Ид", "1");
            // Раздел 1
            System.Xml.XmlElement xRazdel = xml.CreateElement("ИнфОрг");
            xRet.AppendChild(xRazdel);
            makeRazdel(ref xRazdel);
            return xRet;
        }

        // Раздел 1
        void makeRazdel(ref System.Xml.XmlElement xr)
        {
            // Each text line from the F602 start up to the line whose first field is END_FORM
            // becomes one ПровИдентифик. НомСтр comes from counter i, which starts at 1, not from
            // the text. Field positions are 0 НаимОрг, 1 ТипЛица, 2 Номер, 3 ДатаДог, 4 РегНомКО,
            // 5 ОГРН, 6 ИНН, 7 КПП, 8 Признак, 9 ДатаЗакрДог. Fields 4–7 and 9 become attributes
            // only when non-empty.
            int NomStr;
            System.Xml.XmlElement xElement;
            string Nom;
            int i = 1;
            NomStr = seekFormLine("F602");
            for (int lc = NomStr; getField(SolsavanStrings[lc], 0) != "END_FORM"; lc++)
            {

                xElement = xml.CreateElement("ПровИдентифик");
                xr.AppendChild(xElement);
                xElement.SetAttribute("НомСтр", Convert.ToString(i));
                xElement.SetAttribute("НаимОрг", getFieldComma(SolsavanStrings[lc], 0));
                xElement.SetAttribute("ТипЛица", getFieldComma(SolsavanStrings[lc], 1));
                xElement.SetAttribute("Признак", getFieldComma(SolsavanStrings[lc], 8));
                xElement.SetAttribute("Номер", getFieldComma(SolsavanStrings[lc], 2));
                xElement.SetAttribute("ДатаДог", CnvStrDateToDisDate(getFieldComma(SolsavanStrings[lc], 3)));
                if (!string.IsNullOrEmpty(getFieldComma(SolsavanStrings[lc], 9)))
                    xElement.SetAttribute("ДатаЗакрДог", CnvStrDateToDisDate(getFieldComma(SolsavanStrings[lc], 9)));
                if (!string.IsNullOrEmpty(getFieldComma(SolsavanStrings[lc], 4)))
                {
                    Nom = getFieldComma(SolsavanStrings[lc], 4);
                    string NomRegKO = Nom;
                    string NomRegKO_1 = "";
                    // РегНомКО keeps the part before the first '-' and reattaches whatever follows
                    // the first '/'. For example, "1234-5/67" gives "1234/67", "1234-5" gives
                    // "1234", and "1234/67" stays "1234/67".
                    if (Nom.Contains("/"))
                    {
                        NomRegKO_1 = Nom.Substring(Nom.IndexOf('/') + 1, Nom.Length - Nom.IndexOf('/') - 1);
                        NomRegKO = Nom.Substring(0, Nom.IndexOf('/'));
                    }

                    if (Nom.Contains("-"))
                    {
                        NomRegKO = Nom.Substring(0, Nom.IndexOf('-'));
                    }
                    Nom = NomRegKO;
                    if (!NomRegKO_1.Equals(""))
                    {
                        Nom = Nom + "/" + NomRegKO_1;
                    }
                    xElement.SetAttribute("РегНомКО", Nom);
                }

                if (!string.IsNullOrEmpty(getFieldComma(SolsavanStrings[lc], 5)))
                    xElement.SetAttribute("ОГРН", getFieldComma(SolsavanStrings[lc], 5));
                if (!string.IsNullOrEmpty(getFieldComma(SolsavanStrings[lc], 6)))
                    xElement.SetAttribute("ИНН", getFieldComma(SolsavanStrings[lc], 6));
                if (!string.IsNullOrEmpty(getFieldComma(SolsavanStrings[lc], 7)))
                    xElement.SetAttribute("КПП", getFieldComma(SolsavanStrings[lc], 7));
                i++;
            }
        }

        /// <summary>
        /// Takes the first child of every Данные602 element as the ИнфОрг container, and each of
        /// its children becomes one F602 line. НаимОрг, ТипЛица, Номер, ДатаДог and Признак are
        /// read unconditionally. Absent optional attributes become empty strings, so every line
        /// keeps ten positions in makeRazdel's order; НомСтр is not copied.
        /// </summary>
        public override void makeSolsavanForm()
        {
            SolsavanForm f = new SolsavanForm("F602");
            rep.AddForm(f);
            System.Xml.XmlNodeList xl = xml.GetElementsByTagName("Данные602");
            if (xl.Count > 0)
            {
                for (int i = 0; i < xl.Count; i++)
                {
                    System.Xml.XmlNode xr = xl[i];
                    //      Раздел 1
                    for (int lc = 0; lc < xr.FirstChild.ChildNodes.Count; lc++)
                    {
                        SolsavanLine r = new SolsavanLine();
                        // Идентификационный номер записи
                        System.Xml.XmlNode xr9 = xr.FirstChild.ChildNodes[lc];
                        r.Add(xr9.Attributes["НаимОрг"].Value);
                        // 2
                        r.Add(xr9.Attributes["ТипЛица"].Value);
                        r.Add(xr9.Attributes["Номер"].Value);
                        // 4
                        r.Add(CnvDisDateToStrDate(xr9.Attributes["ДатаДог"].Value));
                        if (xr9.Attributes["РегНомКО"] != null) r.Add(xr9.Attributes["РегНомКО"].Value);
                        else r.Add("");
                        // 6-8
                        if (xr9.Attributes["ОГРН"] != null) r.Add(xr9.Attributes["ОГРН"].Value);
                        else r.Add("");
                        if (xr9.Attributes["ИНН"] != null) r.Add(xr9.Attributes["ИНН"].Value);
                        else r.Add("");
                        if (xr9.Attributes["КПП"] != null) r.Add(xr9.Attributes["КПП"].Value);
                        else r.Add("");
                        r.Add(xr9.Attributes["Признак"].Value);
                        if (xr9.Attributes["ДатаЗакрДог"] != null)
                            r.Add(CnvDisDateToStrDate(xr9.Attributes["ДатаЗакрДог"].Value));
                        else
                            r.Add("");

                        f.addLine(r);
                    }
                }
            }
        }
    }
}
