/*
 * Turns F232 form lines into an XML document with root Ф0403232, and rebuilds that form from such
 * a document. ConvertToXmlLine reshapes the standard Составитель and Исполнитель elements, then
 * makeDataLine groups input lines into ОператорУИО elements using the kind in field 17. A kind "1"
 * line starts an operator, and kind "2" lines add further service and payment codes to it.
 * makeSolsavanForm writes each operator back as a kind "1" line carrying its first codes, then one
 * kind "2" line for each further code pair. GetXmlCode and GetSolsavanCode map KTT and Ф0403232 to
 * the other code.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml;

namespace CnvSolsavanXml
{
    class KcCnvKTT: KcConverter
    {
        public override void ConvertToXmlLine(string[] inl, out string[] outl)
        {
            // serr gathers error text for this call, so it is cleared before any work starts.
            serr = "";

            string[] ss = { "" };
            ss[0] = "";
            outl = ss;          

            // Only the first input element is parsed, before makeDataLine reads SolsavanStrings.
            GetSolsavanStrings(inl[0]);
          
            // Any exception in the building steps is caught and its message appended to serr
            // instead of stopping at once.
            try
            {
                xml = new XmlDocument();
                createRoot("Ф0403232", "urn:cbr-ru:rep0403232:v1.0.4.5");
                servRekvLine();
                XmlElement _form = xml.DocumentElement;
                XmlElement _sost = (XmlElement)_form["Составитель"];
                _sost.RemoveAttribute("ОГРН");
                _sost.RemoveAttribute("СокрНаимен");
                _sost.RemoveAttribute("Адрес");
                _sost.RemoveAttribute("ОКПО");
                _sost.RemoveAttribute("БИК");
                // КодТУ is copied into КодОрг before it is removed; reversed, GetAttribute would
                // return an empty string for the missing attribute.
                _sost.SetAttribute("КодОрг", _sost.GetAttribute("КодТУ"));
                _sost.RemoveAttribute("КодТУ");
                _sost.SetAttribute("ВидОрг", "ТУ");
                _form.SetAttribute("Периодичность", "нерегулярная");
                base.dropChild(_sost, "ГлавБух");
                XmlElement _ispol = (XmlElement)_sost["Исполнитель"];
                _ispol.RemoveAttribute("Факс");
                _ispol.RemoveAttribute("ЭлПочта");
                makeDataLine();
                makePoyasnLine();

                makeProtLine();

                makeXmlInfPCLine();
            }
            catch(Exception e1)
            {
                serr = serr + "\n" + e1.Message;
                
            }
            // Any non-empty serr stops the conversion here, so no XML text is returned after a
            // failed step.
            if (serr != "")
                throw new Exception(serr);

            ss[0] = SaveXmlToLine();
            ss[0] = removeXmlnsLine(ss[0]);
            outl = ss;
        }

        private void makeProtLine()
        {
            makeXmlProtocolLine();
        }

        /// <summary>
        /// Appends Данные0403232, taking its bank number and name from the inherited sBnkRegN and
        /// sBnkName fields. Op is the current operator. Its УслугиИО and СредстваПлатежа children
        /// wait in two lists and are appended when the next operator starts or the loop ends. That
        /// way each operator holds Идентификатор, then all services, then all payment means.
        /// </summary>
        private void makeDataLine()
        {
            //Работа с Документом XML.

            XmlElement _root = xml.DocumentElement;

            //Создание объекта Data в корневом элементе Root модели XML 
            XmlElement data = xml.CreateElement("Данные0403232");

            data.SetAttribute("РегНомКО", sBnkRegN);
            data.SetAttribute("НаимОПДС", sBnkName);

            _root.AppendChild(data);

            string r = "";
            string kind = "";


            XmlElement Op = null;

            List<XmlElement> Uslugi = new List<XmlElement>();
            List<XmlElement> Sredstva = new List<XmlElement>();
            // Определим значения атребутов внутри формы
            for (int j = seekFormLine("F232"), i = 1; j < SolsavanStrings.Length; j++, i++)
            {
                r = "";
                // Reading past the end of the array gives an empty line instead of an exception.
                try { r = SolsavanStrings[j]; }
                catch { r = ""; }

                if (isEndForm(r))
                    break;

                kind = getFieldComma(r, 17);
                // Before a new operator begins, the previous one gets its buffered children and
                // the buffers are cleared. When Op is still null, nothing is flushed or cleared,
                // so codes from kind "2" lines that come before the first kind "1" line go to the
                // first operator, ahead of its own codes.
                if (kind == "1")
                {
                    if (Op != null)
                    {
                        foreach (XmlElement el in Uslugi)
                        {
                            Op.AppendChild(el);
                        }
                        foreach (XmlElement el in Sredstva)
                        {
                            Op.AppendChild(el);
                        }
                        Uslugi.Clear();
                        Sredstva.Clear();
                    }
                    Op = xml.CreateElement("ОператорУИО");
                    Op.SetAttribute("ПНомерОУ", getFieldComma(r, 0));
                    Op.SetAttribute("НаимОУ", getFieldComma(r, 1));
                    Op.SetAttribute("КодПричины", getFieldComma(r, 2));
                    SetOptAttribute(Op, "ПризнакРН", getFieldComma(r, 3));
                    SetOptAttribute(Op, "ТипОУ", getFieldComma(r, 4));
                    Op.SetAttribute("Страна", getFieldComma(r, 5));
                    SetOptAttribute(Op, "Сайт", getFieldComma(r, 6));
                    SetOptAttribute(Op, "НомЛицензии", getFieldComma(r, 7));
                    #region
                    SetOptAttribute(Op, "ДатаВыдачиЛ", KcConverter.dd_mm_yyyy_to_yyyy_mm_dd(getFieldComma(r, 8)));
                    SetOptAttribute(Op, "ДатаОкончЛ", KcConverter.dd_mm_yyyy_to_yyyy_mm_dd(getFieldComma(r, 9)));
                    SetOptAttribute(Op, "НаимУОИГ", getFieldComma(r, 10));
                    // Op is attached at once; children added to it later still show up under data
                    // because it is the same node.
                    data.AppendChild(Op);

                    XmlElement ident = xml.CreateElement("Идентификатор");
                    SetOptAttribute(ident, "ИНН", getFieldComma(r, 11));
                    SetOptAttribute(ident, "РегНомОУ", getFieldComma(r, 12));
                    SetOptAttribute(ident, "TIN", getFieldComma(r, 13));
                    SetOptAttribute(ident, "АналогTIN", getFieldComma(r, 14));
                    Op.AppendChild(ident);
                }
                #endregion
                // A kind "1" line always yields both child elements, even with empty codes, while
                // a kind "2" line adds each one only when its field is non-empty. Lines of any
                // other kind add nothing.
                if (kind == "1" || kind == "2")
                {
                    string r2 = getFieldComma(r, 15);
                    if (kind == "1" || r2.Length > 0)
                    {
                        XmlElement U = xml.CreateElement("УслугиИО");
                        U.SetAttribute("КодВидаУИО", r2);
                        Uslugi.Add(U);
                    }
                    r2 = getFieldComma(r, 16);
                    if (kind == "1" || r2.Length > 0)
                    {
                        XmlElement S = xml.CreateElement("СредстваПлатежа");
                        S.SetAttribute("КодВидаЭСП", r2);
                        Sredstva.Add(S);
                    }
                }
            }  //j - Конец цикла по строкам 
            // Flushes the buffered children of the last operator, which no following kind "1" line
            // would flush.
            if (Op != null)
            {
                foreach (XmlElement el in Uslugi)
                {
                    Op.AppendChild(el);
                }
                foreach (XmlElement el in Sredstva)
                {
                    Op.AppendChild(el);
                }
            }

        }

        /// <summary>
        /// Any code other than KTT gives an empty string.
        /// </summary>
        public override string GetXmlCode(string s)
        {
            if (s == "KTT")
                return "0403232";
            else
                return "";
        }

        /// <summary>
        /// Needs xml loaded with a Данные0403232 element; without one it returns before touching
        /// rep. Any exception in the body is wrapped with a fixed prefix.
        /// </summary>
        public override void makeSolsavanForm()
        {
            try
            {
                //Найдем все области данных
                XmlNodeList data = xml.GetElementsByTagName("Данные0403232");

                if (data == null || data.Count <= 0)
                {
                    return;
                }

                XmlElement d = (XmlElement)data[0];

                SolsavanForm form = rep.getForm("REKW");

                // The REKW parameters and rep's bank data are replaced only for non-empty
                // attributes, so empty values keep what rep already held. A null REKW form makes
                // the call below throw, and the catch wraps that error.
                string sBnkN = d.GetAttribute("РегНомКО");
                if (sBnkN != "")
                {
                    rep.setBnkRegN(sBnkN);
                    form.replaceParamValueByAttr("BNK_REGN", sBnkN);
                }
                string sBnkName = d.GetAttribute("НаимОПДС");
                if (sBnkName != "")
                {
                    rep.setNameKo(sBnkName);
                    form.replaceParamValueByAttr("BNK_NAME", sBnkName);
                }


                SolsavanForm form232 = new SolsavanForm("F232");



                if (d != null)
                {
                    // The typed foreach casts each child to XmlElement, so a text or comment child
                    // of the data element throws InvalidCastException, which is then wrapped
                    // below.
                    foreach (XmlElement elop in d.ChildNodes)
                    {
                        {
                            List<XmlElement> Uslugi = new List<XmlElement>();
                            List<XmlElement> Sredstva = new List<XmlElement>();
                            // Sorts the operator's children by name; Идентификатор and any other
                            // names are skipped here and read directly further down.
                            foreach (XmlElement el in elop.ChildNodes)
                            {
                                if (el.Name == "УслугиИО")
                                    Uslugi.Add((XmlElement)el);
                                if (el.Name == "СредстваПлатежа")
                                    Sredstva.Add((XmlElement)el);
                            }
                            {
                                SolsavanLine line232 = new SolsavanLine();
                                string atr;
                                string A_atr;
                                A_atr = "";
                                A_atr = nvl(elop.Attributes["ПНомерОУ"]);
                                line232.Add(A_atr);
                                atr = nvl(elop.Attributes["НаимОУ"]);
                                line232.Add(atr);
                                atr = nvl(elop.Attributes["КодПричины"]);
                                line232.Add(atr);
                                atr = nvl(elop.Attributes["ПризнакРН"]);
                                line232.Add(atr);
                                atr = nvl(elop.Attributes["ТипОУ"]);
                                line232.Add(atr);
                                atr = nvl(elop.Attributes["Страна"]);
                                line232.Add(atr);
                                atr = nvl(elop.Attributes["Сайт"]);
                                line232.Add(atr);
                                atr = nvl(elop.Attributes["НомЛицензии"]);
                                line232.Add(atr);
                                #region
                                // Dates go back from yyyy-mm-dd to dd.mm.yyyy, the reverse of
                                // makeDataLine.
                                atr = nvl(KcConverter.yyyy_mm_dd_to_dd_mm_yyyy(nvl(elop.Attributes["ДатаВыдачиЛ"])));
                                line232.Add(atr);
                                atr = nvl(KcConverter.yyyy_mm_dd_to_dd_mm_yyyy(nvl(elop.Attributes["ДатаОкончЛ"])));
                                line232.Add(atr);
                                atr = nvl(elop.Attributes["НаимУОИГ"]);
                                line232.Add(atr);
                                // A missing Идентификатор gives null, and the next line then
                                // throws; the exception is wrapped by the outer catch.
                                XmlElement ident = (XmlElement)elop["Идентификатор"];
                                atr = nvl(ident.Attributes["ИНН"]);
                                line232.Add(atr);
                                atr = nvl(ident.Attributes["РегНомОУ"]);
                                line232.Add(atr);
                                atr = nvl(ident.Attributes["TIN"]);
                                line232.Add(atr);
                                atr = nvl(ident.Attributes["АналогTIN"]);
                                line232.Add(atr);
                                // The first line carries only the first service and payment codes;
                                // the rest go on continuation lines.
                                if (Uslugi.Count > 0)
                                {
                                    line232.Add(nvl(Uslugi[0].Attributes["КодВидаУИО"]));
                                }
                                else
                                    line232.Add("");
                                if (Sredstva.Count > 0)
                                {
                                    line232.Add(nvl(Sredstva[0].Attributes["КодВидаЭСП"]));
                                }
                                else
                                    line232.Add("");
                                // Fields 0 to 16 are filled by now, so the first "1" lands in
                                // field 17, the kind makeDataLine reads as a new operator.
                                line232.AddN("1",3);
                                line232.Add("");
                                form232.addLine(line232);
                                {
                                    // Adds one continuation line for each index below the larger
                                    // list count. With 3 services and 1 payment mean, it adds two
                                    // lines holding services 1 and 2, each with an empty payment
                                    // code.
                                    for (int i = 1; ; i++)
                                    {
                                        line232.Clear();
                                        if (Uslugi.Count <= i && Sredstva.Count <= i)
                                        {
                                            break;
                                        }
                                        // The operator number plus 14 padding values keeps the
                                        // codes in fields 15 and 16, so the "2" below lands in
                                        // field 17, the continuation kind.
                                        line232.Add(A_atr);
                                        line232.AddN("", 14);
                                        if (Uslugi.Count > i)
                                        {
                                            line232.Add(nvl(Uslugi[i].Attributes["КодВидаУИО"]));
                                        }
                                        else
                                            line232.Add("");
                                        if (Sredstva.Count > i)
                                        {
                                            line232.Add(nvl(Sredstva[i].Attributes["КодВидаЭСП"]));
                                        }
                                        else
                                            line232.Add("");

                                        line232.Add("2");
                                        line232.Add("1");
                                        line232.Add("0");
                                        line232.Add("1");
                                        form232.addLine(line232);
                                    }
                                }
                            }
                            #endregion
                        }
                    }
                }
                // The form is added even when no operator was found, giving an empty F232.
                rep.AddForm(form232);

                // Sets the inherited period field to a fixed value for every conversion back to
                // forms.
                period = "суточная";

            }
            catch (Exception ex)
            {
                // Only the inner message text is kept in the new exception.
                throw new Exception("Ошибка формирования отчета Solsavan : \n" + ex.Message);
            }
        }

        public override string GetSolsavanCode(string s)
        {
            // Unlike GetXmlCode, an unknown code gives null here, not an empty string.
            if (s == "Ф0403232")
                return "KTT";
            else
                return null;
        }
    }
}
