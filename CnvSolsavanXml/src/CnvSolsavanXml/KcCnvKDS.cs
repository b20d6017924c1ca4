/*
 * Converts report form 0409121 in both directions between the line-based text read through
 * SolsavanStrings and an XML document rooted at Ф0409121. ConvertToXmlLine builds the root with
 * createRoot and servRekvLine and replaces the signer entries under Составитель. It then calls
 * makeData121Line, which emits either a НетДанных block or Данные121 with its sections, and
 * CreateExplainElement, which adds or extends Пояснение. makeSolsavanForm goes the other way: it
 * reads the XML held in the xml field and adds the F0409121, F0409121R2 and F121_SPR forms to rep,
 * filling Раздел1 values the XML lacks from per-row defaults. The isData flag links
 * makeData121Line to CreateExplainElement, and the pok table maps element names to value positions
 * for makeSolsavanForm.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;

namespace CnvSolsavanXml
{
    class KcCnvKDS : KcConverter
    {
        /// <summary>
        /// Starts true and is set to false only by makeData121Line when the F121_FTX4 block gives a
        /// reason code; CreateExplainElement reads it to choose between creating a new Пояснение
        /// and appending to the one already written.
        /// </summary>
        private bool isData = true;
        /// <summary>
        /// Value positions of an F0409121 line after the row number: index k holds the element name
        /// for field k+1, so ВелТрОбДо6Мес is field 1 and СуммаИСФ_ТСФ is field 10; getPokindex
        /// returns these indexes, and the defaults in makeSolsavanForm use the same order.
        /// </summary>
        private string[] pok = { "ВелТрОбДо6Мес", "ВелТрОбОт6МесДо1Года", "ВелТрОб1Год", "N", "NN", "NNN", "ВзвВелТрОбДо6Мес", "ВзвВелТрОбОт6МесДо1Года", "ВзвВелТрОб1Год", "СуммаИСФ_ТСФ" };
        /// <summary>
        /// Working line for makeSolsavanForm; it is replaced by a new SolsavanLine for every line
        /// that method writes.
        /// </summary>
        private SolsavanLine l = new SolsavanLine();

        /// <summary>
        /// Turns the text in inl[0] into one XML string in outl[0], or throws when anything went
        /// wrong; the steps run in order because each later one works on the document the earlier
        /// ones built.
        /// </summary>
        public override void ConvertToXmlLine(string[] inl, out string[] outl)
        {
            // Cleared first so that only errors from this call decide, at the end, whether an
            // exception is thrown.
            serr = "";
            string[] outlocl= {""};
            outlocl[0] = "";
            // The out parameter gets a one-element array holding an empty string before any work
            // starts, so an error path still leaves outl assigned.
            outl = outlocl;
            // Only the first element of inl is passed on; any further elements are ignored.
            GetSolsavanStrings(inl[0]);
            try
            {
                // A new document on each call, so nothing from an earlier conversion remains in
                // xml.
                xml = new XmlDocument();
                createRoot("Ф0409121", "urn:cbr-ru:rep0409121:v0.1.4.5");
                servRekvLine();
                XmlElement xroot = xml.DocumentElement;

                // These attributes are set after createRoot and servRekvLine and are written onto
                // the root those calls produced.
                xroot.SetAttribute("ВидОЭС", "Отчетность КО");
                xroot.SetAttribute("КодФормы", "0409121");
                xroot.SetAttribute("ОКУД", "0409121");
                xroot.SetAttribute("ВидОтчета", "сводный по КО");
                xroot.SetAttribute("ДатаВремяФормирования", getHeaderMakeDateLine());
                xroot.SetAttribute("Периодичность", "квартальная");

                // Any ГлавБух, Руководитель and Исполнитель children are taken out of Составитель
                // so that the single ДолжнЛицоУполнПодпОтчет element below can stand in for the
                // first two.
                XmlNode xl = xroot["Составитель"];
                XmlNode xl2 = xl["ГлавБух"];
                if (xl2 != null) xl.RemoveChild(xl2);
                xl2 = xl["Руководитель"];
                if (xl2 != null) xl.RemoveChild(xl2);
                xl2 = xl["Исполнитель"];
                if (xl2 != null) xl.RemoveChild(xl2);
                // The signer's post and full name come from the BNK_RUKDLG and BNK_RUK_FIO entries
                // of the REKW group.
                XmlElement xrukov = xml.CreateElement("ДолжнЛицоУполнПодпОтчет");
                xl.AppendChild(xrukov);
                xrukov.SetAttribute("Должность",getValueRekw("REKW","BNK_RUKDLG"));
                xrukov.SetAttribute("ФИО",getValueRekw("REKW","BNK_RUK_FIO"));
                // xl2 still holds the removed Исполнитель node, so appending it here puts it back
                // after the new signer element rather than dropping it.
                xl.AppendChild(xl2);

                
                 // Must run before CreateExplainElement, because it sets isData and, in the
                 // no-data case, creates the Пояснение element that CreateExplainElement then
                 // extends.
                 makeData121Line(ref xroot);


                CreateExplainElement();
                makeXmlProtocolLine();
                makeXmlInfPCLine();
            }
            catch (Exception e)
            {
                // Any exception is folded into serr as one more line, so the check below reports
                // it together with any text the helpers already put there.
                serr += "\n" + e.Message;
            }
            if (serr != "")
            {
                // A non-empty serr aborts the whole conversion with one exception carrying every
                // collected message; outl is left as the single empty string set at the start.
                throw new Exception(serr);
            }
            else
            {
                // The document is serialized and namespace declarations are stripped by
                // removeXmlnsLine before the result is published through outl.
                outlocl[0] = SaveXmlToLine();
                outlocl[0] = removeXmlnsLine(outlocl[0]);
                outl = outlocl;
                outErrorProtLine("Ф121");
            }
        }

        /// <summary>
        /// Fills the root with the data part: either a НетДанных block when the F121_FTX4 block
        /// carries a reason code, or Данные121 holding Раздел1, an optional Раздел2 and РаздСправ
        /// built from the F0409121, F0409121R2 and F121_SPR blocks.
        /// </summary>
        void makeData121Line(ref XmlElement xroot)
        {
            XmlElement xe=null;
            string sex = "";
            string snh = "";
            // seekFormLine may return an index at or past the end of SolsavanStrings; snh stays
            // empty in that case and the normal data path is taken.
            int i = seekFormLine("F121_FTX4");
            if (i < SolsavanStrings.Length)
            {
                snh = getFieldComma(SolsavanStrings[i], 0);
            }
            // Any non-empty first field counts as a reason code, even one other than 1 or 2.
            if (snh != "")
            {
                string sLine = SolsavanStrings[i];
                // Code 2 takes the explanation from field 1 of the same line, code 1 uses a fixed
                // text, and every other code falls to the second fixed text; for example a line
                // "1,..." yields "Данные отсутствуют".
                if (snh == "2")
                {
                    sex += getFieldComma(sLine, 1);
                }
                else if (snh == "1")
                {
                    sex = "Данные отсутствуют";
                }
                else
                {
                    sex = "Операции не выполнялись";
                }
                // Tells CreateExplainElement to append to the Пояснение created below instead of
                // adding a second one.
                isData = false;
                xe=xml.CreateElement("НетДанных");
                // The reason code is written unchanged into КодНепредставления.
                xe.SetAttribute("КодНепредставления", getFieldComma(sLine, 0));
                xroot.AppendChild(xe);
                xe = xml.CreateElement("Пояснение");
                xe.InnerText = sex;
                xroot.AppendChild(xe);
                // Returning here means Данные121 and Раздел1 never appear, which is what makes
                // makeSolsavanForm take its no-data branch.
                return;
            }
            // Данные121 is built detached and attached to the root only after all its sections are
            // filled.
            xe = xml.CreateElement("Данные121");
            XmlElement xe1 = xml.CreateElement("Раздел1");
            xe.AppendChild(xe1);
            i = seekFormLine("F0409121");
            // The block has to end with a line whose first field is END_FORM; the loop has no
            // other stop and no bound check on i.
            while (getField(SolsavanStrings[i], 0) != "END_FORM")
            {
                string s1 = getFieldComma(SolsavanStrings[i], 0);
                string s2 = getFieldComma(SolsavanStrings[i], 1);
                string s3 = getFieldComma(SolsavanStrings[i], 2);
                string s4 = getFieldComma(SolsavanStrings[i], 3);
                string s5 = getFieldComma(SolsavanStrings[i], 4);
                string s6 = getFieldComma(SolsavanStrings[i], 5);
                string s7 = getFieldComma(SolsavanStrings[i], 6);
                string s8 = getFieldComma(SolsavanStrings[i], 7);
                string s9 = getFieldComma(SolsavanStrings[i], 8);
                string s10 = getFieldComma(SolsavanStrings[i], 9);
                string szn = getFieldComma(SolsavanStrings[i], 10);
                // Row "3" produces no СтрокаДанные; its field 10 becomes the Норматив attribute of
                // Раздел1, and makeSolsavanForm rebuilds that row from the attribute.
                if (s1.Equals("3"))//Норматив
                {
                    xe1.SetAttribute("Норматив", szn);
                    i++;
                    continue;
                }
                // Each other line becomes one СтрокаДанные keyed by its row number in НомСтрокиР1,
                // which findRowR1 later matches against the pokDef keys.
                XmlElement xel = xml.CreateElement("СтрокаДанные");
                xe1.AppendChild(xel);
                xel.SetAttribute("НомСтрокиР1", s1);
                // Empty fields produce no element, and the elements are appended in the same order
                // as the pok table, which the merge in makeSolsavanForm relies on, since it only
                // moves forward through positions.
                if (!s2.Equals(""))
                {
                    XmlElement xe21 = xml.CreateElement("ВелТрОбДо6Мес");                   
                    xe21.InnerText = s2;
                    xel.AppendChild(xe21);
                }
                if (!s3.Equals(""))
                {
                    XmlElement xe21 = xml.CreateElement("ВелТрОбОт6МесДо1Года");
                    xe21.InnerText = s3;
                    xel.AppendChild(xe21);
                }
                if (!s4.Equals(""))
                {
                    XmlElement xe21 = xml.CreateElement("ВелТрОб1Год");
                    xe21.InnerText = s4;
                    xel.AppendChild(xe21);
                }
                if (!s8.Equals(""))
                {
                    XmlElement xe21 = xml.CreateElement("ВзвВелТрОбДо6Мес");
                    xe21.InnerText = s8;
                    xel.AppendChild(xe21);
                }
                if (!s9.Equals(""))
                {
                    XmlElement xe21 = xml.CreateElement("ВзвВелТрОбОт6МесДо1Года");
                    xe21.InnerText = s9;
                    xel.AppendChild(xe21);
                }
                if (!s10.Equals(""))
                {
                    XmlElement xe21 = xml.CreateElement("ВзвВелТрОб1Год");
                    xe21.InnerText = s10;
                    xel.AppendChild(xe21);
                }
                if (!szn.Equals(""))
                {
                    XmlElement xe21 = xml.CreateElement("СуммаИСФ_ТСФ");
                    xe21.InnerText = szn;
                    xel.AppendChild(xe21);
                }
                i++;
            }
            // Раздел2 is created only when the block has at least one line before END_FORM, so a
            // report without such rows has no empty Раздел2.
            int ir2 = 0;
            i = seekFormLine("F0409121R2");
            while (getField(SolsavanStrings[i], 0) != "END_FORM")
            {
                if (ir2 == 0)
                {
                    xe1 = xml.CreateElement("Раздел2");
                    xe.AppendChild(xe1);
                    ir2 = 1;
                }
                string s1 = getFieldComma(SolsavanStrings[i], 0);
                string s2 = getFieldComma(SolsavanStrings[i], 1);
                string s3 = getFieldComma(SolsavanStrings[i], 2);
                // The date in field 3 is converted with CnvStrDateToDisDate; makeSolsavanForm
                // converts it back with CnvDisDateToStrDate.
                string s4 = CnvStrDateToDisDate( getFieldComma(SolsavanStrings[i], 3));

                XmlElement xel = xml.CreateElement("СтрокаДанные");
                xe1.AppendChild(xel);
                xel.SetAttribute("НомСтрокиР2", s1);
                xel.SetAttribute("НаимНорм", s2);
                xel.SetAttribute("НарушНорм", s3);
                xel.SetAttribute("ДатаНаруш", s4);
                i++;
            }

            // Unlike Раздел2, РаздСправ is always created, even when the F121_SPR block holds no
            // lines.
            xe1 = xml.CreateElement("РаздСправ");
            xe.AppendChild(xe1);
            i = seekFormLine("F121_SPR");
            while (getField(SolsavanStrings[i], 0) != "END_FORM")
            {
                // Only field 0 of each line is kept, as the Признак attribute.
                XmlElement xe21 = xml.CreateElement("СправДанные");
                xe21.SetAttribute("Признак", getFieldComma(SolsavanStrings[i], 0));
                xe1.AppendChild(xe21);
                i++;
            }

            // Appended last, so Данные121 comes after the header and Составитель, and before the
            // Пояснение that CreateExplainElement may add.
            xroot.AppendChild(xe);

        }

        /// <summary>
        /// Linear search of pok that returns the position of pokName, or -1 when the name is not in
        /// the table; for example "ВзвВелТрОб1Год" gives 8.
        /// </summary>
        int getPokindex(string pokName)
        {
            int rez=-1;
            for (int i=0;i<pok.Length;i++)
            {
                if (pokName.Equals(pok[i]))
                {
                    rez = i;
                    break;
                }
            }
            return rez;
        }

        /// <summary>
        /// Returns the first child of razd whose НомСтрокиР1 equals nom exactly as a string, or
        /// null when none matches; with duplicate row numbers only the first is seen.
        /// </summary>
        private XmlNode findRowR1(XmlNode razd, string nom)
        {
            foreach (XmlNode xn in razd.ChildNodes)
            {
                // Attributes is null for non-element children such as text or comment nodes, so
                // those are passed over instead of throwing.
                if (xn.Attributes != null && xn.Attributes["НомСтрокиР1"] != null && xn.Attributes["НомСтрокиР1"].Value.Equals(nom)) return xn;
            }
            return null;
        }

        /// <summary>
        /// Joins field 0 of every line of the FTX block, stopping at the end marker or the end of
        /// SolsavanStrings, and stores the text as the report's explanation.
        /// </summary>
        void CreateExplainElement()
        {
            string sx = "";
            int i = seekFormLine("FTX");
            while (i < SolsavanStrings.Length && !isEndForm(SolsavanStrings[i]))
            {
                string sLine = SolsavanStrings[i];
                // Each piece gets a leading space and the whole is trimmed afterwards; lines "a"
                // and "b" give "a b".
                sx += " " + getFieldComma(sLine, 0);
                    i++;
            }
            sx = sx.Trim();
            // Nothing is written when the FTX block is missing or all its first fields are empty.
            if (sx != "")
            {
                // In the data case no Пояснение exists yet, so a new one is appended to the root
                // after Данные121.
                if (isData)
                {
                    XmlElement xe = xml.CreateElement("Пояснение");
                    xml.DocumentElement.AppendChild(xe);
                    xe.InnerText = sx;
                }
                else
                {
                    // In the no-data case makeData121Line has already written a Пояснение; the FTX
                    // text is added after a space and a line break, so "Данные отсутствуют" and "a
                    // b" become "Данные отсутствуют \r\na b".
                    XmlElement xep = xml.DocumentElement["Пояснение"];
                    xep.InnerText = xep.InnerText+" \r\n" + sx;
                }
            }
        }

        /// <summary>
        /// Rebuilds the Solsavan forms from the XML in the xml field and adds them to rep. When
        /// Раздел1 exists, each pokDef row is written with the XML values merged over its defaults,
        /// followed by the Норматив row and the Раздел2 and РаздСправ rows. When only НетДанных
        /// exists, pure defaults and empty forms are written.
        /// </summary>
        public override void makeSolsavanForm()
        {
            // Keyed by row number; each array holds the ten default values in pok order, and rows
            // are emitted in the order the dictionary enumerates them.
            Dictionary<string, string[]> pokDef = new Dictionary<string, string[]>(170);

            // An empty string in a default leaves that position blank in the output line;
            // positions 3 to 5 come from these defaults whenever a row has no N, NN or NNN
            // element, which makeData121Line never writes.
            pokDef.Add("1", new string[] { "", "", "", "", "", "", "", "", "", "0.00" });
            pokDef.Add("1.1", new string[] { "", "", "0", "", "", "1.00", "", "", "0.00", "0.00" });
            pokDef.Add("1.2", new string[] { "", "", "0", "", "", "1.00", "", "", "0.00", "0.00" });
            pokDef.Add("1.3", new string[] { "0", "0", "0", "", "", "", "0.00", "0.00", "0.00", "0.00" });
            pokDef.Add("1.3.1", new string[] { "0", "0", "0", "0.95", "0.95", "1.00", "0.00", "0.00", "0.00", "0.00" });
            pokDef.Add("1.3.2", new string[] { "0", "0", "0", "0.95", "0.95", "1.00", "0.00", "0.00", "0.00", "0.00" });
            pokDef.Add("1.4", new string[] { "0", "0", "0", "", "", "", "0.00", "0.00", "0.00", "0.00" });
            pokDef.Add("1.4.1", new string[] { "0", "0", "0", "0.90", "0.90", "1.00", "0.00", "0.00", "0.00", "0.00" });
            pokDef.Add("1.4.2", new string[] { "0", "0", "0", "0.90", "0.90", "1.00", "0.00", "0.00", "0.00", "0.00" });
            pokDef.Add("1.5", new string[] { "0", "0", "0", "", "", "", "0.00", "0.00", "0.00", "0.00" });
            pokDef.Add("1.5.1", new string[] { "0", "0", "0", "0.50", "0.50", "1.00", "0.00", "0.00", "0.00", "0.00" });
            pokDef.Add("1.5.2", new string[] { "0", "0", "0", "0.50", "0.50", "1.00", "0.00", "0.00", "0.00", "0.00" });
            pokDef.Add("1.6", new string[] { "0", "0", "0", "", "", "", "0.00", "0.00", "0.00", "0.00" });
            pokDef.Add("1.6.1", new string[] { "0", "0", "0", "0.50", "0.50", "1.00", "0.00", "0.00", "0.00", "0.00" });
            pokDef.Add("1.6.2", new string[] { "0", "0", "0", "0.00", "0.50", "1.00", "0.00", "0.00", "0.00", "0.00" });
            pokDef.Add("1.7", new string[] { "0", "0", "0", "", "", "", "0.00", "0.00", "0.00", "0.00" });
            pokDef.Add("1.7.1", new string[] { "0", "0", "0", "0.50", "0.50", "1.00", "0.00", "0.00", "0.00", "0.00" });
            pokDef.Add("1.7.2", new string[] { "0", "0", "0", "0.50", "0.50", "1.00", "0.00", "0.00", "0.00", "0.00" });
            pokDef.Add("1.8", new string[] { "0", "0", "0", "", "", "", "0.00", "0.00", "0.00", "0.00" });
            pokDef.Add("1.8.1", new string[] { "0", "0", "0", "0.50", "0.50", "1.00", "0.00", "0.00", "0.00", "0.00" });
            pokDef.Add("1.8.2", new string[] { "0", "0", "0", "0.00", "0.50", "1.00", "0.00", "0.00", "0.00", "0.00" });
            pokDef.Add("1.9", new string[] { "0", "0", "0", "", "", "", "0.00", "0.00", "0.00", "0.00" });
            pokDef.Add("1.9.1", new string[] { "0", "0", "0", "0.00", "0.50", "1.00", "0.00", "0.00", "0.00", "0.00" });
            pokDef.Add("1.9.2", new string[] { "0", "0", "0", "0.00", "0.50", "1.00", "0.00", "0.00", "0.00", "0.00" });
            pokDef.Add("1.9.3", new string[] { "0", "0", "0", "0.50", "0.50", "1.00", "0.00", "0.00", "0.00", "0.00" });
            pokDef.Add("1.9.4", new string[] { "0", "0", "0", "0.00", "0.50", "1.00", "0.00", "0.00", "0.00", "0.00" });
            pokDef.Add("1.9.5", new string[] { "0", "0", "0", "0.50", "0.50", "1.00", "0.00", "0.00", "0.00", "0.00" });
            pokDef.Add("1.9.6", new string[] { "0", "0", "0", "0.00", "0.50", "1.00", "0.00", "0.00", "0.00", "0.00" });
            pokDef.Add("1.10", new string[] { "", "", "0", "", "", "0.00", "", "", "0.00", "0.00" });
            pokDef.Add("1.11", new string[] { "0", "0", "0", "", "", "", "0.00", "0.00", "0.00", "0.00" });
            pokDef.Add("1.11.1", new string[] { "0", "0", "0", "0.00", "0.50", "1.00", "0.00", "0.00", "0.00", "0.00" });
            pokDef.Add("1.11.2", new string[] { "0", "0", "0", "0.00", "0.50", "1.00", "0.00", "0.00", "0.00", "0.00" });
            pokDef.Add("1.11.3", new string[] { "0", "", "", "0.00", "", "", "0.00", "", "", "0.00" });
            pokDef.Add("1.11.4", new string[] { "0", "0", "0", "0.00", "0.00", "0.00", "0.00", "0.00", "0.00", "0.00" });
            pokDef.Add("1.11.5", new string[] { "0", "0", "0", "0.00", "0.50", "1.00", "0.00", "0.00", "0.00", "0.00" });
            pokDef.Add("2", new string[] { "", "", "", "", "", "", "", "", "", "0.00" });
            pokDef.Add("2.1", new string[] { "", "", "", "", "", "", "", "", "", "0.00" });
            pokDef.Add("2.1.1", new string[] { "0", "", "", "0.00", "", "", "0.00", "", "", "0.00" });
            pokDef.Add("2.1.2", new string[] { "0", "", "", "", "", "", "0.00", "", "", "0.00" });
            pokDef.Add("2.1.2.1", new string[] { "0", "", "", "0.00", "", "", "0.00", "", "", "0.00" });
            pokDef.Add("2.1.2.2", new string[] { "0", "", "", "0.00", "", "", "0.00", "", "", "0.00" });
            pokDef.Add("2.1.2.3", new string[] { "0", "", "", "0.00", "", "", "0.00", "", "", "0.00" });
            pokDef.Add("2.1.2.3.1", new string[] { "0", "", "", "0.00", "", "", "0.00", "", "", "0.00" });
            pokDef.Add("2.1.3", new string[] { "0", "0", "", "", "", "", "0.00", "0.00", "", "0.00" });
            pokDef.Add("2.1.3.1", new string[] { "0", "0", "", "0.00", "0.50", "", "0.00", "0.00", "", "0.00" });
            pokDef.Add("2.1.3.2", new string[] { "0", "0", "", "", "", "", "0.00", "0.00", "", "0.00" });
            pokDef.Add("2.1.3.2.1", new string[] { "0", "0", "", "0.00", "0.50", "", "0.00", "0.00", "", "0.00" });
            pokDef.Add("2.1.3.2.2", new string[] { "0", "0", "", "0.50", "0.50", "", "0.00", "0.00", "", "0.00" });
            pokDef.Add("2.1.3.2.3", new string[] { "0", "0", "", "1.00", "1.00", "", "0.00", "0.00", "", "0.00" });
            pokDef.Add("2.1.4", new string[] { "0", "0", "0", "", "", "", "0.00", "0.00", "0.00", "0.00" });
            pokDef.Add("2.1.4.1", new string[] { "0", "0", "0", "", "", "", "0.00", "0.00", "0.00", "0.00" });
            pokDef.Add("2.1.4.1.1", new string[] { "0", "0", "0", "0.10", "0.50", "1.00", "0.00", "0.00", "0.00", "0.00" });
            pokDef.Add("2.1.4.1.2", new string[] { "0", "0", "0", "", "", "", "0.00", "0.00", "0.00", "0.00" });
            pokDef.Add("2.1.4.1.2.1", new string[] { "0", "0", "0", "0.10", "0.50", "1.00", "0.00", "0.00", "0.00", "0.00" });
            pokDef.Add("2.1.4.1.2.2", new string[] { "0", "0", "0", "0.50", "0.50", "1.00", "0.00", "0.00", "0.00", "0.00" });
            pokDef.Add("2.1.4.1.2.3", new string[] { "0", "0", "0", "1.00", "1.00", "1.00", "0.00", "0.00", "0.00", "0.00" });
            pokDef.Add("2.1.4.2", new string[] { "0", "0", "0", "", "", "", "0.00", "0.00", "0.00", "0.00" });
            pokDef.Add("2.1.4.2.1", new string[] { "0", "0", "0", "0.15", "0.50", "1.00", "0.00", "0.00", "0.00", "0.00" });
            pokDef.Add("2.1.4.2.2", new string[] { "0", "0", "0", "", "", "", "0.00", "0.00", "0.00", "0.00" });
            pokDef.Add("2.1.4.2.2.1", new string[] { "0", "0", "0", "0.15", "0.50", "1.00", "0.00", "0.00", "0.00", "0.00" });
            pokDef.Add("2.1.4.2.2.2", new string[] { "0", "0", "0", "0.50", "0.50", "1.00", "0.00", "0.00", "0.00", "0.00" });
            pokDef.Add("2.1.4.2.2.3", new string[] { "0", "0", "0", "1.00", "1.00", "1.00", "0.00", "0.00", "0.00", "0.00" });
            pokDef.Add("2.1.4.3", new string[] { "0", "0", "0", "", "", "", "0.00", "0.00", "0.00", "0.00" });
            pokDef.Add("2.1.4.3.1", new string[] { "0", "0", "0", "0.15", "0.50", "1.00", "0.00", "0.00", "0.00", "0.00" });
            pokDef.Add("2.1.4.3.2", new string[] { "0", "0", "0", "", "", "", "0.00", "0.00", "0.00", "0.00" });
            pokDef.Add("2.1.4.3.2.1", new string[] { "0", "0", "0", "0.15", "0.50", "1.00", "0.00", "0.00", "0.00", "0.00" });
            pokDef.Add("2.1.4.3.2.2", new string[] { "0", "0", "0", "0.50", "0.50", "1.00", "0.00", "0.00", "0.00", "0.00" });
            pokDef.Add("2.1.4.3.2.3", new string[] { "0", "0", "0", "1.00", "1.00", "1.00", "0.00", "0.00", "0.00", "0.00" });
            pokDef.Add("2.1.5", new string[] { "0", "0", "0", "", "", "", "0.00", "0.00", "0.00", "0.00" });
            pokDef.Add("2.1.5.1", new string[] { "0", "0", "0", "0.05", "0.05", "0.05", "0.00", "0.00", "0.00", "0.00" });
            pokDef.Add("2.1.5.2", new string[] { "0", "0", "0", "", "", "", "0.00", "0.00", "0.00", "0.00" });
            pokDef.Add("2.1.5.2.1", new string[] { "0", "0", "0", "0.05", "0.05", "0.05", "0.00", "0.00", "0.00", "0.00" });
            pokDef.Add("2.1.5.2.2", new string[] { "0", "0", "0", "0.50", "0.50", "0.50", "0.00", "0.00", "0.00", "0.00" });
            pokDef.Add("2.1.5.2.3", new string[] { "0", "0", "0", "1.00", "1.00", "1.00", "0.00", "0.00", "0.00", "0.00" });
            pokDef.Add("2.1.6", new string[] { "0", "0", "0", "", "", "", "0.00", "0.00", "0.00", "0.00" });
            pokDef.Add("2.1.6.1", new string[] { "0", "0", "0", "0.15", "0.15", "0.15", "0.00", "0.00", "0.00", "0.00" });
            pokDef.Add("2.1.6.2", new string[] { "0", "0", "0", "", "", "", "0.00", "0.00", "0.00", "0.00" });
            pokDef.Add("2.1.6.2.1", new string[] { "0", "0", "0", "0.15", "0.15", "0.15", "0.00", "0.00", "0.00", "0.00" });
            pokDef.Add("2.1.6.2.2", new string[] { "0", "0", "0", "0.50", "0.50", "0.50", "0.00", "0.00", "0.00", "0.00" });
            pokDef.Add("2.1.6.2.3", new string[] { "0", "0", "0", "1.00", "1.00", "1.00", "0.00", "0.00", "0.00", "0.00" });
            pokDef.Add("2.1.7", new string[] { "0", "0", "0", "", "", "", "0.00", "0.00", "0.00", "0.00" });
            pokDef.Add("2.1.7.1", new string[] { "0", "0", "0", "0.50", "0.50", "0.50", "0.00", "0.00", "0.00", "0.00" });
            pokDef.Add("2.1.7.2", new string[] { "0", "0", "0", "", "", "", "0.00", "0.00", "0.00", "0.00" });
            pokDef.Add("2.1.7.2.1", new string[] { "0", "0", "0", "0.50", "0.50", "0.50", "0.00", "0.00", "0.00", "0.00" });
            pokDef.Add("2.1.7.2.2", new string[] { "0", "0", "0", "0.50", "0.50", "0.50", "0.00", "0.00", "0.00", "0.00" });
            pokDef.Add("2.1.7.2.3", new string[] { "0", "0", "0", "1.00", "1.00", "1.00", "0.00", "0.00", "0.00", "0.00" });
            pokDef.Add("2.1.8", new string[] { "0", "0", "0", "", "", "", "0.00", "0.00", "0.00", "0.00" });
            pokDef.Add("2.1.8.1", new string[] { "0", "0", "0", "0.50", "0.50", "1.00", "0.00", "0.00", "0.00", "0.00" });
            pokDef.Add("2.1.8.2", new string[] { "0", "0", "0", "", "", "", "0.00", "0.00", "0.00", "0.00" });
            pokDef.Add("2.1.8.2.1", new string[] { "0", "0", "0", "0.50", "0.50", "1.00", "0.00", "0.00", "0.00", "0.00" });
            pokDef.Add("2.1.8.2.2", new string[] { "0", "0", "0", "0.50", "0.50", "1.00", "0.00", "0.00", "0.00", "0.00" });
            pokDef.Add("2.1.8.2.3", new string[] { "0", "0", "0", "1.00", "1.00", "1.00", "0.00", "0.00", "0.00", "0.00" });
            pokDef.Add("2.1.9", new string[] { "0", "0", "", "", "", "", "0.00", "0.00", "", "0.00" });
            pokDef.Add("2.1.9.1", new string[] { "0", "0", "", "0.50", "0.50", "", "0.00", "0.00", "", "0.00" });
            pokDef.Add("2.1.9.2", new string[] { "0", "0", "", "", "", "", "0.00", "0.00", "", "0.00" });
            pokDef.Add("2.1.9.2.1", new string[] { "0", "0", "", "0.50", "0.50", "", "0.00", "0.00", "", "0.00" });
            pokDef.Add("2.1.9.2.2", new string[] { "0", "0", "", "0.50", "0.50", "", "0.00", "0.00", "", "0.00" });
            pokDef.Add("2.1.9.2.3", new string[] { "0", "0", "", "1.00", "1.00", "", "0.00", "0.00", "", "0.00" });
            pokDef.Add("2.1.10", new string[] { "0", "0", "", "", "", "", "0.00", "0.00", "", "0.00" });
            pokDef.Add("2.1.10.1", new string[] { "0", "0", "", "0.50", "0.50", "", "0.00", "0.00", "", "0.00" });
            pokDef.Add("2.1.10.2", new string[] { "0", "0", "", "", "", "", "0.00", "0.00", "", "0.00" });
            pokDef.Add("2.1.10.2.1", new string[] { "0", "0", "", "0.50", "0.50", "", "0.00", "0.00", "", "0.00" });
            pokDef.Add("2.1.10.2.2", new string[] { "0", "0", "", "0.50", "0.50", "", "0.00", "0.00", "", "0.00" });
            pokDef.Add("2.1.10.2.3", new string[] { "0", "0", "", "1.00", "1.00", "", "0.00", "0.00", "", "0.00" });
            pokDef.Add("2.1.11", new string[] { "0", "0", "0", "", "", "", "0.00", "0.00", "0.00", "0.00" });
            pokDef.Add("2.1.11.1", new string[] { "0", "0", "0", "0.50", "0.50", "0.65", "0.00", "0.00", "0.00", "0.00" });
            pokDef.Add("2.1.11.2", new string[] { "0", "0", "0", "", "", "", "0.00", "0.00", "0.00", "0.00" });
            pokDef.Add("2.1.11.2.1", new string[] { "0", "0", "0", "0.50", "0.50", "0.65", "0.00", "0.00", "0.00", "0.00" });
            pokDef.Add("2.1.11.2.2", new string[] { "0", "0", "0", "0.50", "0.50", "0.65", "0.00", "0.00", "0.00", "0.00" });
            pokDef.Add("2.1.11.2.3", new string[] { "0", "0", "0", "1.00", "1.00", "1.00", "0.00", "0.00", "0.00", "0.00" });
            pokDef.Add("2.1.12", new string[] { "", "", "0", "", "", "", "", "", "0.00", "0.00" });
            pokDef.Add("2.1.12.1", new string[] { "", "", "0", "", "", "0.65", "", "", "0.00", "0.00" });
            pokDef.Add("2.1.12.2", new string[] { "", "", "0", "", "", "", "", "", "0.00", "0.00" });
            pokDef.Add("2.1.12.2.1", new string[] { "", "", "0", "", "", "0.65", "", "", "0.00", "0.00" });
            pokDef.Add("2.1.12.2.2", new string[] { "", "", "0", "", "", "0.65", "", "", "0.00", "0.00" });
            pokDef.Add("2.1.12.2.3", new string[] { "", "", "0", "", "", "1.00", "", "", "0.00", "0.00" });
            pokDef.Add("2.1.13", new string[] { "0", "0", "", "", "", "", "0.00", "0.00", "", "0.00" });
            pokDef.Add("2.1.13.1", new string[] { "0", "0", "", "0.50", "0.50", "", "0.00", "0.00", "", "0.00" });
            pokDef.Add("2.1.13.2", new string[] { "0", "0", "", "", "", "", "0.00", "0.00", "", "0.00" });
            pokDef.Add("2.1.13.2.1", new string[] { "0", "0", "", "0.50", "0.50", "", "0.00", "0.00", "", "0.00" });
            pokDef.Add("2.1.13.2.2", new string[] { "0", "0", "", "0.50", "0.50", "", "0.00", "0.00", "", "0.00" });
            pokDef.Add("2.1.13.2.3", new string[] { "0", "0", "", "1.00", "1.00", "", "0.00", "0.00", "", "0.00" });
            pokDef.Add("2.1.14", new string[] { "0", "0", "0", "", "", "", "0.00", "0.00", "0.00", "0.00" });
            pokDef.Add("2.1.14.1", new string[] { "0", "0", "0", "0.50", "0.50", "0.85", "0.00", "0.00", "0.00", "0.00" });
            pokDef.Add("2.1.14.2", new string[] { "0", "0", "0", "", "", "", "0.00", "0.00", "0.00", "0.00" });
            pokDef.Add("2.1.14.2.1", new string[] { "0", "0", "0", "0.50", "0.50", "0.85", "0.00", "0.00", "0.00", "0.00" });
            pokDef.Add("2.1.14.2.2", new string[] { "0", "0", "0", "0.50", "0.50", "0.85", "0.00", "0.00", "0.00", "0.00" });
            pokDef.Add("2.1.14.2.3", new string[] { "0", "0", "0", "1.00", "1.00", "1.00", "0.00", "0.00", "0.00", "0.00" });
            pokDef.Add("2.1.15", new string[] { "", "", "0", "", "", "", "", "", "0.00", "0.00" });
            pokDef.Add("2.1.15.1", new string[] { "", "", "0", "", "", "0.85", "", "", "0.00", "0.00" });
            pokDef.Add("2.1.15.2", new string[] { "", "", "0", "", "", "", "", "", "0.00", "0.00" });
            pokDef.Add("2.1.15.2.1", new string[] { "", "", "0", "", "", "0.85", "", "", "0.00", "0.00" });
            pokDef.Add("2.1.15.2.2", new string[] { "", "", "0", "", "", "0.85", "", "", "0.00", "0.00" });
            pokDef.Add("2.1.15.2.3", new string[] { "", "", "0", "", "", "1.00", "", "", "0.00", "0.00" });
            pokDef.Add("2.1.16", new string[] { "0", "0", "0", "", "", "", "0.00", "0.00", "0.00", "0.00" });
            pokDef.Add("2.1.16.1", new string[] { "0", "0", "0", "0.50", "0.50", "0.85", "0.00", "0.00", "0.00", "0.00" });
            pokDef.Add("2.1.16.2", new string[] { "0", "0", "0", "", "", "", "0.00", "0.00", "0.00", "0.00" });
            pokDef.Add("2.1.16.2.1", new string[] { "0", "0", "0", "0.50", "0.50", "0.85", "0.00", "0.00", "0.00", "0.00" });
            pokDef.Add("2.1.16.2.2", new string[] { "0", "0", "0", "0.50", "0.50", "0.85", "0.00", "0.00", "0.00", "0.00" });
            pokDef.Add("2.1.16.2.3", new string[] { "0", "0", "0", "1.00", "1.00", "1.00", "0.00", "0.00", "0.00", "0.00" });
            pokDef.Add("2.1.17", new string[] { "", "", "0", "", "", "", "", "", "0.00", "0.00" });
            pokDef.Add("2.1.17.1", new string[] { "", "", "0", "", "", "0.85", "", "", "0.00", "0.00" });
            pokDef.Add("2.1.17.2", new string[] { "", "", "0", "", "", "", "", "", "0.00", "0.00" });
            pokDef.Add("2.1.17.2.1", new string[] { "", "", "0", "", "", "0.85", "", "", "0.00", "0.00" });
            pokDef.Add("2.1.17.2.2", new string[] { "", "", "0", "", "", "0.85", "", "", "0.00", "0.00" });
            pokDef.Add("2.1.17.2.3", new string[] { "", "", "0", "", "", "1.00", "", "", "0.00", "0.00" });
            pokDef.Add("2.1.18", new string[] { "0", "0", "", "", "", "", "0.00", "0.00", "", "0.00" });
            pokDef.Add("2.1.18.1", new string[] { "0", "0", "", "0.50", "0.50", "", "0.00", "0.00", "", "0.00" });
            pokDef.Add("2.1.18.2", new string[] { "0", "0", "", "", "", "", "0.00", "0.00", "", "0.00" });
            pokDef.Add("2.1.18.2.1", new string[] { "0", "0", "", "0.50", "0.50", "", "0.00", "0.00", "", "0.00" });
            pokDef.Add("2.1.18.2.2", new string[] { "0", "0", "", "0.50", "0.50", "", "0.00", "0.00", "", "0.00" });
            pokDef.Add("2.1.18.2.3", new string[] { "0", "0", "", "1.00", "1.00", "", "0.00", "0.00", "", "0.00" });
            pokDef.Add("2.1.19", new string[] { "0", "0", "0", "1.00", "1.00", "1.00", "0.00", "0.00", "0.00", "0.00" });
            pokDef.Add("2.1.20", new string[] { "", "", "0", "", "", "1.00", "", "", "0.00", "0.00" });
            pokDef.Add("2.1.21", new string[] { "", "", "0", "", "", "1.00", "", "", "0.00", "0.00" });
            pokDef.Add("2.1.22", new string[] { "", "", "0", "", "", "0.85", "", "", "0.00", "0.00" });
            pokDef.Add("2.1.23", new string[] { "0", "0", "0", "1.00", "1.00", "1.00", "0.00", "0.00", "0.00", "0.00" });
            pokDef.Add("2.1.24", new string[] { "0", "", "", "0.00", "", "", "0.00", "", "", "0.00" });
            pokDef.Add("2.1.25", new string[] { "0", "0", "0", "0.00", "0.00", "0.00", "0.00", "0.00", "0.00", "0.00" });
            pokDef.Add("2.1.26", new string[] { "0", "0", "0", "1.00", "1.00", "1.00", "0.00", "0.00", "0.00", "0.00" });
            pokDef.Add("2.2", new string[] { "0", "0", "0", "", "", "", "0.00", "0.00", "0.00", "0.00" });
            pokDef.Add("2.2.1", new string[] { "0", "0", "0", "0.05", "0.05", "0.05", "0.00", "0.00", "0.00", "0.00" });
            pokDef.Add("2.2.2", new string[] { "0", "0", "0", "0.05", "0.05", "0.05", "0.00", "0.00", "0.00", "0.00" });
            pokDef.Add("2.2.3", new string[] { "0", "0", "0", "0.05", "0.05", "0.05", "0.00", "0.00", "0.00", "0.00" });
            pokDef.Add("2.2.4", new string[] { "0", "0", "0", "0.05", "0.05", "0.05", "0.00", "0.00", "0.00", "0.00" });
            pokDef.Add("2.2.5", new string[] { "0", "0", "0", "0.05", "0.05", "0.05", "0.00", "0.00", "0.00", "0.00" });
            pokDef.Add("2.2.6", new string[] { "0", "0", "0", "0.05", "0.05", "0.05", "0.00", "0.00", "0.00", "0.00" });
            pokDef.Add("2.2.7", new string[] { "0", "0", "0", "", "", "", "0.00", "0.00", "0.00", "0.00" });
            pokDef.Add("2.2.7.1", new string[] { "0", "0", "0", "0.05", "0.05", "0.05", "0.00", "0.00", "0.00", "0.00" });

            // The presence of Раздел1 decides the branch; only the first Раздел1 element found is
            // read.
            XmlNodeList xnlist = xml.GetElementsByTagName("Раздел1");
            if (xnlist.Count > 0)//Обычный раздел1
            {
                // A non-generic enumerator over pokDef; Key and Value come back as objects and are
                // cast to string and string[] below.
                IDictionaryEnumerator solsavanEnumerator = pokDef.GetEnumerator();
                solsavanEnumerator.Reset();
                SolsavanForm kf = new SolsavanForm("F0409121");
                rep.AddForm(kf);
                // The loop runs exactly pokDef.Count times, so each MoveNext call lands on a valid
                // entry.
                for (int i = 0; i < pokDef.Count; i++)
                {
                    l = new SolsavanLine();
                    solsavanEnumerator.MoveNext();
                    string skl1 = (string)solsavanEnumerator.Key;
                    string[] glValue = (string[])solsavanEnumerator.Value;
                    l.Add(skl1);
                    int ipok = 0;
                    // Rows found in Раздел1 are merged with their defaults; rows not found are
                    // written from defaults alone.
                    XmlNode row = findRowR1(xnlist[0], skl1);
                    if (row != null)
                    {
                        // Child elements are walked in document order; for each one, the positions
                        // before its pok index are filled from glValue, then its own text is
                        // written there, so the children must come in ascending pok order.
                        for (int j = 0; j < row.ChildNodes.Count; j++)
                        {
                            string pn = row.ChildNodes[j].Name;
                            string pv = row.ChildNodes[j].InnerText;
                            // Example for row 1.1 with children ВелТрОб1Год and СуммаИСФ_ТСФ: the
                            // first child has index 2, so glValue[0] and glValue[1] are added,
                            // then the value, leaving ipok at 3; the second child has index 9, so
                            // glValue[3] through glValue[8] are added, then the value.
                            while (ipok < getPokindex(pn))
                            {
                                l.Add(glValue[ipok]);//Дефолтное значение
                                ipok++;
                            }
                            l.Add(pv);
                            // Position 9 is the last value position, so once it is written the
                            // line is complete and any further children are ignored.
                            if (ipok == 9) break;
                            ipok++;
                        }
                    }
                    else
                    {
                        // All ten defaults are written in order after the row number.
                        foreach (string gv in glValue) l.Add(gv);//Дефолтное значение
                    }
                    kf.addLine(l);
                }
                // The Норматив row mirrors the line read in makeData121Line: row number 3, nine
                // empty fields, and the attribute value as field 10; the Норматив attribute has to
                // be present on Раздел1.
                l = new SolsavanLine();
                l.Add("3");
                l.Add("");
                l.Add("");
                l.Add("");
                l.Add("");
                l.Add("");
                l.Add("");
                l.Add("");
                l.Add("");
                l.Add("");
                l.Add(xnlist[0].Attributes["Норматив"].Value);
                kf.addLine(l);
                // The F0409121R2 form is added even when there is no Раздел2, and then it stays
                // without lines.
                kf = new SolsavanForm("F0409121R2");
                rep.AddForm(kf);
                xnlist = xml.GetElementsByTagName("Раздел2");
                if (xnlist.Count > 0)
                {
                    for (int i = 0; i < xnlist[0].ChildNodes.Count; i++)
                    {
                        l = new SolsavanLine();
                        // All four attributes are read directly, so every СтрокаДанные under
                        // Раздел2 must carry them.
                        l.Add(xnlist[0].ChildNodes[i].Attributes["НомСтрокиР2"].Value);
                        l.Add(xnlist[0].ChildNodes[i].Attributes["НаимНорм"].Value);
                        l.Add(xnlist[0].ChildNodes[i].Attributes["НарушНорм"].Value);
                        // Turns the date back into the text form that makeData121Line read through
                        // CnvStrDateToDisDate.
                        l.Add(CnvDisDateToStrDate(xnlist[0].ChildNodes[i].Attributes["ДатаНаруш"].Value));
                        kf.addLine(l);
                    }
                }
                // As with F0409121R2, the F121_SPR form is added whether or not РаздСправ has
                // rows; each row carries only its Признак value.
                kf = new SolsavanForm("F121_SPR");
                rep.AddForm(kf);
                xnlist = xml.GetElementsByTagName("РаздСправ");
                if (xnlist.Count > 0)
                {
                    for (int i = 0; i < xnlist[0].ChildNodes.Count; i++)
                    {
                        l = new SolsavanLine();
                        l.Add(xnlist[0].ChildNodes[i].Attributes["Признак"].Value);
                        kf.addLine(l);
                    }
                }
            }
            else //отсутствует раздел1
            {
                // Without Раздел1, forms are produced only when НетДанных is present; when both
                // are missing, rep gets no forms from this method.
                xnlist = xml.GetElementsByTagName("НетДанных");
                if (xnlist.Count > 0)
                {
                    IDictionaryEnumerator solsavanEnumerator = pokDef.GetEnumerator();
                    solsavanEnumerator.Reset();
                    SolsavanForm kf = new SolsavanForm("F0409121");
                    rep.AddForm(kf);

                    // Each row gets all ten defaults in order; unlike the Раздел1 branch, no
                    // Норматив row is added.
                    for (int i = 0; i < pokDef.Count; i++)
                    {
                        l = new SolsavanLine();
                        solsavanEnumerator.MoveNext();
                        string skl1 = (string)solsavanEnumerator.Key;
                        l.Add(skl1);
                        string[] glValue = (string[])solsavanEnumerator.Value;

                        l.Add(glValue[0]);
                        l.Add(glValue[1]);
                        l.Add(glValue[2]);
                        l.Add(glValue[3]);
                        l.Add(glValue[4]);
                        l.Add(glValue[5]);
                        l.Add(glValue[6]);
                        l.Add(glValue[7]);
                        l.Add(glValue[8]);
                        l.Add(glValue[9]);
                        kf.addLine(l);
                    }
                    // Both remaining forms are added without lines, so rep still holds all three
                    // forms.
                    kf = new SolsavanForm("F0409121R2");
                    rep.AddForm(kf);
                    kf = new SolsavanForm("F121_SPR");
                    rep.AddForm(kf);
                    // Called with "F121" only in the no-data branch, after all three forms have
                    // been added.
                    makeFTX4("F121");

                }
            }
        }
    }
}
