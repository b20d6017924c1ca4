/*
 * Converts one input XML document into three output forms, BHLD_SU, BHLD_PIF and BHLD_SP, each
 * built from SolsavanLine rows and handed to the inherited rep object. makeSolsavanForm first
 * resolves the bank number through ToBHLDNum, which scans GOH_CORR.dbf under DataPath. It then
 * walks the XML sections in a fixed order: Раздел1ГОБХ, Раздел1УКБХ and each child of Раздел1УчБХ
 * go into BHLD_SU, the funds of Раздел2ПИФ into BHLD_PIF, and Раздел3 into BHLD_SP. Inside each
 * entity the rows follow one pattern: an "A" row, then "B" rows for the entries of the matching
 * ПрежнНаим… list, each also carrying the next unused child record, then "B" rows for any child
 * records still left. The cursors iDoli, idx_428_1_n and idx_428_2_n move through the child
 * records in document order. The xml document, rep, DataPath, set_sBnkRegN and CnvDisDateToStrDate
 * are inherited.
 */
using System;
using System.Linq;
using System.Xml;

namespace CnvSolsavanXml
{
    /// <summary>
    /// Converter selected by the code "KLP"; it declares no fields of its own and fills the forms
    /// only through members inherited from KcConverter.
    /// </summary>
    class KcCnvKLP : KcConverter
    {
        /// <summary>
        /// Returns "KLP" for any input; sXml is never read, so the result does not depend on the
        /// document.
        /// </summary>
        public override string GetSolsavanCode(string sXml)
        {
            return "KLP";
        }

        /// <summary>
        /// Looks REG_NUM up in GOH_CORR.dbf and builds the number from the first matching record:
        /// "50" followed by the first four characters of its H_NUM field. For example, a record
        /// whose OGRN equals REG_NUM and whose H_NUM is "1234AB" gives "501234". Returns an empty
        /// string when the file cannot be opened or no record matches. H_NUM must be at least four
        /// characters long, otherwise Substring throws.
        /// </summary>
        private string ToBHLDNum(string REG_NUM)
        {
            //преобразуем регистрационный номер в номер БХЛД
            string res = "";

            // A new reader is created on every call, so each lookup rescans the file from its
            // first record.
            dbfwork.DbfWork dummy = new dbfwork.DbfWork();
            if (dummy.openDbf(DataPath + "GOH_CORR.dbf") < 0)                            //открываем файл
            {
                // A negative openDbf result is treated as failure; the message goes to the console
                // and the empty string is returned, the same value as for a number that is not
                // found.
                Console.WriteLine("Error reading file GOH_CORR.dbf");
                return "";
            }
            dummy.processDbfHeader();
            dummy.processFldDescr();

            while (dummy.getNextRecord())                       //цикл по записям 
            {
                // The comparison is an exact, case-sensitive string match, and the break below
                // makes the first matching record win.
                if (dummy.getFieldByName("OGRN") == REG_NUM)    //нашли нужную запись
                {
                    res = "50" + dummy.getFieldByName("H_NUM").Substring(0, 4);
                    break;
                }
            }

            return res;
        }

