/*
 * Converts form 0409301 between a delimited line format and XML, in both directions.
 * ConvertToXmlLine splits the input into SolsavanStrings, builds the XML tree in xml, and fills
 * the data section with makeData301Line. It then adds the explanatory note, the protocol and the
 * information block, and serialises the document. makeSolsavanForm works the other way: it reads
 * the three column groups of Данные301 back into a single F301 form and adds two helper forms to
 * rep. Errors raised while building the XML are collected in serr and thrown together, so a failed
 * conversion returns no XML.
 */
using System;
using System.Xml;
using System.Windows.Forms;
using System.Linq;

namespace CnvSolsavanXml
{
    class KcCnvK4 : KcConverter
    {

        public override void ConvertToXmlLine(string[] inl, out string[] outl)
        {
            // serr is cleared first because any text left in it after the build makes the method
            // throw instead of returning XML.
            serr = "";
            outl = new string[] { "" };
            outl[0] = "";

            // Everything below reads SolsavanStrings, so the input has to be split before the XML
            // is built.
            GetSolsavanStrings(inl[0]);
            try
            {
                xml = new XmlDocument();
                createRoot("Ф0409301", "urn:cbr-ru:rep0409301:v2.0.4.5");
                servRekvLine();

                XmlElement ep = xml.DocumentElement;
                ep.SetAttribute("КодФормы", "0409301");
                ep.SetAttribute("ОКУД", "0409301");

                XmlElement s;
                string l;
                // Takes ГлавБух out of the Составитель block built by servRekvLine. If either
                // element is absent, the resulting exception is swallowed so that the conversion
                // carries on.
                try
                {
                    s = ep["Составитель"];
                    XmlNode s1 = s["ГлавБух"];
                    s.RemoveChild(s1);
                }
                catch { }


                // The data section is appended to the root before the explanatory note and the
                // protocol, which fixes the element order in the output.
                makeData301Line();

                //поясннительная записка

                for (int i = seekFormLine("F301_PR"); i < SolsavanStrings.Length; i++)
                {
                    // Each line of the F301_PR block adds its field 0 to poyasn_str, which
                    // makePoyasnLine writes below. If reading a line throws, that line is treated
                    // as empty before the end-of-form test.
                    try
                    {
                        l = SolsavanStrings[i];
                        poyasn_str += getFieldComma(l, 0);
                    }
                    catch { l = ""; }
                    if (isEndForm(l)) break;
                }





                makePoyasnLine();

                makeProtLine();
                makeXmlInfPCLine();
            }
            catch (Exception e)
            {
                // Messages are appended rather than rethrown at once, so every failure in the
                // build ends up in the single exception thrown below.
                serr += "\n" + e.Message;
            }

            // The method throws before SaveXmlToLine, so outl[0] stays empty whenever an error was
            // recorded.
            if (serr != "") throw new Exception(serr);

            // The document is serialised first, and then removeXmlnsLine edits the resulting text
            // rather than the tree.
            outl[0] = SaveXmlToLine();
            outl[0] = removeXmlnsLine(outl[0]);

            // Writes the error protocol only after the XML text is in outl.
            outErrorProtLine("Ф0409301");
        }

        private void makeProtLine()
        {
            makeXmlProtocolLine();
        }



