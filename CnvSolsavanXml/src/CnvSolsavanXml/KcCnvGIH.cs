/*
 * Converts one Solsavan text record for form 0409202 into an XML report, and in makeSolsavanForm
 * turns that XML back into Solsavan forms. ConvertToXmlLine splits the input into SolsavanStrings
 * and builds the report in the shared xml field. It adds a НетДанных block when F202_FTX4 reports
 * empty, and the Данные202 tree plus an explanation when F202R has rows. The reverse path reads
 * the same xml field and expects the ОКАТО → номерКО → символ nesting and the root attributes
 * ВидОтчета and Периодичность that the forward path writes.
 */
using System;
using System.Xml;
namespace CnvSolsavanXml
{
    class KcCnvGIH : KcConverter
    {
        /// <summary>
        /// Only inl[0] is read, and outl always has exactly one element. Errors from every step are
        /// gathered in serr and thrown together before serialization, so nothing is saved once any
        /// step has failed.
        /// </summary>
        public override void ConvertToXmlLine(string[] inl, out string[] outl)
        {
            serr = ""; outl = new string[] { "" };
            outl[0] = "";
            // Must run first: every later seekFormLine lookup and index works on the
            // SolsavanStrings filled here.
            GetSolsavanStrings(inl[0]);
            try
            {
                xml = new XmlDocument();
                createRoot("Ф0409202", "urn:cbr-ru:rep0409202:v3.0.4.5");
                XmlElement xmlrSolsavanFile = xml.DocumentElement;
                string kstr;
                int j;
                servRekvLine();//служебные реквизиты
                xmlrSolsavanFile.SetAttribute("ВидОЭС", "Отчетность КО");
                xmlrSolsavanFile.SetAttribute("КодФормы", "0409202");
                xmlrSolsavanFile.SetAttribute("ОКУД", "0409202");
                XmlElement xmlrSostavitel = xmlrSolsavanFile["Составитель"];
                XmlElement xmlrIspolnitel = xmlrSostavitel["Исполнитель"];
                RemoveIfEmptyXmlAttribute(xmlrIspolnitel, "ЭлПочта");
                RemoveIfEmptyXmlAttribute(xmlrIspolnitel, "Факс");
                // If ГлавБух is absent the indexer yields null and RemoveChild throws; the empty
                // catch turns that into a no-op.
                try
                {
                    XmlNode xmlrGlavBuh = xmlrSostavitel["ГлавБух"];
                    xmlrSostavitel.RemoveChild(xmlrGlavBuh);
                }
                catch
                {
                }
                //проверяем форму 202
                for (j = seekFormLine("PERIOD_IH"); j < SolsavanStrings.Length; j++)
                {
                    // A failed read becomes an empty line, which is then handed to isEndForm like
                    // any other line.
                    try
                    {
                        kstr = SolsavanStrings[j];
                    }
                    catch
                    {
                        kstr = "";
                    }
                    if (isEndForm(kstr)) break;
                    //форма НАЗНАЧЕНИЕ (PERIOD_IH)
                    if (getFieldComma(kstr, 2).Length > 0)
                    {
                        // Every PERIOD_IH line with a non-empty field 2 overwrites both
                        // attributes, so the last such line before the form end wins.
                        xmlrSolsavanFile.SetAttribute("ВидОтчета", getFieldComma(kstr, 1));
                        xmlrSolsavanFile.SetAttribute("Периодичность", getFieldComma(kstr, 2));
                    }
                }
                // This check and Isdata are independent, so one output can contain both a
                // НетДанных block and a Данные202 block.
                if (FTX4IsEmpty("F202_FTX4"))
                {
                    //первая строка - нет данных
                    makeNotDataLine();
                }
                if (Isdata())
                {
                    //форма 202 непустая
                    makeData202();
                    makePoyasnenie();
                }
                // The protocol and InfPC steps run whether or not form data was found.
                makeXmlProtocolLine();
                makeXmlInfPCLine();
            }
            catch (Exception e)
            {
                serr = serr + "\n" + e.Message;
            }
            // Thrown before SaveXmlToLine, so the caller gets no XML when any error was recorded.
            if (serr != "") throw new Exception(serr);//выдаем ошибки
            outl[0] = SaveXmlToLine();
            outl[0] = removeXmlnsLine(outl[0]);
            outErrorProtLine("Ф0409202");
            //выдаем по 1-му XML-файлу на строку ввода
        }
        #region makeDocLine
        /// <summary>
        /// Builds Данные202 → данные → ОКАТО → номерКО → символ from the F202R lines. Field 6 of
        /// each line selects what it adds, and each line attaches to the most recently created
        /// ОКАТО or номерКО, so line order defines the nesting.
        /// </summary>
        void makeData202()
        {
            //данные формы 202
            XmlElement xmlrSolsavanFile = xml.DocumentElement;
            string kstr;
            //данные
            XmlElement xmlrDannye202 = xml.CreateElement("Данные202");
            xmlrDannye202.SetAttribute("Ид", "1");
            xmlrSolsavanFile.AppendChild(xmlrDannye202);
            //28.01.2013
            XmlNode xmlrZpdannye = xml.CreateElement("данные");
            xmlrDannye202.AppendChild(xmlrZpdannye);
            //17.07.2013 
            XmlElement xmlrOkato = xml.CreateElement("ОКАТО");
            XmlElement xmlrNomerKO = xml.CreateElement("номерКО");
            int j = seekFormLine("F202R");
            j = seekFormLine("F202R");
            for (; j < SolsavanStrings.Length; j++)
            {
                try
                {
                    kstr = SolsavanStrings[j];
                }
                catch
                {
                    kstr = "";
                }
                if (isEndForm(kstr)) break;
                // Type 1 starts a new ОКАТО group; for example "45000,,,,,,1" gives
                // ОКАТО5="45000".
                if (getFieldComma(kstr, 6) == "1")
                {
                    xmlrOkato = xml.CreateElement("ОКАТО");
                    xmlrZpdannye.AppendChild(xmlrOkato);
                    xmlrOkato.SetAttribute("ОКАТО5", getFieldComma(kstr, 0));
                }
                // Type 2 opens a new номерКО under the current ОКАТО, with the registration number
                // from field 1.
                if (getFieldComma(kstr, 6) == "2")
                {
                    xmlrNomerKO = xml.CreateElement("номерКО");
                    xmlrOkato.AppendChild(xmlrNomerKO);
                    xmlrNomerKO.SetAttribute("РегНом", getFieldComma(kstr, 1));
                }
                // Type 3 carries up to two symbol/sum pairs: fields 2/3 and fields 4/5. For
                // "…,,02,1500,40,900,3" two символ elements result: 02 with 1500 and 40 with 900.
                // A pair is skipped when its symbol field is empty.
                if (getFieldComma(kstr, 6) == "3")
                {
                    string balsch = getFieldComma(kstr, 2);
                    XmlElement xmlrSimvol;
                    if (balsch != "")
                    {
                        xmlrSimvol = xml.CreateElement("символ");
                        xmlrNomerKO.AppendChild(xmlrSimvol);
                        xmlrSimvol.SetAttribute("символ", balsch);
                        xmlrSimvol.SetAttribute("Сумма", getFieldComma(kstr, 3));
                    }

                    //17.05.2013
                    balsch = getFieldComma(kstr, 4);
                    if (balsch != "")
                    {
                        XmlElement xmlrSimvolRashod = xml.CreateElement("символ");
                        xmlrNomerKO.AppendChild(xmlrSimvolRashod);
                        xmlrSimvolRashod.SetAttribute("символ", balsch);
                        xmlrSimvolRashod.SetAttribute("Сумма", getFieldComma(kstr, 5));
                    }
                }
                ///17.07.2013 
                if (getFieldComma(kstr, 6) == "4")
                {
                    if (getFieldComma(kstr, 3) != "")
                    {
                        XmlElement xmlrSimvol = xml.CreateElement("символ");
                        xmlrNomerKO.AppendChild(xmlrSimvol);
                        xmlrSimvol.SetAttribute("символ", "ИтогоПриход");
                        xmlrSimvol.SetAttribute("Сумма", getFieldComma(kstr, 3));
                    }
                    if (getFieldComma(kstr, 5) != "")
                    {
                        XmlElement xmlrSimvol = xml.CreateElement("символ");
                        xmlrNomerKO.AppendChild(xmlrSimvol);
                        xmlrSimvol.SetAttribute("символ", "ИтогоРасход");
                        xmlrSimvol.SetAttribute("Сумма", getFieldComma(kstr, 5));
                    }
                }
                // Type 5 works like type 4, but stores under БалансПриход and БалансРасход.
                if (getFieldComma(kstr, 6) == "5")
                {
                    string itogo = getFieldComma(kstr, 3);
                    if (itogo != "")
                    {
                        XmlElement xmlrSimvol = xml.CreateElement("символ");
                        xmlrNomerKO.AppendChild(xmlrSimvol);
                        xmlrSimvol.SetAttribute("символ", "БалансПриход");
                        xmlrSimvol.SetAttribute("Сумма", itogo);
                    }

                    itogo = getFieldComma(kstr, 5);
                    if (itogo != "")
                    {
                        XmlElement xmlrSimvol = xml.CreateElement("символ");
                        xmlrNomerKO.AppendChild(xmlrSimvol);
                        xmlrSimvol.SetAttribute("символ", "БалансРасход");
                        xmlrSimvol.SetAttribute("Сумма", itogo);
                    }
                }

            }
        }
        #endregion

