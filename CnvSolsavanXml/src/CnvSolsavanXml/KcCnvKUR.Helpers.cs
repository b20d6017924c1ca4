using System;
using System.Xml;

namespace CnvSolsavanXml
{
    partial class KcCnvKUR : KcConverter
    {
        /// <summary>
        /// Рабочая строка
        /// </summary>
        private string ss;

        /// <summary>
        /// Список рисков "ключ*значение!,": наименование*код (R1_13_2), код*наименование (подраздел 2.8)
        /// </summary>
        private string s_in_risk, s_in_risk_2;

        /// <summary>
        /// Найденное значение риска
        /// </summary>
        private string kod_in_riska;

        /// <summary>
        /// Форма, из которой набраны строки текущего вопроса раздела 1
        /// </summary>
        private string num_form;

        /// <summary>
        /// Строки текущей записи
        /// </summary>
        private string[] myStringArray = new string[10000];

        /// <summary>
        /// Коды направлений и подразделений подраздела 2.8
        /// </summary>
        private int[] myIntArray1 = new int[150], myIntArray2 = new int[150];

        /// <summary>
        /// Вопросы раздела 1 с блоком во19 (даты оценки эффективности и подразделения) и во23 (даты оценки и даты изменений)
        /// </summary>
        private string s_vo19 = ",33,44,79,95,105,113,133,149,157,170,177,184,196,202,209,233,243,256,263,270,283,302,309,315,321,331,338,345,355,361,369," +
            "385,391,404,422,435,446,459,466,473,485,506,519,526,533,551,569,576,589,606,614,628,641,648,661,668,675,686,",
            s_vo23 = ",35,46,81,97,107,135,151,159,172,179,186,198,204,211,235,245,258,265,272,289,304,311,317,333,340,347,357,363,371," +
            "387,393,406,424,437,448,461,468,475,487,508,521,528,535,553,571,578,591,608,616,630,643,650,663,670,677,688,";

        /// <summary>
        /// Вопросы, у которых графы даты утверждения и органа (4, 5, 7) заняты иным блоком: во1 не пишется
        /// </summary>
        private string s_vo_in = ",2,23,32,42,60,77,84,88,94,101,112,120,128,131,138,143,148,156,162,176,181,190,195,201,227,231,242,248,262,267,278," +
            "296,300,308,314,323,337,342,351,354,360,376,383,390,396,408,430,434,445,451,465,470,479,493,505,511,525,539,542,564,568,575,581,605,610,620,681,";

        /// <summary>
        /// Дописать значение к атрибуту (пустое не пишется)
        /// </summary>
        private void AppendAttribute(XmlElement elt, string name, string value)
        {
            // Appends to the current value, so two calls with "ab" and "cd" give "abcd". An empty
            // value changes nothing and never creates the attribute.
            if (value != "") elt.SetAttribute(name, elt.GetAttribute(name) + value);
        }

        /// <summary>
        /// Обязательный атрибут
        /// </summary>
        private void AppendAttribute_2(XmlElement elt, string name, string value)
        {
            // Always writes, even an empty value, and replaces what was there.
            elt.SetAttribute(name, value);
        }

        /// <summary>
        /// Оценки рисков: форма R1_1 … R1_12 в Подраздел_1_12
        /// </summary>
        private void processR1Form(string form)
        {
            for (int jj = seekFormLine(form); jj < SolsavanStrings.Length; jj++)
            {
                if (isEndForm(SolsavanStrings[jj])) break;
                ProcessLine_Razd1_13(SolsavanStrings[jj], form);
            }
        }

        /// <summary>
        /// Документы последнего вопроса форм R1_1 … R1_12
        /// </summary>
        private void processR1Form_Docum(string form)
        {
            // Any form name other than "R1_13" selects the ten-field tail layout in
            // ProcessLine_Docum.
            ProcessLine_Docum(form, kol_doc);
        }

