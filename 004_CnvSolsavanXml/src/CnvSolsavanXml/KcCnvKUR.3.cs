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
        /// Дописать значение к атрибуту (пустое не пишется)
        /// </summary>
        private void AppendAttribute(XmlElement elt, string name, string value)
        {
            if (value != "") elt.SetAttribute(name, elt.GetAttribute(name) + value);
        }

        /// <summary>
        /// Обязательный атрибут
        /// </summary>
        private void AppendAttribute_2(XmlElement elt, string name, string value)
        {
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
            ProcessLine_Docum(form, kol_doc);
        }

        /// <summary>
        /// Строка формы раздела 1: "О" - вопрос, "Д" - продолжение (пояснение, комментарий, документы).
        /// В R1_13 строка без номера вопроса открывает иной значимый риск. Последние 4 графы - признаки строки,
        /// перед ними 6 граф документа (в R1_13 еще 2 графы риска), перед документом - комментарий.
        /// </summary>
        private void ProcessLine_Razd1_13(string line, string form)
        {
            int n = line.Split(new string[] { "\",\"" }, StringSplitOptions.None).Length;
            bool pr_o = getFieldComma(line, n - 4) == "О";

            if (pr_o)
            {
                // Завершение предыдущего вопроса
                if (pr_poaysn > 0)
                {
                    r1_7.AppendChild(r1_71);
                    pr_poaysn = 0;
                }
                ProcessLine_Docum(num_form, kol_doc);
                kol_doc = 0;
                if (pr_komment > 0)
                {
                    r1_7.AppendChild(r1_88);
                    pr_komment = 0;
                }
            }
            num_form = form;

            if (getFieldComma(line, 0) == "")
            {
                if (pr_o & (form == "R1_13"))
                {
                    r23 = xml.CreateElement("ИнРиск");
                    Shershe_la_Risk(getFieldComma(line, n - 5), 1);
                    AppendAttribute_2(r23, "КодИнРиска", kod_in_riska);
                    dat22.AppendChild(r23);
                }
                return;
            }
            kod_nepred++;

            if (pr_o)
            {
                r1_7 = xml.CreateElement("Вопрос");
                AppendAttribute_2(r1_7, "NВопроса", getFieldComma(line, 0));
                AppendAttribute_2(r1_7, "Ответ", getFieldComma(line, 1));
                AppendAttribute(r1_7, "КомментДругое", getFieldComma(line, 3));
                if (form == "R1_13") r23.AppendChild(r1_7);
                else dat22.AppendChild(r1_7);
                r1_71 = xml.CreateElement("Пояснение");
                r1_88 = xml.CreateElement("ДопКоммент");
            }

            // Пояснение
            ss = getFieldComma(line, form == "R1_1" ? 11 : form == "R1_5" ? 10 : form == "R1_9" ? 17 : form == "R1_11" ? 21 : 16);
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
                myStringArray[k_d] = null;
            }
        }

        /// <summary>
        /// Поиск риска в s_in_risk по ключу: reg = 1 - наименование (без учета регистра), 2 - код.
        /// Значение - в kod_in_riska ("" если не найден)
        /// </summary>
        private void Shershe_la_Risk(string s, int reg)
        {
            string t = "!," + s_in_risk, k = "!," + s + "*";
            int i = (reg == 1) ? t.ToUpper().IndexOf(k.ToUpper()) : t.IndexOf(k);
            kod_in_riska = "";
            if (i == -1) return;
            i += k.Length;
            kod_in_riska = t.Substring(i, t.IndexOf("!,", i) - i);
        }
    }
}
