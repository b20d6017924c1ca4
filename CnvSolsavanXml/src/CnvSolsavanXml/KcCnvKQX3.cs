/*
 * Converts an F602 text report into a Ф0409602 XML document with an eleven-field layout and
 * rebuilds F602 lines from it. ConvertToXmlLine fills the root and dat fields before makeData602
 * appends rows under dat. The explanation, protocol and InfPC parts follow, and the XML is
 * returned as one string. No step is wrapped in error handling, so an exception from any helper
 * reaches the caller directly.
 */
using System.Xml;

namespace CnvSolsavanXml
{
    class KcCnvKQX3 : KcConverter
    {
        // Корень Документа
        XmlElement root;
        // Узел выгрузки 602 отчета
        XmlElement dat;

        public override void ConvertToXmlLine(string[] inl, out string[] outl)
        {
            outl = new string[1] { "" };
            GetSolsavanStrings(inl[0]);
            xml = new XmlDocument();
            createRoot("Ф0409602", "urn:cbr-ru:rep0409602:v4.0.4.5");
            servRekvLine();
            // Устанавливаем доп. атрибуты для КО
            root = xml.DocumentElement;
            root.SetAttribute("ВидОЭС", "Отчетность КО");
            root.SetAttribute("КодФормы", "0409602");
            root.SetAttribute("Периодичность", "нерегулярная");
            root.SetAttribute("ВидОтчета", "КО");
            root.SetAttribute("ОКУД", "0409602");
            // Удаляем ГлавБух из Составитель
            root["Составитель"].RemoveChild(root.GetElementsByTagName("ГлавБух")[0]);
            // Создаем корневой узел для 602 отчета
            dat = xml.CreateElement("Данные602");
            root.AppendChild(dat);
            dat.SetAttribute("Ид", "1");
            // Заполняем узел
            makeData602();
            makePoyasnLine();
            makeXmlProtocolLine();
            makeXmlInfPCLine();
            // Сохраняем xml в поток
            outl[0] = SaveXmlToLine();
            outl[0] = removeXmlnsLine(outl[0]);
            outl = outl;
        }


        /// <summary>
        /// Each line from the F602 start up to an end-of-form line, or the end of SolsavanStrings,
        /// yields one ПровИдентифик. Field positions are 0 НомСтр, 1 НаимОрг, 2 РегНомКО, 3 ОГРН, 4
        /// ИНН, 5 КПП, 6 КодПоручения, 7 Номер, 8 Признак, 9 ДатаЗаклДог, 10 ДатаРастДог. Positions
        /// 2 to 5 and 10 are set only when non-empty.
        /// </summary>
        void makeData602()
        {
            string s = null;
            XmlElement xRazdel = xml.CreateElement("ИнфОрг");
            dat.AppendChild(xRazdel);
            int nstr = 1;

            // seekFormLine ищет строку ("F602"), т.е. название формы.
            for (int i = seekFormLine("F602"); i < SolsavanStrings.Length; i++)
            {
                // Обработка исключительной ситуации. Если нету строки, то значит Data или индекс вышли за границы массива.
                try
                {
                    s = SolsavanStrings[i];
                }
                catch
                {
                    s = "";
                }
                // Проверка на Конец формы
                if (isEndForm(s))
                    break;
                XmlElement xInd = xml.CreateElement("ПровИдентифик");
                xRazdel.AppendChild(xInd);
                // НомСтр is copied from field 0 exactly as written in the text, so row numbering
                // depends on the input.
                xInd.SetAttribute("НомСтр", getFieldComma(s, 0));
                xInd.SetAttribute("НаимОрг", getFieldComma(s, 1));
                // SetAttribute adds each new attribute at the end, so Признак precedes the
                // optional attributes and КодПоручения in the output even though its field index
                // is 8.
                xInd.SetAttribute("Признак", getFieldComma(s, 8));
                if (!string.IsNullOrEmpty(getFieldComma(s, 2)))
                    xInd.SetAttribute("РегНомКО", getFieldComma(s, 2));
                if (!string.IsNullOrEmpty(getFieldComma(s, 3)))
                    xInd.SetAttribute("ОГРН", getFieldComma(s, 3));
                if (!string.IsNullOrEmpty(getFieldComma(s, 4)))
                    xInd.SetAttribute("ИНН", getFieldComma(s, 4));
                if (!string.IsNullOrEmpty(getFieldComma(s, 5)))
                    xInd.SetAttribute("КПП", getFieldComma(s, 5));
                xInd.SetAttribute("КодПоручения", getFieldComma(s, 6));
                xInd.SetAttribute("Номер", getFieldComma(s, 7));                
                xInd.SetAttribute("ДатаЗаклДог", CnvStrDateToDisDate(getFieldComma(s, 9)));
                if (!string.IsNullOrEmpty(getFieldComma(s, 10)))
                    xInd.SetAttribute("ДатаРастДог", CnvStrDateToDisDate(getFieldComma(s, 10)));
                nstr++;
            }
        }

        /// <summary>
        /// Reads only the first Данные602 element, and F602 is added to rep only when that element
        /// exists. Each child of its first child becomes eleven values in field order 0 to 10, with
        /// empty strings for absent optional attributes. НомСтр, НаимОрг, КодПоручения, Номер,
        /// Признак and ДатаЗаклДог must be present, otherwise the attribute lookup is null and
        /// reading .Value throws.
        /// </summary>
        public override void makeSolsavanForm()
        {
            SolsavanForm F602 = new SolsavanForm("F602");
            XmlNode xn = xml.GetElementsByTagName("Данные602")[0];
            if (xn != null)
            {
                foreach (XmlNode xe in xn.FirstChild.ChildNodes)
                {
                    SolsavanLine kl = new SolsavanLine();
                    kl.Add(xe.Attributes["НомСтр"].Value);
                    kl.Add(xe.Attributes["НаимОрг"].Value);
                    if (xe.Attributes["РегНомКО"] != null)
                        kl.Add(xe.Attributes["РегНомКО"].Value);
                    else
                        kl.Add("");
                    if (xe.Attributes["ОГРН"] != null)
                        kl.Add(xe.Attributes["ОГРН"].Value);
                    else
                        kl.Add("");
                    if (xe.Attributes["ИНН"] != null)
                        kl.Add(xe.Attributes["ИНН"].Value);
                    else
                        kl.Add("");
                    if (xe.Attributes["КПП"] != null)
                        kl.Add(xe.Attributes["КПП"].Value);
                    else
                        kl.Add("");
                    kl.Add(xe.Attributes["КодПоручения"].Value);
                    kl.Add(xe.Attributes["Номер"].Value);
                    kl.Add(xe.Attributes["Признак"].Value);
                    kl.Add(CnvDisDateToStrDate(xe.Attributes["ДатаЗаклДог"].Value));
                    if (xe.Attributes["ДатаРастДог"] != null)
                        kl.Add(CnvDisDateToStrDate(xe.Attributes["ДатаРастДог"].Value));
                    else
                        kl.Add("");
                    F602.addLine(kl);
                }
                rep.AddForm(F602);
            }
        }
    }
}