        /// <summary>
        /// Строка формы раздела 1: "О" - вопрос, "Д" - продолжение (пояснение, комментарий, документы).
        /// В R1_13 строка без номера вопроса открывает иной значимый риск. Последние 4 графы - признаки строки,
        /// перед ними 6 граф документа (в R1_13 еще 2 графы риска), перед документом - комментарий.
        /// </summary>
        private void ProcessLine_Razd1_13(string line, string form)
        {
            // Fields are counted by the "," separator, so indexes from the end stay right whatever
            // the line length. For example, a 30-field line outside R1_13 has the comment at 19,
            // the document at 20–25 and the flags at 26–29.
            int n = line.Split(new string[] { "\",\"" }, StringSplitOptions.None).Length;
            bool pr_o = getFieldComma(line, n - 4) == "О";

            // A new question first closes the previous one in this order: Пояснение, the "во"
            // block, documents, then ДопКоммент. That order fixes the child order of Вопрос, and
            // it must run before r1_71, r1_74 and r1_88 are replaced below.
            if (pr_o)
            {
                // Завершение предыдущего вопроса
                if (pr_poaysn > 0)
                {
                    r1_7.AppendChild(r1_71);
                    pr_poaysn = 0;
                }
                if (pr_1_74 > 0)
                {
                    r1_7.AppendChild(r1_74);
                    pr_1_74 = 0;
                }
                // num_form still names the previous question's form here; it is updated only after
                // this flush.
                ProcessLine_Docum(num_form, kol_doc);
                kol_doc = 0;
                if (pr_komment > 0)
                {
                    r1_7.AppendChild(r1_88);
                    pr_komment = 0;
                }
            }
            num_form = form;

            // A line without a question number is not counted in kod_nepred and is not buffered
            // for documents.
            if (getFieldComma(line, 0) == "")
            {
                if (pr_o & (form == "R1_13"))
                {
                    r23 = xml.CreateElement("ИнРиск");
                    // The risk name is looked up ignoring case. An unknown name gives an empty
                    // КодИнРиска.
                    Shershe_la_Risk(getFieldComma(line, n - 5), 1);
                    AppendAttribute_2(r23, "КодИнРиска", kod_in_riska);
                    dat22.AppendChild(r23);
                }
                return;
            }
            // kod_nepred counts data lines. A zero total makes the caller write НетДанных.
            kod_nepred++;

            if (pr_o)
            {
                r1_7 = xml.CreateElement("Вопрос");
                AppendAttribute_2(r1_7, "NВопроса", getFieldComma(line, 0));
                AppendAttribute_2(r1_7, "Ответ", getFieldComma(line, 1));
                AppendAttribute(r1_7, "КомментДругое", getFieldComma(line, 3));
                // R1_13 questions hang under the current ИнРиск, so a numberless О line must come
                // before the first question.
                if (form == "R1_13") r23.AppendChild(r1_7);
                else dat22.AppendChild(r1_7);
                r1_71 = xml.CreateElement("Пояснение");
                r1_88 = xml.CreateElement("ДопКоммент");
                // Commas on both sides keep "3" from matching inside ",33,".
                ss = "," + getFieldComma(line, 0) + ",";
                r1_74 = xml.CreateElement(s_vo19.IndexOf(ss) != -1 ? "во19_ДатыОцЭфф" : s_vo23.IndexOf(ss) != -1 ? "во23_ДатыНеобВнесИзм" : "во1_ДатаУтв");
            }

            // Строка блока "во": дата оценки (графа 10) и подразделение (12, 14, в R1_9 на графу правее),
            // дата оценки и дата изменения (15, в R1_9 - 16), у прочих вопросов - дата утверждения и орган (4, 5, 7)
            int a = (form == "R1_9") ? 1 : 0;
            XmlElement elt = xml.CreateElement("Дата"), elt2 = xml.CreateElement(r1_74.Name == "во19_ДатыОцЭфф" ? "Подразделение" : "ДатаИзмен");
            // Numbered from 1 by the Дата elements already kept for this question.
            AppendAttribute_2(elt, "ПорНом", (pr_1_74 + 1).ToString());
            AppendAttribute_2(elt2, "ПорНом", "1");
            if (r1_74.Name == "во19_ДатыОцЭфф")
            {
                AppendAttribute(elt, "ДатаОцЭфф", CnvStrDateToDisDate(getFieldComma(line, 10)));
                AppendAttribute(elt2, "КодПодр", getFieldComma(line, 12 + a));
                AppendAttribute(elt2, "НаимИнПодр", getFieldComma(line, 14 + a));
            }
            else if (r1_74.Name == "во23_ДатыНеобВнесИзм")
            {
                AppendAttribute(elt, "ДатаОценки", CnvStrDateToDisDate(getFieldComma(line, 10)));
                AppendAttribute(elt2, "ДатаИзм", CnvStrDateToDisDate(getFieldComma(line, 15 + a)));
            }
            else if (s_vo_in.IndexOf("," + getFieldComma(line, 0) + ",") == -1)
            {
                AppendAttribute(elt, "ДатаУтв", CnvStrDateToDisDate(getFieldComma(line, 4)));
                AppendAttribute(elt, "КодОргана", getFieldComma(line, 5));
                AppendAttribute(elt, "НаимИнОргана", getFieldComma(line, 7));
            }
            // ПорНом is always present, so more than one attribute means real data was added.
            if (elt2.Attributes.Count > 1) elt.AppendChild(elt2);
            if (elt.Attributes.Count > 1 || elt.HasChildNodes)
            {
                r1_74.AppendChild(elt);
                pr_1_74++;
            }

            // Пояснение
            ss = getFieldComma(line, form == "R1_1" ? 11 : form == "R1_5" ? 10 : form == "R1_9" ? 17 : form == "R1_11" ? 21 : 16);
            // Column by form: R1_1 uses 11, R1_5 uses 10, R1_9 uses 17, R1_11 uses 21, all others
            // use 16. Pieces from continuation lines are joined into one attribute.
            if (ss != "")
            {
                AppendAttribute(r1_71, "Пояснение", ss);
                pr_poaysn++;
            }

            // Комментарий
            ss = getFieldComma(line, n - (form == "R1_13" ? 13 : 11));
            if (ss != "")
            {
                AppendAttribute(r1_88, "ПояснКОтвету", ss);
                pr_komment++;
            }

            // Holds up to 10000 lines per question; one more throws IndexOutOfRangeException.
            myStringArray[kol_doc] = line;
            kol_doc++;
        }