        public override void makeSolsavanForm()
        {
            // *** Обрабатываем 0415002
            SolsavanForm bhldSu = new SolsavanForm("BHLD_SU");

            // dnClose is the Данные0415002 child of the root; the root must contain it, because
            // its Attributes are read without a null check.
            XmlNode dnClose = xml.DocumentElement["Данные0415002"];

            string REG_NUM = "";
            // When both attributes are present, ОГРН wins because it is read second; when neither
            // is, REG_NUM stays empty and the lookup matches only a record whose OGRN field is
            // empty.
            if (dnClose.Attributes["РегНомУпКО"] != null) REG_NUM = dnClose.Attributes["РегНомУпКО"].Value;
            if (dnClose.Attributes["ОГРН"] != null) REG_NUM = dnClose.Attributes["ОГРН"].Value;
            // ToBHLDNum is called once for each setter with the same argument, so GOH_CORR.dbf is
            // scanned twice and both setters receive the same value.
            set_sBnkRegN(ToBHLDNum(REG_NUM));
            rep.set_bnkRegn(ToBHLDNum(REG_NUM));

            // * ГО
            XmlNode node = xml.GetElementsByTagName("Раздел1ГОБХ")[0];
            // GetElementsByTagName searches the whole document. When no ПрежнНаимБХ element
            // exists, nlNames stays an empty, non-null list and the later loop runs zero times;
            // when it exists, only the children of its first occurrence are used.
            XmlNodeList nlNames = xml.GetElementsByTagName("ПрежнНаимБХ");
            if (nlNames.Count > 0)
                nlNames = xml.GetElementsByTagName("ПрежнНаимБХ")[0].ChildNodes;
            // nlDolis holds the child nodes of ГО. node is null when no Раздел1ГОБХ exists,
            // because the XmlNodeList indexer returns null past the end, and then nlDolis stays
            // null; every later nlDolis block checks for that before indexing.
            XmlNodeList nlDolis = null;
            if (node != null)
                nlDolis = node["ГО"].ChildNodes;
            // iDoli is the single cursor into nlDolis shared by the A row, the nlNames rows and
            // the trailing rows; each consumer takes the record at iDoli and advances it, so
            // records are written in document order.
            int iDoli = 0;

            // The whole ГО block is skipped when Раздел1ГОБХ is missing; unlike the УК section, no
            // placeholder row is written for it.
            if (node != null)
            {
                // node["ГО"] is the first ГО child element; Раздел1ГОБХ must contain one, and
                // ОГРН, ПолнНаим, СокрНаим, both МестоНахожд and both КодСтраны attributes are
                // required.
                string OGRN = node["ГО"].Attributes["ОГРН"].Value;
                SolsavanLine line = new SolsavanLine();

                // Column 1 is "0" for the ГО row; columns 4 and 5 stay blank here and hold dates
                // on the nlNames rows.
                line.Add("0");
                line.Add(node["ГО"].Attributes["ПолнНаим"].Value);
                line.Add(node["ГО"].Attributes["СокрНаим"].Value);
                line.Add("");
                line.Add("");
                line.Add(node["ГО"].Attributes["МестоНахожд"].Value);
                line.Add(node["ГО"].Attributes["КодСтраны"].Value);
                line.Add(node["ГО"].Attributes["ФактМестоНахожд"].Value);
                line.Add(node["ГО"].Attributes["ФактКодСтраны"].Value);

                // Column 10 is "4" when ОГРН holds the literal "НР" and "2" otherwise; column 11
                // then repeats ОГРН as given.
                if (OGRN == "НР")
                    line.Add("4");
                else
                    line.Add("2");
                line.Add(node["ГО"].Attributes["ОГРН"].Value);
                // The A row takes the first nlDolis record, if any, into columns 12 to 16.
                // ПорНомер is required, while УдВесАкций, СтомЦБ, ПризнакКонтр and ИнфИныеПризн
                // become blanks when absent.
                if (nlDolis != null && nlDolis.Count > 0)
                {
                    line.Add(nlDolis[iDoli].Attributes["ПорНомер"].Value);
                    if (nlDolis[iDoli].Attributes["УдВесАкций"] != null) line.Add(nlDolis[iDoli].Attributes["УдВесАкций"].Value);
                    else line.Add("");
                    if (nlDolis[iDoli].Attributes["СтомЦБ"] != null) line.Add(nlDolis[iDoli].Attributes["СтомЦБ"].Value);
                    else line.Add("");
                    if (nlDolis[iDoli].Attributes["ПризнакКонтр"] != null) line.Add(nlDolis[iDoli].Attributes["ПризнакКонтр"].Value);
                    else line.Add("");
                    if (nlDolis[iDoli].Attributes["ИнфИныеПризн"] != null) line.Add(nlDolis[iDoli].Attributes["ИнфИныеПризн"].Value);
                    else line.Add("");
                    iDoli++;
                }
                else
                {
                    // Five blanks keep the row at full width when ГО has no child records.
                    line.Add("");
                    line.Add("");
                    line.Add("");
                    line.Add("");
                    line.Add("");
                }
                // Columns 17 to 19 are always blank for ГО; ОКВЭД is required and Примечания
                // optional.
                line.Add("");
                line.Add("");
                line.Add("");
                line.Add(node["ГО"].Attributes["ОКВЭД"].Value);
                if (node["ГО"].Attributes["Примечания"] != null) line.Add(node["ГО"].Attributes["Примечания"].Value);
                else line.Add("");
                // Columns 22 to 25 close each BHLD_SU A row with "A", "1", "1", ""; the B rows
                // below end with "B", "1", "0", "1" instead. Every BHLD_SU row has 25 columns,
                // whichever branch builds it.
                line.Add("A");
                line.Add("1");
                line.Add("1");
                line.Add("");
                bhldSu.addLine(line);
            }

            // nlNames is never null here, since both GetElementsByTagName and ChildNodes return
            // lists; an absent ПрежнНаимБХ simply yields no B rows.
            if (nlNames != null)
            {
                // All nlNames entries belong to the single ГО row, with no matching by number,
                // unlike the УП section further down.
                foreach (XmlNode nNames in nlNames)
                {
                    SolsavanLine line = new SolsavanLine();
                    line.Add("");
                    line.Add(nNames.Attributes["ПрежнПолнНаим"].Value);
                    line.Add("");
                    // Columns 4 and 5 carry ДатаНачала and ДатаОкончания after
                    // CnvDisDateToStrDate; ПрежнПолнНаим and both dates are required on every
                    // entry.
                    line.Add(CnvDisDateToStrDate(nNames.Attributes["ДатаНачала"].Value));
                    line.Add(CnvDisDateToStrDate(nNames.Attributes["ДатаОкончания"].Value));
                    line.Add("");
                    line.Add("");
                    line.Add("");
                    line.Add("");
                    line.Add("");
                    line.Add("");

                    // Each nlNames row also takes the next unused nlDolis record, or five blanks
                    // once they run out. For example, with three nlDolis records and one nlNames
                    // entry, the A row takes record 0, this row takes record 1 and the loop below
                    // writes record 2 on a row of its own.
                    if (nlDolis != null && nlDolis.Count > iDoli)
                    {
                        line.Add(nlDolis[iDoli].Attributes["ПорНомер"].Value);
                        if (nlDolis[iDoli].Attributes["УдВесАкций"] != null) line.Add(nlDolis[iDoli].Attributes["УдВесАкций"].Value);
                        else line.Add("");
                        if (nlDolis[iDoli].Attributes["СтомЦБ"] != null) line.Add(nlDolis[iDoli].Attributes["СтомЦБ"].Value);
                        else line.Add("");
                        if (nlDolis[iDoli].Attributes["ПризнакКонтр"] != null) line.Add(nlDolis[iDoli].Attributes["ПризнакКонтр"].Value);
                        else line.Add("");
                        if (nlDolis[iDoli].Attributes["ИнфИныеПризн"] != null) line.Add(nlDolis[iDoli].Attributes["ИнфИныеПризн"].Value);
                        else line.Add("");
                        iDoli++;
                    }
                    else
                    {
                        line.Add("");
                        line.Add("");
                        line.Add("");
                        line.Add("");
                        line.Add("");
                    }

                    // Columns 17 to 21 are blank on every B row of this form.
                    line.Add("");
                    line.Add("");
                    line.Add("");
                    line.Add("");
                    line.Add("");
                    line.Add("B");
                    line.Add("1");
                    line.Add("0");
                    line.Add("1");
                    bhldSu.addLine(line);
                }
            }

            // Writes one B row per nlDolis record not yet taken by the A row or the nlNames rows;
            // when iDoli already equals Count, the while loop adds nothing.
            if (nlDolis != null && nlDolis.Count >= iDoli)
            {
                while (iDoli < nlDolis.Count)
                {
                    SolsavanLine line = new SolsavanLine();
                    // Columns 1 to 11 are blank, so the row carries only the nlDolis record in
                    // columns 12 to 16.
                    line.Add("");
                    line.Add("");
                    line.Add("");
                    line.Add("");
                    line.Add("");
                    line.Add("");
                    line.Add("");
                    line.Add("");
                    line.Add("");
                    line.Add("");
                    line.Add("");
                    line.Add(nlDolis[iDoli].Attributes["ПорНомер"].Value);
                    if (nlDolis[iDoli].Attributes["УдВесАкций"] != null) line.Add(nlDolis[iDoli].Attributes["УдВесАкций"].Value);
                    else line.Add("");
                    if (nlDolis[iDoli].Attributes["СтомЦБ"] != null) line.Add(nlDolis[iDoli].Attributes["СтомЦБ"].Value);
                    else line.Add("");
                    if (nlDolis[iDoli].Attributes["ПризнакКонтр"] != null) line.Add(nlDolis[iDoli].Attributes["ПризнакКонтр"].Value);
                    else line.Add("");
                    if (nlDolis[iDoli].Attributes["ИнфИныеПризн"] != null) line.Add(nlDolis[iDoli].Attributes["ИнфИныеПризн"].Value);
                    else line.Add("");
                    iDoli++;
                    line.Add("");
                    line.Add("");
                    line.Add("");
                    line.Add("");
                    line.Add("");
                    line.Add("B");
                    line.Add("1");
                    line.Add("0");
                    line.Add("1");
                    bhldSu.addLine(line);
                }
            }

            // * УК
            node = xml.GetElementsByTagName("Раздел1УКБХ")[0];
            nlNames = xml.GetElementsByTagName("ПрежнНаимУКБХ");
            if (nlNames.Count > 0)
                nlNames = xml.GetElementsByTagName("ПрежнНаимУКБХ")[0].ChildNodes;
            // The УК section repeats the ГО steps with ПрежнНаимУКБХ and the УК child. The else
            // branch is needed: without it nlDolis would still hold the ГО records, and with iDoli
            // reset to 0 they would be written a second time under УК.
            if (node != null)
                nlDolis = node["УК"].ChildNodes;
            else
                nlDolis = null;
            // iDoli restarts at 0 because nlDolis now refers to the УК records.
            iDoli = 0;

            if (node != null)
            {
                string OGRN = node["УК"].Attributes["ОГРН"].Value;
                SolsavanLine line = new SolsavanLine();

                line.Add("0");
                line.Add(node["УК"].Attributes["ПолнНаим"].Value);
                line.Add(node["УК"].Attributes["СокрНаим"].Value);
                line.Add("");
                line.Add("");
                line.Add(node["УК"].Attributes["МестоНахожд"].Value);
                line.Add(node["УК"].Attributes["КодСтраны"].Value);
                line.Add(node["УК"].Attributes["ФактМестоНахожд"].Value);
                line.Add(node["УК"].Attributes["ФактКодСтраны"].Value);
                // The same "НР" test as for ГО decides column 10.
                if (OGRN == "НР")
                    line.Add("4");
                else
                    line.Add("2");
                line.Add(node["УК"].Attributes["ОГРН"].Value);
                if (nlDolis != null && nlDolis.Count > 0)
                {
                    line.Add(nlDolis[iDoli].Attributes["ПорНомер"].Value);
                    if (nlDolis[iDoli].Attributes["УдВесАкций"] != null) line.Add(nlDolis[iDoli].Attributes["УдВесАкций"].Value);
                    else line.Add("");
                    if (nlDolis[iDoli].Attributes["СтомЦБ"] != null) line.Add(nlDolis[iDoli].Attributes["СтомЦБ"].Value);
                    else line.Add("");
                    if (nlDolis[iDoli].Attributes["ПризнакКонтр"] != null) line.Add(nlDolis[iDoli].Attributes["ПризнакКонтр"].Value);
                    else line.Add("");
                    if (nlDolis[iDoli].Attributes["ИнфИныеПризн"] != null) line.Add(nlDolis[iDoli].Attributes["ИнфИныеПризн"].Value);
                    else line.Add("");
                    iDoli++;
                }
                else
                {
                    line.Add("");
                    line.Add("");
                    line.Add("");
                    line.Add("");
                    line.Add("");
                }
                line.Add("");
                line.Add("");
                line.Add("");
                line.Add(node["УК"].Attributes["ОКВЭД"].Value);
                if (node["УК"].Attributes["Примечания"] != null) line.Add(node["УК"].Attributes["Примечания"].Value);
                else line.Add("");
                line.Add("A");
                line.Add("1");
                line.Add("1");
                line.Add("");
                bhldSu.addLine(line);
            }
            else
            {
                // Without Раздел1УКБХ a placeholder A row is still written: "1" in column 1,
                // blanks in columns 2 to 21 and the usual A ending, 25 columns in all.
                SolsavanLine line = new SolsavanLine();

                line.Add("1");
                line.Add("");
                line.Add("");
                line.Add("");
                line.Add("");
                line.Add("");
                line.Add("");
                line.Add("");
                line.Add("");
                line.Add("");
                line.Add("");
                line.Add("");
                line.Add("");
                line.Add("");
                line.Add("");
                line.Add("");
                line.Add("");
                line.Add("");
                line.Add("");
                line.Add("");
                line.Add("");
                line.Add("A");
                line.Add("1");
                line.Add("1");
                line.Add("");

                bhldSu.addLine(line);
            }
            // The УК nlNames rows are written whether or not the УК node exists; with nlDolis null
            // they carry blanks in columns 12 to 16.
            if (nlNames != null)
            {
                foreach (XmlNode nNames in nlNames)
                {
                    SolsavanLine line = new SolsavanLine();
                    line.Add("");
                    line.Add(nNames.Attributes["ПрежнПолнНаим"].Value);
                    line.Add("");
                    line.Add(CnvDisDateToStrDate(nNames.Attributes["ДатаНачала"].Value));
                    line.Add(CnvDisDateToStrDate(nNames.Attributes["ДатаОкончания"].Value));
                    line.Add("");
                    line.Add("");
                    line.Add("");
                    line.Add("");
                    line.Add("");
                    line.Add("");

                    if (nlDolis != null && nlDolis.Count > iDoli)
                    {
                        line.Add(nlDolis[iDoli].Attributes["ПорНомер"].Value);
                        if (nlDolis[iDoli].Attributes["УдВесАкций"] != null) line.Add(nlDolis[iDoli].Attributes["УдВесАкций"].Value);
                        else line.Add("");
                        if (nlDolis[iDoli].Attributes["СтомЦБ"] != null) line.Add(nlDolis[iDoli].Attributes["СтомЦБ"].Value);
                        else line.Add("");
                        if (nlDolis[iDoli].Attributes["ПризнакКонтр"] != null) line.Add(nlDolis[iDoli].Attributes["ПризнакКонтр"].Value);
                        else line.Add("");
                        if (nlDolis[iDoli].Attributes["ИнфИныеПризн"] != null) line.Add(nlDolis[iDoli].Attributes["ИнфИныеПризн"].Value);
                        else line.Add("");
                        iDoli++;
                    }
                    else
                    {
                        line.Add("");
                        line.Add("");
                        line.Add("");
                        line.Add("");
                        line.Add("");
                    }

                    line.Add("");
                    line.Add("");
                    line.Add("");
                    line.Add("");
                    line.Add("");
                    line.Add("B");
                    line.Add("1");
                    line.Add("0");
                    line.Add("1");
                    bhldSu.addLine(line);
                }
            }

            // With the УК node absent nlDolis is null, so no trailing rows are written.
            if (nlDolis != null && nlDolis.Count >= iDoli)
            {
                while (iDoli < nlDolis.Count)
                {
                    SolsavanLine line = new SolsavanLine();
                    line.Add("");
                    line.Add("");
                    line.Add("");
                    line.Add("");
                    line.Add("");
                    line.Add("");
                    line.Add("");
                    line.Add("");
                    line.Add("");
                    line.Add("");
                    line.Add("");
                    line.Add(nlDolis[iDoli].Attributes["ПорНомер"].Value);
                    if (nlDolis[iDoli].Attributes["УдВесАкций"] != null) line.Add(nlDolis[iDoli].Attributes["УдВесАкций"].Value);
                    else line.Add("");
                    if (nlDolis[iDoli].Attributes["СтомЦБ"] != null) line.Add(nlDolis[iDoli].Attributes["СтомЦБ"].Value);
                    else line.Add("");
                    if (nlDolis[iDoli].Attributes["ПризнакКонтр"] != null) line.Add(nlDolis[iDoli].Attributes["ПризнакКонтр"].Value);
                    else line.Add("");
                    if (nlDolis[iDoli].Attributes["ИнфИныеПризн"] != null) line.Add(nlDolis[iDoli].Attributes["ИнфИныеПризн"].Value);
                    else line.Add("");
                    iDoli++;
                    line.Add("");
                    line.Add("");
                    line.Add("");
                    line.Add("");
                    line.Add("");
                    line.Add("B");
                    line.Add("1");
                    line.Add("0");
                    line.Add("1");
                    bhldSu.addLine(line);
                }
            }
            // nlDolis is cleared before the УП section; each participant there assigns its own
            // child list.
            nlDolis = null;

            // * УП
            node = xml.GetElementsByTagName("Раздел1УчБХ")[0];
            // Unlike ГО and УК, the ПрежнНаимУчБХ entries are shared by all participants and are
            // matched to each one by ПорНомОрг.
            nlNames = xml.GetElementsByTagName("ПрежнНаимУчБХ");
            if (nlNames.Count > 0)
                nlNames = xml.GetElementsByTagName("ПрежнНаимУчБХ")[0].ChildNodes;

            if (node != null)
            {
                // Each child of Раздел1УчБХ is one participant and produces its own A row, its
                // matched nlNames rows and its trailing nlDolis rows; every child is read as an
                // element with attributes.
                foreach (XmlNode nUch in node)
                {
                    // nlDolis and iDoli are reassigned for every participant, so the records of
                    // one participant never appear under another.
                    if (nUch != null)
                        nlDolis = nUch.ChildNodes;
                    iDoli = 0;
                    string m_porNum = "";
                    if (nUch != null)
                    {
                        SolsavanLine line = new SolsavanLine();
                        //12.10.2018 при чтении 0415008 добавлен порядковый номер участника
                        line.Add(nUch.Attributes["ПорНомОрг"].Value);
                        // m_porNum keeps the participant number for matching the nlNames entries
                        // below; the same value fills column 1 in place of the fixed "0" used for
                        // ГО and УК.
                        m_porNum = nUch.Attributes["ПорНомОрг"].Value;

                        line.Add(nUch.Attributes["ПолнНаим"].Value);
                        line.Add(nUch.Attributes["СокрНаим"].Value);
                        line.Add("");
                        line.Add("");
                        line.Add(nUch.Attributes["МестоНахожд"].Value);
                        // КодСтраны and ФактКодСтраны are optional here, unlike in ГО and УК where
                        // they are required.
                        if (nUch.Attributes["КодСтраны"] != null) line.Add(nUch.Attributes["КодСтраны"].Value);
                        else line.Add("");
                        line.Add(nUch.Attributes["ФактМестоНахожд"].Value);
                        if (nUch.Attributes["ФактКодСтраны"] != null) line.Add(nUch.Attributes["ФактКодСтраны"].Value);
                        else line.Add("");
                        // Columns 10 and 11 come straight from ТипЮрЛица and КодЮрЛица;
                        // participants get no "НР" test.
                        line.Add(nUch.Attributes["ТипЮрЛица"].Value);
                        line.Add(nUch.Attributes["КодЮрЛица"].Value);
                        if (nlDolis != null && nlDolis.Count > 0)
                        {
                            line.Add(nlDolis[iDoli].Attributes["ПорНомер"].Value);
                            if (nlDolis[iDoli].Attributes["УдВесАкций"] != null) line.Add(nlDolis[iDoli].Attributes["УдВесАкций"].Value);
                            else line.Add("");
                            if (nlDolis[iDoli].Attributes["СтомЦБ"] != null) line.Add(nlDolis[iDoli].Attributes["СтомЦБ"].Value);
                            else line.Add("");
                            if (nlDolis[iDoli].Attributes["ПризнакКонтр"] != null) line.Add(nlDolis[iDoli].Attributes["ПризнакКонтр"].Value);
                            else line.Add("");
                            if (nlDolis[iDoli].Attributes["ИнфИныеПризн"] != null) line.Add(nlDolis[iDoli].Attributes["ИнфИныеПризн"].Value);
                            else line.Add("");
                            iDoli++;
                        }
                        else
                        {
                            line.Add("");
                            line.Add("");
                            line.Add("");
                            line.Add("");
                            line.Add("");
                        }
                        // Unlike ГО and УК, columns 17 to 21 are filled: ПризнакДатыНастПрекрОсн
                        // and the converted ДатаНастПрекрОсн are required, while Статус, ОКВЭД and
                        // Примечания are optional.
                        line.Add(nUch.Attributes["ПризнакДатыНастПрекрОсн"].Value);
                        line.Add(CnvDisDateToStrDate(nUch.Attributes["ДатаНастПрекрОсн"].Value));
                        if (nUch.Attributes["Статус"] != null) line.Add(nUch.Attributes["Статус"].Value);
                        else line.Add("");
                        if (nUch.Attributes["ОКВЭД"] != null) line.Add(nUch.Attributes["ОКВЭД"].Value);
                        else line.Add("");
                        if (nUch.Attributes["Примечания"] != null) line.Add(nUch.Attributes["Примечания"].Value);
                        else line.Add("");
                        line.Add("A");
                        line.Add("1");
                        line.Add("1");
                        line.Add("");
                        bhldSu.addLine(line);
                    }
                    if (nlNames != null)
                    {
                        // The whole nlNames list is scanned again for every participant, so
                        // entries are written in list order under the participant whose ПорНомОрг
                        // they match. Entries that match no participant are not written at all.
                        // For example, with participants 1 and 2, an entry with ПорНомОрг 2
                        // appears only after participant 2's A row.
                        foreach (XmlNode nNames in nlNames)
                        {
                            // Every nlNames entry must carry ПорНомОрг, because the attribute is
                            // read for each participant before the comparison.
                            if (m_porNum == nNames.Attributes["ПорНомОрг"].Value)//12.10.2018 добавлена проверка порядковых номеров участников
                            {
                                SolsavanLine line = new SolsavanLine();
                                line.Add("");
                                line.Add(nNames.Attributes["ПрежнПолнНаим"].Value);
                                line.Add("");
                                line.Add(CnvDisDateToStrDate(nNames.Attributes["ДатаНачала"].Value));
                                line.Add(CnvDisDateToStrDate(nNames.Attributes["ДатаОкончания"].Value));
                                line.Add("");
                                line.Add("");
                                line.Add("");
                                line.Add("");
                                line.Add("");
                                line.Add("");

                                // The cursor is shared with the A row, so matched nlNames rows
                                // take the participant's second, third and later nlDolis records
                                // in turn.
                                if (nlDolis != null && nlDolis.Count > iDoli)
                                {
                                    line.Add(nlDolis[iDoli].Attributes["ПорНомер"].Value);
                                    if (nlDolis[iDoli].Attributes["УдВесАкций"] != null) line.Add(nlDolis[iDoli].Attributes["УдВесАкций"].Value);
                                    else line.Add("");
                                    if (nlDolis[iDoli].Attributes["СтомЦБ"] != null) line.Add(nlDolis[iDoli].Attributes["СтомЦБ"].Value);
                                    else line.Add("");
                                    if (nlDolis[iDoli].Attributes["ПризнакКонтр"] != null) line.Add(nlDolis[iDoli].Attributes["ПризнакКонтр"].Value);
                                    else line.Add("");
                                    if (nlDolis[iDoli].Attributes["ИнфИныеПризн"] != null) line.Add(nlDolis[iDoli].Attributes["ИнфИныеПризн"].Value);
                                    else line.Add("");
                                    iDoli++;
                                }
                                else
                                {
                                    line.Add("");
                                    line.Add("");
                                    line.Add("");
                                    line.Add("");
                                    line.Add("");
                                }

                                line.Add("");
                                line.Add("");
                                line.Add("");
                                line.Add("");
                                line.Add("");
                                line.Add("B");
                                line.Add("1");
                                line.Add("0");
                                line.Add("1");
                                bhldSu.addLine(line);
                            }
                        }
                    }

                    // The remaining records of this participant get rows of their own before the
                    // next participant starts.
                    if (nlDolis != null && nlDolis.Count >= iDoli)
                    {
                        while (iDoli < nlDolis.Count)
                        {
                            SolsavanLine line = new SolsavanLine();
                            line.Add("");
                            line.Add("");
                            line.Add("");
                            line.Add("");
                            line.Add("");
                            line.Add("");
                            line.Add("");
                            line.Add("");
                            line.Add("");
                            line.Add("");
                            line.Add("");
                            line.Add(nlDolis[iDoli].Attributes["ПорНомер"].Value);
                            if (nlDolis[iDoli].Attributes["УдВесАкций"] != null) line.Add(nlDolis[iDoli].Attributes["УдВесАкций"].Value);
                            else line.Add("");
                            if (nlDolis[iDoli].Attributes["СтомЦБ"] != null) line.Add(nlDolis[iDoli].Attributes["СтомЦБ"].Value);
                            else line.Add("");
                            if (nlDolis[iDoli].Attributes["ПризнакКонтр"] != null) line.Add(nlDolis[iDoli].Attributes["ПризнакКонтр"].Value);
                            else line.Add("");
                            if (nlDolis[iDoli].Attributes["ИнфИныеПризн"] != null) line.Add(nlDolis[iDoli].Attributes["ИнфИныеПризн"].Value);
                            else line.Add("");
                            iDoli++;
                            line.Add("");
                            line.Add("");
                            line.Add("");
                            line.Add("");
                            line.Add("");
                            line.Add("B");
                            line.Add("1");
                            line.Add("0");
                            line.Add("1");
                            bhldSu.addLine(line);
                        }
                    }
                }
            }
            // BHLD_SU is added after all three sections; a document with none of them still
            // produces the УК placeholder row.
            rep.AddForm(bhldSu);

            // *** Обрабатываем 0428001
            SolsavanForm bhldPif = new SolsavanForm("BHLD_PIF");

            // The Приобретение and Продажа lists below are read once for the whole document and
            // searched by ПорНомФонда for every fund; as with nlNames, an absent element gives an
            // empty list rather than null.
            XmlNode nd_428 = xml.GetElementsByTagName("Раздел2ПИФ")[0];
            XmlNodeList nd_428_1 = xml.GetElementsByTagName("Раздел2ПаиПИФПриобретение");
            if (nd_428_1.Count > 0)
                nd_428_1 = xml.GetElementsByTagName("Раздел2ПаиПИФПриобретение")[0].ChildNodes;
            // nd_428_1_n and nd_428_2_n hold the child records of the Приобретение and Продажа
            // groups matched to the current fund, and idx_428_1_n and idx_428_2_n are their
            // cursors.
            XmlNodeList nd_428_1_n = null;
            int idx_428_1_n = 0;
            XmlNodeList nd_428_2 = xml.GetElementsByTagName("Раздел2ПаиПИФПродажа");
            if (nd_428_2.Count > 0)
                nd_428_2 = xml.GetElementsByTagName("Раздел2ПаиПИФПродажа")[0].ChildNodes;
            XmlNodeList nd_428_2_n = null;
            int idx_428_2_n = 0;

            if (nd_428 != null)
            {
                foreach (XmlNode nd in nd_428.ChildNodes)
                {
                    // All four are reset for each fund, so a fund never continues with records
                    // matched to the previous one.
                    nd_428_1_n = null; idx_428_1_n = 0; nd_428_2_n = null; idx_428_2_n = 0;
                    if (nd != null)
                    {
                        // pr428 records whether this row already has its columns 10 to 14 filled;
                        // it stops the A row from taking both a Приобретение and a Продажа record.
                        bool pr428 = false;
                        SolsavanLine line = new SolsavanLine();
                        // Column 1 is ПорНомФонда, the key used to match the groups below; columns
                        // 3 and 4 stay blank here and hold dates on the name rows.
                        line.Add(nd.Attributes["ПорНомФонда"].Value);
                        line.Add(nd.Attributes["ПолнНаимПИФ"].Value);
                        line.Add("");
                        line.Add("");
                        line.Add(nd.Attributes["МестоНахождУКПИФ"].Value);
                        line.Add(nd.Attributes["КодСтраныПИФ"].Value);
                        line.Add(nd.Attributes["ФактМестонахождУКПИФ"].Value);
                        line.Add(nd.Attributes["ФактКодСтраныПИФ"].Value);
                        line.Add(nd.Attributes["РегНомПИФ"].Value);
                        // The A row takes the first record of the matching Приобретение group into
                        // columns 10 to 14, with "1" in column 13. pr428 is tested only before the
                        // loop, so if two groups share a ПорНомФонда, each match appends its own
                        // five columns and nd_428_1_n ends up on the last one.
                        if (nd_428_1.Count > 0 && !pr428)
                        {
                            foreach (XmlNode nd_1 in nd_428_1)
                            {
                                if (nd_1.Attributes["ПорНомФонда"].Value == nd.Attributes["ПорНомФонда"].Value)
                                {
                                    nd_428_1_n = nd_1.ChildNodes;
                                    line.Add(nd_428_1_n[0].Attributes["ПорНомОрг"].Value);
                                    line.Add(nd_428_1_n[0].Attributes["УдВесАкцийПИФ"].Value);
                                    line.Add(nd_428_1_n[0].Attributes["СтоимостьПИФ"].Value);
                                    line.Add("1");
                                    line.Add(CnvDisDateToStrDate(nd_428_1_n[0].Attributes["ДатаПриобретПаевПИФ"].Value));
                                    idx_428_1_n++;
                                    pr428 = true;
                                }
                            }
                        }
                        // A matching Продажа group is always stored in nd_428_2_n, but its first
                        // record goes on the A row only when no Приобретение record did, and the
                        // break ends the search once the row is filled. Продажа records put "0" in
                        // column 13, and their УдВесАкцийПИФ and СтоимостьПИФ are optional, unlike
                        // in Приобретение records.
                        if (nd_428_2.Count > 0)
                        {
                            foreach (XmlNode nd_2 in nd_428_2)
                            {
                                if (nd_2.Attributes["ПорНомФонда"].Value == nd.Attributes["ПорНомФонда"].Value)
                                {
                                    nd_428_2_n = nd_2.ChildNodes;
                                    if (pr428) break;
                                    line.Add(nd_428_2_n[idx_428_2_n].Attributes["ПорНомОрг"].Value);
                                    if (nd_428_2_n[idx_428_2_n].Attributes["УдВесАкцийПИФ"] != null) line.Add(nd_428_2_n[idx_428_2_n].Attributes["УдВесАкцийПИФ"].Value);
                                    else line.Add("");
                                    if (nd_428_2_n[idx_428_2_n].Attributes["СтоимостьПИФ"] != null) line.Add(nd_428_2_n[idx_428_2_n].Attributes["СтоимостьПИФ"].Value);
                                    else line.Add("");
                                    line.Add("0");
                                    line.Add(CnvDisDateToStrDate(nd_428_2_n[idx_428_2_n].Attributes["ДатаПродажиПаевПИФ"].Value));
                                    idx_428_2_n++;
                                    pr428 = true;
                                }
                            }
                        }
                        // Five blanks fill columns 10 to 14 only when the fund matched neither
                        // list.
                        if (nd_428_1_n == null && nd_428_2_n == null && !pr428)
                        {
                            line.Add("");
                            line.Add("");
                            line.Add("");
                            line.Add("");
                            line.Add("");
                        }
                        if (nd.Attributes["ТипПИФ"] != null)
                        {
                            line.Add(nd.Attributes["ТипПИФ"].Value);
                        }
                        else line.Add("");
                        if (nd.Attributes["ПримечанияПИФ"] != null) line.Add(nd.Attributes["ПримечанияПИФ"].Value);
                        else line.Add("");
                        // The A row ends with four fixed columns, giving 20 columns in all when at
                        // most one group in each list matches the fund.
                        line.Add("А");
                        line.Add("1");
                        line.Add("1");
                        line.Add("");
                        bhldPif.addLine(line);
                    }
                    // Every child of the fund node is read as a name entry with ПрежнПолнНаимПИФ
                    // and both dates required. Each such row also takes the next remaining
                    // Приобретение record, or failing that the next Продажа record.
                    foreach (XmlNode nd1 in nd.ChildNodes)
                    {
                        bool pr428 = false;
                        SolsavanLine line = new SolsavanLine();
                        line.Add("");
                        line.Add(nd1.Attributes["ПрежнПолнНаимПИФ"].Value);
                        // The dates sit in columns 3 and 4 here, one column earlier than on the
                        // BHLD_SU rows.
                        line.Add(CnvDisDateToStrDate(nd1.Attributes["ДатаНачалаНаимПИФ"].Value));
                        line.Add(CnvDisDateToStrDate(nd1.Attributes["ДатаОкончанияНаимПИФ"].Value));
                        line.Add("");
                        line.Add("");
                        line.Add("");
                        line.Add("");
                        line.Add("");
                        // Приобретение records are used up before any Продажа record; pr428 starts
                        // false for each name row and stops the second block once the first has
                        // filled the columns.
                        if (nd_428_1_n != null && nd_428_1_n.Count > idx_428_1_n && !pr428)
                        {
                            line.Add(nd_428_1_n[idx_428_1_n].Attributes["ПорНомОрг"].Value);
                            line.Add(nd_428_1_n[idx_428_1_n].Attributes["УдВесАкцийПИФ"].Value);
                            line.Add(nd_428_1_n[idx_428_1_n].Attributes["СтоимостьПИФ"].Value);
                            line.Add("1");
                            line.Add(CnvDisDateToStrDate(nd_428_1_n[idx_428_1_n].Attributes["ДатаПриобретПаевПИФ"].Value));
                            idx_428_1_n++;
                            pr428 = true;
                        }
                        if (nd_428_2_n != null && nd_428_2_n.Count > idx_428_2_n && !pr428)
                        {
                            line.Add(nd_428_2_n[idx_428_2_n].Attributes["ПорНомОрг"].Value);
                            if (nd_428_2_n[idx_428_2_n].Attributes["УдВесАкцийПИФ"] != null) line.Add(nd_428_2_n[idx_428_2_n].Attributes["УдВесАкцийПИФ"].Value);
                            else line.Add("");
                            if (nd_428_2_n[idx_428_2_n].Attributes["СтоимостьПИФ"] != null) line.Add(nd_428_2_n[idx_428_2_n].Attributes["СтоимостьПИФ"].Value);
                            else line.Add("");
                            line.Add("0");
                            line.Add(CnvDisDateToStrDate(nd_428_2_n[idx_428_2_n].Attributes["ДатаПродажиПаевПИФ"].Value));
                            idx_428_2_n++;
                            pr428 = true;
                        }
                        if (!pr428)
                        {
                            line.Add("");
                            line.Add("");
                            line.Add("");
                            line.Add("");
                            line.Add("");
                        }
                        line.Add("");
                        line.Add("");
                        line.Add("B");
                        line.Add("1");
                        line.Add("0");
                        line.Add("1");
                        bhldPif.addLine(line);
                    }
                    // After the name rows, the remaining Приобретение records and then the
                    // remaining Продажа records get rows of their own. For example, a fund with
                    // two Приобретение records, one Продажа record and one name entry yields an A
                    // row with Приобретение 0, a name row with Приобретение 1, then one row for
                    // Продажа 0.
                    while (nd_428_1_n != null && nd_428_1_n.Count > idx_428_1_n)
                    {
                        SolsavanLine line = new SolsavanLine();
                        line.Add("");
                        line.Add("");
                        line.Add("");
                        line.Add("");
                        line.Add("");
                        line.Add("");
                        line.Add("");
                        line.Add("");
                        line.Add("");
                        line.Add(nd_428_1_n[idx_428_1_n].Attributes["ПорНомОрг"].Value);
                        line.Add(nd_428_1_n[idx_428_1_n].Attributes["УдВесАкцийПИФ"].Value);
                        line.Add(nd_428_1_n[idx_428_1_n].Attributes["СтоимостьПИФ"].Value);
                        line.Add("1");
                        line.Add(CnvDisDateToStrDate(nd_428_1_n[idx_428_1_n].Attributes["ДатаПриобретПаевПИФ"].Value));
                        line.Add("");
                        line.Add("");
                        line.Add("B");
                        line.Add("1");
                        line.Add("0");
                        line.Add("1");
                        bhldPif.addLine(line);
                        idx_428_1_n++;
                    }
                    // Продажа rows always follow all Приобретение rows of the same fund and carry
                    // "0" in column 13.
                    while (nd_428_2_n != null && nd_428_2_n.Count > idx_428_2_n)
                    {
                        SolsavanLine line = new SolsavanLine();
                        line.Add("");
                        line.Add("");
                        line.Add("");
                        line.Add("");
                        line.Add("");
                        line.Add("");
                        line.Add("");
                        line.Add("");
                        line.Add("");
                        line.Add(nd_428_2_n[idx_428_2_n].Attributes["ПорНомОрг"].Value);
                        if (nd_428_2_n[idx_428_2_n].Attributes["УдВесАкцийПИФ"] != null) line.Add(nd_428_2_n[idx_428_2_n].Attributes["УдВесАкцийПИФ"].Value);
                        else line.Add("");
                        if (nd_428_2_n[idx_428_2_n].Attributes["СтоимостьПИФ"] != null) line.Add(nd_428_2_n[idx_428_2_n].Attributes["СтоимостьПИФ"].Value);
                        else line.Add("");
                        line.Add("0");
                        line.Add(CnvDisDateToStrDate(nd_428_2_n[idx_428_2_n].Attributes["ДатаПродажиПаевПИФ"].Value));
                        line.Add("");
                        line.Add("");
                        line.Add("B");
                        line.Add("1");
                        line.Add("0");
                        line.Add("1");
                        bhldPif.addLine(line);
                        idx_428_2_n++;
                    }
                }
            }
            // BHLD_PIF is added even when Раздел2ПИФ is absent, in which case it has no rows.
            rep.AddForm(bhldPif);

            // *** Обрабатываем 0608006
            SolsavanForm bhldSp = new SolsavanForm("BHLD_SP");

            // BHLD_SP holds at most one two-column row, taken from the Доля.Данные child of the
            // first Раздел3; when Раздел3 exists, that child and both of its attributes are
            // required.
            XmlNode nd_608001 = xml.GetElementsByTagName("Раздел3")[0];
            if (nd_608001 != null)
            {
                SolsavanLine line = new SolsavanLine();
                line.Add(nd_608001["Доля.Данные"].Attributes["ГодДолиДеят"].Value);
                line.Add(nd_608001["Доля.Данные"].Attributes["ДоляДеятельности"].Value);
                bhldSp.addLine(line);
            }
            // As with the other forms, BHLD_SP is added with no rows when Раздел3 is missing.
            rep.AddForm(bhldSp);
        }

        /// <summary>
        /// Appends num_iter blank columns to line; zero or a negative count appends nothing.
        /// </summary>
        private void ins_a_space(ref SolsavanLine line, int num_iter)
        {
            for (int i = 0; i < num_iter; i++)
                line.Add("");
        }
    }
}
