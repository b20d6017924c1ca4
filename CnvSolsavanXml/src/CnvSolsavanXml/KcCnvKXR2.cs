/*
 * Converts the first input text, via GetSolsavanStrings, into an XmlDocument for form 0409722 with
 * root Ф0409722, and rebuilds forms from such a document in makeSolsavanForm. ConvertToXmlLine
 * builds the root and service data, then fills a Данные0409722 element held in the dat field
 * through three section builders. Each builder scans lines from a form marker until isEndForm.
 * makeSolsavanForm reads the same element names back into three SolsavanForm objects added to rep,
 * so xml must already hold a document built this way.
 */
using System.Xml;
using System.Windows.Forms;

namespace CnvSolsavanXml
{
    class KcCnvKXR2 : KcConverter
    {
        XmlElement root;
        XmlElement dat;

        /// <summary>
        /// Only inl[0] is read. outl always ends up as a one-element array holding the serialized
        /// XML, with namespace declarations removed by removeXmlnsLine.
        /// </summary>
        public override void ConvertToXmlLine(string[] inl, out string[] outl)
        {
            string[] tmpLine = { "" };
            outl = tmpLine;
            GetSolsavanStrings(inl[0]);
            xml = new XmlDocument();
            createRoot("Ф0409722", "urn:cbr-ru:rep0409722:v1.1.4.5");
            servRekvLine();
            // root is taken after createRoot and servRekvLine, so the attribute and Составитель
            // edits below act on the document element as they left it.
            root = xml.DocumentElement;
            root.SetAttribute("Периодичность", "суточная");
            // Drops the first ГлавБух element found, so Составитель carries no ГлавБух entry.
            root["Составитель"].RemoveChild(root?.GetElementsByTagName("ГлавБух")[0]);
            dat = xml.CreateElement("Данные0409722");
            root.AppendChild(dat);
            // The sections are appended to dat in this call order, so Раздел1, then the Раздел2
            // elements, then Раздел3 appear in that sequence.
            makeData722_R1();
            makeData722_R2();
            makeData722_R3();
            makePoyasnLine();
            makeXmlProtocolLine();
            makeXmlInfPCLine();
            tmpLine[0] = SaveXmlToLine();
            tmpLine[0] = removeXmlnsLine(tmpLine[0]);
            outl = tmpLine;
        }

        void makeData722_R1()
        {
            XmlElement root = xml.CreateElement("Раздел1");
            dat.AppendChild(root);
            string s = null;
            // Starts at the index found for marker F722R1 and stops at the first line isEndForm
            // accepts, or at the end of the array. Each line becomes one ОтдПоказатели, with field
            // 0 as its attribute and field 1 as its child value.
            for (int i = seekFormLine("F722R1"); i < SolsavanStrings.Length; i++) {
                try {
                    s = SolsavanStrings[i];
                } catch {
                    s = "";
                }
                if (isEndForm(s)) break;
                XmlElement item = xml.CreateElement("ОтдПоказатели");
                root.AppendChild(item);
                item.SetAttribute("ПоказательРазд1", getFieldComma(s, 0));
                XmlElement gr = xml.CreateElement("ЗначениеПоказатРазд1");
                item.AppendChild(gr);
                gr.InnerText = getFieldComma(s, 1);
            }
        }

        /// <summary>
        /// Each line yields its own Раздел2 element directly under dat, with no wrapper, and is
        /// read from the block marked F722R3.
        /// </summary>
        void makeData722_R2()
        {
            string s = null;
            for (int i = seekFormLine("F722R3"); i < SolsavanStrings.Length; i++) {
                try {
                    s = SolsavanStrings[i];
                } catch {
                    s = "";
                }
                if (isEndForm(s)) break;
                XmlElement item = xml.CreateElement("Раздел2");
                dat.AppendChild(item);
                item.SetAttribute("БалСчет", getFieldComma(s, 0));
                item.InnerText = getFieldComma(s, 1);
            }
        }

        /// <summary>
        /// Раздел3 is filled from the block marked F722R2. makeSolsavanForm writes it back under
        /// the same marker, so the pairing holds both ways.
        /// </summary>
        void makeData722_R3()
        {
            XmlElement root = xml.CreateElement("Раздел3");
            dat.AppendChild(root);
            string s = null;
            for (int i = seekFormLine("F722R2"); i < SolsavanStrings.Length; i++) {
                try {
                    s = SolsavanStrings[i];
                } catch {
                    s = "";
                }
                if (isEndForm(s)) break;
                XmlElement item = xml.CreateElement("Нормативы");
                root.AppendChild(item);
                item.SetAttribute("ПоказательРазд3", getFieldComma(s, 0));
                XmlElement gr = xml.CreateElement("ЗначениеПоказатРазд3");
                item.AppendChild(gr);
                gr.InnerText = getFieldComma(s, 1);
            }
        }

        /// <summary>
        /// GetElementsByTagName searches the whole document, so every element with these names is
        /// collected in document order. ChildNodes[0] is the value element the section builders
        /// created.
        /// </summary>
        public override void makeSolsavanForm()
        {
            SolsavanForm f = new SolsavanForm("F722R1");
            foreach (XmlNode el in xml.GetElementsByTagName("ОтдПоказатели")) {
                SolsavanLine kl = new SolsavanLine();
                kl.Add(el.Attributes["ПоказательРазд1"].Value);
                kl.Add(el.ChildNodes[0].InnerText);
                f.addLine(kl);
            }
            rep.AddForm(f);
            SolsavanForm f2 = new SolsavanForm("F722R3");
            // Раздел2 values come from the element's own text, matching how makeData722_R2 stored
            // them.
            foreach (XmlNode el in xml.GetElementsByTagName("Раздел2")) {
                SolsavanLine kl = new SolsavanLine();
                kl.Add(el.Attributes["БалСчет"].Value);
                kl.Add(el.InnerText);
                f2.addLine(kl);
            }
            rep.AddForm(f2);
            SolsavanForm f3 = new SolsavanForm("F722R2");
            foreach (XmlNode el in xml.GetElementsByTagName("Нормативы")) {
                SolsavanLine kl = new SolsavanLine();
                kl.Add(el.Attributes["ПоказательРазд3"].Value);
                kl.Add(el.ChildNodes[0].InnerText);
                f3.addLine(kl);
            }
            rep.AddForm(f3);
        }
    }
}
