/*
 * Converts a UP1 report in both directions: the SOLSAVAN text form UP1A, whose lines are
 * comma-separated fields, to and from an XML document rooted at ФUP1. ConvertToXmlLine parses the
 * text into SolsavanStrings, builds the root and service elements, then has makeDataFUP1 turn each
 * UP1A line into a Сделка element, or write a single НетДанных element when a FUP1A_FTX4 form is
 * present. makeSolsavanUP1 reads the XML held in xml back into an UP1A form with the same column
 * layout and adds it to rep.
 */
using System;
using System.Xml;


namespace CnvSolsavanXml
{
    class KcCnvKAJ1: KcConverter
    {
        /// <summary>
        /// Form and current line built by makeSolsavanUP1; as fields they are replaced on each call
        /// rather than reset.
        /// </summary>
        SolsavanForm fm;
        SolsavanLine l;

        /// <summary>
        /// The result is one string in outl[0]: the document built here, saved to text, with its
        /// xmlns declarations removed.
        /// </summary>
        public override void ConvertToXmlLine(string[] inl, out string[] outl)
        {
            // ol and outl refer to the same array, so the later writes to ol[0] also reach the
            // caller through outl.
            string[] ol = { "" };
            outl = ol;

            // Must run first, because makeDataFUP1 reads SolsavanStrings through seekFormLine and
            // getFirstFormLine.
            GetSolsavanStrings(inl[0]);
            xml = new XmlDocument();
            createRoot("ФUP1", "urn:cbr-ru:repUP1:v1.1.4.5");
            servRekvLine();

            XmlElement eroot = xml.DocumentElement;
            eroot.SetAttribute("ВидОЭС", "Отчетность КО");
            eroot.SetAttribute("КодФормы", "UP1");
            eroot.SetAttribute("ОКУД", "0409999");
            eroot.SetAttribute("Периодичность", "нерегулярная");
            eroot.SetAttribute("ВидОтчета", "Отчет о сделках, предполагаемых к совершению");
            eroot.SetAttribute("ДатаВремяФормирования", getHeaderMakeDateLine());
            // Children are appended in call order: data first, then the protocol, then the InfPC
            // element.
            makeDataFUP1();
            makeXmlProtocolLine();
            makeXmlInfPCLine();
            ol[0] = SaveXmlToLine();
            ol[0] = removeXmlnsLine(ol[0]);
            outl = ol;
        }
        //************************************************
        private void makeDataFUP1()
        {
            // Attribute names by position; from field 8 onward, field k goes to UP1[k-2], except
            // field 13, which goes to UP1[11].
            string[] UP1 = { "НомерСделки", "НаименованиеНИ", "ВидСделки", "СделкаИное", "УслИдентКод",
				"НаименованиеКА", "СтоимостьБал", "СтоимостьОцен", "ЦенаСделки", "СрокИспол", "Ставка",
				"ПериодичВыплат", "ВыплатыИное", "ВидЗалога", "БалСтоим" };

            // Counterparty code attribute names, picked by УслИдентКод: "1" selects oko[0], up to
            // "5" selecting oko[4].
            string[] oko = { "ОГРН_КА", "РНКО_КА", "НР_КА", "СВИФТ_КА", "ИНН_КА" };

            // A FUP1A_FTX4 form means no data is reported; only НетДанных is written and ДанныеUP1
            // is skipped.
            if (getFirstFormLine("FUP1A_FTX4") != null)
            {
                string nd = "";
                for (int i = seekFormLine("FUP1A_FTX4");
                    getField(SolsavanStrings[i], 0) != "END_FORM"; i++)
                {
                    // Each line overwrites nd, so the code comes from field 0 of the last line
                    // before END_FORM.
                    nd = getFieldComma(SolsavanStrings[i], 0);
                }
                XmlElement eh = xml.DocumentElement;
                XmlElement end = xml.CreateElement("НетДанных");
                end.SetAttribute("КодНепредставления", nd);
                eh.AppendChild(end);
                return;
            }

            XmlElement e = xml.DocumentElement;
            XmlElement eo = xml.CreateElement("ДанныеUP1");
            e.AppendChild(eo);
            eo.SetAttribute("Ид", "1");

            XmlElement eos = xml.CreateElement("СведенияОСделках");
            eo.AppendChild(eos);

            // One Сделка per UP1A line; the loop stops only at a line whose field 0 is END_FORM.
            for (int i = seekFormLine("UP1A");
                getField(SolsavanStrings[i], 0) != "END_FORM"; i++)
            {
                XmlElement eo1 = xml.CreateElement("Сделка");
                eos.AppendChild(eo1);

                eo1.SetAttribute(UP1[0], getFieldComma(SolsavanStrings[i], 0));
                eo1.SetAttribute(UP1[2], getFieldComma(SolsavanStrings[i], 2));

                if (getFieldComma(SolsavanStrings[i], 3) != "")
                {
                    eo1.SetAttribute(UP1[3], getFieldComma(SolsavanStrings[i], 3));
                }
                string uid = getFieldComma(SolsavanStrings[i], 4);
                eo1.SetAttribute(UP1[4], getFieldComma(SolsavanStrings[i], 4));
                // Field 6 is written under the attribute chosen by field 4; any value other than
                // "1" to "5" writes no code attribute.
                switch (uid)
                {
                    case "1":
                        eo1.SetAttribute(oko[0], getFieldComma(SolsavanStrings[i], 6));
                        break;
                    case "2":
                        eo1.SetAttribute(oko[1], getFieldComma(SolsavanStrings[i], 6));
                        break;
                    case "3":
                        eo1.SetAttribute(oko[2], getFieldComma(SolsavanStrings[i], 6));
                        break;
                    case "4":
                        // For "4", fields 6 and 7 are joined, so "ABCDEFGH" and "XXX" give
                        // "ABCDEFGHXXX"; makeSolsavanUP1 splits it back.
                        eo1.SetAttribute(oko[3], getFieldComma(SolsavanStrings[i], 6) +
                            getFieldComma(SolsavanStrings[i], 7));
                        break;
                    case "5":
                        eo1.SetAttribute(oko[4], getFieldComma(SolsavanStrings[i], 6));
                        break;
                }

                // Fields 13, 1 and 5, like 0, 2 and 4, are always written, even when empty; the
                // fields tested below are written only when non-empty.
                eo1.SetAttribute(UP1[11], getFieldComma(SolsavanStrings[i], 13));
                eo1.SetAttribute(UP1[1], getFieldComma(SolsavanStrings[i], 1));
                eo1.SetAttribute(UP1[5], getFieldComma(SolsavanStrings[i], 5));

                if (getFieldComma(SolsavanStrings[i], 8) != "")
                {
                    eo1.SetAttribute(UP1[6], getFieldComma(SolsavanStrings[i], 8));
                }

                if (getFieldComma(SolsavanStrings[i], 9) != "")
                {
                    eo1.SetAttribute(UP1[7], getFieldComma(SolsavanStrings[i], 9));
                }

                if (getFieldComma(SolsavanStrings[i], 10) != "")
                {
                    eo1.SetAttribute(UP1[8], getFieldComma(SolsavanStrings[i], 10));
                }

                if (getFieldComma(SolsavanStrings[i], 11) != "")
                {
                    // Turns DD.MM.YYYY into YYYY-MM-DD by reversing the three dot-separated parts.
                    string[] sd = getFieldComma(SolsavanStrings[i], 11).Split(new Char[] { '.' });
                    string d = sd[2] + "-" + sd[1] + "-" + sd[0];
                    eo1.SetAttribute(UP1[9], d);
                }

                if (getFieldComma(SolsavanStrings[i], 12) != "")
                {
                    eo1.SetAttribute(UP1[10], getFieldComma(SolsavanStrings[i], 12));
                }

                if (getFieldComma(SolsavanStrings[i], 14) != "")
                {
                    eo1.SetAttribute(UP1[12], getFieldComma(SolsavanStrings[i], 14));
                }

                if (getFieldComma(SolsavanStrings[i], 15) != "")
                {
                    eo1.SetAttribute(UP1[13], getFieldComma(SolsavanStrings[i], 15));
                }

                if (getFieldComma(SolsavanStrings[i], 16) != "")
                {
                    eo1.SetAttribute(UP1[14], getFieldComma(SolsavanStrings[i], 16));
                }
            }
        }
        public override void makeSolsavanForm() { makeSolsavanUP1(); }
        /// <summary>
        /// Builds the UP1A form from xml, so the XML must already be loaded.
        /// </summary>
        private void makeSolsavanUP1()
        {
            formokud = "0409999";
            fm = new SolsavanForm("UP1A");
            // A НетДанных element gives an empty UP1A form plus the FTX4 form from makeFTX4.
            if (xml.GetElementsByTagName("НетДанных").Count > 0)
            {

                fm = new SolsavanForm("UP1A");
                rep.AddForm(fm);
                makeFTX4("FUP1A");
                return;
            }
            // Each child of СведенияОСделках becomes one line of 17 fields, in the column order
            // makeDataFUP1 reads.
            XmlNode xd = xml.DocumentElement["ДанныеUP1"]["СведенияОСделках"];
            for (int i = 0; i < xd.ChildNodes.Count; i++)
            {

                XmlNode x = xd.ChildNodes[i];
                l = new SolsavanLine();
                l.Add(nvl(x, "НомерСделки"));
                l.Add(nvl(x, "НаименованиеНИ"));
                l.Add(nvl(x, "ВидСделки"));
                l.Add(nvl(x, "СделкаИное"));
                l.Add(nvl(x, "УслИдентКод"));
                l.Add(nvl(x, "НаименованиеКА"));
                string[] sOko = { "УслИдентКод", "ОГРН", "РНКО", "НР", "СВИФТ", "ИНН" };
                // The numeric УслИдентКод indexes sOko, so 1 gives "ОГРН_КА" and 4 gives
                // "СВИФТ_КА".
                int iOko = KcConverter.str2int(nvl(x, sOko[0]));
                string s = nvl(x, sOko[iOko] + "_КА");
                // For "4", the code is split after 8 characters into columns 6 and 7; column 7
                // takes at most 3 characters. "ABCDEFGHXXX" gives "ABCDEFGH" and "XXX", while a
                // code of 8 characters or fewer stays whole with column 7 empty.
                l.Add(iOko == 4 && s.Length > 8 ? s.Substring(0, 8) : s);
                l.Add(iOko == 4 && s.Length > 8 ? s.Substring(8, Math.Min(3, s.Length - 8)) : string.Empty);
                l.Add(nvl(x, "СтоимостьБал"));
                l.Add(nvl(x, "СтоимостьОцен"));
                l.Add(nvl(x, "ЦенаСделки"));
                // Turns the XML date back into the text-form date, undoing the reorder done in
                // makeDataFUP1.
                l.Add(KcConverter.CnvDisDateToStrDate(nvl(x, "СрокИспол")));
                l.Add(nvl(x, "Ставка"));
                l.Add(nvl(x, "ПериодичВыплат"));
                l.Add(nvl(x, "ВыплатыИное"));
                l.Add(nvl(x, "ВидЗалога"));
                l.Add(nvl(x, "БалСтоим"));
                fm.addLine(l);

            }

            rep.AddForm(fm);
        }
    }
}