        /// <summary>
        /// Документы вопроса из набранных строк
        /// </summary>
        private void ProcessLine_Docum(string form, int kol)
        {
            string[] names = { "ТехНомер", "NГлавы", "NРаздела", "NСтр", "NПункта", "Другое" };
            int pr1 = 0;
            // k_d is a field, so this call resets any outer loop that counts with it. Rows with
            // all six document fields empty are skipped, so ПорНом has no gaps.
            for (k_d = 0; k_d < kol; k_d++)
            {
                ss = myStringArray[k_d];
                int n = ss.Split(new string[] { "\",\"" }, StringSplitOptions.None).Length - (form == "R1_13" ? 12 : 10);
                string t = "";
                for (int i = 0; i < 6; i++) t += getFieldComma(ss, n + i);
                if (t != "")
                {
                    XmlElement elt = xml.CreateElement("Документ");
                    pr1++;
                    AppendAttribute_2(elt, "ПорНом", pr1.ToString());
                    for (int i = 0; i < 6; i++) AppendAttribute(elt, names[i], getFieldComma(ss, n + i));
                    r1_7.AppendChild(elt);
                }
                // Slots are cleared but kol is left alone; callers reset kol_doc themselves.
                myStringArray[k_d] = null;
            }
        }

        /// <summary>
        /// Поиск риска в s_in_risk по ключу: reg = 1 - наименование (без учета регистра), 2 - код.
        /// Значение - в kod_in_riska ("" если не найден)
        /// </summary>
        private void Shershe_la_Risk(string s, int reg)
        {
            // Entries are "key*value!,". The "!," prefix lets the first entry match too, and the
            // "*" after the key stops a key from matching a longer one. For example,
            // "!,A*1!,B*2!," with key "B" finds "!,B*" and returns "2".
            string t = "!," + s_in_risk, k = "!," + s + "*";
            int i = (reg == 1) ? t.ToUpper().IndexOf(k.ToUpper()) : t.IndexOf(k);
            kod_in_riska = "";
            if (i == -1) return;
            i += k.Length;
            // Every entry must end with "!,"; otherwise IndexOf gives -1 and Substring throws.
            kod_in_riska = t.Substring(i, t.IndexOf("!,", i) - i);
        }
    }
}
