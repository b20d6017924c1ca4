/*
 * Converts report form 0409702 between Solsavan lines and XML. ConvertToXmlLine reads the flag
 * from section 702_FTX4 through getPrData702. Depending on it, it builds either a "Данные702"
 * element filled by makeData702 from section F702 or a "НетДанных" element carrying the code.
 * makeSolsavanForm goes back from the xml document to the forms F702 and 702_FTX4, putting each
 * value at the position makeData702 reads, with the record type in field 33.
 */
using System.Xml;

namespace CnvSolsavanXml
{
    // Эта группа классов отчетов предназначена для конвертации из SOLSAVAN в XML и обратно
    // По большому счету - это транспортный слой, хранять в классах данные о свойствах полей отчетов не 
    // совсем правильно. Но нас порадовало то что код получился более компактным.
    class KcCnvKTR : KcConverter
    {
        /// <summary>
        /// Set in ConvertToXmlLine and again in makeSolsavanForm; both point into the shared xml
        /// document.
        /// </summary>
        private XmlElement root;
        /// <summary>
        /// The element makeData702 appends to, so it has to be created before makeData702 runs.
        /// </summary>
        private XmlElement dat;
        //
        // Выполняет конвертацию входных строк с отчетом из формата Solsavan в формат Xml
        // На выходе строки с отчетом в формате Xml 
        //
        public override void ConvertToXmlLine(string[] inl, out string[] outl)
        {
            outl = new string[] {""};
            outl[0] = "";

            // Разбиваем отчет в формате Solsavan на строки (для последующей обработки)
            GetSolsavanStrings(inl[0]);

            // A new document on every call, so the shared xml field holds only this report.
            xml = new XmlDocument();
            createRoot("Ф0409702", "urn:cbr-ru:rep0409702:v0.1.4.5");

            // Служебные реквизиты файла XML
            servRekvLine();

            // Здесь пишем индивидуальные реквизиты отчета
            root = xml.DocumentElement;

            root.SetAttribute("КодФормы", "0409702");
            root.SetAttribute("ОКУД", "0409702");

            // Expects a "ГлавБух" element under the root, and the first one found must be a direct
            // child of "Составитель".
            root["Составитель"].RemoveChild(root.GetElementsByTagName("ГлавБух")[0]);

            // getPrData702 is called again for the code below, so the section is scanned twice;
            // any value other than "N" is written unchanged as КодНепредставления.
            if (getPrData702() == "N")
            {
                dat = xml.CreateElement("Данные702");
                root.AppendChild(dat);
                dat.SetAttribute("Ид", "1");

                makeData702();
            }
            else
            {
                dat = xml.CreateElement("НетДанных");
                root.AppendChild(dat);
                dat.SetAttribute("КодНепредставления", getPrData702());
            }
            makePoyasnLine();
            // Формируем протокол
            makeXmlProtocolLine();
            // Формируем ИнфПЦ
            makeXmlInfPCLine();

            outl[0] = SaveXmlToLine();

            // Проверяет если xmlns="urn:cbr-ru:rep0409702:v0.1.4.5"
            outl[0] = removeXmlnsLine(outl[0]);
        }
        //
        // Выполняет формирование ответов на вопросы: 
        // ПрДанныхФорма702 - или N - если в форме 702 данные сформировались.
        // Или код невозможности сфомировать для остальных значений.
        //
        private string getPrData702()
        {
            string rc;
            string sl = "";
            rc = "N";
            // rc is overwritten on every line, so the result is field 0 of the last line before
            // the end marker; with no such line the default "N" is returned.
            for (int i = seekFormLine("702_FTX4"); i < SolsavanStrings.Length; i++)
            {
                try { sl = SolsavanStrings[i]; }
                catch { sl = ""; }

                if (isEndForm(sl)) break;
                rc = getFieldComma(sl, 0); // Признак данных 702
            }

            return rc;
        }
        private void makeData702()
        {
            string sl;
            XmlElement data702 = xml.CreateElement("Отчет0409702");
            dat.AppendChild(data702);

            // Lines with any value other than S or P in field 33 are ignored; an S record and the
            // P records after it make up one deal.
            for (int i = seekFormLine("F702"); i < SolsavanStrings.Length; i++)
            {
                try { sl = SolsavanStrings[i]; }
                catch { sl = ""; }

                if (isEndForm(sl)) break;

                if (getFieldComma(sl, 33) == "S") // Тип записи S - сделка
                {
                    XmlElement stroka702 = xml.CreateElement("Сделка");
                    data702.AppendChild(stroka702);
                    // НомерСтроки, КодСделки, ДатаЗаключ, ДатаНеисполн, Резидент, ВидОпер and
                    // ПризнакМеста are always written, even when empty. The other attributes
                    // appear only when their field is non-empty, and the two НеиспОбяз attributes
                    // fall back to "0".
                    stroka702.SetAttribute("НомерСтроки", getFieldComma(sl, 0));
                    stroka702.SetAttribute("КодСделки", getFieldComma(sl, 1));
                    stroka702.SetAttribute("ДатаЗаключ", CnvStrDateToDisDate(getFieldComma(sl, 2)));
                    if (getFieldComma(sl, 3).Length > 0) 
                        stroka702.SetAttribute("ДатаРасч1Част", CnvStrDateToDisDate(getFieldComma(sl, 3)));
                    if (getFieldComma(sl, 4).Length > 0)
                        stroka702.SetAttribute("ДатаРасч2Част", CnvStrDateToDisDate(getFieldComma(sl, 4)));
                    stroka702.SetAttribute("ДатаНеисполн", CnvStrDateToDisDate(getFieldComma(sl, 5)));
                    if (getFieldComma(sl, 6).Length > 0)
                        stroka702.SetAttribute("ТипКлиента1", getFieldComma(sl, 6));
                    if (getFieldComma(sl, 7).Length > 0)
                        stroka702.SetAttribute("КодКлиента1", getFieldComma(sl, 7));
                    if (getFieldComma(sl, 8).Length > 0)
                        stroka702.SetAttribute("LEI_1", getFieldComma(sl, 8));
                    if (getFieldComma(sl, 9).Length > 0)
                        stroka702.SetAttribute("ТипСтороны2", getFieldComma(sl, 9));
                    if (getFieldComma(sl, 10).Length > 0)
                        stroka702.SetAttribute("КодСтороны2", getFieldComma(sl, 10));
                    if (getFieldComma(sl, 11).Length > 0)
                        stroka702.SetAttribute("LEI_210", getFieldComma(sl, 11));
                    if (getFieldComma(sl, 12).Length > 0)
                        stroka702.SetAttribute("ТипКлиента2", getFieldComma(sl, 12));
                    if (getFieldComma(sl, 13).Length > 0)
                        stroka702.SetAttribute("КодКлиента2", getFieldComma(sl, 13));
                    if (getFieldComma(sl, 14).Length > 0)
                        stroka702.SetAttribute("LEI_212", getFieldComma(sl, 14));
                    if (getFieldComma(sl, 15).Length > 0)
                        stroka702.SetAttribute("Орг2", getFieldComma(sl, 15));
                    stroka702.SetAttribute("Резидент", getFieldComma(sl, 16));
                    if (getFieldComma(sl, 17).Length > 0)
                        stroka702.SetAttribute("КодВал_1Ст", getFieldComma(sl, 17));
                    if (getFieldComma(sl, 18).Length > 0)
                        stroka702.SetAttribute("Сумма1", getFieldComma(sl, 18));
                    if (getFieldComma(sl, 19).Length > 0)
                        stroka702.SetAttribute("КодВал_2Ст", getFieldComma(sl, 19));
                    if (getFieldComma(sl, 20).Length > 0)
                        stroka702.SetAttribute("Сумма2", getFieldComma(sl, 20));
                    // NeispObyz1cCT
                    if (getFieldComma(sl, 21).Length > 0)
                        stroka702.SetAttribute("НеиспОбяз1Cт", getFieldComma(sl, 21));
                    else stroka702.SetAttribute("НеиспОбяз1Cт", "0");

                    // NeispObyz2cCT
                    if (getFieldComma(sl, 22).Length > 0)
                        stroka702.SetAttribute("НеиспОбяз2Cт", getFieldComma(sl, 22));
                    else
                        stroka702.SetAttribute("НеиспОбяз2Cт", "0");

                    stroka702.SetAttribute("ВидОпер", getFieldComma(sl, 23));
                    stroka702.SetAttribute("ПризнакМеста", getFieldComma(sl, 24));

                    if (getFieldComma(sl, 25).Length > 0)
                        stroka702.SetAttribute("РискиКл", getFieldComma(sl, 25));
                    if (getFieldComma(sl, 26).Length > 0)
                        stroka702.SetAttribute("РепозКод", getFieldComma(sl, 26));
                    if (getFieldComma(sl, 27).Length > 0)
                        stroka702.SetAttribute("Неттинг", getFieldComma(sl, 27));
                }

                if (getFieldComma(sl, 33) == "P") // Тип записи Р - актив
                {
                    XmlElement actives = xml.CreateElement("Активы");
                    // Assets attach to the last element under "Отчет0409702", the most recent
                    // deal, so P records must follow their S record; a P record before any S
                    // record has no element to attach to.
                    data702.LastChild.AppendChild(actives);
                    actives.SetAttribute("Подстрока", getFieldComma(sl, 28));

                    XmlElement aktiv_1 = xml.CreateElement("Актив_1Сторона");
                    actives.AppendChild(aktiv_1);
                    aktiv_1.SetAttribute("ТипАктива1", getFieldComma(sl, 29));
                    aktiv_1.SetAttribute("КодАктива1", getFieldComma(sl, 30));

                    XmlElement aktiv_2 = xml.CreateElement("Актив_2Сторона");
                    actives.AppendChild(aktiv_2);
                    aktiv_2.SetAttribute("ТипАктива2", getFieldComma(sl, 31));
                    aktiv_2.SetAttribute("КодАктива2", getFieldComma(sl, 32));
                }
            }
        }
        // 
        // Выполняет конвертацию сформированного ранее в формате Xml отчета 702
        // в набор линий в формате Solsavan
        //
        public override void makeSolsavanForm()
        {
            // Each row gives a number, a kind ("s" copied as text, "d" converted with
            // CnvDisDateToStrDate), the attribute name and a fourth column. Only the kind and the
            // name are used below, and the row order fixes output positions 0 to 27, which must
            // match the indexes makeData702 reads.
            string[,] fld702 = {
                      { "1", "s", "НомерСтроки","S"},

                      {"2", "s", "КодСделки","S"},

                      {"3", "d", "ДатаЗаключ", "S"},
                      {"4", "d", "ДатаРасч1Част", "S"},
                      {"5", "d", "ДатаРасч2Част", "S"},
                      {"6", "d", "ДатаНеисполн", "S"},
                      {"7", "s", "ТипКлиента1", "S"},
                      {"8", "s", "КодКлиента1", "S"},
                      {"9", "s", "LEI_1", "S"},
                      {"10", "s", "ТипСтороны2", "S"},
                      {"11", "s", "КодСтороны2", "S"},
                      {"12", "s", "LEI_210", "S"},
                      {"13", "s", "ТипКлиента2", "S"},
                      {"14", "s", "КодКлиента2", "S"},
                      {"15", "s", "LEI_212", "S"},
                      {"16", "s", "Орг2", "S"},
                      {"17", "s", "Резидент", "S"},
                      {"18", "s", "КодВал_1Ст", "S"},
                      {"19", "s", "Сумма1", "S"},
                      {"20", "s", "КодВал_2Ст", "S"},
                      {"21", "s", "Сумма2", "S"},
                      {"22", "s", "НеиспОбяз1Cт", "S"},
                      {"23", "s", "НеиспОбяз2Cт", "S"},
                      {"24", "s", "ВидОпер", "S"},
                      {"25", "s", "ПризнакМеста", "S"},
                      {"26", "s", "РискиКл", "S"},
                      {"27", "s", "РепозКод", "S"},
                      {"28", "s", "Неттинг", "S"}
                      };

            root = xml.DocumentElement;

            SolsavanForm data702 = new SolsavanForm("F702");

            // Every "Сделка" in the document is emitted in document order, each followed by the
            // lines of its "Активы" elements.
            foreach (XmlNode nf702 in xml.GetElementsByTagName("Сделка"))
            {
                SolsavanLine outLine = new SolsavanLine();

                for (int i = 0; i < fld702.GetLength(0); i++)
                {
                    switch (fld702[i, 1])
                    {
                        case "s":
                            // Missing attributes become empty fields, so every deal line keeps all
                            // 28 positions.
                            if (nf702.Attributes[fld702[i, 2]] != null)
                                outLine.Add(nf702.Attributes[fld702[i, 2]].Value);
                            else outLine.Add("");
                            break;
                        case "d":
                            if (nf702.Attributes[fld702[i, 2]] != null)
                                outLine.Add(CnvDisDateToStrDate(nf702.Attributes[fld702[i, 2]].Value));
                            else outLine.Add("");
                            break;
                        default:
                            break;
                    }
                }

                // 28 fields plus five blanks put "S" at position 33, where makeData702 reads the
                // record type. The P line below pads 28 blanks so that Подстрока lands at 28, the
                // asset fields at 29 to 32 and "P" at 33.
                str_ins_space(5, ref outLine);
                outLine.Add("S");
                outLine.Add("1");
                outLine.Add("1");
                outLine.Add("");

                data702.addLine(outLine);
                XmlNodeList acts =
                    ((XmlElement)nf702).GetElementsByTagName("Активы");

                if (acts != null)
                {
                    foreach (XmlNode act in acts)
                    {
                        outLine = new SolsavanLine();
                        str_ins_space(28, ref outLine);

                        // Подстрока is expected on each "Активы" element, while either side
                        // element may be absent and then yields two empty fields.
                        outLine.Add(act.Attributes["Подстрока"].Value);
                        if (act["Актив_1Сторона"] != null)
                        {
                            outLine.Add(act["Актив_1Сторона"].Attributes["ТипАктива1"].Value);
                            outLine.Add(act["Актив_1Сторона"].Attributes["КодАктива1"].Value);

                        }
                        else
                        {
                            outLine.Add("");
                            outLine.Add("");
                        }
                        if (act["Актив_2Сторона"] != null)
                        {
                            outLine.Add(act["Актив_2Сторона"].Attributes["ТипАктива2"].Value);
                            outLine.Add(act["Актив_2Сторона"].Attributes["КодАктива2"].Value);
                        }
                        else
                        {
                            outLine.Add("");
                            outLine.Add("");
                        }

                        outLine.Add("P");
                        outLine.Add("1");
                        outLine.Add("0");
                        outLine.Add("1");

                        data702.addLine(outLine);

                    }
                }
            }
            rep.AddForm(data702);

            SolsavanForm data702_FTX4 = new SolsavanForm("702_FTX4");

            // The 702_FTX4 form always gets one line: the code with a fixed tail when "НетДанных"
            // exists, otherwise a line with no fields.
            XmlNode nNV = xml.GetElementsByTagName("НетДанных")[0];
            SolsavanLine outLine2 = new SolsavanLine();
            if (nNV != null)
            {
                outLine2.Add(nNV.Attributes["КодНепредставления"].Value);
                outLine2.Add("");
                outLine2.Add("1");
                outLine2.Add("1");
                outLine2.Add("");
            }

            data702_FTX4.addLine(outLine2);

            rep.AddForm(data702_FTX4);
        }
        //========= вспомогательные функции 
        //
        // Добавляем нужное количество пустых полей в выходную строку
        //
        private void str_ins_space(int quantity, ref SolsavanLine solsavan_line)
        {
            for (int i = 0; i < quantity; i++) solsavan_line.Add("");
        }
    }
}
