/*
 * Converts report form 0409801 between the comma-separated Solsavan text rows and an XML document,
 * in both directions. ConvertToXmlLine splits the text into SolsavanStrings, creates the root, and
 * has makeDataF801 read each section (PERIOD_EF, F801PS, F801PR, F801O, F801B, F801_R2, F801_R3,
 * F801SV) into Данные801; Make801o and one of the Spravochno variants handle the nested parts.
 * makeSolsavan801 reads that XML back and adds one SolsavanForm per section to rep, putting each
 * value at the field index the reader expects. Both directions choose the F801B layout by
 * comparing PrgPubl.CurrentRepDate with 2 January 2019.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Windows.Forms;

namespace CnvSolsavanXml
{
    // Программа по оформлению документа в файл передачи данных в ЦБ по схеме cbr-ru

    class KcCnvKEF2: KcConverter

    {
        /*****************************************************************************************************************/
        SolsavanForm fm     = null;
        /// <summary>
        /// Current output row, shared by the export methods together with fm. Each row starts as a
        /// new SolsavanLine, is filled by Add in column order and is passed to fm.addLine, so a
        /// column's index is the number of Add calls made before it.
        /// </summary>
        SolsavanLine l      = null;
        

        /// <summary>
        /// Reads one input row by index. Any exception from the lookup, such as an index past the
        /// end, gives an empty string, so callers scanning beyond the section get a blank row
        /// instead of an exception.
        /// </summary>
        private string get_s(int i)
        {
            try { return SolsavanStrings[i]; }
            catch { return string.Empty; }
        }
        
        /********************* Generating XML DataAccess document ********************************/
        /// <summary>
        /// Конвертация в Xml-строку
        /// </summary>
        public override void ConvertToXmlLine(string[] inl, out string[] outl)
        {
            // The result is always a one-element array holding the finished XML text, and only
            // inl[0] of the input is read.
            outl    = new string[] { "" };
            outl[0] = "";

            // Преобразуем входные данные. Разделим [0] элемент входного массива на составляющие через CRLF
            
            GetSolsavanStrings(inl[0]);

            // Служебный объект по форме. Инициализируем XML-файл
            xml = new XmlDocument();
            // A fresh XmlDocument is created on every call, so nothing from an earlier conversion
            // carries over. Every section builder below writes into this shared xml field.
            createRoot("Ф0409801", "urn:cbr-ru:rep0409801:v2.0.4.5");
            
            // Отчётные даты все
            servRekvLine();

            // Формирование [0] элемента выходного массива
            XmlElement r;
            // These root attributes name the form. makeDataF801 later adds ВидОтчета and
            // Периодичность to the same element from PERIOD_EF, and make_PERIOD reads those two
            // back on export.
            r = xml.DocumentElement;
            r.SetAttribute("ВидОЭС", "Отчетность КО");
            r.SetAttribute("КодФормы", "0409801");
            r.SetAttribute("ОКУД", "0409801");

            // Before this call the root must already have a Составитель child, because
            // makeDataF801 calls SetAttribute on xd["Составитель"] and the XmlNode indexer returns
            // null when no such child exists.
            makeDataF801();

            makePoyasnLine();
            makeXmlProtocolLine();
            makeXmlInfPCLine();

            // Serialisation runs only after every section builder has finished, so anything
            // appended to xml after this point would not reach the output string.
            outl[0] = SaveXmlToLine(); // Control String
            // Удаление параметров namespace катострофически сбивало с толку DataGrid т.к. удалялись префиксы и мешался xsi:
            outl[0] = removeXmlnsLine(outl[0]);

        }



        /// <summary>
        /// Builds the whole Данные801 subtree from the parsed rows. Each section is found with
        /// seekFormLine and read row by row until its end marker. Simple sections fill attributes
        /// on the root or on Факты; Make801o, a Spravochno variant and the inline R.II and R.III
        /// loops build nested elements. Containers are appended before their loops and handed to
        /// RemoveIfEmptyXmlElement afterwards.
        /// </summary>
        private void makeDataF801()
        {
            XmlElement xd = xml.DocumentElement;
            // Отчетный документ
            // <Данные801>
            for (int i = seekFormLine("PERIOD_EF"); i < SolsavanStrings.Length; i++)
            {

                // Scans PERIOD_EF from its header. Each row with a non-empty field 2 overwrites
                // ВидОтчета (field 1) and Периодичность (field 2) on the root, so the last such
                // row wins. make_PERIOD writes exactly one such row: "1", ВидОтчета,
                // Периодичность, "".
                string s = "";
                try
                {
                    s = SolsavanStrings[i];
                }
                catch
                {
                    s = "";
                }

                if (isEndForm(s))
                {
                    // Stopping at the end marker keeps rows of later sections from overwriting the
                    // period attributes.
                    break;
                }
                if (getFieldComma(s, 2).Length > 0)
                {
                    xd.SetAttribute("ВидОтчета", getFieldComma(s, 1));
                    xd.SetAttribute("Периодичность", getFieldComma(s, 2));
                }

            }




            XmlElement xd801;
            // Данные801 is appended to the root only after its report date is set. Its children
            // are then added in the order they should appear in the output.
            xd801 = xml.CreateElement("Данные801");
            xd801.SetAttribute("Ид", "1");

            string otch_data, oforgdate, kolorg, pr_sostav = "", prich;


            // Only field 0 of the last row before END_FORM is kept as ПризнакСост. The loop has no
            // array-length bound, so the section must close with a row whose first field is
            // END_FORM. On export, F801PS holds a single row with this value.
            for (int i = seekFormLine("F801PS"); getField(SolsavanStrings[i], 0) != "END_FORM"; i++)
            {
                pr_sostav = getFieldComma(SolsavanStrings[i], 0);
            }


            // ic counts rows from the F801PR header, so each of the first four rows gives one
            // value from a fixed column: row 1 field 2 is the report date, row 2 field 0 is
            // КолОрг, row 3 field 1 is Причина, and row 4 field 2 is the signing date. Later rows
            // are ignored. The export writes exactly these four rows in this layout.
            int ic = 0;

            // The defaults are empty strings, so a blank or missing cell still produces the
            // attribute, only with an empty value.
            otch_data = "";
            oforgdate = "";
            kolorg = "";
            prich = "";

            for (int i = seekFormLine("F801PR"); getField(SolsavanStrings[i], 0) != "END_FORM"; i++)
            {
                ic++;
                if (ic == 1)
                {
                    if (getFieldComma(SolsavanStrings[i], 2) != "")
                        otch_data = getFieldComma(SolsavanStrings[i], 2);
                }
                else if (ic == 2)
                {
                    if (getFieldComma(SolsavanStrings[i], 0) != "")
                        kolorg = getFieldComma(SolsavanStrings[i], 0);
                }
                else if (ic == 3)
                {
                    if (getFieldComma(SolsavanStrings[i], 1) != "")
                        prich = getFieldComma(SolsavanStrings[i], 1);
                }
                else if (ic == 4)
                {
                    // Unlike the first three rows, the fourth row overwrites the value even when
                    // the cell is empty.
                    oforgdate = getFieldComma(SolsavanStrings[i], 2);
                }

            }

            // The same report date goes onto both Данные801 and the root. The export reads
            // ОтчетнаяДата from Данные801 only.
            xd801.SetAttribute("ОтчетнаяДата", KcConverter.CnvStrDateToDisDate(otch_data));
            xd.SetAttribute("ОтчДата", KcConverter.CnvStrDateToDisDate(otch_data));
            // xd["Составитель"] is null when the root lacks that child, and the call then throws
            // NullReferenceException.
            xd["Составитель"].SetAttribute("ДатаПодписания", KcConverter.CnvStrDateToDisDate(oforgdate));

            // AppendChild adds Данные801 after the root's existing children. Its own children can
            // still be added after it is attached.
            xd.AppendChild((XmlNode)xd801);


            XmlElement oi_xml; //Общая информация
            oi_xml = xml.CreateElement("ОбщаяИнформация");
            xd801.AppendChild((XmlNode)oi_xml);

            XmlElement f_xml; //Факты
            f_xml = xml.CreateElement("Факты");
            // КолОрг, ПризнакСост and Причина are always written, even when empty. The export
            // reads them back from Факты and uses its own defaults only when ОбщаяИнформация or
            // Факты is absent.
            f_xml.SetAttribute("КолОрг", kolorg);
            f_xml.SetAttribute("ПризнакСост", pr_sostav);
            f_xml.SetAttribute("Причина", prich);
            oi_xml.AppendChild((XmlNode)f_xml);




            //************** секция форма 801 ******************
            Make801o(xd801);



            /*
            <Справочно>
                <Участник_БГ НомУчаст = "10000041718">
                    <ОблКонтрУчастник_ НомУчастЭмит = "34332" КодТипаЦБ="АК0000000002">
                        <ЦБОпоССчПУ>0.0000</ЦБОпоССчПУ>
                        <КатегорияКач>3</КатегорияКач>
                        <ФактРезервНаВозмПотери>0.0000</ФактРезервНаВозмПотери>
                        <ЦБОпоАС></ЦБОпоАС>
                        <ЦБОпоССчПСД>0.0000</ЦБОпоССчПСД>
                    </ОблКонтрУчастник_>
                </Участник_БГ>
            </Справочно>
            */
            if (PrgPubl.CurrentRepDate >= new DateTime(2019, 1, 2))
            {
                // The report date selects the F801B layout. From 2 January 2019 the row marker is
                // in field 9 and five values follow in fields 4 to 8; before that date the marker
                // is in field 8 and there are four values. makeSolsavan801 makes the same test on
                // the same property, so writer and reader agree.
                Spravochno_v3045(xd801);
            }
            else
            {
                Spravochno(xd801);
            }
            //************** секция форма 801 ******************

            XmlElement xd2021 = xml.CreateElement("СправочноР.II");
            // xd20211 holds only the element for the current row. Each F801_R2 row before END_FORM
            // yields one Участник_БГ.
            XmlElement xd20211 = null;
            xd801.AppendChild((XmlNode)xd2021);

            string sf2021 = "";

            // Field 0 is the participant number and is always written. Fields 4, 5 and 6 are
            // УдВес, СтоимостьЦБ and Пояснения, each written only when non-empty. Fields 1 to 3
            // carry name and registration data that the export rebuilds from Участники, so they
            // are not read here.
            for (int i = seekFormLine("F801_R2"); getField(SolsavanStrings[i], 0) != "END_FORM"; i++)
            {
                sf2021 = getFieldComma(SolsavanStrings[i], 0);
                // Every row creates an element, even one whose field 0 is empty.
                xd20211 = xml.CreateElement("Участник_БГ");
                xd2021.AppendChild((XmlNode)xd20211);
                xd20211.SetAttribute("НомУчаст", sf2021);
                if (getFieldComma(SolsavanStrings[i], 4) != "")
                {
                    xd20211.SetAttribute("УдВес", getFieldComma(SolsavanStrings[i], 4));
                }
                if (getFieldComma(SolsavanStrings[i], 5) != "")
                {
                    xd20211.SetAttribute("СтоимостьЦБ", getFieldComma(SolsavanStrings[i], 5));
                }

                if (getFieldComma(SolsavanStrings[i], 6) != "")
                {
                    xd20211.SetAttribute("Пояснения", getFieldComma(SolsavanStrings[i], 6));
                }

            }

            // The container was appended before the loop so that rows had a parent. Its name is
            // now passed to RemoveIfEmptyXmlElement so the section can be pruned when no row
            // filled it.
            RemoveIfEmptyXmlElement(xd801, "СправочноР.II");


            // R.III is split into two siblings filled by one loop. СправочноР.III holds a ПИФ per
            // fund with its former names, and СправочноР.III.2 holds a ПорНомерПИФ per fund that
            // carries the fund's member organisations.
            XmlElement xd2022 = xml.CreateElement("СправочноР.III");
            XmlElement xd20223 = xml.CreateElement("СправочноР.III.2");
            xd801.AppendChild((XmlNode)xd2022);
            xd801.AppendChild((XmlNode)xd20223);

            // Порядоый номер
            string sf2022 = "";
            // These hold the most recent ПИФ and ПорНомерПИФ, and rows without a fund number
            // attach to them. A 110, 200 or 300 row must therefore follow a row that starts a
            // fund; otherwise xd20222 or xd20224 is still null.
            XmlElement xd20222 = null;
            XmlElement xd20224 = null;
            XmlElement xd20225 = null;
            XmlElement xd20226 = null;

            for (int i = seekFormLine("F801_R3"); getField(SolsavanStrings[i], 0) != "END_FORM"; i++)
            {
                // A non-empty field 0 starts a new fund, with fields 1, 4, 5 and 12 giving name,
                // РегНомПИФ, ТипПИФ and Пояснения. The export writes: number, name, two blanks,
                // reg number, type, six blanks, explanation, then "100" in field 13.
                if (getFieldComma(SolsavanStrings[i], 0) != "")
                {
                    sf2022 = getFieldComma(SolsavanStrings[i], 0);
                    xd20222 = xml.CreateElement("ПИФ");
                    xd2022.AppendChild((XmlNode)xd20222);
                    xd20222.SetAttribute("ПорНомПИФ", sf2022);
                    xd20222.SetAttribute("ПолноеНаимПИФ", getFieldComma(SolsavanStrings[i], 1));
                    if (getFieldComma(SolsavanStrings[i], 4) != "")
                    {
                        xd20222.SetAttribute("РегНомПИФ", getFieldComma(SolsavanStrings[i], 4));
                    }

                    if (getFieldComma(SolsavanStrings[i], 5) != "")
                    {
                        xd20222.SetAttribute("ТипПИФ", getFieldComma(SolsavanStrings[i], 5));
                    }

                    if (getFieldComma(SolsavanStrings[i], 12) != "")
                    {
                        xd20222.SetAttribute("Пояснения", getFieldComma(SolsavanStrings[i], 12));
                    }

                    // A ПорНомерПИФ with the same number is created at once, so the fund's member
                    // rows that follow can attach to xd20224.
                    xd20224 = xml.CreateElement("ПорНомерПИФ");
                    xd20223.AppendChild((XmlNode)xd20224);
                    xd20224.SetAttribute("ПорНомПИФ", sf2022);

                }
                else if (getFieldComma(SolsavanStrings[i], 13) == "110")
                {
                    // Marker 110 in field 13 is a former name of the current fund: field 1 is the
                    // old name, and fields 2 and 3 are the start and end dates, converted with
                    // dd_mm_yyyy_to_yyyy_mm_dd. The export converts them back with
                    // yyyy_mm_dd_to_dd_mm_yyyy.
                    xd20225 = xml.CreateElement("ПИФНаим");
                    xd20222.AppendChild((XmlNode)xd20225);
                    if (getFieldComma(SolsavanStrings[i], 1) != "")
                    {
                        xd20225.SetAttribute("ПрежнПолнНаимПИФ",
                            getFieldComma(SolsavanStrings[i], 1));
                    }

                    if (getFieldComma(SolsavanStrings[i], 2) != "")
                    {
                        xd20225.SetAttribute("ДатаНачНаименПИФ",
                            KcConverter.dd_mm_yyyy_to_yyyy_mm_dd(getFieldComma(SolsavanStrings[i], 2)));
                    }

                    if (getFieldComma(SolsavanStrings[i], 3) != "")
                    {
                        xd20225.SetAttribute("ДатаОкончНаимПИФ",
                            KcConverter.dd_mm_yyyy_to_yyyy_mm_dd(getFieldComma(SolsavanStrings[i], 3)));
                    }
                }
                else if (getFieldComma(SolsavanStrings[i], 13) == "200")
                {
                    // A member organisation of the current fund, placed under its ПорНомерПИФ.
                    // НомерОрг comes from field 6 only if that field is non-empty; УдВесАк and
                    // СтоимостьПИФ come from fields 10 and 11 and are always written. The export
                    // marks members with 200; fields 7 to 9 hold looked-up data that is not read
                    // here.
                    xd20226 = xml.CreateElement("УчастникБГ");
                    xd20224.AppendChild((XmlNode)xd20226);
                    if (getFieldComma(SolsavanStrings[i], 6) != "")
                    {
                        xd20226.SetAttribute("НомерОрг", getFieldComma(SolsavanStrings[i], 6));
                    }
                    xd20226.SetAttribute("УдВесАк", getFieldComma(SolsavanStrings[i], 10));
                    xd20226.SetAttribute("СтоимостьПИФ", getFieldComma(SolsavanStrings[i], 11));
                }
                else if (getFieldComma(SolsavanStrings[i], 13) == "300")
                {
                    // Marker 300 is read exactly like 200, producing the same УчастникБГ element.
                    xd20226 = xml.CreateElement("УчастникБГ");
                    xd20224.AppendChild((XmlNode)xd20226);
                    if (getFieldComma(SolsavanStrings[i], 6) != "")
                    {
                        xd20226.SetAttribute("НомерОрг", getFieldComma(SolsavanStrings[i], 6));
                    }
                    xd20226.SetAttribute("УдВесАк", getFieldComma(SolsavanStrings[i], 10));
                    xd20226.SetAttribute("СтоимостьПИФ", getFieldComma(SolsavanStrings[i], 11));
                }
            }

            RemoveIfEmptyXmlElement(xd801, "СправочноР.III");
            RemoveIfEmptyXmlElement(xd801, "СправочноР.III.2");


        }


        /// <summary>
        /// Добавляет раздел участники и владения (Форма 801 о)
        /// </summary>
        /// <param name="dat">Данные801</param>
        private void Make801o(XmlElement dat)
        {
            // F801O has two kinds of row. A row with a non-empty field 0 starts a participant; U
            // rows after it describe that participant's holdings. The participant number is kept
            // in norgAlt and reused as НомерОрг on each following U row, so U rows must come after
            // their owner, which is why the export writes them straight after each participant.
            XmlElement xu = null;     // Участник
            XmlElement xirs = null;
            XmlElement xrvplp = null; // Размещения в доверительно управляемом паевом фонде

            // Three sibling containers are appended up front: participants, holdings without a
            // fund (marker 200 in field 21) and holdings through a fund (marker 300).
            XmlElement xorg = xml.CreateElement("Участники");
            XmlElement xirso = xml.CreateElement("ВлияниеБезПИФ");
            XmlElement xrvplps = xml.CreateElement("ВлияниеСПИФ");

            dat.AppendChild((XmlNode)xorg);
            dat.AppendChild((XmlNode)xirso);
            dat.AppendChild((XmlNode)xrvplps);

            string toul = "";
            string norgAlt = "";
            
            // Attribute names indexed by position. Entries 4 to 6 (УдВес, СтоимостьЦБ, Признак)
            // are used by both holding branches; entries 0 to 3 only by the 300 branch, because
            // the 200 branch writes НомерОрг and НомУчаст literally.
            string[] as0602 = new string[] {"НомерОрг", "НомУчаст", "Вложения_ПИФ", "ПорНомерПИФ", "УдВес", "СтоимостьЦБ", "Признак"};
            
            string h;

            // Source of УнКлючПИФ. Each ВлияниеСПИФДанные gets the next integer from 1 in input
            // order, counted across all participants.
            int uncl = 1;

            for (int i = seekFormLine("F801O"); i < SolsavanStrings.Length; i++)
            {
                h = get_s(i);

                // The section ends at its end marker, so rows of the following sections are never
                // read here.
                if (isEndForm(h)) { break; }

                // Header row layout as the export writes it: 0 number, 1 ТипЮЛ, 2 full name, 3 to
                // 7 optional name and place fields, 8 and 9 registration parts, 14 ДоляУчастия, 17
                // to 20 optional status fields, and marker "100" in field 21.
                if (getFieldComma(h, 0) != "")
                {
                    xu = xml.CreateElement("УчастникБанГр");
                    xorg.AppendChild((XmlNode)xu);
                    // norgAlt carries over to the following U rows. It is the only link between a
                    // holding and the participant that owns it.
                    norgAlt = getFieldComma(h, 0);

                    xu.SetAttribute("НомерОрг", norgAlt);
                    toul    = getFieldComma(h, 1);
                    xu.SetAttribute("ТипЮЛ", toul);
                    xu.SetAttribute("ПолноеНаим",  getFieldComma(h, 2));

                    if(getFieldComma(h, 3)!="")xu.SetAttribute("ПрежнееНаим", getFieldComma(h, 3));
                    if(getFieldComma(h, 4)!="")xu.SetAttribute("Место",getFieldComma(h,4));
                    if(getFieldComma(h, 5)!="")xu.SetAttribute("КодСтраны",getFieldComma(h,5));
                    if(getFieldComma(h, 6)!="")xu.SetAttribute("ФактМесто",getFieldComma(h,6));
                    if(getFieldComma(h, 7)!="")xu.SetAttribute("ФактКодСтраны",getFieldComma(h,7));

                    // The flag in field 9 is written only for type 4. For type 3, field 9 is
                    // instead joined onto НомерЮЛ below.
                    if (toul.Equals("4") && getFieldComma(h, 9).Length > 0)
                    {
                        xu.SetAttribute("ПризнакКодаНерезидента", getFieldComma(h, 9));
                    }

                    // Type 3 keeps its registration number in two cells, which are joined here;
                    // for example "12345678" and "001" give "12345678001". The export splits
                    // НомерЮЛ back into 8 and 3 characters, so such a value needs at least 11
                    // characters or Substring throws ArgumentOutOfRangeException.
                    if (toul == "3")
                    {
                        xu.SetAttribute("НомерЮЛ", getFieldComma(SolsavanStrings[i], 8) + getFieldComma(SolsavanStrings[i], 9));
                    }
                    else
                    {
                        xu.SetAttribute("НомерЮЛ", getFieldComma(SolsavanStrings[i], 8));
                    }
                    
                    if (getFieldComma(SolsavanStrings[i], 14) != "")
                    {
                        xu.SetAttribute("ДоляУчастия", getFieldComma(SolsavanStrings[i], 14));
                    }

                    if (getFieldComma(SolsavanStrings[i], 17) != "")
                    {
                        xu.SetAttribute("Статус", getFieldComma(SolsavanStrings[i], 17));
                    }
                    if (getFieldComma(SolsavanStrings[i], 18) != "")
                    {
                        xu.SetAttribute("ВидДеят", getFieldComma(SolsavanStrings[i], 18));
                    }
                    if (getFieldComma(SolsavanStrings[i], 19) != "")
                    {
                        xu.SetAttribute("ПризнакВключ", getFieldComma(SolsavanStrings[i], 19));
                    }
                    if (getFieldComma(SolsavanStrings[i], 20) != "")
                    {
                        xu.SetAttribute("ПояснениеГр13", getFieldComma(SolsavanStrings[i], 20));
                    }
                    
                }//end if
                else if (getFieldComma(SolsavanStrings[i], 1) == "U")
                {
                    // U rows carry the holding marker in field 21, and rows with any other marker
                    // add nothing. The layout matches the export: participant number in 10, УдВес
                    // in 13, СтоимостьЦБ in 15, Признак in 16.
                    if (getFieldComma(SolsavanStrings[i], 21) == "200")
                    {
                        xirs = xml.CreateElement("ВлияниеБезПИФДанные");
                        xirso.AppendChild((XmlNode)xirs);
                        xirs.SetAttribute("НомерОрг", norgAlt);


                        // From here toul holds the held participant's number rather than a type
                        // code. The F801SV lookup below matches on it, and the next header row
                        // resets it.
                        toul = getFieldComma(SolsavanStrings[i], 10);
                        xirs.SetAttribute("НомУчаст", toul);
                        
                        if (getFieldComma(SolsavanStrings[i], 13) != "")
                        {
                        xirs.SetAttribute(as0602[4], getFieldComma(SolsavanStrings[i], 13));
                        }
                        if (getFieldComma(SolsavanStrings[i], 15) != "")
                        {
                        xirs.SetAttribute(as0602[5], getFieldComma(SolsavanStrings[i], 15));
                        }
                        
                        
                        if (getFieldComma(SolsavanStrings[i], 16) != "")
                        {
                            xirs.SetAttribute(as0602[6], getFieldComma(SolsavanStrings[i], 16));
                        }

                        {
                            string mf;
                            // Searches the whole F801SV section for an SU row whose fields 1 and 2
                            // equal this owner and participant. Its field 3 starts РашифИнПриз,
                            // and each SP row directly after it appends its field 3 after a single
                            // space; for example, SU "abc" followed by SP "def" gives "abc def".
                            // If several SU rows match, the last one wins.
                            for (int j = seekFormLine("F801SV"); j < SolsavanStrings.Length; j++)
                            {
                                mf = get_s(j);
                                if (isEndForm(mf))
                                {
                                    break;
                                }

                                if (getFieldComma(mf, 0) == "SU" && norgAlt == getFieldComma(mf, 1) &&
                                    toul == getFieldComma(mf, 2))
                                {
                                    xirs.SetAttribute("РашифИнПриз", getFieldComma(mf, 3));
                                    bool uf2 = true;
                                    // The continuation loop stops at the first row whose field 0
                                    // is not SP, so continuation rows must immediately follow
                                    // their SU row.
                                    for (int k = j + 1; uf2 == true; k++)
                                    {
                                        if (getFieldComma(SolsavanStrings[k], 0) == "SP")
                                        {
                                            // nvl reads back the text gathered so far from the
                                            // attribute itself, so the attribute serves as the
                                            // accumulator.
                                            xirs.SetAttribute("РашифИнПриз", nvl(xirs, "РашифИнПриз") + " " + getFieldComma(SolsavanStrings[k], 3));
                                        }
                                        else
                                        {
                                            uf2 = false;
                                        }
                                    }
                                }//end if
                            }//end for
                        }


                    }//end if 200
                    else if (getFieldComma(SolsavanStrings[i], 21) == "300")
                    {
                        // Mirrors the 200 branch, but also writes Вложения_ПИФ from field 11 and
                        // ПорНомерПИФ from field 12 and stamps a УнКлючПИФ key.
                        xrvplp = xml.CreateElement("ВлияниеСПИФДанные");
                        xrvplps.AppendChild((XmlNode)xrvplp);
                        xrvplp.SetAttribute(as0602[0], norgAlt);

                        toul = getFieldComma(SolsavanStrings[i], 10);
                        xrvplp.SetAttribute(as0602[1], toul);

                        if (getFieldComma(SolsavanStrings[i], 11) != "")
                        {
                            xrvplp.SetAttribute(as0602[2], getFieldComma(SolsavanStrings[i], 11));
                        }
                        
                        if (getFieldComma(SolsavanStrings[i], 12) != "")
                        {
                            xrvplp.SetAttribute(as0602[3], getFieldComma(SolsavanStrings[i], 12));
                        }
                        
                        if (getFieldComma(SolsavanStrings[i], 13) != "")
                        {
                        xrvplp.SetAttribute(as0602[4], getFieldComma(SolsavanStrings[i], 13));
                        }
                        if (getFieldComma(SolsavanStrings[i], 15) != "")
                        {
                        xrvplp.SetAttribute(as0602[5], getFieldComma(SolsavanStrings[i], 15));
                        }
                        
                        
                        if (getFieldComma(SolsavanStrings[i], 16) != "")
                        {
                            xrvplp.SetAttribute(as0602[6], getFieldComma(SolsavanStrings[i], 16));
                        }

                        {
                            string mf;
                            for (int j = seekFormLine("F801SV"); j < SolsavanStrings.Length; j++)
                            {
                                mf = get_s(j);
                                if (isEndForm(mf))
                                {
                                    break;
                                }

                                // Here any row with a non-empty field 0 can be the starting row,
                                // not only SU, as long as fields 1 and 2 match the owner and
                                // participant.
                                if (getFieldComma(mf, 0) != "" && norgAlt == getFieldComma(mf, 1) &&
                                    toul == getFieldComma(mf, 2))
                                {
                                    xrvplp.SetAttribute("РашифИнПриз", getFieldComma(mf, 3));
                                    bool uf2 = true;
                                    for (int k = j + 1; uf2 == true; k++)
                                    {
                                        if (getFieldComma(SolsavanStrings[k], 0) == "SP")
                                        {
                                            xrvplp.SetAttribute("РашифИнПриз", nvl(xrvplp, "РашифИнПриз") + " " + getFieldComma(SolsavanStrings[k], 3));
                                        }
                                        else
                                        {
                                            uf2 = false;
                                        }
                                    }
                                }//end if
                            }//end for
                        }
                        // Keys count up from 1 in the order the rows appear. With two fund
                        // holdings under different participants, the first gets 1 and the second
                        // 2.
                        xrvplp.SetAttribute("УнКлючПИФ", uncl.ToString());
                        uncl++;


                    }//end if 300
                }
            }

            RemoveIfEmptyXmlElement(dat, "ВлияниеБезПИФ");
            RemoveIfEmptyXmlElement(dat, "ВлияниеСПИФ");
            RemoveIfEmptyXmlElement(dat, "Участники");
        }//end метода

        /// <summary>
        /// Формирует раздел Справочно
        /// </summary>
        /// <param name="dat">данные801</param>
        private void Spravochno(XmlElement dat)
        {           
            // Rebuilds Справочно from F801B rows in the layout used before 2 January 2019, with
            // the marker in field 8. A row with non-empty field 0 opens a Участник_БГ and takes
            // field 1 as the emitter. Б rows, with the type code in field 3, create a
            // ОблКонтрУчастник_ for that emitter and type; Э rows switch the emitter; Г rows carry
            // the values in fields 4 to 7.
            XmlElement xsprav = xml.CreateElement("Справочно");
            XmlElement xbr = null;
            XmlElement xg1 = null;

            dat.AppendChild((XmlNode)xsprav);

            string f2f = "";
            string norg = "";
            string f2f_1 = "";
            // p2p is true after a Б or Э row until the next Г row, and that Г row fills the
            // element prepared by the Б or Э row. A Г row with p2p false, meaning another Г for
            // the same emitter and type, gets a fresh element that reuses norg and f2f_1.
            bool p2p = false;
            for (int i = seekFormLine("F801B"); getField(SolsavanStrings[i], 0) != "END_FORM"; i++)
            {
                if (getFieldComma(SolsavanStrings[i], 0) != "")
                {

                    f2f = getFieldComma(SolsavanStrings[i], 0);
                    norg = getFieldComma(SolsavanStrings[i], 1);
                    // xbr stays the target of every following Б, Э and Г row until the next row
                    // with a non-empty field 0.
                    xbr = xml.CreateElement("Участник_БГ");
                    xsprav.AppendChild((XmlNode)xbr);
                    xbr.SetAttribute("НомерОрг", f2f);
                }
                else if (getFieldComma(SolsavanStrings[i], 3) != "" && getFieldComma(SolsavanStrings[i], 8) == "Б")
                {
                    // f2f_1 keeps the type code for later Г rows that need a fresh element.
                    f2f_1 = getFieldComma(SolsavanStrings[i], 3);
                    xg1 = xml.CreateElement("ОблКонтрУчастник_");
                    xbr.AppendChild((XmlNode)xg1);
                    xg1.SetAttribute("НомУчастЭмит", norg);
                    xg1.SetAttribute("КодТипаЦБ", f2f_1);
                    p2p = true;
                }
                else if (getFieldComma(SolsavanStrings[i], 0) == "" && getFieldComma(SolsavanStrings[i], 8) == "Э")
                {
                    // An Э row changes the current emitter and prepares an element that is not
                    // attached yet. Both export variants write a Б row after every Э row, and that
                    // Б row replaces xg1 with a new attached element.
                    norg = getFieldComma(SolsavanStrings[i], 1);
                    xg1 = xml.CreateElement("ОблКонтрУчастник_");
                    p2p = true;
                }
                else if (getFieldComma(SolsavanStrings[i], 8) == "Г")
                {
                    if (p2p == true)
                    {
                        // Appending an element that is already a child of xbr moves it to the end
                        // rather than adding a copy. xg1 therefore stays one element, and its
                        // attributes are set here.
                        xbr.AppendChild((XmlNode)xg1);
                        xbr.AppendChild((XmlNode)xg1);
                        xg1.SetAttribute("НомУчастЭмит", norg);
                        xg1.SetAttribute("КодТипаЦБ", f2f_1);
                        if (getFieldComma(SolsavanStrings[i], 4) != "")
                        {
                            xg1.SetAttribute("ЦБПоЦенеПриобр", getFieldComma(SolsavanStrings[i], 4));
                        }
                        if (getFieldComma(SolsavanStrings[i], 5) != "")
                        {
                            xg1.SetAttribute("ЦБПоТекСтоим", getFieldComma(SolsavanStrings[i], 5));
                        }
                        if (getFieldComma(SolsavanStrings[i], 6) != "")
                        {
                            xg1.SetAttribute("КатегорияКач", getFieldComma(SolsavanStrings[i], 6));
                        }
                        if (getFieldComma(SolsavanStrings[i], 7) != "")
                        {
                            xg1.SetAttribute("ФактРезервНаВозмПотери", getFieldComma(SolsavanStrings[i], 7));
                        }

                        p2p = false;
                    }
                    else
                    {
                        // A Г row that follows another Г row, with no Б or Э row in between, gets
                        // its own element with the same emitter and type code.
                        xg1 = xml.CreateElement("ОблКонтрУчастник_");
                        xbr.AppendChild((XmlNode)xg1);
                        xbr.AppendChild((XmlNode)xg1);
                        xg1.SetAttribute("НомУчастЭмит", norg);
                        xg1.SetAttribute("КодТипаЦБ", f2f_1);
                        if (getFieldComma(SolsavanStrings[i], 4) != "")
                        {
                            xg1.SetAttribute("ЦБПоЦенеПриобр", getFieldComma(SolsavanStrings[i], 4));
                        }
                        if (getFieldComma(SolsavanStrings[i], 5) != "")
                        {
                            xg1.SetAttribute("ЦБПоТекСтоим", getFieldComma(SolsavanStrings[i], 5));
                        }
                        if (getFieldComma(SolsavanStrings[i], 6) != "")
                        {
                            xg1.SetAttribute("КатегорияКач", getFieldComma(SolsavanStrings[i], 6));
                        }
                        if (getFieldComma(SolsavanStrings[i], 7) != "")
                        {
                            xg1.SetAttribute("ФактРезервНаВозмПотери", getFieldComma(SolsavanStrings[i], 7));
                        }

                        p2p = false;
                    }
                }
            }//end for

            RemoveIfEmptyXmlElement(dat, "Справочно");
        }//end method



        /// <summary>
        /// Формирует раздел Справочно (начиная с 05.02.2019)
        /// </summary>
        /// <param name="dat">данные801</param>
        private void Spravochno_v3045(XmlElement dat)
        {
            // Uses the same state machine as Spravochno for the layout from 2 January 2019. The
            // marker moves to field 9, and a Г row has five values in fields 4 to 8: ЦБОпоССчПУ,
            // ЦБОпоАС, ЦБОпоССчПСД, КатегорияКач and ФактРезервНаВозмПотери. make_F801B_v3045
            // writes Г rows as four blanks, these five values, then "Г".
            XmlElement xsprav = xml.CreateElement("Справочно");
            XmlElement xbr = null;
            XmlElement xg1 = null;
            /* 
            Paths for easy ref
            /Э:Документ/Э:ЭлементРеестра/Э:Данные801/Э:Справочно/Э:Участник_БГ/Э:ОблКонтрУчастник_
            /Э:Документ/Э:ЭлементРеестра/Э:Данные801/Э:ВлияниеБезПИФ
            /Э:Документ/Э:ЭлементРеестра/Э:Данные801/Э:ВлияниеСПИФ
            /Э:Документ/Э:ЭлементРеестра/Э:Данные801/Э:Участники/Э:УчастникБанГр
            /Э:Документ/Э:ЭлементРеестра/Э:Данные801/СправочноР.II
            /Э:Документ/Э:ЭлементРеестра/Э:Данные801/СправочноР.II/Участник_БГ
            /Э:Документ/Э:ЭлементРеестра/Э:Данные801/СправочноР.III
            /Э:Документ/Э:ЭлементРеестра/Э:Данные801/СправочноР.III/ПИФ
            /Э:Документ/Э:ЭлементРеестра/Э:Данные801/СправочноР.III/ПИФ/ПИФНаим
            /Э:Документ/Э:ЭлементРеестра/Э:Данные801/СправочноР.III.2
            /Э:Документ/Э:ЭлементРеестра/Э:Данные801/СправочноР.III.2/ПорНомерПИФ
            /Э:Документ/Э:ЭлементРеестра/Э:Данные801/СправочноР.III.2/ПорНомерПИФ/УчастникБГ
            */


            dat.AppendChild((XmlNode)xsprav);

            string f2f = "";
            string norg = "";
            string f2f_1 = "";
            bool p2p = false;
            
            // Like every getField-bounded loop here, this one runs until a row whose first field
            // is END_FORM and has no array-length bound.
            for (int i = seekFormLine("F801B"); getField(SolsavanStrings[i], 0) != "END_FORM"; i++)
            {
                if (getFieldComma(SolsavanStrings[i], 0) != "")
                {

                    f2f = getFieldComma(SolsavanStrings[i], 0);
                    norg = getFieldComma(SolsavanStrings[i], 1);
                    xbr = xml.CreateElement("Участник_БГ");
                    xsprav.AppendChild((XmlNode)xbr);
                    xbr.SetAttribute("НомерОрг", f2f);
                }
                else if (getFieldComma(SolsavanStrings[i], 3) != "" && getFieldComma(SolsavanStrings[i], 9) == "Б")
                {
                    f2f_1 = getFieldComma(SolsavanStrings[i], 3);
                    xg1 = xml.CreateElement("ОблКонтрУчастник_");
                    xbr.AppendChild((XmlNode)xg1);
                    xg1.SetAttribute("НомУчастЭмит", norg);
                    xg1.SetAttribute("КодТипаЦБ", f2f_1);
                    p2p = true;
                }
                else if (getFieldComma(SolsavanStrings[i], 0) == "" && getFieldComma(SolsavanStrings[i], 9) == "Э")
                {
                    norg = getFieldComma(SolsavanStrings[i], 1);
                    xg1 = xml.CreateElement("ОблКонтрУчастник_");
                    p2p = true;
                }
                else if (getFieldComma(SolsavanStrings[i], 9) == "Г")
                {
                    // The p2p handling is the same as in Spravochno; only the column indices of
                    // the values differ.
                    if (p2p == true)
                    {
                        xbr.AppendChild((XmlNode)xg1);
                        xbr.AppendChild((XmlNode)xg1);
                        xg1.SetAttribute("НомУчастЭмит", norg);
                        xg1.SetAttribute("КодТипаЦБ", f2f_1);
                        if (getFieldComma(SolsavanStrings[i], 4) != "")
                        {
                            xg1.SetAttribute("ЦБОпоССчПУ", getFieldComma(SolsavanStrings[i], 4));
                        }
                        if (getFieldComma(SolsavanStrings[i], 5) != "")
                        {
                            xg1.SetAttribute("ЦБОпоАС", getFieldComma(SolsavanStrings[i], 5));
                        }
                        if (getFieldComma(SolsavanStrings[i], 6) != "")
                        {
                            xg1.SetAttribute("ЦБОпоССчПСД", getFieldComma(SolsavanStrings[i], 6));
                        }
                        if (getFieldComma(SolsavanStrings[i], 7) != "")
                        {
                            xg1.SetAttribute("КатегорияКач", getFieldComma(SolsavanStrings[i], 7));
                        }
                        if (getFieldComma(SolsavanStrings[i], 8) != "")
                        {
                            xg1.SetAttribute("ФактРезервНаВозмПотери", getFieldComma(SolsavanStrings[i], 8));
                        }

                        p2p = false;
                    }
                    else
                    {
                        xg1 = xml.CreateElement("ОблКонтрУчастник_");
                        xbr.AppendChild((XmlNode)xg1);
                        xbr.AppendChild((XmlNode)xg1);
                        xg1.SetAttribute("НомУчастЭмит", norg);
                        xg1.SetAttribute("КодТипаЦБ", f2f_1);
                     
                        if (getFieldComma(SolsavanStrings[i], 4) != "")
                        {
                            xg1.SetAttribute("ЦБОпоССчПУ", getFieldComma(SolsavanStrings[i], 4));
                        }
                        if (getFieldComma(SolsavanStrings[i], 5) != "")
                        {
                            xg1.SetAttribute("ЦБОпоАС", getFieldComma(SolsavanStrings[i], 5));
                        }
                        if (getFieldComma(SolsavanStrings[i], 6) != "")
                        {
                            xg1.SetAttribute("ЦБОпоССчПСД", getFieldComma(SolsavanStrings[i], 6));
                        }
                        if (getFieldComma(SolsavanStrings[i], 7) != "")
                        {
                            xg1.SetAttribute("КатегорияКач", getFieldComma(SolsavanStrings[i], 7));
                        }
                        if (getFieldComma(SolsavanStrings[i], 8) != "")
                        {
                            xg1.SetAttribute("ФактРезервНаВозмПотери", getFieldComma(SolsavanStrings[i], 8));
                        }

                        p2p = false;
                    }
                }
            }//end for

            RemoveIfEmptyXmlElement(dat, "Справочно");
        }


        /**************************************/
        public override void makeSolsavanForm()
        {
            // Export entry point. xml must already hold a document whose root has a Данные801
            // child, because makeSolsavan801 indexes into it straight away.
            makeSolsavan801();
        }

        /// <summary>
        /// Splits text into 250-character chunks for the F801SV rows, and a text shorter than 250
        /// comes back as one element. For 600 characters the count is 2 plus 1 for the 100 left
        /// over, giving chunks of 250, 250 and 100. The last Substring(500, 250) runs past the end,
        /// and the catch takes Substring(500) instead.
        /// </summary>
        public string[] tokstr(string s)
        {
            if (s.Length < 250) { return new string[] { s }; }

            int slen;
            int sz = 250;
            int ss = s.Length;
            if (ss >= 250)
            {
                // Integer division plus one for any remainder rounds the chunk count up, so a text
                // of exactly 250 characters gives one chunk.
                slen = ss / sz;
                if ((ss % sz) > 0) slen++;
                string[] su = new string[slen];
                for (int i = 0; i <= slen - 1; i++)
                {
                    try
                    {
                        su[i] = s.Substring(i * 250, 250);
                    }
                    catch (ArgumentOutOfRangeException)
                    {
                        //индекс и длина не указывают на позицию в пределах указанной строки.
                        su[i] = s.Substring(i * 250);
                    }
                }
                return su;
            }
            return null;
        }


        /// <summary>
        /// Конвертация 801ф из XML в формы
        /// </summary>
        private void makeSolsavan801()
        {
            xml.GetElementsByTagName("Ф0409801");
            // Export walks Данные801 and adds forms to rep in a fixed order: F801O, F801B,
            // F801_R2, F801_R3, F801PS, F801PR, F801SV, PERIOD_EF. Each row's column order mirrors
            // what makeDataF801 and its helpers read, so a change on one side needs the same
            // change on the other.
            fm = new SolsavanForm("F801O");
            XmlNode dat = xml.DocumentElement["Данные801"];
            XmlNode uch = dat["Участники"];

            if (uch != null)
            {
                // Участники выгружаются по возрастанию номера
                SortedList<int, string> orgNumbers = new SortedList<int, string>();
                // Participants are written in numeric order of НомерОрг; for example "10", "2",
                // "1" come out as 1, 2, 10. int.TryParse sets key to 0 when the text is not a
                // number, overwriting the -1, so such entries sort first. SortedList.Add throws
                // ArgumentException when two participants share a key, as "7" and "07" would.
                foreach (XmlElement org in uch.ChildNodes)
                {
                    string num = nvl(org, "НомерОрг");
                    int key = -1;
                    int.TryParse(num, out key);
                    orgNumbers.Add(key, num);
                }

                // For each sorted number the children are scanned again to find the matching
                // participant. Its header row is followed at once by its ВлияниеБезПИФ rows and
                // then its ВлияниеСПИФ rows, which is the grouping Make801o relies on.
                foreach (string orgNumber in orgNumbers.Values)
                {
                    string norg = "";
                    string toul = "";
                    string nomul = "";
                    for (int n = 0; n < uch.ChildNodes.Count; n++)
                    {
                        XmlNode org = uch.ChildNodes.Item(n);
                        l = new SolsavanLine();
                        // НомерОрг, ТипЮЛ and ПолноеНаим are read directly with .Value, which
                        // throws NullReferenceException when an attribute is missing. The other
                        // attributes go through nvl.
                        norg = org.Attributes["НомерОрг"].Value;
                        if (norg != orgNumber)
                        {
                            continue;
                        }

                        toul  = org.Attributes["ТипЮЛ"].Value;
                        nomul = nvl(org.Attributes["НомерЮЛ"]);
                        l.Add(norg);
                        l.Add(toul);
                        l.Add(org.Attributes["ПолноеНаим"].Value);
                        l.Add(nvl(org.Attributes["ПрежнееНаим"]));
                        l.Add(nvl(org.Attributes["Место"]));
                        l.Add(nvl(org.Attributes["КодСтраны"]));
                        l.Add(nvl(org.Attributes["ФактМесто"]));
                        l.Add(nvl(org.Attributes["ФактКодСтраны"]));
                        // Fields 8 and 9 depend on ТипЮЛ. Type 3 splits НомерЮЛ into its first 8
                        // characters and the next 3, for example "12345678001" into "12345678" and
                        // "001". Type 4 writes the number and ПризнакКодаНерезидента, and every
                        // other type writes the number and a blank.
                        switch (toul)
                        {
                            case "3":
                                l.Add(nomul.Substring(0, 8));
                                l.Add(nomul.Substring(8, 3));
                                break;
                            case "4":
                                l.Add(nomul);
                                l.Add(nvl(org, "ПризнакКодаНерезидента"));
                                break;
                            default:
                                l.Add(nomul);
                                l.Add("");
                                break;
                        }
                        // Four blanks fill fields 10 to 13. This puts ДоляУчастия in field 14 and
                        // Статус, ВидДеят, ПризнакВключ and ПояснениеГр13 in fields 17 to 20,
                        // where Make801o reads them.
                        for (int i = 0; i < 4; i++)
                        {
                            l.Add("");
                        }
                        l.Add(nvl(org.Attributes["ДоляУчастия"]));
                        l.Add("");
                        l.Add("");
                        l.Add(nvl(org.Attributes["Статус"]));
                        l.Add(nvl(org.Attributes["ВидДеят"]));
                        l.Add(nvl(org.Attributes["ПризнакВключ"]));
                        l.Add(nvl(org.Attributes["ПояснениеГр13"]));
                        // Field 21 gets "100". Make801o recognises a header by its non-empty field
                        // 0 and does not test this marker.
                        l.Add("100");
                        l.Add("1");
                        l.Add("1");
                        l.Add("");
                        fm.addLine(l);

                        // Влияние без ПИФ
                        XmlNode bezPif = dat["ВлияниеБезПИФ"];
                        if (bezPif != null)
                        {
                            foreach (XmlNode vl in bezPif)
                            {
                                if (vl.Attributes["НомерОрг"].Value != norg)
                                {
                                    continue;
                                }
                                // Each holding row starts with a blank, then U in field 1 and
                                // eight blanks. This puts НомУчаст at field 10, УдВес at 13,
                                // СтоимостьЦБ at 15, Признак at 16 and marker 200 at 21, matching
                                // the 200 branch of Make801o.
                                l = new SolsavanLine();
                                l.Add("");
                                l.Add("U");
                                for (int i = 0; i < 8; i++)
                                {
                                    l.Add("");
                                }
                                l.Add(vl.Attributes["НомУчаст"].Value);
                                l.Add("");
                                l.Add("");
                                l.Add(nvl(vl.Attributes["УдВес"]));
                                l.Add("");
                                l.Add(nvl(vl.Attributes["СтоимостьЦБ"]));
                                l.Add(nvl(vl.Attributes["Признак"]));
                                for (int i = 0; i < 4; i++)
                                {
                                    l.Add("");
                                }
                                l.Add("200");
                                l.Add("2");
                                l.Add("1");
                                l.Add("");
                                fm.addLine(l);
                            }
                        }

                        // Влияние с ПИФ
                        XmlNode sPif = dat["ВлияниеСПИФ"];
                        if (sPif != null)
                        {
                            foreach (XmlNode vl in sPif)
                            {
                                if (vl.Attributes["НомерОрг"].Value != norg)
                                {
                                    continue;
                                }
                                // The fund holding row differs only in Вложения_ПИФ and
                                // ПорНомерПИФ at fields 11 and 12 and in marker 300. УнКлючПИФ is
                                // not written, because Make801o numbers these rows again by
                                // position.
                                l = new SolsavanLine();
                                l.Add("");
                                l.Add("U");
                                for (int i = 0; i < 8; i++)
                                {
                                    l.Add("");
                                }
                                l.Add(vl.Attributes["НомУчаст"].Value);
                                l.Add(nvl(vl.Attributes["Вложения_ПИФ"]));
                                l.Add(nvl(vl.Attributes["ПорНомерПИФ"]));
                                l.Add(nvl(vl.Attributes["УдВес"]));
                                l.Add("");
                                l.Add(nvl(vl.Attributes["СтоимостьЦБ"]));
                                l.Add(nvl(vl.Attributes["Признак"]));
                                for (int i = 0; i < 4; i++)
                                {
                                    l.Add("");
                                }
                                l.Add("300");
                                l.Add("3");
                                l.Add("1");
                                l.Add("");
                                fm.addLine(l);
                            }
                        }
                    }
                }
            }
            // The F801B builders assign fm themselves, so the participant form has to be added to
            // rep before they are called.
            rep.AddForm(fm);

            // This is the same date test as in makeDataF801, so the F801B layout written here is
            // the one that will be read back.
            if (PrgPubl.CurrentRepDate >= new DateTime(2019, 1, 2))
            {
                make_F801B_v3045(dat, uch);
            }
            else
            {
                make_F801B(dat, uch);
            }

            // Справочно раздел II
            fm = new SolsavanForm("F801_R2");
            // Each R.II row rebuilds fields 1 to 3 from the participant in Участники whose
            // НомерОрг equals the row's НомУчаст. pname, ptype, pnum and pnonres are declared
            // outside the loop and keep their last values when no participant matches.
            XmlNode r2 = dat["СправочноР.II"];
            string pname  = "";
            string ptype  = "";
            string pnum   = "";
            string pnonres = "";
            if (r2 != null)
            {
                foreach (XmlNode part in r2)
                {
                    l = new SolsavanLine();
                    string num = part.Attributes["НомУчаст"].Value;
                    l.Add(num);
                    foreach (XmlNode org in uch)
                    {
                        if (org.Attributes["НомерОрг"].Value == num)
                        {
                            pname   = nvl(org, "ПолноеНаим");
                            ptype   = nvl(org, "ТипЮЛ");
                            pnum    = nvl(org, "НомерЮЛ");
                            pnonres = nvl(org, "ПризнакКодаНерезидента");
                            break;
                        }
                    }
                    l.Add(pname);
                    switch (ptype)
                    {
                        case "3":
                            l.Add(pnum.Substring(0, 8));
                            l.Add(pnum.Substring(8, 3));
                            break;
                        case "4":
                            l.Add(pnum);
                            l.Add(pnonres);
                            break;
                        default:
                            l.Add(pnum);
                            l.Add("");
                            break;
                    }
                    // Fields 4 to 6 are the values makeDataF801 reads back into УдВес, СтоимостьЦБ
                    // and Пояснения.
                    l.Add(nvl(part.Attributes["УдВес"]));
                    l.Add(nvl(part.Attributes["СтоимостьЦБ"]));
                    l.Add(nvl(part.Attributes["Пояснения"]));
                    l.Add("1");
                    l.Add("1");
                    l.Add("");
                    fm.addLine(l);
                }
            }
            rep.AddForm(fm);

            // Справочно раздел III
            fm = new SolsavanForm("F801_R3");
            // R.III uses both containers. Each ПИФ becomes a fund row, followed by one row per
            // former name and then one row per member found under the ПорНомерПИФ in
            // СправочноР.III.2 with the same number.
            XmlNode r3 = dat["СправочноР.III"];
            string pifNum = "";
            XmlNode r32 = dat["СправочноР.III.2"];
            if (r3 != null)
            {
                foreach (XmlNode pif in r3)
                {
                    l = new SolsavanLine();
                    pifNum = pif.Attributes["ПорНомПИФ"].Value;
                    // Fund row layout: number, name, two blanks, РегНомПИФ at 4, ТипПИФ at 5, six
                    // blanks, Пояснения at 12 and marker 100 at 13.
                    l.Add(pifNum);
                    l.Add(pif.Attributes["ПолноеНаимПИФ"].Value);
                    l.Add("");
                    l.Add("");
                    l.Add(nvl(pif.Attributes["РегНомПИФ"]));
                    l.Add(nvl(pif.Attributes["ТипПИФ"]));
                    string member;
                    for (int i = 0; i < 6; i++)
                    {
                        l.Add("");
                    }
                    l.Add(nvl(pif.Attributes["Пояснения"]));
                    l.Add("100");
                    l.Add("1");
                    l.Add("1");
                    l.Add("");
                    fm.addLine(l);

                    // Прежние наименования ПИФ
                    foreach (XmlNode pifName in pif)
                    {
                        // Every child element of the ПИФ is treated as a former name and becomes a
                        // 110 row. The row holds a blank, the old name, and the start and end
                        // dates converted with yyyy_mm_dd_to_dd_mm_yyyy when present, then nine
                        // blanks and marker 110 at field 13.
                        l = new SolsavanLine();
                        l.Add("");
                        l.Add(nvl(pifName.Attributes["ПрежнПолнНаимПИФ"]));
                        if (nvl(pifName.Attributes["ДатаНачНаименПИФ"]) != "")
                        {
                            l.Add(KcConverter.yyyy_mm_dd_to_dd_mm_yyyy(nvl(pifName.Attributes["ДатаНачНаименПИФ"])));
                        }
                        else
                        {
                            l.Add("");
                        }
                        if (nvl(pifName.Attributes["ДатаОкончНаимПИФ"]) != "")
                        {
                            l.Add(KcConverter.yyyy_mm_dd_to_dd_mm_yyyy(nvl(pifName.Attributes["ДатаОкончНаимПИФ"])));
                        }
                        else
                        {
                            l.Add("");
                        }
                        for (int i = 0; i < 9; i++)
                        {
                            l.Add("");
                        }
                        l.Add("110");
                        l.Add("1");
                        l.Add("0");
                        l.Add("1");
                        fm.addLine(l);
                    }

                    // Участники по порядковому номеру ПИФ
                    member = "";
                    if (r32 != null)
                    {
                        foreach (XmlNode pifRef in r32)
                        {
                            // Only ПорНомерПИФ entries whose number equals the current fund's are
                            // used, so members follow their own fund. A member row has six blanks,
                            // НомерОрг at 6, name at 7, registration parts at 8 and 9, УдВесАк at
                            // 10, СтоимостьПИФ at 11 and marker 200 at 13.
                            if (pifRef.Attributes["ПорНомПИФ"].Value != pifNum)
                            {
                                continue;
                            }
                            foreach (XmlNode ubg in pifRef)
                            {
                                l = new SolsavanLine();
                                for (int i = 0; i < 6; i++)
                                {
                                    l.Add("");
                                }
                                member = nvl(ubg, "НомерОрг");
                                l.Add(member);
                                // When Участники is missing or has no matching НомерОрг, the
                                // lookup leaves pname, ptype, pnum and pnonres as they were.
                                if (uch != null)
                                {
                                    foreach (XmlNode org in uch)
                                    {
                                        if (org.Attributes["НомерОрг"].Value == member)
                                        {
                                            pname   = nvl(org, "ПолноеНаим");
                                            ptype   = nvl(org, "ТипЮЛ");
                                            pnum    = nvl(org, "НомерЮЛ");
                                            pnonres = nvl(org, "ПризнакКодаНерезидента");
                                            break;
                                        }
                                    }
                                }
                                l.Add(pname);
                                switch (ptype)
                                {
                                    case "3":
                                        l.Add(pnum.Substring(0, 8));
                                        l.Add(pnum.Substring(8, 3));
                                        break;
                                    case "4":
                                        l.Add(pnum);
                                        l.Add(pnonres);
                                        break;
                                    default:
                                        l.Add(pnum);
                                        l.Add("");
                                        break;
                                }
                                l.Add(nvl(ubg.Attributes["УдВесАк"]));
                                l.Add(nvl(ubg.Attributes["СтоимостьПИФ"]));
                                l.Add("");
                                l.Add("200");
                                l.Add("2");
                                l.Add("1");
                                l.Add("");
                                fm.addLine(l);
                            }
                        }
                    }
                }
            }
            rep.AddForm(fm);

            // Признак составления
            fm = new SolsavanForm("F801PS");
            XmlNode info = dat["ОбщаяИнформация"];
            XmlNode sost = xml.DocumentElement["Составитель"];
            // These defaults apply only when Данные801 has no ОбщаяИнформация or Факты. Once Факты
            // exists, each value comes from it even when empty.
            string pr_sostav = "1";
            string kolorg    = "1";
            string prich     = "2";
            // Without a Составитель element, the signing date falls back to the report date.
            string oforgdate = KcConverter.CnvDisDateToStrDate(nvl(dat, "ОтчетнаяДата"));
            if (info != null)
            {
                XmlNode facts = info["Факты"];
                if (facts != null)
                {
                    pr_sostav = nvl(facts, "ПризнакСост");
                    kolorg    = nvl(facts, "КолОрг");
                    prich     = nvl(facts, "Причина");
                }
            }
            if (sost != null)
            {
                oforgdate = KcConverter.CnvDisDateToStrDate(nvl(sost, "ДатаПодписания"));
            }
            // F801PS holds a single row with the value in field 0, which makeDataF801 reads as the
            // last row of the section.
            l = new SolsavanLine();
            l.Add(pr_sostav);
            fm.addLine(l);
            rep.AddForm(fm);

            // Реквизиты
            fm = new SolsavanForm("F801PR");
            // Four rows, each carrying one value in the column makeDataF801 reads for that row
            // number: the report date in field 2 of row 1, КолОрг in field 0 of row 2, Причина in
            // field 1 of row 3, and the signing date in field 2 of row 4.
            l = new SolsavanLine();
            l.Add("");
            l.Add("");
            l.Add(KcConverter.CnvDisDateToStrDate(nvl(dat, "ОтчетнаяДата")));
            fm.addLine(l);
            l = new SolsavanLine();
            l.Add(kolorg);
            l.Add("");
            l.Add("");
            fm.addLine(l);
            l = new SolsavanLine();
            l.Add("");
            l.Add(prich);
            l.Add("");
            fm.addLine(l);
            l = new SolsavanLine();
            l.Add("");
            l.Add("");
            l.Add(oforgdate);
            fm.addLine(l);
            rep.AddForm(fm);

            // Расшифровки
            fm = new SolsavanForm("F801SV");
            // GetElementsByTagName collects holding elements from the whole document in document
            // order. All without-fund entries are written first, then all fund entries.
            XmlNodeList bezPifList = xml.GetElementsByTagName("ВлияниеБезПИФДанные");
            XmlNodeList sPifList   = xml.GetElementsByTagName("ВлияниеСПИФДанные");
            string[] parts;
            if (bezPifList != null)
            {
                foreach (XmlNode vl in bezPifList)
                {
                    // Each non-empty РашифИнПриз becomes an SU row with owner and participant in
                    // fields 1 and 2 and the first 250-character chunk in field 3, followed by one
                    // SP row for each further chunk. Make801o finds the SU row by fields 1 and 2
                    // and joins the SP rows directly after it.
                    string text = nvl(vl, "РашифИнПриз");
                    if (text != "")
                    {
                        parts = tokstr(text);
                        SolsavanLine su = new SolsavanLine();
                        su.Add("SU");
                        su.Add(nvl(vl, "НомерОрг"));
                        su.Add(nvl(vl, "НомУчаст"));
                        su.Add(parts[0]);
                        su.Add("1");
                        su.Add("1");
                        su.Add("");
                        fm.addLine(su);
                        if (parts.Length > 1)
                        {
                            for (int i = 1; i < parts.Length; i++)
                            {
                                SolsavanLine sp = new SolsavanLine();
                                sp.Add("SP");
                                sp.Add("");
                                sp.Add("");
                                sp.Add(parts[i]);
                                sp.Add("1");
                                sp.Add("0");
                                sp.Add("1");
                                fm.addLine(sp);
                            }
                        }
                    }
                }
            }
            if (sPifList != null)
            {
                foreach (XmlNode vl in sPifList)
                {
                    if (nvl(vl, "РашифИнПриз") != "")
                    {
                        // The text, НомерОрг and НомУчаст are read with .Value here, so these
                        // attributes must exist on every fund holding that has a non-empty
                        // РашифИнПриз.
                        parts = tokstr(vl.Attributes["РашифИнПриз"].Value);
                        l = new SolsavanLine();
                        l.Add("SU");
                        l.Add(vl.Attributes["НомерОрг"].Value);
                        l.Add(vl.Attributes["НомУчаст"].Value);
                        l.Add(parts[0]);
                        l.Add("1");
                        l.Add("1");
                        l.Add("");
                        fm.addLine(l);
                        if (parts.Length > 1)
                        {
                            for (int i = 1; i < parts.Length; i++)
                            {
                                l = new SolsavanLine();
                                l.Add("SP");
                                l.Add("");
                                l.Add("");
                                l.Add(parts[i]);
                                l.Add("1");
                                l.Add("0");
                                l.Add("1");
                                fm.addLine(l);
                            }
                        }
                    }
                }
            }
            rep.AddForm(fm);

            // PERIOD_EF is written last. It reads ВидОтчета and Периодичность from the root with
            // .Value, so both attributes must exist.
            make_PERIOD();
        }


        /// <summary>
        /// Конвертация 801ф в текст (начиная с 05.02.2019)
        /// </summary>
        private void make_F801B_v3045(XmlNode dat, XmlNode uch)
        {
            // Writes Справочно in the layout used from 2 January 2019, with the marker in field 9.
            // For each Участник_БГ, the first ОблКонтрУчастник_ yields three rows: a У row with
            // owner, emitter and emitter name; a Б row with the type code at field 3; and a Г row
            // with five values at fields 4 to 8.
            fm = new SolsavanForm("F801B");
            XmlNode f801b   = dat["Справочно"];
            string prorg    = "";

            if (f801b != null)
            {
                // scb counts elements within the current Участник_БГ and restarts at 1 for each
                // one. Only the first element gets the У row carrying the owner number.
                int scb;
                foreach (XmlNode orgs in f801b)
                {
                    prorg = orgs.Attributes["НомерОрг"].Value;
                    scb   = 1;

                    string pul = "";
                    // asx and tcb remember the previous element's emitter and type code, so a run
                    // of elements with the same pair produces only Г rows.
                    string asx = "";
                    string tcb = "";
                        
                    foreach (XmlNode org in orgs)
                    {
                        l = new SolsavanLine();
                        if (scb == 1)
                        {
                            asx = org.Attributes["НомУчастЭмит"].Value;
                            tcb = nvl(org, "КодТипаЦБ");
                            l.Add(prorg);
                            l.Add(nvl(org, "НомУчастЭмит"));
                            //спр.2.1 код участника
                            foreach (XmlNode ul in uch)
                            {
                                // The emitter name comes from the participant with the same
                                // НомерОрг. If none matches, pul keeps its earlier value for this
                                // Участник_БГ, or stays empty.
                                if (ul.Attributes["НомерОрг"].Value == asx)
                                {
                                    pul = nvl(ul, "ПолноеНаим");
                                    break;
                                }
                            }
                            l.Add(pul);
                            for (int i = 0; i < 6; i++)
                            {
                                l.Add("");
                            }

                            l.Add("У");
                            l.Add("1");
                            l.Add("1");
                            l.Add("");
                            scb++;
                            fm.addLine(l);
                            l = new SolsavanLine();
                            l.Add("");
                            l.Add("");
                            l.Add("");
                            l.Add(org.Attributes["КодТипаЦБ"].Value);
                            for (int i = 0; i < 5; i++)
                            {
                                l.Add("");
                            }

                            l.Add("Б");
                            l.Add("3");
                            l.Add("1");
                            l.Add("");
                            fm.addLine(l);
                            l = new SolsavanLine();
                            for (int i = 0; i < 4; i++)
                            {
                                l.Add("");
                            }
                            l.Add(nvl(org.Attributes["ЦБОпоССчПУ"]));
                            l.Add(nvl(org.Attributes["ЦБОпоАС"]));
                            l.Add(nvl(org.Attributes["ЦБОпоССчПСД"]));
                            l.Add(nvl(org.Attributes["КатегорияКач"]));
                            l.Add(nvl(org.Attributes["ФактРезервНаВозмПотери"]));
                            l.Add("Г");
                            l.Add("3");
                            l.Add("0");
                            l.Add("1");
                            fm.addLine(l);

                        }
                        else
                        {
                            string nuch = org.Attributes["НомУчастЭмит"].Value;

                            // When the emitter or type code changes, a Б row for the new type is
                            // written, and the Э row is added only if the emitter itself changed.
                            // Example: elements (A,T1), (A,T2), (B,T2), (B,T2) give У,Б,Г, then
                            // Б,Г, then Э,Б,Г, then Г alone.
                            if (asx != nuch || tcb != nvl(org, "КодТипаЦБ"))
                            {
                                l.Add("");
                                l.Add(org.Attributes["НомУчастЭмит"].Value);
                                //спр.2.1 код участника
                                foreach (XmlNode ul in uch)
                                {
                                    if (ul.Attributes["НомерОрг"].Value == nuch)
                                    {
                                        pul = ul.Attributes["ПолноеНаим"].Value;
                                        break;
                                    }
                                }
                                l.Add(pul);

                                for (int i = 0; i < 6; i++)
                                {
                                    l.Add("");
                                }
                                l.Add("Э");
                                l.Add("2");
                                l.Add("1");
                                l.Add("");
                                scb++;
                                if (asx != nuch)
                                    fm.addLine(l);
                                // asx and tcb are updated after the comparison, so the next
                                // element is compared against this one.
                                asx = nuch;
                                tcb = nvl(org, "КодТипаЦБ");
                                l = new SolsavanLine();
                                l.Add("");
                                l.Add("");
                                l.Add("");
                                l.Add(org.Attributes["КодТипаЦБ"].Value);
                                for (int i = 0; i < 5; i++)
                                {
                                    l.Add("");
                                }

                                l.Add("Б");
                                l.Add("3");
                                l.Add("1");
                                l.Add("");
                                fm.addLine(l);
                                l = new SolsavanLine();
                                for (int i = 0; i < 4; i++)
                                {
                                    l.Add("");
                                }
                            }

                            // Every element ends with a Г row whose five value columns are the
                            // ones Spravochno_v3045 reads from fields 4 to 8.
                            l = new SolsavanLine();
                            for (int i = 0; i < 4; i++)
                            {
                                l.Add("");
                            }
                            l.Add(nvl(org.Attributes["ЦБОпоССчПУ"]));
                            l.Add(nvl(org.Attributes["ЦБОпоАС"]));
                            l.Add(nvl(org.Attributes["ЦБОпоССчПСД"]));
                            l.Add(nvl(org.Attributes["КатегорияКач"]));
                            l.Add(nvl(org.Attributes["ФактРезервНаВозмПотери"]));
                            l.Add("Г");
                            l.Add("3");
                            l.Add("0");
                            l.Add("1");
                            fm.addLine(l);
                        }
                    }
                }
            }
            rep.AddForm(fm);
        }


        /// <summary>
        /// Конвертация 801ф в текст
        /// </summary>
        private void make_F801B(XmlNode dat, XmlNode uch)
        {
            // Writes the layout used before 2 January 2019: marker in field 8 and four values in
            // fields 4 to 7. Unlike the newer writer, every element after the first yields Э, Б
            // and Г rows, even when emitter and type repeat.
            fm = new SolsavanForm("F801B");
            XmlNode f801b = dat["Справочно"];
            string prorg = "";

            if (f801b != null)
            {
                int scb;
                foreach (XmlNode orgs in f801b)
                {
                    prorg = orgs.Attributes["НомерОрг"].Value;
                    scb = 1;

                    string pul = "";
                    string asx = "";
                        
                    foreach (XmlNode org in orgs)
                    {
                        l = new SolsavanLine();
                        if (scb == 1)
                        {
                            asx = org.Attributes["НомУчастЭмит"].Value;
                            l.Add(prorg);
                            l.Add(nvl(org, "НомУчастЭмит"));
                            //спр.2.1 код участника
                            foreach (XmlNode ul in uch)
                            {
                                if (ul.Attributes["НомерОрг"].Value == asx)
                                {
                                    pul = nvl(ul, "ПолноеНаим");
                                    break;
                                }
                            }
                            l.Add(pul);
                            // Five blanks after the name put the У marker at field 8, the column
                            // Spravochno tests.
                            for (int i = 0; i < 5; i++)
                            {
                                l.Add("");
                            }

                            l.Add("У");
                            l.Add("1");
                            l.Add("1");
                            l.Add("");
                            scb++;
                            fm.addLine(l);
                            l = new SolsavanLine();
                            l.Add("");
                            l.Add("");
                            l.Add("");
                            l.Add(org.Attributes["КодТипаЦБ"].Value);
                            for (int i = 0; i < 4; i++)
                            {
                                l.Add("");
                            }

                            l.Add("Б");
                            l.Add("3");
                            l.Add("1");
                            l.Add("");
                            fm.addLine(l);
                            l = new SolsavanLine();
                            for (int i = 0; i < 4; i++)
                            {
                                l.Add("");
                            }
                            // The four values sit at fields 4 to 7: ЦБПоЦенеПриобр, ЦБПоТекСтоим,
                            // КатегорияКач and ФактРезервНаВозмПотери.
                            l.Add(nvl(org.Attributes["ЦБПоЦенеПриобр"]));
                            l.Add(nvl(org.Attributes["ЦБПоТекСтоим"]));
                            l.Add(nvl(org.Attributes["КатегорияКач"]));
                            l.Add(nvl(org.Attributes["ФактРезервНаВозмПотери"]));
                            l.Add("Г");
                            l.Add("3");
                            l.Add("0");
                            l.Add("1");
                            fm.addLine(l);

                        }
                        else
                        {
                            // The emitter is taken from each element in turn, with no comparison
                            // to the previous element.
                            asx = org.Attributes["НомУчастЭмит"].Value;
                            l.Add("");
                            l.Add(org.Attributes["НомУчастЭмит"].Value);
                            //спр.2.1 код участника
                            foreach (XmlNode ul in uch)
                            {
                                if (ul.Attributes["НомерОрг"].Value == asx)
                                {
                                    pul = ul.Attributes["ПолноеНаим"].Value;
                                    break;
                                }
                            }
                            l.Add(pul);

                            for (int i = 0; i < 5; i++)
                            {
                                l.Add("");
                            }
                            l.Add("Э");
                            l.Add("2");
                            l.Add("1");
                            l.Add("");
                            scb++;
                            fm.addLine(l);
                            l = new SolsavanLine();
                            l.Add("");
                            l.Add("");
                            l.Add("");
                            l.Add(org.Attributes["КодТипаЦБ"].Value);
                            for (int i = 0; i < 4; i++)
                            {
                                l.Add("");
                            }

                            l.Add("Б");
                            l.Add("3");
                            l.Add("1");
                            l.Add("");
                            fm.addLine(l);
                            l = new SolsavanLine();
                            for (int i = 0; i < 4; i++)
                            {
                                l.Add("");
                            }
                            l.Add(nvl(org.Attributes["ЦБПоЦенеПриобр"]));
                            l.Add(nvl(org.Attributes["ЦБПоТекСтоим"]));
                            l.Add(nvl(org.Attributes["КатегорияКач"]));
                            l.Add(nvl(org.Attributes["ФактРезервНаВозмПотери"]));
                            l.Add("Г");
                            l.Add("3");
                            l.Add("0");
                            l.Add("1");
                            fm.addLine(l);
                        }
                    }
                }
            }
            rep.AddForm(fm);
        }



        /// <summary>
        /// Writes the single PERIOD_EF row "1", ВидОтчета, Периодичность, "". makeDataF801 finds a
        /// non-empty field 2 in it and restores both root attributes from fields 1 and 2.
        /// </summary>
        private void make_PERIOD()
        {
            SolsavanForm fp = new SolsavanForm("PERIOD_EF");
            SolsavanLine lp = new SolsavanLine();
            XmlElement ex = xml.DocumentElement;
            lp.Add("1");
            lp.Add(ex.Attributes["ВидОтчета"].Value);
            lp.Add(ex.Attributes["Периодичность"].Value);
            lp.Add("");
            fp.addLine(lp);
            rep.AddForm(fp);
        }


    }
}