        /// <summary>
        /// Reads the same F301 block three times, each time from seekFormLine("F301"), and writes
        /// one column group per pass. Every pass produces one child element per line until the
        /// end-of-form line, so the three groups always get the same number of children.
        /// makeSolsavanForm pairs them by index and depends on that.
        /// </summary>
        private void makeData301Line()
        {

            int seekForm = 0;
            XmlElement list = xml.DocumentElement;
            XmlElement d301 = xml.CreateElement("Данные301");
            d301.SetAttribute("Ид", "1");
            list.AppendChild(d301);

            XmlElement g1_15 = xml.CreateElement("Графы1-15");
            d301.AppendChild(g1_15);

            string l;
            int lineN = 0;
            // Each pass restarts at the beginning of the block, so all three groups describe the
            // same rows.
            seekForm = seekFormLine("F301");
            for (; seekForm < SolsavanStrings.Length; seekForm++)
            {
                try
                {
                    l = SolsavanStrings[seekForm];
                    // An empty quoted field becomes a quoted zero. For example, "5","" becomes
                    // "5","0", so empty cells come out as 0 in the XML.
                    l = l.Replace("\"\"", "\"0\"");
                    lineN++;
                }
                catch
                {
                    l = "";
                }
                // The test runs before the element is created, so the terminator line adds no row.
                if (isEndForm(l)) break;
                XmlElement OVK = xml.CreateElement("ОбязательстваКО");
                g1_15.AppendChild(OVK);
                // The term label depends only on the row position (1, 2, 3). A fourth or later row
                // gets no ПоСрокамРазм attribute.
                if (lineN == 1) OVK.SetAttribute("ПоСрокамРазм", @"До востребования");
                if (lineN == 2) OVK.SetAttribute("ПоСрокамРазм", "Срочные");
                if (lineN == 3) OVK.SetAttribute("ПоСрокамРазм", "Итого");

                OVK.SetAttribute("Об_нфо_р", getFieldComma(l, 0));
                OVK.SetAttribute("Об_фл_р", getFieldComma(l, 1));
                OVK.SetAttribute("Об_всего_р", getFieldComma(l, 2));
                OVK.SetAttribute("Об_фогв_р", getFieldComma(l, 3));
                OVK.SetAttribute("Об_суб_р", getFieldComma(l, 4));
                OVK.SetAttribute("Об_нфо_инв", getFieldComma(l, 5));
                OVK.SetAttribute("Об_фл_инв", getFieldComma(l, 6));
                OVK.SetAttribute("Об_всего_инв", getFieldComma(l, 7));
                OVK.SetAttribute("Об_фогв_инв", getFieldComma(l, 8));
                OVK.SetAttribute("Об_суб_инв", getFieldComma(l, 9));
                // Columns 10–12 are written only on the third row, the total row. makeSolsavanForm
                // fills them with empty strings on the other rows.
                if (lineN == 3)
                {
                    OVK.SetAttribute("Об_деп_серт", getFieldComma(l, 10));
                    OVK.SetAttribute("Об_сбер_серт", getFieldComma(l, 11));
                    OVK.SetAttribute("Ден_ср", getFieldComma(l, 12));
                }
            }

            XmlElement g16_30 = xml.CreateElement("Графы16-30");
            d301.AppendChild(g16_30);
            l = "";
            lineN = 0;
            // The second pass reads fields 14–26. Fields 13 and 27 are the positions where
            // makeSolsavanForm puts the term labels.
            seekForm = seekFormLine("F301");
            for (; seekForm < SolsavanStrings.Length; seekForm++)
            {
                try
                {
                    l = SolsavanStrings[seekForm];
                    l = l.Replace("\"\"", "\"0\"");
                    lineN++;
                }
                catch
                {
                    l = "";
                }
                if (isEndForm(l)) break;
                XmlElement TBK1 = xml.CreateElement("ТребованияКО");
                g16_30.AppendChild(TBK1);
                if (lineN == 1) TBK1.SetAttribute("ПоСрокамКред", "До 1 года");
                if (lineN == 2) TBK1.SetAttribute("ПоСрокамКред", "Свыше 1 года");
                if (lineN == 3) TBK1.SetAttribute("ПоСрокамКред", "Итого");

                // The field indexes match the positions that makeSolsavanForm writes. For example,
                // Тр_фогв_р comes from field 14 here and goes back to position 14 there.
                TBK1.SetAttribute("Тр_фогв_р", getFieldComma(l, 14));
                TBK1.SetAttribute("Тр_суб_р", getFieldComma(l, 15));
                TBK1.SetAttribute("Тр_внф_р", getFieldComma(l, 16));
                TBK1.SetAttribute("Тр_нфо_р", getFieldComma(l, 17));
                TBK1.SetAttribute("Тр_фл_р", getFieldComma(l, 18));

                TBK1.SetAttribute("Тр_фогв_инв", getFieldComma(l, 19));
                TBK1.SetAttribute("Тр_суб_инв", getFieldComma(l, 20));
                TBK1.SetAttribute("Тр_внф_инв", getFieldComma(l, 21));
                TBK1.SetAttribute("Тр_нфо_инв", getFieldComma(l, 22));
                TBK1.SetAttribute("Тр_фл_инв", getFieldComma(l, 23));

                TBK1.SetAttribute("Ин_акт", getFieldComma(l, 24));
                TBK1.SetAttribute("Ин_пасc", getFieldComma(l, 25));
                if (lineN == 3)
                {
                    // Only the total row has Соб_ср (field 26).
                    TBK1.SetAttribute("Соб_ср", getFieldComma(l, 26));
                }
            }

            XmlElement g26_38 = xml.CreateElement("Графы31-38");
            d301.AppendChild(g26_38);
            l = "";
            lineN = 0;
            // The third pass reads fields 28–33 for the interbank group.
            seekForm = seekFormLine("F301");
            for (; seekForm < SolsavanStrings.Length; seekForm++)
            {
                try
                {
                    l = SolsavanStrings[seekForm];
                    l = l.Replace("\"\"", "\"0\"");
                    lineN++;
                }
                catch
                {
                    l = "";
                }
                if (isEndForm(l)) break;
                XmlElement MBO_T = xml.CreateElement("МежбанкОперКО");
                g26_38.AppendChild(MBO_T);
                if (lineN == 1) MBO_T.SetAttribute("ПоСрокамПривл", "До 1 года");
                if (lineN == 2) MBO_T.SetAttribute("ПоСрокамПривл", "Свыше 1 года");
                if (lineN == 3) MBO_T.SetAttribute("ПоСрокамПривл", "Итого");

                MBO_T.SetAttribute("Мбо_кор_р", getFieldComma(l, 28));
                MBO_T.SetAttribute("Мбо_БР_р", getFieldComma(l, 29));
                MBO_T.SetAttribute("Мбт_кор_р", getFieldComma(l, 30));
                MBO_T.SetAttribute("Мбт_БР_р", getFieldComma(l, 31));
                MBO_T.SetAttribute("Мбо_кор_инв", getFieldComma(l, 32));
                MBO_T.SetAttribute("Мбт_кор_инв", getFieldComma(l, 33));
            }
        }


