/*
 * Turns XML report elements into rows of numbered text fields, and compares two text report files
 * form by form. SolsavanStrKN keeps no reader state of its own. Each of its methods copies
 * attributes of the element the XmlReader is on into fixed slots of the inherited Fields array, so
 * the caller walks the document and picks the method for each element.
 * ComparerKlokoFiles.CompareFiles loads each file into its own converter through getFormNames,
 * which leaves the parsed lines in that converter's SolsavanStrings. It then checks the form
 * lists, the header form code and each form's lines, and returns every finding as a message
 * string.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Xml;

namespace CnvSolsavanXml
{
    /// <summary>
    /// Row for the KN layout. The participant methods use slots 000–057. The nominee holder,
    /// controller and instruction methods reuse slots 002–021 for other attributes, so mixing the
    /// two groups on one instance overwrites values.
    /// </summary>
    class SolsavanStrKN : SolsavanStr
    {
        /// <summary>
        /// count goes to SolsavanStr unchanged; the participant methods here index Fields up to
        /// 057.
        /// </summary>
        public SolsavanStrKN(int count)
            : base(count)
        {
        }

        /// <summary>
        /// Разбор секции Долевое Участие с шаблоном KN
        /// </summary>
        /// <param name="xmlReader"></param>
        /// <param name="cod_uch"></param>
        public void Member(XmlReader xmlReader, out string cod_uch)
        {
            // IsStartElement first moves to content and is false on any other element, in which
            // case no slot changes.
            if (xmlReader.IsStartElement("УчастникУчредитель"))
            { 
                Fields[000] = xmlReader.GetAttribute("КодУчУчр");
                Fields[001] = xmlReader.GetAttribute("ПризнакУчУчр");
                Fields[002] = xmlReader.GetAttribute("ТипУчУчр");
                Fields[003] = xmlReader.GetAttribute("ПризнакРН");
                Fields[023] = xmlReader.GetAttribute("ДоляУчастия");
                // The contribution passes through Div1000 and both dates through
                // CnvDisDateToStrDate. The other attributes are stored as read, which is null when
                // the attribute is absent.
                Fields[024] = Div1000(xmlReader.GetAttribute("ВзносУчУчр"));
                Fields[025] = CnvDisDateToStrDate(xmlReader.GetAttribute("ДатаВключения"));
                Fields[026] = CnvDisDateToStrDate(xmlReader.GetAttribute("ДатаСогласования"));
                Fields[035] = xmlReader.GetAttribute("КолГолосов");
                Fields[048] = xmlReader.GetAttribute("ПоследняяДоляПриобретения");
                // These constant markers are written only when the participant element matched.
                Fields[047] = "У";
                Fields[056] = "1"; //раздел участника
                Fields[057] = "1"; //подраздел долевого участия
            }
            // cod_uch is read even when the element did not match, so it then returns whatever
            // Fields[0] already held.
            cod_uch = Fields[0];
        }

        /// <summary>
        /// Разбор секции Резидент Доли Участия
        /// </summary>
        /// <param name="xmlReader"></param>
        public void Resident(XmlReader xmlReader)
        {
            // Only the INN goes to slot 046 here; the participant kind and residency codes are set
            // by FLres, ULres and the similar methods.
            if (xmlReader.IsStartElement("Резидент"))
            {
                Fields[046] = xmlReader.GetAttribute("ИНН");
            }
        }

        /// <summary>
        /// Разбор секции Нерезидент Доли Участия
        /// </summary>
        /// <param name="xmlReader"></param>
        public void NoResident(XmlReader xmlReader)
        {
            // The non-resident's country goes to slot 007; kind and residency codes are set by the
            // matching *NoRes method.
            if (xmlReader.IsStartElement("Нерезидент"))
            {
                Fields[007] = xmlReader.GetAttribute("Страна");
            }
        }

        /// <summary>
        /// Разбор резидента - физ лица
        /// </summary>
        /// <param name="xmlReader"></param>
        public void FLres(XmlReader xmlReader)
        {
            // No element check and no attribute read. Slot 002 takes the kind code (1 individual,
            // 2 legal entity, 3 KO, 4 IP) and slot 003 the residency code (1 resident, 2
            // non-resident), as in the sibling methods.
            Fields[002] = "1"; //ВидУчастника - ФЛ
            Fields[003] = "1"; //резидент
        }

        /// <summary>
        /// Разбор резидента - юр лица
        /// </summary>
        /// <param name="xmlReader"></param>
        public void ULres(XmlReader xmlReader)
        {
            Fields[002] = "2"; //ВидУчастника - ЮЛ
            Fields[003] = "1"; //резидент
            // The element name is not checked, so the reader must already be on the element that
            // carries these attributes.
            Fields[004] = xmlReader.GetAttribute("НаимЮЛ");
            Fields[005] = xmlReader.GetAttribute("ОПФ_ЮЛ");
            Fields[006] = xmlReader.GetAttribute("ОКПО_ЮЛ");
            Fields[043] = xmlReader.GetAttribute("ОГРН");
            Fields[049] = xmlReader.GetAttribute("ПояснитИнфОГРН_ЮЛ");
            // The relation status code is stored as read here, unlike KOres and KONoRes, which
            // strip zeros.
            Fields[028] = xmlReader.GetAttribute("КодСтатусаОтношений");
            Fields[029] = CnvDisDateToStrDate(xmlReader.GetAttribute("ДатаИзмененияСтатусаОтношений"));
            Fields[027] = xmlReader.GetAttribute("ДокСтатусаОтношений");
        }

        /// <summary>
        /// Разбор резидента - коммерческая организация юридическое лицо
        /// </summary>
        /// <param name="xmlReader"></param>
        public void KOres(XmlReader xmlReader)
        {
            Fields[002] = "3"; //ВидУчастника - КО
            Fields[003] = "1"; //резидент
            Fields[008] = xmlReader.GetAttribute("РегНомКОУчУчр");
            Fields[009] = xmlReader.GetAttribute("БИКУчУчр");
            Fields[005] = xmlReader.GetAttribute("ОПФ_КО");
            Fields[006] = xmlReader.GetAttribute("ОКПО_КО");
            Fields[043] = xmlReader.GetAttribute("ОГРН");
            // Replace removes every '0' character, not just leading ones: "01" gives "1", "10"
            // gives "1", "020" gives "2", and "00" gives "".
            Fields[028] = xmlReader.GetAttribute("КодСтатусаОтношений").Replace("0", "");
            Fields[029] = CnvDisDateToStrDate(xmlReader.GetAttribute("ДатаИзмененияСтатусаОтношений"));
            Fields[027] = xmlReader.GetAttribute("ДокСтатусаОтношений");
        }

        /// <summary>
        /// Разбор резидента - Индивиддуальный предприниматель
        /// </summary>
        /// <param name="xmlReader"></param>
        public void IPres(XmlReader xmlReader)
        {
            Fields[002] = "4"; //ВидУчастника - ИП
            Fields[003] = "1"; //резидент
            Fields[006] = xmlReader.GetAttribute("ОКПО_ИП");
            Fields[043] = xmlReader.GetAttribute("ОГРНИП");
            // String.Compare returns 0 only for equal strings. The explanatory text is copied only
            // when OGRNIP is exactly fifteen zeros; otherwise slot 049 keeps its earlier value.
            if (String.Compare(Fields[043], "000000000000000") == 0) //КнК№937
            {
                Fields[049] = xmlReader.GetAttribute("ПояснитИнфОГРН_ЮЛ");
            }
        }

        /// <summary>
        /// Разбор нерезидента - физ лица 
        /// </summary>
        /// <param name="xmlReader"></param>
        public void FlNoRes(XmlReader xmlReader)
        {
            Fields[002] = "1"; //ВидУчастника - ФЛ
            Fields[003] = "2"; //нерезидент
            Fields[010] = xmlReader.GetAttribute("Фамилия");
            Fields[011] = xmlReader.GetAttribute("Имя");
            Fields[012] = xmlReader.GetAttribute("Отчество");
            // The index and the address are both taken from the same Адрес attribute, through
            // GetAdrIndex and GetAdr.
            Fields[013] = GetAdrIndex(xmlReader.GetAttribute("Адрес"));
            Fields[014] = GetAdr(xmlReader.GetAttribute("Адрес"));
            // These slots 010–016 are the same ones FioAdress fills, so either method sets the
            // person's name and contacts.
            Fields[015] = xmlReader.GetAttribute("Телефон");
            Fields[016] = xmlReader.GetAttribute("Факс");
        }

        /// <summary>
        /// Разбор нерезидента - юр лица
        /// </summary>
        /// <param name="xmlReader"></param>
        public void ULNores(XmlReader xmlReader)
        {
            Fields[002] = "2"; //ВидУчастника - ЮЛ
            Fields[003] = "2"; //нерезидент
            Fields[004] = xmlReader.GetAttribute("НаимЮЛ");
            Fields[028] = xmlReader.GetAttribute("КодСтатусаОтношений");
            Fields[029] = CnvDisDateToStrDate(xmlReader.GetAttribute("ДатаИзмененияСтатусаОтношений"));
            Fields[027] = xmlReader.GetAttribute("ДокСтатусаОтношений");
        }

        /// <summary>
        /// Разбор нерезидента - коммерческая организация юридическое лицо
        /// </summary>
        /// <param name="xmlReader"></param>
        public void KONoRes(XmlReader xmlReader)
        {
            Fields[002] = "3"; //ВидУчастника - КО
            Fields[003] = "2"; //нерезидент
            Fields[004] = xmlReader.GetAttribute("НаимКОНерезидент");
            // As in KOres, every '0' character is stripped from the status code.
            Fields[028] = xmlReader.GetAttribute("КодСтатусаОтношений").Replace("0", "");
            Fields[029] = CnvDisDateToStrDate(xmlReader.GetAttribute("ДатаИзмененияСтатусаОтношений"));
            Fields[027] = xmlReader.GetAttribute("ДокСтатусаОтношений");
        }

        /// <summary>
        /// Разбор нерезидента - Индивиддуальный предприниматель
        /// </summary>
        /// <param name="xmlReader"></param>
        public void IPNoRes(XmlReader xmlReader)
        {
            // Only the kind and residency codes are set; no attribute is read.
            Fields[002] = "4"; //ВидУчастника - ИП
            Fields[003] = "2"; //нерезидент
        }

        /// <summary>
        /// Fills name, address and contact slots 010–016 without touching the kind or residency
        /// codes.
        /// </summary>
        public void FioAdress(XmlReader xmlReader)
        {
            Fields[010] = xmlReader.GetAttribute("Фамилия");
            Fields[011] = xmlReader.GetAttribute("Имя");
            Fields[012] = xmlReader.GetAttribute("Отчество");
            Fields[013] = GetAdrIndex(xmlReader.GetAttribute("Адрес"));
            Fields[014] = GetAdr(xmlReader.GetAttribute("Адрес"));
            Fields[015] = xmlReader.GetAttribute("Телефон");
            Fields[016] = xmlReader.GetAttribute("Факс");
        }

        public void BirthFL(XmlReader xmlReader)
        {
            // Birth details go to slots 050–055, after every other participant slot.
            Fields[050] = CnvDisDateToStrDate(xmlReader.GetAttribute("ДатаРождения"));
            Fields[051] = xmlReader.GetAttribute("СтранаРождФЛ");
            Fields[052] = xmlReader.GetAttribute("Субъект");
            Fields[053] = xmlReader.GetAttribute("Район");
            Fields[054] = xmlReader.GetAttribute("ТипНП");
            Fields[055] = xmlReader.GetAttribute("НаселенныйПункт");
        }

        public void BillMember(XmlReader xmlReader)
        {
            // Either account element is accepted, and both write the same slots 037–042.
            if (xmlReader.IsStartElement("СчетУчастника") || xmlReader.IsStartElement("СчетУчастникаНР"))
            {
                Fields[037] = xmlReader.GetAttribute("РасчСчет");
                Fields[040] = xmlReader.GetAttribute("БИК_КОСчета");
                Fields[042] = xmlReader.GetAttribute("РегНомКОСчета");
                Fields[041] = xmlReader.GetAttribute("ОГРН_КОСчета");
                Fields[039] = xmlReader.GetAttribute("КорСчетКО");
            }
        }

        public void Passport(XmlReader xmlReader)
        {
            Fields[017] = xmlReader.GetAttribute("СерияП");
            Fields[018] = xmlReader.GetAttribute("НомерП");
            Fields[019] = xmlReader.GetAttribute("ВыданП");
            // Issuer text longer than 100 characters is cut to its first 99. For example, 150
            // characters become 99, while exactly 100 are kept.
            if (Fields[019].Length > 100)
            {
                Fields[019] = Fields[019].Substring(0, 99);
            }
            Fields[020] = CnvDisDateToStrDate(xmlReader.GetAttribute("ДатаВыдачиП"));
        }

        /// <summary>
        /// Разбор секции УчастникНоминальногоДержателя
        /// </summary>
        /// <param name="xmlReader"></param>
        public void UchNomd(XmlReader xmlReader)
        {
            // The nominee layout reuses slots 002 and 013–016 for owner type, country, address,
            // share and the Div1000 result of the contribution.
            if (xmlReader.IsStartElement("ПредставляетИнтересы"))
            {
                Fields[002] = xmlReader.GetAttribute("ТипВладельца");
                Fields[013] = xmlReader.GetAttribute("СтранаВладельца");
                Fields[014] = xmlReader.GetAttribute("АдресВладельца");
                Fields[015] = xmlReader.GetAttribute("ДоляВладельца");
                Fields[016] = Div1000(xmlReader.GetAttribute("ВзносВладельца"));
            }
        }

        /// <summary>
        /// Разбор секции ФЛВладелецНоминальногоДержателя
        /// </summary>
        /// <param name="xmlReader"></param>
        public void FlOwner_Nomd(XmlReader xmlReader)
        {
            if (xmlReader.IsStartElement("ФЛВладелец"))
            {
                // "1" marks an individual owner here; UlOwner_Nomd writes "2" for a legal entity
                // into the same slot.
                Fields[002] = "1";
                Fields[003] = xmlReader.GetAttribute("Фамилия");
                Fields[004] = xmlReader.GetAttribute("Имя");
                Fields[005] = xmlReader.GetAttribute("Отчество");
            }
        }

        /// <summary>
        /// Разбор секции Паспорт
        /// </summary>
        /// <param name="xmlReader"></param>
        public void Passport_Nomd(XmlReader xmlReader)
        {
            if (xmlReader.IsStartElement("Паспорт"))
            {
                // A value of "0" is stored as empty, for example "0" becomes "" while "1234" is
                // kept. Each attribute is read twice, once for the test and once for the value.
                Fields[006] = xmlReader.GetAttribute("СерияП") == "0" ? "" : xmlReader.GetAttribute("СерияП");
                Fields[007] = xmlReader.GetAttribute("НомерП") == "0" ? "" : xmlReader.GetAttribute("НомерП");
                Fields[008] = xmlReader.GetAttribute("ВыданП") == "0" ? "" : xmlReader.GetAttribute("ВыданП");
                Fields[009] = CnvDisDateToStrDate(xmlReader.GetAttribute("ДатаВыдачиП"));
            }
        }

        /// <summary>
        /// Разбор секции ЮЛВладелецКонтрагента
        /// </summary>
        /// <param name="xmlReader"></param>
        public void UlOwner_Nomd(XmlReader xmlReader)
        {
            if (xmlReader.IsStartElement("ЮЛВладелец"))
            {
                Fields[002] = "2";
                Fields[010] = xmlReader.GetAttribute("НаимЮЛ");
                // An OGRN of "0" becomes empty, so it counts as no OGRN in the next test.
                Fields[011] = xmlReader.GetAttribute("ОГРНЮЛ") == "0" ? "" : xmlReader.GetAttribute("ОГРНЮЛ");
                // When an OGRN remains, slot 013 is set to "RUS", replacing any owner country
                // UchNomd put there; called after UchNomd, this decides the stored country.
                if (Fields[011] != String.Empty)
                {
                    Fields[013] = "RUS";
                }
                Fields[012] = xmlReader.GetAttribute("ИННЮЛ");
            }
        }

        /// <summary>
        /// Разбор секции Контролер
        /// </summary>
        /// <param name="xmlReader"></param>
        public void Contr_Lizk(XmlReader xmlReader)
        {
            if (xmlReader.IsStartElement("Контролер"))
            {
                // In the controller layout the name goes to 002 and the type to 003, the reverse
                // of their attribute order; country and address slots 013–015 overlap the nominee
                // layout.
                Fields[003] = xmlReader.GetAttribute("ТипКонтролера");
                Fields[002] = xmlReader.GetAttribute("НаимЮЛКонтролера");
                Fields[004] = xmlReader.GetAttribute("ОГРНЮЛ_К");
                Fields[005] = xmlReader.GetAttribute("АдресК");
                Fields[013] = xmlReader.GetAttribute("СтранаК");
                Fields[014] = xmlReader.GetAttribute("АдресЕИОК");
                Fields[015] = xmlReader.GetAttribute("СтранаЕИОК");
            }
        }

        /// <summary>
        /// Разбор реквизитов ФИО контролера
        /// </summary>
        /// <param name="xmlReader"></param>
        public void Fio_Lizk(XmlReader xmlReader)
        {
            if (xmlReader.IsStartElement("ФИО"))
            {
                // Controller name parts take slots 006–008, between the OGRN/address slots and the
                // passport slots.
                Fields[006] = xmlReader.GetAttribute("Фамилия");
                Fields[007] = xmlReader.GetAttribute("Имя");
                Fields[008] = xmlReader.GetAttribute("Отчество");
            }
        }

        /// <summary>
        /// Разбор реквизитов паспортные данные контролера
        /// </summary>
        /// <param name="xmlReader"></param>
        public void Passport_Lizk(XmlReader xmlReader)
        {
            if (xmlReader.IsStartElement("Паспорт"))
            {
                // Unlike Passport_Nomd, "0" values are kept as they are.
                Fields[009] = xmlReader.GetAttribute("СерияП");
                Fields[010] = xmlReader.GetAttribute("НомерП");
                Fields[011] = xmlReader.GetAttribute("ВыданП");
                Fields[012] = CnvDisDateToStrDate(xmlReader.GetAttribute("ДатаВыдачиП"));
            }
        }

        /// <summary>
        /// Разбор реквизитов Дата рождения Контролера
        /// </summary>
        /// <param name="xmlReader"></param>
        public void BirthFL_Lizk(XmlReader xmlReader)
        {
            if (xmlReader.IsStartElement("РождениеФЛ"))
            {
                // Controller birth data goes to 016–021, not to 050–055 as in BirthFL.
                Fields[016] = CnvDisDateToStrDate(xmlReader.GetAttribute("ДатаРождения"));
                Fields[017] = xmlReader.GetAttribute("СтранаРождФЛ");
                Fields[018] = xmlReader.GetAttribute("Субъект");
                Fields[019] = xmlReader.GetAttribute("Район");
                Fields[020] = xmlReader.GetAttribute("ТипНП");
                Fields[021] = xmlReader.GetAttribute("НаселенныйПункт");
            }
        }
        /// <summary>
        /// Разбор реквизитов Предписание
        /// </summary>
        /// <param name="xmlReader"></param>
        public void UchPred(XmlReader xmlReader)
        {
            if (xmlReader.IsStartElement("ПредписаниеУчУчр"))
            {
                // The instruction layout uses only slot 002 for the letter date and 003 for its
                // number.
                Fields[002] = CnvDisDateToStrDate(xmlReader.GetAttribute("ДатаПисьма"));
                Fields[003] = xmlReader.GetAttribute("НомерПисьма");
            }
        }
    }

    /// <summary>
    /// Сравнение файлов климентов по содержанию данных формы
    /// </summary>
    public class ComparerKlokoFiles : KcConverter
    {
        /// <param name="fileFullNameLeft"></param>
        /// <param name="fileFullNameRight"></param>
        /// <returns></returns>
        public static List<string> CompareFiles(string fileFullNameLeft, string fileFullNameRight)
        {
            // Every finding is appended here in order, and the same list is returned to the
            // caller.
            List<string> messages = new List<string>();
            // Starts true and becomes false at the first difference of any kind; it decides the
            // closing verdict line.
            bool re = true;
            try
            {
                // Two instances are needed because getFormNames leaves each file's parsed lines
                // inside the converter passed to it, and the checks below read them from there.
                ComparerKlokoFiles leftKl = new ComparerKlokoFiles();
                ComparerKlokoFiles rightKl = new ComparerKlokoFiles();
                List<string> leftNames = new List<string>();
                List<string> rightNames = new List<string>();
                // The report codes are used only to drop service forms from each name list.
                string repCodeLeft = GetRepCodeFromFile(fileFullNameLeft);
                string repCodeRight = GetRepCodeFromFile(fileFullNameRight); 
                try
                {
                    leftNames = getFormNames(fileFullNameLeft, repCodeLeft, leftKl);
                }
                catch (FileNotFoundException)
                {
                    // A missing file ends the comparison with this single message, and the finally
                    // block still appends the completion line.
                    messages.Add(fileFullNameLeft + " не найден.");
                    return messages;
                }
                try
                { 
                    rightNames = getFormNames(fileFullNameRight, repCodeRight, rightKl);
                }
                catch (FileNotFoundException)
                {
                    messages.Add(fileFullNameRight + " не найден.");
                    return messages;
                }

                messages.Add("Начинаем сравнение файлов по содержанию форм с данными.");
                messages.Add(Path.GetFileName(fileFullNameLeft) + " и " + Path.GetFileName(fileFullNameRight));
                // составы форм должны быть одинаковыми.
                if (leftNames.Count != rightNames.Count)
                {
                    // The count check catches duplicate form names that the membership checks
                    // below cannot see, since Contains ignores repeats.
                    messages.Add("Состав форм неодинаковый!");
                    re = false;
                }
                // This pass finds forms present only in the right file; the loop over leftNames
                // below finds those present only in the left.
                foreach (string nm in rightNames)
                {
                    if (!leftNames.Contains(nm))
                    {
                        messages.Add("Форма '" + nm + "' отсутствует в " + Path.GetFileName(fileFullNameLeft));
                        re = false;
                    }
                }
                // код формы в зголовке идентифицирует различные почини отчетов.
                if (!leftKl.getFieldOut(leftKl.SolsavanStrings[0], 1).Equals(rightKl.getFieldOut(rightKl.SolsavanStrings[0], 1)))
                {
                    // The header form code is field 1 of the first line of each file.
                    messages.Add("Коды форм не совпадают '" + leftKl.getFieldOut(leftKl.SolsavanStrings[0], 1) + "' и '" +
                        rightKl.getFieldOut(rightKl.SolsavanStrings[0], 1) + "'");
                    re = false;
                }
                // Forms found in both files are compared line by line; forms missing from the
                // right are only reported.
                foreach (string nm in leftNames)
                {
                    if (!rightNames.Contains(nm))
                    {
                        messages.Add("Форма '" + nm + "' отсутствует в " + Path.GetFileName(fileFullNameRight));
                        re = false;
                    }
                    else
                    {
                        // Lines are matched by offset from each form's start, so a form may sit at
                        // different positions in the two files.
                        int leftBegin = leftKl.seekFormLine(nm);
                        int rightBegin = rightKl.seekFormLine(nm);
                        // Only the left form's extent drives the walk, up to its line whose field
                        // 0 is END_FORM; that END_FORM line itself is not compared.
                        for (int i = leftBegin; leftKl.getFieldOut(leftKl.SolsavanStrings[i], 0) != "END_FORM"; i++)
                        {
                            try
                            {
                                // Whole lines are compared as strings, so any character difference
                                // counts.
                                if (leftKl.SolsavanStrings[i] != rightKl.SolsavanStrings[i - leftBegin + rightBegin])
                                {
                                    messages.Add("Форма " + nm + " строка " + (i + 1 - leftBegin).ToString() + " не совпадает");
                                    messages.Add(Path.GetFileName(fileFullNameLeft) + " - " + leftKl.SolsavanStrings[i]);
                                    messages.Add(Path.GetFileName(fileFullNameRight) + " - " + rightKl.SolsavanStrings[i - leftBegin + rightBegin]);
                                    re = false;                                    
                                }
                            }
                            catch
                            {
                                // An exception here, such as an index past the end of the right
                                // array, marks the reports as different and the loop goes on, so
                                // each such line adds this message.
                                re = false;
                                messages.Add("Форма " + nm + " не совпадает");
                            }
                        }
                    }
                }
                if (re)
                {
                    messages.Add("Отчеты совпадают.");
                }
                else
                {
                    messages.Add("Отчеты не совпадают.");
                }
                return messages;
            }
            finally
            {
                // The finally block runs after the return value is fixed but before control
                // leaves. Since that value is this same list, the caller sees this line last, also
                // after the early returns.
                messages.Add("Сравнение завершено");
            }
        }

        /// <summary>
        /// Исключаем из списка имен форм служебные формы
        /// </summary>
        /// <param name="FormNames"></param>
        /// <param name="repCode"></param>
        /// <returns></returns>
        private static List<string> excludeServiceForms(List<string>FormNames, string repCode)
        {
            List<string> retlist = new List<string>();
            string num = repCode;
            // For codes longer than two characters, num is the trimmed pair at positions 1–2. For
            // example, "X12" gives "12", so "OED_12" and "SOD_12" are dropped; shorter codes are
            // used whole.
            if (num.Length > 2)
            {
                num = num.Substring(1, 2).Trim();
            }

            foreach (string el in FormNames)
            {
                // Dropped names are "REKW", the report's "_PROT" form and the OED_/SOD_ forms for
                // num; all other names keep their order.
                if (el != "REKW" && el != repCode + "_PROT" && el != "OED_" + num && el != "SOD_" + num)
                {
                    retlist.Add(el)
                        ;
                }
            }
            return retlist;
        }

        /// <summary>
        /// Выбираем из указанного файла только имена форм
        /// </summary>
        /// <param name="fileFullName"></param>
        /// <param name="repCode"></param>
        /// <param name="klConv"></param>
        /// <returns></returns>
        private static List<string> getFormNames(string fileFullName, string repCode, KcConverter klConv)
        {
            List<string> FormNames = new List<string>();
            string solsavan;
            // The file is read whole as code page 1251 text.
            using (StreamReader sr = new StreamReader(fileFullName, Encoding.GetEncoding(1251)))
            {
                solsavan = sr.ReadToEnd();
            }
            // This fills klConv.SolsavanStrings, which CompareFiles later reads through the same
            // converter.
            klConv.GetSolsavanStrings(solsavan);
            for (int i = 0; i < klConv.SolsavanStrings.Length; i++)
            {
                string Str = klConv.SolsavanStrings[i];
                if (klConv.getFieldOut(Str, 0) == "BEGIN_FORM")
                {
                    // The form name is field 1 of each BEGIN_FORM line; names are kept in file
                    // order, with duplicates.
                    FormNames.Add(klConv.getFieldOut(Str, 1));
                }
            }
            return excludeServiceForms(FormNames, repCode);
        }
    }
}
