/*
 * Converts form 0409110 between delimited lines and XML, in both directions. On the way to XML,
 * each section block of SolsavanStrings (F110_1, F110_2, F110_3, F110_3_1, F110_4) becomes a
 * Раздел element of Код children with the code and sums as attributes. A section with no lines is
 * left out. On the way back, makeSolsavanForm sends each Раздел to a Make_* method that undoes
 * that section's code encoding and renumbers the lines from 1.
 */
using System;
using System.Xml;
using System.Windows.Forms;
using System.Linq;

namespace CnvSolsavanXml
{
    class KcCnvK7 : KcConverter
    {

        /// <summary>
        /// Returns an empty string instead of failing when the index cannot be read, so the
        /// callers' end-of-form test sees an empty line.
        /// </summary>
        private string get_s(int i)
        {
            try
            {
                return SolsavanStrings[i];
            }
            catch
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Unlike the 0409301 converter, this method has no try/catch and no serr. Any exception
        /// leaves outl[0] empty and propagates to the caller, and no error protocol is written
        /// here.
        /// </summary>
        public override void ConvertToXmlLine(string[] inl, out string[] outl)
        {
            outl = new string[] { "" };
            outl[0] = "";

            GetSolsavanStrings(inl[0]);
            
            xml = new XmlDocument();

            // createRoot must run first, because servRekvLine and the attribute calls below use
            // xml.DocumentElement.
            createRoot("Ф0409110", "urn:cbr-ru:rep0409110:v3.0.4.5");
            servRekvLine();
            XmlElement ep = xml.DocumentElement;
            ep.SetAttribute("ВидОЭС", "Отчетность КО");
            ep.SetAttribute("КодФормы", "0409110");
            ep.SetAttribute("ОКУД", "0409110");

            makeDataF110(ep);
            makePoyasnLine();
            makeXmlProtocolLine();
            makeXmlInfPCLine();

            outl[0] = SaveXmlToLine();
            outl[0] = removeXmlnsLine(outl[0]);

        }

        private void makeDataF110(XmlElement d_)
        {
            bool noData;
            // When makeNoDataXML reports no data for the F110_FTX4 block, Данные110 is not created
            // at all. makeSolsavanForm checks for the НетДанных element for the same reason.
            makeNoDataXML("F110_FTX4", out noData);

            if (noData) return;

            XmlElement d110 = xml.CreateElement("Данные110");
            d110.SetAttribute("Ид", "1");
            d_.AppendChild(d110);

            XmlElement r1 = xml.CreateElement("Раздел1");
            F110_R1(r1, "F110_1");
            // A section element is attached only if it received at least one Код, so sections with
            // no lines are absent from the XML.
            if (r1.ChildNodes.Count > 0) d110.AppendChild(r1);

            XmlElement r2 = xml.CreateElement("Раздел2");
            F110_R2(r2, "F110_2");
            if (r2.ChildNodes.Count > 0) d110.AppendChild(r2);

            XmlElement r3 = xml.CreateElement("Раздел3");
            F110_R3(r3, "F110_3");
            if (r3.ChildNodes.Count > 0) d110.AppendChild(r3);

            // Section 3.1 uses the same writer as section 3. Only the source block and the element
            // name differ.
            XmlElement r31 = xml.CreateElement("Раздел3.1");
            F110_R3(r31, "F110_3_1");
            if (r31.ChildNodes.Count > 0) d110.AppendChild(r31);

            XmlElement r4 = xml.CreateElement("Раздел4");
            F110_R4(r4, "F110_4");
            if (r4.ChildNodes.Count > 0) d110.AppendChild(r4);
        }

        private void F110_R1(XmlElement d_, string form_name)
        {
            string l = string.Empty;           
            for (int i = seekFormLine(form_name); i < SolsavanStrings.Length; i++)
            {
                l = get_s(i);
                if (isEndForm(l)) break;
                XmlElement e = xml.CreateElement("Код");
                // The code is "A", then field 2, "/" and field 3, with every asterisk removed. For
                // example, fields 2="*" and 3="12" give "A/12". Make_R1 turns the empty part back
                // into "*".
                e.SetAttribute("Код", ("A" + getFieldComma(l, 2) + "/" + getFieldComma(l, 3)).Replace("*", ""));
                e.SetAttribute("Сумма", getFieldComma(l, 1));
                d_.AppendChild(e);
            }
        }

        private void F110_R2(XmlElement d_, string form_name)
        {
            string l = string.Empty;
            for (int i = seekFormLine(form_name); i < SolsavanStrings.Length; i++)
            {
                l = get_s(i);
                if (isEndForm(l)) break;
                XmlElement e = xml.CreateElement("Код");
                // Uses an "S" prefix and keeps asterisks, unlike section 1. Make_R2 strips the S.
                e.SetAttribute("Код", "S" + getFieldComma(l, 2) + "/" + getFieldComma(l, 3));
                e.SetAttribute("Сумма", getFieldComma(l, 1));
                d_.AppendChild(e);
            }
        }

        private void F110_R3(XmlElement d_, string form_name)
        {
            string l = string.Empty;
            for (int i = seekFormLine(form_name); i < SolsavanStrings.Length; i++)
            {
                l = get_s(i);
                if (isEndForm(l)) break;
                XmlElement e = xml.CreateElement("Код");
                // Only the code (field 2) and the sum (field 1) are kept. Make_R3 writes "-" in
                // the fourth position on the way back.
                e.SetAttribute("Код", getFieldComma(l, 2));
                e.SetAttribute("Сумма", getFieldComma(l, 1));
                d_.AppendChild(e);
            }
        } 

        private void F110_R4(XmlElement d_, string form_name)
        {
            string l = string.Empty; ;
            for (int i = seekFormLine(form_name); i < SolsavanStrings.Length; i++)
            {
                l = get_s(i);
                if (isEndForm(l)) break;
                XmlElement e = xml.CreateElement("Код");
                // Field 4 holds a code whose parts are separated by underscores.
                string code = getFieldComma(l, 4);
                var code_parts = code.Split('_');
                string c2;
                // One or two parts are joined with "/", so "8_1" becomes "8/1" and "8" stays "8".
                // Three or more parts become first/second.third, so "8_1_2" becomes "8/1.2". Parts
                // after the third are not written.
                if (code_parts.Length<=2)
                {
                  c2 = string.Join("/", code_parts);
                }
                else
                {
                    c2 = code_parts[0] + "/" + code_parts[1] + '.' + code_parts[2];
                }
                e.SetAttribute("Код", c2);
                e.SetAttribute("СуммаРуб", getFieldComma(l, 1));
                e.SetAttribute("СуммаВал", getFieldComma(l, 2));
                d_.AppendChild(e);
            }
        }

        /// <summary>
        /// Rebuilds the forms from XML. A НетДанных element short-circuits to makeFtx4. Otherwise a
        /// Данные110 element must exist, because the [0] lookup on a missing element gives null and
        /// the foreach fails.
        /// </summary>
        public override void makeSolsavanForm()
        {
            if (xml.GetElementsByTagName("НетДанных").Count > 0)
            {
                makeFtx4("F110_FTX4");
                return;
            }

            // Children are matched by element name. Any unrecognised name is skipped, and an
            // absent section simply adds no form.
            foreach(XmlNode n in xml.GetElementsByTagName("Данные110")[0])
            {
                switch (n.Name)
                {
                    case "Раздел1":
                        Make_R1(n, "F110_1");
                        break;
                    case "Раздел2":
                        Make_R2(n, "F110_2");
                        break;
                    case "Раздел3":
                        Make_R3(n, "F110_3");
                        break;
                    case "Раздел3.1":
                        Make_R3(n, "F110_3_1");
                        break;
                    case "Раздел4":
                        Make_R4(n, "F110_4");
                        break;
                }
            }       
        }


        private void Make_R1(XmlNode r, string form_name)
        {
            if (r.HasChildNodes)
            {
                SolsavanForm kf = new SolsavanForm(form_name);
                string[] ws;
                int lni = 0;
                foreach (XmlNode n in r)
                {
                    lni++;
                    // Reverses F110_R1. For example, "A/12" splits into "" and "12", and the empty
                    // first part becomes "*". The split needs a "/", which F110_R1 always writes.
                    ws = nvl(n, "Код").Replace("A", "").Split('/');
                    if (ws[0].Trim() == "")
                    {
                        ws[0] = "*";
                    }
                    // The first field is a new row number starting at 1, not a value read from the
                    // XML.
                    SolsavanLine kl = new SolsavanLine(lni.ToString(), nvl(n, "Сумма"), ws[0], ws[1]);
                    kf.addLine(kl);
                }
                rep.AddForm(kf);
            }
        }

        private void Make_R2(XmlNode r, string form_name)
        {
            if (r.HasChildNodes)
            {
                SolsavanForm kf = new SolsavanForm(form_name);
                string[] ws;
                int lni = 0;
                foreach (XmlNode n in r)
                {
                    lni++;
                    // Strips the S prefix from the section 2 code and splits the rest at "/".
                    ws = nvl(n, "Код").Replace("S", "").Split('/');
                    SolsavanLine kl = new SolsavanLine(lni.ToString(), nvl(n, "Сумма"), ws[0], ws[1]);
                    kf.addLine(kl);
                }
                rep.AddForm(kf);
            }
        }

        private void Make_R3(XmlNode r, string form_name)
        {
            if (r.HasChildNodes)
            {
                SolsavanForm kf = new SolsavanForm(form_name);
                int lni = 0;
                foreach (XmlNode n in r)
                {
                    lni++;
                    // The fourth field is always "-" because section 3 XML stores only one code
                    // part.
                    SolsavanLine kl = new SolsavanLine(lni.ToString(), nvl(n, "Сумма"), nvl(n, "Код"), "-");
                    kf.addLine(kl);
                }
                rep.AddForm(kf);
            }
        }

        private void Make_R4(XmlNode r, string form_name)
        {
            if (r.HasChildNodes)
            {
                SolsavanForm kf = new SolsavanForm(form_name);
                int lni = 0;
                foreach (XmlNode n in r)
                {
                    lni++;

                    // Reverses F110_R4 by turning "/" and "." back into underscores. For example,
                    // "8/1.2" becomes "8_1_2", and it goes to position 4 after the two sums and a
                    // "-".
                    string p1 = nvl(n, "Код").Replace("/", "_").Replace(".", "_");
                    SolsavanLine kl = new SolsavanLine(new string[] { lni.ToString(), nvl(n, "СуммаРуб"), nvl(n, "СуммаВал"), "-", p1 });
                    kf.addLine(kl);
                }
                rep.AddForm(kf);
            }
        }
    }
}
