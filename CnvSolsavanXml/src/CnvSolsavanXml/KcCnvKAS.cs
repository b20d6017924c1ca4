/*
 * Converts form 0409135 between SOLSAVAN text and XML, covering only section 7. That section takes
 * part only for quarterly report dates, which set the have_r7 flag. Going to XML, ConvertToXmlLine
 * builds the root, sets the quarterly attributes, and builds Данные135 with its Р7_Надбавки and
 * Р7_Справочно children from forms F135R7 and F135R7S when F135R7PP carries code "1". Going back,
 * makePrivate_REKW sets the REKW parameters and the same quarter flag, and makeSolsavanForm
 * rebuilds F135R7PP, F135R7 and F135R7S. The rebuilt lines place values in the field positions the
 * XML builders read from.
 */
using System;
using System.Xml;

namespace CnvSolsavanXml
{
    class KcCnvKAS : KcConverter
    {
        /// <summary>
        /// Set only when the report date is a quarter date, by fill_vid_period for XML output or by
        /// makePrivate_REKW for SOLSAVAN output. Every section-7 method returns early without it.
        /// </summary>
        private bool have_r7;
        /// <summary>
        /// Code read from F135R7PP; the section-7 data elements are built only when it is "1".
        /// </summary>
        private string r7attr = "";
        /**
		 * @access public
		 * @param string[]
		 * @param string&[]
		 */
        public override void ConvertToXmlLine(string[] inl, out string[] outl)
        {
            // Cleared here so errors from an earlier call on the same instance don't fail this
            // one.
            serr = "";
            string[] ol = { "" };
            ol[0] = "";
            outl = ol;
            GetSolsavanStrings(inl[0]);

            // Any exception in the build steps has its message appended to serr instead of
            // stopping the call at once.
            try
            {
                xml = new XmlDocument();
                createRoot("Ф0409135", "urn:cbr-ru:rep0409135:v2.0.4.5");
                servRekvLine();
                XmlElement eroot = xml.DocumentElement;
                eroot.SetAttribute("ВидОЭС", "Отчетность КО");
                eroot.SetAttribute("КодФормы", "0409135");
                eroot.SetAttribute("ОКУД", "0409135");
                eroot.SetAttribute("ДатаВремяФормирования", getHeaderMakeDateLine());

                fill_vid_period();
                makeData135Line();
                makePoyasnLine();
                makeProtLine();
                makeXmlInfPCLine();
            }
            catch (Exception e)
            {
                serr += "\n" + e.Message;
            }

            // Any collected error is raised as one exception, so neither output nor the error
            // protocol is produced.
            if (serr != "")
            {
                throw new Exception(serr);
            }
            ol[0] = SaveXmlToLine();
            ol[0] = removeXmlnsLine(ol[0]);
            outl = ol;

            // Runs only after a successful build.
            outErrorProtLine("Ф135");
        }
        //************************************************
        private void makeProtLine()
        {
            makeXmlProtocolLine();
        }
        //************************************************
        /// <summary>
        /// Обработка в случае квартального отчета
        /// </summary>
        private void fill_vid_period()
        {
            // This must run before makeData135Line, which reads have_r7; for a non-quarter date
            // the Периодичность and ВидОтчета attributes are not set at all.
            XmlElement eroot = xml.DocumentElement;
            if (isQuarter(getHeaderRepDateLine()))
            {
                have_r7 = true;
                eroot.SetAttribute("Периодичность", "квартальная");
                eroot.SetAttribute("ВидОтчета", "Раздел 7");
            }

        }
        //************************************************
        private void makeData135Line()
        {
            XmlElement eroot = xml.DocumentElement;
            XmlElement eo = xml.CreateElement("Данные135");
            eo.SetAttribute("ИД", "1");
            // makePrivate_REKW maps ПризнакЭмис "3" back to bnk_type "E".
            if (bnk_type == "E")
            {
                eo.SetAttribute("ПризнакЭмис", "3");
            }

            // r7attr is stored in the field because make_135_R7 and make_135_R7S test it after
            // this.
            if (have_r7)
            {
                r7attr = getR7attr();
                if (r7attr != "")
                    eo.SetAttribute("КодПредстР7", r7attr);
            }
            eroot.AppendChild(eo);

            // Both are appended to Данные135 after it is attached to the root.
            make_135_R7(eo);
            make_135_R7S(eo);
        }
        private string getR7attr()
        {
            // Field 0 of the first F135R7PP line; "" when that form is absent.
            string r7header = getFirstFormLine(@"F135R7PP");
            return r7header == null ? "" : getFieldComma(r7header, 0);
        }
        private void make_135_R7(XmlElement dat)
        {
            if (!have_r7)
            {
                return;
            }

            if (r7attr != "1")
            {
                return;
            }

            if (!containsSolsavanForm("F135R7"))
            {
                return;
            }

            XmlElement eo = xml.CreateElement("Р7_Надбавки");
            dat.AppendChild(eo);
            string cs;
            // j is the 1-based line number within F135R7; the loop stops at END_FORM or at the end
            // of SolsavanStrings.
            for (int i = seekFormLine("F135R7"), j = 1;
                i < SolsavanStrings.Length; i++, j++)
            {
                try { cs = SolsavanStrings[i]; }
                catch { cs = ""; }
                if (isEndForm(cs))
                {
                    // An empty form leaves no empty Р7_Надбавки element behind.
                    if (j == 1)
                    {
                        dat.RemoveChild(eo);
                        return;
                    }
                    break;
                }

                if (j == 1 || j == 2 || (j == 3 && getFieldComma(cs, 0) != "" && getFieldComma(cs, 1) != ""))
                {

                    XmlElement eo1 = xml.CreateElement("СтрокаДанные");
                    eo.AppendChild(eo1);
                    eo1.SetAttribute("НомерСтроки", j.ToString());
                    eo1.SetAttribute("МинЗначНадбавки", getFieldComma(cs, 0));
                    eo1.SetAttribute("ФактЗначНадбавки", getFieldComma(cs, 1));
                }
                if (j == 4)
                {
                    eo.SetAttribute("ИтогоГр4", getFieldComma(cs, 1));
                }
                if (j == 5)
                {
                    eo.SetAttribute("ФактСуммНадбавок", getFieldComma(cs, 1));
                }
            }
        }
        private void make_135_R7S(XmlElement dat)
        {
            if (!have_r7)
            {
                return;
            }

            if (r7attr != "1")
            {
                return;
            }

            if (!containsSolsavanForm("F135R7S"))
            {
                return;
            }

            XmlElement eo = xml.CreateElement("Р7_Справочно");
            dat.AppendChild(eo);
            string cs;
            for (int i = seekFormLine("F135R7S"), j = 1;
                i < SolsavanStrings.Length; i++, j++)
            {
                try { cs = SolsavanStrings[i]; }
                catch { cs = ""; }
                if (isEndForm(cs))
                {
                    if (j == 1)
                    {
                        dat.RemoveChild(eo);
                        return;
                    }
                    break;
                }

                // A line with a country code in field 0 becomes a row from fields 0, 2 and 3;
                // field 1 is not read.
                if (getFieldComma(cs, 0) != "")
                {
                    XmlElement eo1 = xml.CreateElement("СтрокаДанные");
                    eo.AppendChild(eo1);
                    eo1.SetAttribute("НомерСтроки", j.ToString());
                    eo1.SetAttribute("КодСтраны", getFieldComma(cs, 0));
                    eo1.SetAttribute("НАЦНадбавка", getFieldComma(cs, 2));
                    eo1.SetAttribute("Требования", getFieldComma(cs, 3));
                }
                else
                {
                    // A line without a country code gives the total from field 3; if several such
                    // lines appear, the last one wins.
                    eo.SetAttribute("СовТребования", getFieldComma(cs, 3));
                }
            }
        }
        //************************************************
        public override string GetSolsavanCode(string sXml)
        {
            // Returns "KAS" whatever XML is passed.
            return "KAS";
        }
        /**
         * @access public
         * @return void
         */
        public override void makeSolsavanForm()
        {
            // F135R7PP and F135R7 are added before F135R7S; with have_r7 false, none of the three
            // is added.
            make_R7();
            make_R7S();
        }