        #region makeNotDataLine
        /// <summary>
        /// Appends НетДанных with the code from the first F202_FTX4 line. For codes 0, 1 or 2 it
        /// also builds a Пояснение from that line's field 1, then field 0 of each FTX line, then
        /// field 1 of each NOTEK line, joined by spaces.
        /// </summary>
        void makeNotDataLine()
        {
            //пустая
            XmlElement xmlrNetDannyh = xml.CreateElement("НетДанных");
            xml.DocumentElement.AppendChild(xmlrNetDannyh);
            int j = seekFormLine("F202_FTX4");
            string kstr = "";//очередная строка файла Solsavan
            string kstr2 = "";
            string result = "";
            // Guards the read of the first F202_FTX4 line; without it kstr stays empty and no
            // explanation is built.
            if (j < SolsavanStrings.Length)
            {
                kstr2 = SolsavanStrings[j];
                kstr = getFieldComma(kstr2, 0);
                xmlrNetDannyh.SetAttribute("КодНепредставления", kstr);
                result = getFieldComma(kstr2, 1);//пояснение из 1-й строки F202_FTX4
            }
            // Any other code, including an empty one, gets no Пояснение element.
            if (kstr == "0" || kstr == "1" || kstr == "2")
            {
                string kstr1 = "";
                j = seekFormLine("FTX");
                for (; j < SolsavanStrings.Length; j++)
                {
                    try
                    {
                        kstr2 = SolsavanStrings[j];
                    }
                    catch
                    {
                        kstr2 = "";
                    }
                    if (isEndForm(kstr2)) break;
                    kstr2 = SolsavanStrings[j];
                    kstr1 = kstr1 + " " + getFieldComma(kstr2, 0);
                }
                // Trimming after each join removes the leading space when an earlier part was
                // empty.
                result = result + " " + kstr1;
                result = result.Trim();
                kstr1 = "";
                j = seekFormLine("NOTEK");
                for (; j < SolsavanStrings.Length; j++)
                {
                    try
                    {
                        kstr2 = SolsavanStrings[j];
                    }
                    catch
                    {
                        kstr2 = "";
                    }
                    if (isEndForm(kstr2)) break;
                    kstr2 = SolsavanStrings[j];
                    kstr1 = kstr1 + " " + getFieldComma(kstr2, 1);
                }
                result = result + " " + kstr1;
                result = result.Trim();
                // An all-empty result adds no Пояснение, so makeSolsavanForm later falls back to
                // an empty text.
                if (result != "")
                {
                    //текст нет данных в 1-й строке формы F202_FTX4
                    XmlElement xmlrPoyasnenie = xml.CreateElement("Пояснение");
                    xml.DocumentElement.AppendChild(xmlrPoyasnenie);
                    xmlrPoyasnenie.InnerText = result;
                }
            }
        }
        #endregion
        #region makePoyasnenie
        /// <summary>
        /// Joins field 0 of every FTX line and field 1 of every NOTEK line, with spaces, into a
        /// single Пояснение on the root. This is the same text collection makeNotDataLine does,
        /// minus the F202_FTX4 prefix.
        /// </summary>
        void makePoyasnenie()
        {
            int j = 0;
            string fkstr = "";//очередная строка файла Solsavan
            string kstr1 = "";
            string kstr2 = "";
            //Текстовая информация (к разделу I. Сведения об остатках средств кредитной организации)
            //17.05.2013
            j = seekFormLine("FTX");
            for (; j < SolsavanStrings.Length; j++)
            {
                try
                {
                    fkstr = SolsavanStrings[j];
                }
                catch
                {
                    fkstr = "";
                }
                if (isEndForm(fkstr)) break;//правильно нашли конец формы
                fkstr = SolsavanStrings[j];
                kstr1 = kstr1 + " " + getFieldComma(fkstr, 0);
            }
            kstr2 = kstr2 + " " + kstr1;
            //Причины неотражения и основания отражения в разделе I кредитной организацией остатков средств
            kstr1 = "";
            j = seekFormLine("NOTEK");
            for (; j < SolsavanStrings.Length; j++)
            {
                try
                {
                    fkstr = SolsavanStrings[j];
                }
                catch
                {
                    fkstr = "";
                }
                if (isEndForm(fkstr)) break;//правильно нашли конец формы
                fkstr = SolsavanStrings[j];
                kstr1 = kstr1 + " " + getFieldComma(fkstr, 1);
            }
            kstr2 = kstr2 + " " + kstr1;
            kstr2 = kstr2.Trim();
            // When both sections are empty or missing, no Пояснение element is created.
            if (kstr2 != "")
            {
                //непустое пояснение
                XmlElement xmlrPoyasnenie = xml.CreateElement("Пояснение");
                xml.DocumentElement.AppendChild(xmlrPoyasnenie);
                xmlrPoyasnenie.InnerText = kstr2;
            }
        }
        #endregion
        /// <summary>
        /// Reports data only when the first line at the F202R position can be read and is not
        /// already an end-of-form line; a failed read counts as no data.
        /// </summary>
        bool Isdata()
        {
            int j = seekFormLine("F202R");
            string kstr;
            try
            {
                kstr = SolsavanStrings[j];
            }
            catch
            {
                kstr = "";
                return (false);
            }
            if (isEndForm(kstr)) return false;//ничего нет в форме или форме нет
            return (true);
        }
        #region makeSolsavanForm
        /// <summary>
        /// Rebuilds Solsavan forms from the xml field: F202_FTX4 when НетДанных is present, F202R
        /// otherwise, and always PERIOD_IH. The 38-row table pairs an income symbol (column 0) with
        /// an expense symbol (column 1) on each form line. An empty cell means that side has no
        /// symbol; the Итого and Баланс rows are matched to the total symbols written by
        /// makeData202.
        /// </summary>
        public override void makeSolsavanForm()
        {
            //создание формы Solsavan
            string[,] str_202 = {
            {"02","40"},
            {"11","41"},
            {"12","42"},
            {"13","46"},
            {"14","47"},
            {"15","50"},
            {"16","51"},
            {"17","53"},
            {"19","54"},
            {"20","55"},
            {"21","56"},
            {"22","57"},
            {"30","58"},
            {"31","59"},
            {"32","60"},
            {"","61" },
            {"Итого 02-32","Итого 40-61"},
            {"33","70"},
            {"35","72"},
            {"37","75"},
            {"39","77"},
            {"Баланс 02-39","Баланс 40-77"},
            {"","80"},
            {"","81"},
            {"","82"},
            {"","83"},
            {"","85"},
            {"","86"},
            {"","87"},
            {"","88"},
            {"","89"},
            {"","96"},
            {"","97"},
            {"","98"},
            {"","99"},
            {"","100"},
            {"","101"},
            {"","102"} };//структура для строк формы 202
            // ВидОтчета and Периодичность are read from this root below. If either attribute is
            // missing, Attributes[...] gives null and .Value throws.
            XmlElement xmlrSolsavanFile = xml.DocumentElement;
            //если нет данных 202 то пишем текст
            if (xml.GetElementsByTagName("НетДанных").Count > 0)
            {

                //нет данных
                SolsavanForm frm_nd = new SolsavanForm("F202_FTX4");
                SolsavanLine ln_nd = new SolsavanLine();
                XmlNode xmlrNoDat = xml.DocumentElement["НетДанных"];
                // КодНепредставления is always set by makeNotDataLine, even to an empty string, so
                // this attribute is expected to exist.
                ln_nd.Add(xmlrNoDat.Attributes["КодНепредставления"].Value);
                try
                {
                    // A missing Пояснение makes the indexer return null; InnerText then throws and
                    // the catch adds an empty text instead.
                    XmlNode xmlrPoyasn = xml.DocumentElement["Пояснение"];
                    ln_nd.Add(xmlrPoyasn.InnerText);
                }
                catch
                {
                    ln_nd.Add("");
                }
                ln_nd.Add("3"); ln_nd.Add("1");//номер строки и максимальный номер строки
                ln_nd.Add("");
                frm_nd.addLine(ln_nd); rep.AddForm(frm_nd);
            }
            else
            {
                f202R(str_202);
            }
            //назначение
            SolsavanForm frm_gih = new SolsavanForm("PERIOD_IH");
            SolsavanLine frm_line = new SolsavanLine();
            frm_line.Add("1");
            frm_line.Add(xmlrSolsavanFile.Attributes["ВидОтчета"].Value);
            frm_line.Add(xmlrSolsavanFile.Attributes["Периодичность"].Value);
            frm_line.Add("КО - не позднее 3-го рабочего дня месяца, следующего за отчетным;");
            frm_gih.addLine(frm_line);
            rep.AddForm(frm_gih);
        }
        #endregion
        /// <summary>
        /// Writes one F202R form for all ОКАТО elements. Each ОКАТО gets a level-1 line; each of
        /// its номерКО children gets a level-2 header and 38 data lines, one per table row, emitted
        /// even when no symbol matches.
        /// </summary>
        private void f202R(string[,] str_202)
        //обработка строк 3 уровня
        {
            // GetElementsByTagName searches the whole document, so every ОКАТО element is included
            // regardless of where it sits.
            XmlNodeList xmlrIOkato= xml.GetElementsByTagName("ОКАТО");
            if (xmlrIOkato.Count != 0)
            {
                SolsavanForm frm_202 = new SolsavanForm("F202R");
                foreach (XmlNode xmlrOkato in xmlrIOkato)
                {
                    string Okato = nvl(xmlrOkato, "ОКАТО5");//ОКАТО
                    // Field layout: 0 ОКАТО, 1 registration number, 2/3 income symbol and sum, 4/5
                    // expense symbol and sum, 6 level, 7 and 8 numbering fields, 9 empty.
                    SolsavanLine frm_line = new SolsavanLine(new string[] { Okato, "", "", "", "", "", "1", "1", "1", "" });
                    frm_202.addLine(frm_line);
                    if (xmlrOkato.ChildNodes.Count > 0)
                    {
                        foreach (XmlNode xmlrNomerKO in xmlrOkato.ChildNodes)
                        {
                            string RegNom = nvl(xmlrNomerKO, "РегНом");//Регистрационный номер
                            SolsavanLine tline = new SolsavanLine(new string[] { Okato, RegNom, "ПРИХОД", "", "РАСХОД", "", "2", "2", "1", "" });
                            frm_202.addLine(tline);
                            //по разделам 
                            for (int i = 0; i < str_202.GetLength(0); i++)
                            {
                                //i строка формы присутствующая в XML
                                string tiskField1 = ""; string itemField1 = ""; //поле 3 
                                string tiskField2 = ""; string itemField2 = ""; //поле4
                                string uroven = "";
                                // All символ children are scanned for each table row. A later
                                // match overwrites an earlier one, and uroven takes the level of
                                // whichever side matched last.
                                foreach (XmlNode xmlrSimvol in xmlrNomerKO.ChildNodes)
                                {
                                    //контролирование разделов
                                    //1. Данные тэгов равны
                                    if (str_202[i, 0] == nvl(xmlrSimvol, "символ"))
                                    {
                                        tiskField1 = str_202[i, 0]; itemField1 = nvl(xmlrSimvol, "Сумма");
                                        uroven = "3";
                                    }
                                    else if (str_202[i, 0] == "Итого 02-32" && nvl(xmlrSimvol, "символ") == "ИтогоПриход")
                                    {
                                        tiskField1 = str_202[i, 0]; itemField1 = nvl(xmlrSimvol, "Сумма");
                                        uroven = "4";
                                    }
                                    else if (str_202[i, 0] == "Баланс 02-39" && nvl(xmlrSimvol, "символ") == "БалансПриход")
                                    {
                                        tiskField1 = str_202[i, 0]; itemField1 = nvl(xmlrSimvol, "Сумма");
                                        uroven = "5";
                                    }
                                    //2
                                    if (str_202[i, 1] == nvl(xmlrSimvol, "символ"))
                                    {
                                        tiskField2 = str_202[i, 1]; itemField2 = nvl(xmlrSimvol, "Сумма");
                                        uroven = "3";
                                    }
                                    else if (str_202[i, 1] == "Итого 40-61" && nvl(xmlrSimvol, "символ") == "ИтогоРасход")
                                    {
                                        tiskField2 = str_202[i, 1]; itemField2 = nvl(xmlrSimvol, "Сумма");
                                        uroven = "4";
                                    }
                                    else if (str_202[i, 1] == "Баланс 40-77" && nvl(xmlrSimvol, "символ") == "БалансРасход")
                                    {
                                        tiskField2 = str_202[i, 1]; itemField2 = nvl(xmlrSimvol, "Сумма");
                                        uroven = "5";
                                    }
                                }
                                // Example: with символ 02 = 1500 and 40 = 900, row i = 0 gives
                                // ОКАТО, "", "02", "1500", "40", "900", "3", "2", "2", "". A row
                                // with no match keeps empty symbol, sum and level fields.
                                SolsavanLine ln_line = new SolsavanLine(); ln_line.Add(Okato); ln_line.Add(""); //части сводной формы данные
                                ln_line.Add(tiskField1);
                                ln_line.Add(itemField1);

                                ln_line.Add(tiskField2);
                                ln_line.Add(itemField2);
                                ln_line.Add(uroven);
                                // The number field is i + 2, so the 38 data lines are numbered 2
                                // to 39, following the header line that carries 2 and 2 in fields
                                // 6 and 7.
                                ln_line.Add("2"); ln_line.Add((i + 2).ToString()); ln_line.Add("");
                                frm_202.addLine(ln_line);
                            }
                        }
                    }
                }
                rep.AddForm(frm_202);
            }
        }
    }
}