        /// <summary>
        /// Rebuilds the F301 form from Данные301 with one line per child of Графы1-15. Each line
        /// takes children at the same index from Графы16-30 and Графы31-38. If one of those groups
        /// has fewer children, the indexer returns null and the method throws. It also throws if a
        /// required attribute is missing. Only the total-row attributes are checked for null.
        /// </summary>
        public override void makeSolsavanForm()
        {
            XmlNodeList n_;
            n_ = xml.GetElementsByTagName("Данные301");
            // With no Данные301 element, nothing is added to rep, including the F301_PR and PRIZ_4
            // forms.
            if (n_ == null || n_.Count <= 0) return;
            XmlNode r = n_[0];
            SolsavanForm kf;

            kf = new SolsavanForm("F301");
            XmlNode g1_15 = r["Графы1-15"];
            XmlNode g16_30 = r["Графы16-30"];
            XmlNode g31_38 = r["Графы31-38"];

            for (int i1 = 0; i1 < g1_15.ChildNodes.Count; i1++)
            {
                var kl1 = new SolsavanLine();

                kl1.Add(g1_15.ChildNodes[i1].Attributes["Об_нфо_р"].Value);
                kl1.Add(g1_15.ChildNodes[i1].Attributes["Об_фл_р"].Value);
                kl1.Add(g1_15.ChildNodes[i1].Attributes["Об_всего_р"].Value);
                kl1.Add(g1_15.ChildNodes[i1].Attributes["Об_фогв_р"].Value);
                kl1.Add(g1_15.ChildNodes[i1].Attributes["Об_суб_р"].Value);
                kl1.Add(g1_15.ChildNodes[i1].Attributes["Об_нфо_инв"].Value);
                kl1.Add(g1_15.ChildNodes[i1].Attributes["Об_фл_инв"].Value);
                kl1.Add(g1_15.ChildNodes[i1].Attributes["Об_всего_инв"].Value);
                kl1.Add(g1_15.ChildNodes[i1].Attributes["Об_фогв_инв"].Value);

                kl1.Add(g1_15.ChildNodes[i1].Attributes["Об_суб_инв"].Value);
                // The first two rows have no certificate or cash columns. Three empty strings keep
                // the later values at their fixed positions.
                if (i1 < 2)
                {
                    kl1.Add("");
                    kl1.Add("");
                    kl1.Add("");
                }
                else
                {
                    if (g1_15.ChildNodes[i1].Attributes["Об_деп_серт"] != null)
                    {
                        kl1.Add(g1_15.ChildNodes[i1].Attributes["Об_деп_серт"].Value);
                    }
                    else
                    {
                        kl1.Add("");
                    }

                    if (g1_15.ChildNodes[i1].Attributes["Об_сбер_серт"] != null)
                    {
                        kl1.Add(g1_15.ChildNodes[i1].Attributes["Об_сбер_серт"].Value);
                    }
                    else
                    {
                        kl1.Add("");
                    }

                    if (g1_15.ChildNodes[i1].Attributes["Ден_ср"] != null)
                    {
                        kl1.Add(g1_15.ChildNodes[i1].Attributes["Ден_ср"].Value);
                    }
                    else
                    {
                        kl1.Add("");
                    }
                }

                // This term label lands at position 13. The count is 10 obligation values plus 3
                // total columns, so the next index is 13.
                kl1.Add(g16_30.ChildNodes[i1].Attributes["ПоСрокамКред"].Value);
                kl1.Add(g16_30.ChildNodes[i1].Attributes["Тр_фогв_р"].Value);
                kl1.Add(g16_30.ChildNodes[i1].Attributes["Тр_суб_р"].Value);
                kl1.Add(g16_30.ChildNodes[i1].Attributes["Тр_внф_р"].Value);
                kl1.Add(g16_30.ChildNodes[i1].Attributes["Тр_нфо_р"].Value);
                kl1.Add(g16_30.ChildNodes[i1].Attributes["Тр_фл_р"].Value);

                kl1.Add(g16_30.ChildNodes[i1].Attributes["Тр_фогв_инв"].Value);
                kl1.Add(g16_30.ChildNodes[i1].Attributes["Тр_суб_инв"].Value);
                kl1.Add(g16_30.ChildNodes[i1].Attributes["Тр_внф_инв"].Value);
                kl1.Add(g16_30.ChildNodes[i1].Attributes["Тр_нфо_инв"].Value);
                kl1.Add(g16_30.ChildNodes[i1].Attributes["Тр_фл_инв"].Value);

                kl1.Add(g16_30.ChildNodes[i1].Attributes["Ин_акт"].Value);
                kl1.Add(g16_30.ChildNodes[i1].Attributes["Ин_пасc"].Value);

                // The empty placeholder keeps the next label at position 27 on rows that have no
                // Соб_ср.
                if (i1 < 2)
                {
                    kl1.Add("");
                }
                else
                {
                    if (g16_30.ChildNodes[i1].Attributes["Соб_ср"] != null)
                    {
                        kl1.Add(g16_30.ChildNodes[i1].Attributes["Соб_ср"].Value);
                    }
                    else
                    {
                        kl1.Add("");
                    }
                }

                // This label is at position 27, and the interbank values then fill positions
                // 28–33, giving 34 fields per line. The ПоСрокамРазм label of the first group is
                // not written back.
                kl1.Add(g31_38.ChildNodes[i1].Attributes["ПоСрокамПривл"].Value);
                kl1.Add(g31_38.ChildNodes[i1].Attributes["Мбо_кор_р"].Value);
                kl1.Add(g31_38.ChildNodes[i1].Attributes["Мбо_БР_р"].Value);
                kl1.Add(g31_38.ChildNodes[i1].Attributes["Мбт_кор_р"].Value);
                kl1.Add(g31_38.ChildNodes[i1].Attributes["Мбт_БР_р"].Value);
                kl1.Add(g31_38.ChildNodes[i1].Attributes["Мбо_кор_инв"].Value);
                kl1.Add(g31_38.ChildNodes[i1].Attributes["Мбт_кор_инв"].Value);
                kf.addLine(kl1);
            }
            rep.AddForm(kf);
            // F301_PR is added with no lines, so the explanatory note text is not carried back.
            var kfpr = new SolsavanForm("F301_PR");
            rep.AddForm(kfpr);

            // PRIZ_4 is always written as a single line holding "0".
            var pr = new SolsavanForm("PRIZ_4");
            var prl = new SolsavanLine();
            prl.Add("0");
            pr.addLine(prl);
            rep.AddForm(pr);
        }

        /// <summary>
        /// Gets the REKW form from rep, or creates and registers it when it is missing, and then
        /// sets BNK_STATE to "D" through replaceParamValueByAttr.
        /// </summary>
        public override void makePrivate_REKW()
        {
            var rekw = rep.getForm("REKW");
            if (rekw == null)
            {
                rekw = new SolsavanForm("REKW");
                rep.AddForm(rekw);
            }

            rekw.replaceParamValueByAttr("BNK_STATE", "D");
            return;
        }
    }
}