        public void make_R7()
        {
            if (!have_r7)
            {
                return;
            }

            // When have_r7 is set, F135R7PP is added with the КодПредстР7 value even when the
            // other sections are absent.
            SolsavanForm fm = new SolsavanForm("F135R7PP");
            XmlNode eo = xml.DocumentElement["Данные135"];
            r7attr = nvl(eo.Attributes["КодПредстР7"]);
            SolsavanLine l = new SolsavanLine(r7attr);
            fm.addLine(l);
            rep.AddForm(fm);

            XmlNodeList eoR7 = xml.GetElementsByTagName("Р7_Надбавки");
            if (eoR7 == null || eoR7.Count == 0)
            {
                return;
            }
            else fm = new SolsavanForm("F135R7");

            SolsavanLine l_1 = null;
            SolsavanLine l_2 = null;
            SolsavanLine l_3 = null;
            // Only the first Р7_Надбавки element is used; rows are matched by НомерСтроки, so
            // their order in the XML does not matter.
            foreach (XmlNode c in eoR7[0].ChildNodes)
            {
                string minZnachNadbavki = nvl(c.Attributes["МинЗначНадбавки"]);
                string faktZnachNadbavki = nvl(c.Attributes["ФактЗначНадбавки"]);
                string nomerStroki = nvl(c.Attributes["НомерСтроки"]);
                if (nomerStroki == "1")
                {
                    l_1 = new SolsavanLine(minZnachNadbavki, faktZnachNadbavki);
                }
                if (nomerStroki == "2")
                {
                    l_2 = new SolsavanLine(minZnachNadbavki, faktZnachNadbavki);
                }
                if (nomerStroki == "3")
                {
                    l_3 = new SolsavanLine(minZnachNadbavki, faktZnachNadbavki);
                }
            }
            // Missing rows become two empty fields, so F135R7 always has five lines, the layout
            // make_135_R7 expects.
            if (l_1 == null)
            {
                l_1 = new SolsavanLine("", "");
            }
            if (l_2 == null)
            {
                l_2 = new SolsavanLine("", "");
            }
            if (l_3 == null)
            {
                l_3 = new SolsavanLine("", "");
            }
            fm.addLine(l_1);
            fm.addLine(l_2);
            fm.addLine(l_3);
            l = new SolsavanLine("", nvl(eoR7[0].Attributes["ИтогоГр4"]));
            fm.addLine(l);
            l = new SolsavanLine("", nvl(eoR7[0].Attributes["ФактСуммНадбавок"]));
            fm.addLine(l);

            rep.AddForm(fm);
        }
        public void make_R7S()
        {
            if (!have_r7)
            {
                return;
            }

            XmlNodeList eoR7 = xml.GetElementsByTagName("Р7_Справочно");
            if (eoR7 == null || eoR7.Count == 0)
            {
                return;
            }

            SolsavanForm fm = new SolsavanForm("F135R7S");

            SolsavanLine l;
            int i = 0;
            // Each row becomes eight fields, with the values in fields 0, 2 and 3, where
            // make_135_R7S reads them back. The last four are fixed values that differ between the
            // first row and the rows after it.
            foreach (XmlNode c in eoR7[0].ChildNodes)
            {
                string KodStrany = nvl(c.Attributes["КодСтраны"]);
                string NACNadbavka = nvl(c.Attributes["НАЦНадбавка"]);
                string Trebovania = nvl(c.Attributes["Требования"]);

                l = new SolsavanLine();
                l.Add(KodStrany);
                l.Add("");
                l.Add(NACNadbavka);
                l.Add(Trebovania);
                if (i == 0)
                {
                    l.Add((100.0).ToString());
                    l.Add(1.ToString());
                    l.Add(1.ToString());
                    l.Add("");
                }
                else
                {
                    l.Add((100.0).ToString());
                    l.Add(1.ToString());
                    l.Add(0.ToString());
                    l.Add(1.ToString());
                }
                fm.addLine(l);
                i++;
            }

            // Field 0 of the total line is empty, so make_135_R7S reads its field 3 back as
            // СовТребования rather than as a country row.
            l = new SolsavanLine("", "Совокупная величина требований", "");
            l.Add(nvl(eoR7[0].Attributes["СовТребования"]));
            l.Add(200.ToString());
            l.Add(1.ToString());
            l.Add(2.ToString());
            l.Add("");
            fm.addLine(l);

            rep.AddForm(fm);
        }
        //************************************************
        /**
         * @access public
         * @return void
         */
        public override void makePrivate_REKW()
        {
            bnk_state = "D";
            // Restores bnk_type "E" from the ПризнакЭмис "3" written by makeData135Line.
            if (nvl(xml.DocumentElement["Данные135"], "ПризнакЭмис") == "3") bnk_type = "E";
            // The quarter check uses PrgPubl.CurrentRepDate here, not the header date that
            // fill_vid_period uses.
            if (isQuarter(PrgPubl.CurrentRepDate))
            {
                have_r7 = true;
            }
            // Reuses an existing REKW form or adds a new one; BNK_TYPE and BNK_PNKO_PERIOD are
            // replaced only when non-empty, while BNK_STATE is always set to "D".
            SolsavanForm fm = rep.getForm("REKW");
            if (fm == null)
            {
                fm = new SolsavanForm("REKW");
                rep.AddForm(fm);
            }
            if (bnk_type != "")
            {
                fm.replaceParamValueByAttr("BNK_TYPE", bnk_type);
            }
            if (period != "")
            {
                fm.replaceParamValueByAttr("BNK_PNKO_PERIOD", period);
            }
            fm.replaceParamValueByAttr("BNK_STATE", "D");
        }

    }
}
