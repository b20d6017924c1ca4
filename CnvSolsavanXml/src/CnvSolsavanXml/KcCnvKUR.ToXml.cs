/*
 * Builds the XML text of report form 0409111 from one delimited input string. GetSolsavanStrings
 * splits the input into SolsavanStrings, and each named block (found by seekFormLine and closed by
 * the first line isEndForm accepts) becomes one section or subsection under Данные111. Many blocks
 * follow one pattern: a row with a marker value opens a new element, and the rows that follow are
 * buffered in myStringArray and turned into child lists when the next marked row or the block end
 * arrives. Counters, buffers, the current section elements and the risk lookup text are class
 * fields shared by all steps, so the resets before each block matter. Shershe_la_Risk is called
 * after s_in_risk has been set, and its answer is read from kod_in_riska. If kod_nepred is zero at
 * the end, Данные111 is replaced by НетДанных before the explanatory, protocol and reference
 * outputs are made and the document is saved into the returned string.
 */
using System;
using System.Xml;
using System.Xml.Xsl;
using System.Windows.Forms;

namespace CnvSolsavanXml
{
    partial class KcCnvKUR : KcConverter
    {
        /// <summary>
        /// Only inl[0] is read. outl points at out1 from the start and is never given another
        /// array, so the result is whatever string ends up in out1[0] once the XML has been built,
        /// saved and stripped of its xmlns.
        /// </summary>
        public override void ConvertToXmlLine(string[] inl, out string[] outl)
        {
            string[] out1 = {""};
                   
            outl = out1;

            out1[0]= "";
            
            // Разбор входной строки
            GetSolsavanStrings(inl[0]);
                        
            // Создание корневого элемента Файл
            xml = new XmlDocument();
            createRoot("Ф0409111", "urn:cbr-ru:rep0409111:v1.0.4.5");

            // Создание заголовочной части - реквизиты сведений и отчета   
            servRekvLine();
                        
            // Корневой элемент ДанныеРеспондента
            XmlElement elt_root = xml.DocumentElement;
            elt_root.SetAttribute("ВидОтчета", "Основной");
            elt_root.SetAttribute("КодФормы", "111");
            elt_root.SetAttribute("ОКУД", "0409111");
            elt_root.SetAttribute("Периодичность", "годовая");
            // Составитель is looked up by name on the root that servRekvLine filled in. If it or
            // its ГлавБух child is missing, the indexer returns null and the next two lines throw,
            // so this step depends on servRekvLine having built both.
            XmlElement srlt = (XmlElement)elt_root["Составитель"];
            XmlNode elt = srlt["ГлавБух"];
            srlt.RemoveChild(elt);

            // Данные111 holds every section built below. It is attached to the root now and is
            // detached again at the end when no counted data rows were found.
            XmlElement root = xml.CreateElement("Данные111");
            elt_root.AppendChild(root);
            int jj = 0; int ii = 0;
            string s, sss, stroka;
            // speckod lists the risk codes already written, with a comma before and after each
            // code, so a lookup for ",code," cannot match part of a longer code. For example,
            // after codes 3 and 12 it reads ",3,12,", and a later code 1 is not found.
            string speckod = ",";
            stroka = ""; speckod = ",";
            // Раздел 0 - Описание Значимых Рисков
            XmlElement elt_zir = xml.CreateElement("ЗначИнРиски");
            root.AppendChild(elt_zir);
            // Each block below uses the same scan: seekFormLine gives the index of the block's
            // first line, the loop runs until isEndForm accepts a line or the array ends, and a
            // line that cannot be read is treated as an empty string.
            jj = seekFormLine("R1_13_2");
            for (; jj < SolsavanStrings.Length; jj++)
            {
                try
                {
                    stroka = SolsavanStrings[jj];
                }
                catch
                {
                    stroka = "";
                }
                if (isEndForm(stroka)) break;

                // A row takes part only if its code (field 0) or its name (field 1) is non-empty,
                // so blank separator rows add nothing.
                if ((getFieldComma(stroka, 0) != "") || (getFieldComma(stroka, 1) != ""))
                {
                    // Every row that takes part, duplicates included, adds a "name*code!," pair to
                    // s_in_risk. Later steps pass risk names to Shershe_la_Risk while s_in_risk
                    // holds this text. s_in_risk is not cleared here, so the pairs are added to
                    // whatever value it already has.
                    s_in_risk = s_in_risk + getFieldComma(stroka, 1) + "*" + getFieldComma(stroka, 0) + "!,";
                    // A code produces one Риск element only the first time it is seen. With rows
                    // coded 3, 5 and 3, speckod goes from "," to ",3," and then to ",3,5,", and
                    // the second 3 is skipped. A row with an empty code is checked as ",," and so
                    // passes only once.
                    if (speckod.IndexOf("," + getFieldComma(stroka, 0) + ",") == -1)
                    {
                        XmlElement elt_r = xml.CreateElement("Риск");
                        AppendAttribute_2(elt_r, "КодИнРиска", getFieldComma(stroka, 0));
                        AppendAttribute_2(elt_r, "НаимИнРиска", getFieldComma(stroka, 1));
                        speckod = speckod + getFieldComma(stroka, 0) + ",";
                        elt_zir.AppendChild(elt_r);
                    }
                }
            }
            // s_in_risk_2 keeps this state of the list. Subsections 2.8 and 2.15 replace s_in_risk
            // with other lists and then copy this snapshot back from it.
            s_in_risk_2 = s_in_risk;
            // If speckod still holds only its starting comma, no Риск was written, so the empty
            // ЗначИнРиски container is taken out again.
            if (speckod == ",") root.RemoveChild(elt_zir);
                       
            // Раздел 1 - Оценки Значимых Рисков
            dat = xml.CreateElement("Раздел1");
            // dat and dat22 are class fields, not locals. They point at Раздел1 and Подраздел_1_12
            // while the R1 forms are processed below.
            dat22 = xml.CreateElement("Подраздел_1_12");
            dat.AppendChild(dat22);
            root.AppendChild(dat);

            // Оценки рисков
            processR1Form("R1_1");
            // The twelve R1 forms are handled in a fixed order. The flags pr_poaysn, pr_1_74 and
            // pr_komment and the elements r1_7, r1_71, r1_74 and r1_88 read just after are fields
            // that this method does not set before reading them. They are used as they stand after
            // these calls.
            processR1Form("R1_2");
            processR1Form("R1_3");
            processR1Form("R1_4");
            processR1Form("R1_5");
            processR1Form("R1_6");
            processR1Form("R1_7");
            processR1Form("R1_8");
            processR1Form("R1_9");
            processR1Form("R1_10");
            processR1Form("R1_11");
            processR1Form("R1_12");

            // This closes the pending r1_7 part. With no explanation flag set, only r1_74 is added
            // to r1_7. With pr_poaysn set, r1_71 goes in first, r1_7 is attached to dat22, and
            // then r1_74 follows, so r1_71 always comes before r1_74. The single & acts as a
            // logical AND on the two comparisons.
            if (pr_poaysn == 0 & pr_1_74 > 0)
            {
                r1_7.AppendChild(r1_74);
                pr_1_74 = 0;
            }

            if (pr_poaysn > 0)
            {
                r1_7.AppendChild(r1_71);
                dat22.AppendChild(r1_7);
                // Each flag is set back to zero as soon as its element has been placed, so the
                // R1_13 pass below starts with cleared flags.
                pr_poaysn = 0;
                if (pr_1_74 > 0)
                {
                    r1_7.AppendChild(r1_74);
                    pr_1_74 = 0;
                }

            }
            // kol_doc is zeroed right after the document step so that the count does not carry
            // over into the R1_13 pass.
            processR1Form_Docum("555");
            kol_doc = 0;
            // The comment element r1_88 is added after r1_71 and r1_74, so in r1_7 it comes after
            // them.
            if (pr_komment > 0)
            {
                r1_7.AppendChild(r1_88);
                pr_komment = 0;
            }

            // Подразел оценок риска НА
            dat22 = xml.CreateElement("Подраздел_13");
            dat.AppendChild(dat22);
            root.AppendChild(dat);

            stroka = "";
            jj = 0;
            kol_doc = 0;
            num_form = "";
            // ii counts the lines passed to ProcessLine_Razd1_13. That count decides at the end of
            // this part whether Подраздел_13 is kept.
            jj = seekFormLine("R1_13");
            for (; jj < SolsavanStrings.Length; jj++)
            {
                try
                {
                    stroka = SolsavanStrings[jj];
                }
                catch
                {
                    stroka = "";
                }
                if (isEndForm(stroka)) break;
                ProcessLine_Razd1_13(stroka, "R1_13");
                ii++;
            }

            // This is the same closing sequence as for R1_1 to R1_12, except that r1_7 is attached
            // to r23 instead of dat22. The order r1_71, then r1_74, then r1_88 is the same.
            if (pr_1_74 > 0 & pr_poaysn == 0)
            {
                r1_7.AppendChild(r1_74);
                pr_1_74 = 0;
            }
            npp = 0; npp_1 = 0;
            if (pr_poaysn > 0)
            {
                r1_7.AppendChild(r1_71);
                r23.AppendChild(r1_7);
                pr_poaysn = 0; 
                if (pr_1_74 > 0)
                {
                    r1_7.AppendChild(r1_74);
                    pr_1_74 = 0;
                }
                
                        }
            // num_form and kol_doc were cleared before the R1_13 loop. They are passed here with
            // whatever value they have after that loop.
            ProcessLine_Docum(num_form, kol_doc);
            kol_doc = 0;
            if (pr_komment > 0)
            {
                r1_7.AppendChild(r1_88);
                pr_komment = 0;
            }

            // When R1_13 supplied no lines, the empty Подраздел_13 is removed while Раздел1 stays.
            if (ii == 0) dat.RemoveChild(dat22);


            // Раздел 2 - Структура Риск Менеджмента
            jj = 0;

            // Раздел2 is attached to the data element at once. Its subsections are added in order
            // 2.1 to 2.15, and most are removed again when their block is empty.
            dat = xml.CreateElement("Раздел2");
            XmlElement r2_11 = xml.CreateElement("Подраздел2_1");
            dat.AppendChild(r2_11);
            root.AppendChild(dat);
            XmlElement elt_r21 = xml.CreateElement("Подразделение");
            XmlElement elt_r21_1 = xml.CreateElement("Куратор");
            XmlElement elt_r21_2 = xml.CreateElement("Функция");

            // The counters and the buffer index are class fields used by every block, so each
            // subsection zeroes them before its scan.
            stroka = ""; ii = 0; npp = 0; npp_1 = 0; kol_doc = 0;
            // Подраздел 2.1	Организация внутреннего контроля
            jj = seekFormLine("R2_1");
            for (; jj < SolsavanStrings.Length; jj++)
            {
                try
                {
                    stroka = SolsavanStrings[jj];
                }
                catch
                {
                    stroka = "";
                }
                if (isEndForm(stroka)) break;
                // kod_nepred counts rows in the R2_1, R2_2, F111_R3, GLOSS and KUR_OP blocks. It
                // is not reset in this method, and its final value decides whether the report is
                // written as data or as НетДанных.
                kod_nepred++;
                // In 2.1, a row with field 21 equal to О1 or О2 starts a new department. Its
                // curators are added while rows are read. Its Функция elements are added only when
                // the next starting row or the block end empties myStringArray, so inside one
                // department the functions always come after the curators.
                if ((getFieldComma(stroka, 21) == "О1") || (getFieldComma(stroka, 21) == "О2"))
                {
                    // The buffered rows of the previous department, including its own starting
                    // row, are turned into numbered Функция elements on elt_r21. elt_r21 still
                    // points at that department because the new one is created only further down.
                    // A row gives a function when field 15 or field 18 is set, and field 18 wins.
                    // For example, rows (15="A") and (18="X", 19="text") give ПорНом 1 with Код A,
                    // and ПорНом 2 with Код X and its decoding.
                    if (kol_doc > 0)      //разложить по частям прошлую запись при вставке новой!
                    {
                        int pr1 = 0;
                        k_d = 0;
                        while (k_d < kol_doc)
                        {
                            ss = myStringArray[k_d];
                            if ((getFieldComma(ss, 15) != "") || (getFieldComma(ss, 18) != ""))
                            {
                                elt_r21_2 = xml.CreateElement("Функция");
                                AppendAttribute(elt_r21_2, "ПорНом", (pr1 + 1).ToString()); pr1++;
                                if (getFieldComma(ss, 18) != "")
                                {
                                    elt_r21_2.SetAttribute("Код", getFieldComma(ss, 18));
                                    elt_r21_2.SetAttribute("РасшифИнКода", getFieldComma(ss, 19));
                                }
                                else elt_r21_2.SetAttribute("Код", getFieldComma(ss, 15));
                                elt_r21.AppendChild(elt_r21_2);
                            }
                            // Emptied slots are set to null and kol_doc is zeroed, so the next
                            // department's rows start again at index 0.
                            myStringArray[k_d] = null;
                            k_d++;
                        }
                        kol_doc = 0;
                    }

                    // The starting row itself is buffered first, so the function columns on that
                    // same row count for its department.
                    myStringArray[kol_doc] = stroka;
                    kol_doc++;

                    npp = 0;
                    elt_r21 = xml.CreateElement("Подразделение");
                    // The department number joins the level fields with dots. With fields 0, 1 and
                    // 2 equal to 4, 2 and 7, an О1 row gives "4.2" and an О2 row gives "4.2.7".
                    if (getFieldComma(stroka, 21) == "О1") elt_r21.SetAttribute("НомерПодр", getFieldComma(stroka, 0)+ "." + getFieldComma(stroka, 1));
                    if (getFieldComma(stroka, 21) == "О2") elt_r21.SetAttribute("НомерПодр", getFieldComma(stroka, 0)+ "." + getFieldComma(stroka, 1) + "." + getFieldComma(stroka, 2));
                    elt_r21.SetAttribute("НаимПодр", getFieldComma(stroka, 3));
                    elt_r21.SetAttribute("Фамилия", getFieldComma(stroka, 4));
                    elt_r21.SetAttribute("Имя", getFieldComma(stroka, 5));
                    if (getFieldComma(stroka, 6) != "")
                        elt_r21.SetAttribute("Отчество", getFieldComma(stroka, 6));
                    elt_r21.SetAttribute("ДолжРуковод", getFieldComma(stroka, 7));
                    if (getFieldComma(stroka, 20) != "")
                        elt_r21.SetAttribute("Примечание", getFieldComma(stroka, 20));

                    // The curator on the starting row always gets ПорНом 1, because npp was just
                    // set back to zero. The patronymic, the subordinate unit's name and its number
                    // are written only when non-empty.
                    elt_r21_1 = xml.CreateElement("Куратор");
                    elt_r21_1.SetAttribute("ПорНом", (npp + 1).ToString());
                    elt_r21_1.SetAttribute("Фамилия", getFieldComma(stroka, 8));
                    elt_r21_1.SetAttribute("Имя", getFieldComma(stroka, 9));
                    if (getFieldComma(stroka, 10) != "")
                        elt_r21_1.SetAttribute("Отчество", getFieldComma(stroka, 10));
                    elt_r21_1.SetAttribute("ДолжКуратор", getFieldComma(stroka, 11));
                    // Only position code 9 also brings the free-text position from field 12.
                    if (getFieldComma(stroka, 11) == "9")
                        elt_r21_1.SetAttribute("РасшифДолж", getFieldComma(stroka, 12));
                    if (getFieldComma(stroka, 13) != "")
                        elt_r21_1.SetAttribute("НаимПодрПодчин", getFieldComma(stroka, 13));
                    if (getFieldComma(stroka, 14) != "")
                        elt_r21_1.SetAttribute("НомПодрПодчин", getFieldComma(stroka, 14));
                    elt_r21.AppendChild(elt_r21_1);
                    r2_11.AppendChild(elt_r21);
                }
                // Other rows are buffered for the function pass. They also add a further curator
                // when any name field (8 to 10) is filled. npp is increased before the number is
                // built, so a starting row followed by two curator rows gives ПорНом 1, 2 and 3.
                // Rows with empty names only feed the functions.
                if ((getFieldComma(stroka, 21) != "О1") & (getFieldComma(stroka, 21) != "О2"))
                {
                    myStringArray[kol_doc] = stroka;
                    kol_doc++;

                    if ((getFieldComma(stroka, 8) + getFieldComma(stroka, 9) + getFieldComma(stroka, 10)) != "")
                    {
                        elt_r21_1 = xml.CreateElement("Куратор");
                        npp++;
                        elt_r21_1.SetAttribute("ПорНом", (npp + 1).ToString());
                        elt_r21_1.SetAttribute("Фамилия", getFieldComma(stroka, 8));
                        elt_r21_1.SetAttribute("Имя", getFieldComma(stroka, 9));
                        if (getFieldComma(stroka, 10) != "")
                            elt_r21_1.SetAttribute("Отчество", getFieldComma(stroka, 10));
                        elt_r21_1.SetAttribute("ДолжКуратор", getFieldComma(stroka, 11));
                        if (getFieldComma(stroka, 11) == "9")
                            elt_r21_1.SetAttribute("РасшифДолж", getFieldComma(stroka, 12));
                        if (getFieldComma(stroka, 13) != "")
                            elt_r21_1.SetAttribute("НаимПодрПодчин", getFieldComma(stroka, 13));
                        if (getFieldComma(stroka, 14) != "")
                            elt_r21_1.SetAttribute("НомПодрПодчин", getFieldComma(stroka, 14));
                        elt_r21.AppendChild(elt_r21_1);
                    }
                }
                ii++;
            }
            // After the block ends, the rows still buffered belong to the last department and are
            // turned into its functions in the same way.
            if (kol_doc > 0)      //разложить по частям прошлую запись при вставке новой!
            {
                int pr1 = 0;
                k_d = 0;
                while (k_d < kol_doc)
                {
                    ss = myStringArray[k_d];
                    if ((getFieldComma(ss, 15) != "") || (getFieldComma(ss, 18) != ""))
                    {
                        elt_r21_2 = xml.CreateElement("Функция");
                        AppendAttribute(elt_r21_2, "ПорНом", (pr1 + 1).ToString()); pr1++;
                        if (getFieldComma(ss, 18) != "")
                        {
                             elt_r21_2.SetAttribute("Код", getFieldComma(ss, 18));
                             elt_r21_2.SetAttribute("РасшифИнКода", getFieldComma(ss, 19));
                        }
                        else elt_r21_2.SetAttribute("Код", getFieldComma(ss, 15));
                        elt_r21.AppendChild(elt_r21_2);
                    }
                    myStringArray[k_d] = null;
                    k_d++;
                }
                kol_doc = 0;
            }


            // In 2.2, a row with field 16 equal to О opens an ОрганУправления numbered from field
            // 1. Its buffered rows are read in three passes over the same buffer, so all Функция
            // elements come first, then all Периодичность, then all Документ, and each kind is
            // numbered from 1.
            XmlElement elt_r22 = xml.CreateElement("Подраздел2_2");
            dat.AppendChild(elt_r22);
            XmlElement elt_r22_1 = xml.CreateElement("ОрганУправления");
            stroka = ""; ii = 0; npp = 0; npp_1 = 0; kol_doc = 0;
            // Подраздел 2.2	Распределение полномочий
            jj = seekFormLine("R2_2");
            for (; jj < SolsavanStrings.Length; jj++)
            {
                try
                {
                    stroka = SolsavanStrings[jj];
                }
                catch
                {
                    stroka = "";
                }
                if (isEndForm(stroka)) break;
                kod_nepred++;

                if (getFieldComma(stroka, 16) == "О")
                {
                    if (kol_doc > 0)
                    {
                        int pr1 = 0;
                        k_d = 0;
                        while (k_d < kol_doc)
                        {
                            ss = myStringArray[k_d];
                            // In this layout, function codes come from field 2, or from field 5
                            // with its decoding from field 6 when field 5 is set.
                            if ((getFieldComma(ss, 2) != "") || (getFieldComma(ss, 5) != ""))
                            {
                                elt_r21_2 = xml.CreateElement("Функция");
                                AppendAttribute(elt_r21_2, "ПорНом", (pr1 + 1).ToString()); pr1++;
                                if (getFieldComma(ss, 5) != "")
                                {
                                    elt_r21_2.SetAttribute("Код", getFieldComma(ss, 5));
                                    elt_r21_2.SetAttribute("РасшифИнКода", getFieldComma(ss, 6));
                                }
                                else elt_r21_2.SetAttribute("Код", getFieldComma(ss, 2));
                                elt_r22_1.AppendChild(elt_r21_2);
                            }
                            k_d++;
                        }

                        pr1 = 0;
                        k_d = 0;
                        while (k_d < kol_doc)
                        {
                            ss = myStringArray[k_d];
                            if ((getFieldComma(ss, 7) != "") || (getFieldComma(ss, 8) != ""))
                            {
                                elt_r21_2 = xml.CreateElement("Периодичность");
                                AppendAttribute(elt_r21_2, "ПорНом", (pr1 + 1).ToString()); pr1++;
                                // Периодичность always takes field 7, and only the value ИПД adds
                                // the decoding from field 9. A row with only field 8 filled still
                                // produces an element, with Периодичность taken from the empty
                                // field 7.
                                if (getFieldComma(ss, 7) == "ИПД")
                                {
                                    elt_r21_2.SetAttribute("Периодичность", getFieldComma(ss, 7));
                                    elt_r21_2.SetAttribute("РасшифрПериод", getFieldComma(ss, 9));
                                }
                                else elt_r21_2.SetAttribute("Периодичность", getFieldComma(ss, 7));
                                elt_r22_1.AppendChild(elt_r21_2);
                            }
                            k_d++;
                        }

                        pr1 = 0;
                        k_d = 0;
                        while (k_d < kol_doc)
                        {
                            ss = myStringArray[k_d];
                            // A document reference is written when any of fields 10 to 15 is set.
                            // Only this last pass sets the buffered slots to null, because the two
                            // earlier passes still need the rows.
                            if ((getFieldComma(ss, 10) != "") || (getFieldComma(ss, 11) != "") || (getFieldComma(ss, 12) != "") || (getFieldComma(ss, 13) != "") || (getFieldComma(ss, 14) != "") || (getFieldComma(ss, 15) != ""))
                            {
                                elt_r21_2 = xml.CreateElement("Документ");
                                AppendAttribute(elt_r21_2, "ПорНом", (pr1 + 1).ToString()); pr1++;
                                AppendAttribute(elt_r21_2, "ТехНомер", getFieldComma(ss, 10));
                                AppendAttribute(elt_r21_2, "NГлавы", getFieldComma(ss, 11));
                                AppendAttribute(elt_r21_2, "NРаздела", getFieldComma(ss, 12));
                                AppendAttribute(elt_r21_2, "NСтр", getFieldComma(ss, 13));
                                AppendAttribute(elt_r21_2, "NПункта", getFieldComma(ss, 14));
                                AppendAttribute(elt_r21_2, "Другое", getFieldComma(ss, 15));
                                elt_r22_1.AppendChild(elt_r21_2);
                            }
                            myStringArray[k_d] = null;
                            k_d++;
                        }
                    }

                    // The new management body is created and attached after the old one has
                    // received its children. Its own row is then buffered so that its function,
                    // periodicity and document columns count for it.
                    elt_r22_1 = xml.CreateElement("ОрганУправления");
                    elt_r22_1.SetAttribute("НомСтроки", getFieldComma(stroka, 1));
                    elt_r22.AppendChild(elt_r22_1);

                    myStringArray[kol_doc] = stroka;
                    kol_doc++;
                }
                else
                {
                    myStringArray[kol_doc] = stroka;
                }
                kol_doc++;
            }
            // Rows still buffered at the block end are given to the last ОрганУправления in the
            // same three passes.
            if (kol_doc > 0)      //разложить по частям прошлую запись при вставке новой!
            {
                int pr1 = 0;
                k_d = 0;
                while (k_d < kol_doc)
                {
                    ss = myStringArray[k_d];
                    if ((getFieldComma(ss, 2) != "") || (getFieldComma(ss, 5) != ""))
                    {
                        elt_r21_2 = xml.CreateElement("Функция");
                        AppendAttribute(elt_r21_2, "ПорНом", (pr1 + 1).ToString()); pr1++;
                        if (getFieldComma(ss, 5) != "")
                        {
                            elt_r21_2.SetAttribute("Код", getFieldComma(ss, 5));
                            elt_r21_2.SetAttribute("РасшифИнКода", getFieldComma(ss, 6));
                        }
                        else elt_r21_2.SetAttribute("Код", getFieldComma(ss, 2));
                        elt_r22_1.AppendChild(elt_r21_2);
                    }
                    k_d++;
                }

                pr1 = 0;
                k_d = 0;
                while (k_d < kol_doc)
                {
                    ss = myStringArray[k_d];
                    if ((getFieldComma(ss, 7) != "") || (getFieldComma(ss, 8) != ""))
                    {
                        elt_r21_2 = xml.CreateElement("Периодичность");
                        AppendAttribute(elt_r21_2, "ПорНом", (pr1 + 1).ToString()); pr1++;
                        if (getFieldComma(ss, 7) == "ИПД")
                        {
                            elt_r21_2.SetAttribute("Периодичность", getFieldComma(ss, 7));
                            elt_r21_2.SetAttribute("РасшифрПериод", getFieldComma(ss, 9));
                        }
                        else elt_r21_2.SetAttribute("Периодичность", getFieldComma(ss, 7));
                        elt_r22_1.AppendChild(elt_r21_2);
                    }
                    k_d++;
                }

                pr1 = 0;
                k_d = 0;
                while (k_d < kol_doc)
                {
                    ss = myStringArray[k_d];
                    if ((getFieldComma(ss, 10) != "") || (getFieldComma(ss, 11) != "") || (getFieldComma(ss, 12) != "") || (getFieldComma(ss, 13) != "") || (getFieldComma(ss, 14) != "") || (getFieldComma(ss, 15) != ""))
                    {
                        elt_r21_2 = xml.CreateElement("Документ");
                        AppendAttribute(elt_r21_2, "ПорНом", (pr1 + 1).ToString()); pr1++;
                        AppendAttribute(elt_r21_2, "ТехНомер", getFieldComma(ss, 10));
                        AppendAttribute(elt_r21_2, "NГлавы", getFieldComma(ss, 11));
                        AppendAttribute(elt_r21_2, "NРаздела", getFieldComma(ss, 12));
                        AppendAttribute(elt_r21_2, "NСтр", getFieldComma(ss, 13));
                        AppendAttribute(elt_r21_2, "NПункта", getFieldComma(ss, 14));
                        AppendAttribute(elt_r21_2, "Другое", getFieldComma(ss, 15));
                        elt_r22_1.AppendChild(elt_r21_2);
                    }
                    myStringArray[k_d] = null;
                    k_d++;
                }
            }

            // In 2.3, a row with field 18 equal to О opens a Комитет (row number from field 0,
            // name from field 1). Functions, ЧленПГ and ЧленПВ are then built from its buffered
            // rows in that order. ii counts only these opening rows, so the subsection is dropped
            // when no committee was opened, even if other rows exist.
            XmlElement elt_r23 = xml.CreateElement("Подраздел2_3");
            dat.AppendChild(elt_r23);
            XmlElement elt_r23_1 = xml.CreateElement("Комитет");
            stroka = ""; ii = 0; npp = 0; npp_1 = 0; kol_doc = 0;
            // Подраздел 2.3	Распределение полномочий
            jj = seekFormLine("R2_3");
            for (; jj < SolsavanStrings.Length; jj++)
            {
                try
                {
                    stroka = SolsavanStrings[jj];
                }
                catch
                {
                    stroka = "";
                }
                if (isEndForm(stroka)) break;

                if (getFieldComma(stroka, 18) == "О")
                {
                    ii++;
                    if (kol_doc > 0)
                    {
                        int pr1 = 0;
                        k_d = 0;
                        while (k_d < kol_doc)
                        {
                            ss = myStringArray[k_d];
                            if ((getFieldComma(ss, 2) != "") || (getFieldComma(ss, 5) != ""))
                            {
                                elt_r21_2 = xml.CreateElement("Функция");
                                AppendAttribute(elt_r21_2, "ПорНом", (pr1 + 1).ToString()); pr1++;
                                if (getFieldComma(ss, 5) != "")
                                {
                                    elt_r21_2.SetAttribute("Код", getFieldComma(ss, 5));
                                    elt_r21_2.SetAttribute("РасшифИнКода", getFieldComma(ss, 6));
                                }
                                else elt_r21_2.SetAttribute("Код", getFieldComma(ss, 2));
                                elt_r23_1.AppendChild(elt_r21_2);
                            }
                            k_d++;
                        }

                        pr1 = 0;
                        k_d = 0;
                        while (k_d < kol_doc)
                        {
                            ss = myStringArray[k_d];
                            // A member of the first group is written when the surname (7), the
                            // first name (8) or the position (10) is set. The patronymic and the
                            // flag from field 12 are added only when non-empty, while ПризПредКом
                            // from field 11 is always set.
                            if ((getFieldComma(ss, 7) != "") || (getFieldComma(ss, 8) != "") || (getFieldComma(ss, 10) != ""))
                            {
                                elt_r21_2 = xml.CreateElement("ЧленПГ");
                                AppendAttribute(elt_r21_2, "ПорНом", (pr1 + 1).ToString()); pr1++;
                                elt_r21_2.SetAttribute("Фамилия", getFieldComma(ss, 7));
                                elt_r21_2.SetAttribute("Имя", getFieldComma(ss, 8));
                                if (getFieldComma(ss, 9) != "")
                                    elt_r21_2.SetAttribute("Отчество", getFieldComma(ss, 9));
                                elt_r21_2.SetAttribute("ДолжЧКсПГ", getFieldComma(ss, 10));
                                elt_r21_2.SetAttribute("ПризПредКом", getFieldComma(ss, 11));
                                if (getFieldComma(ss, 12) != "")
                                    elt_r21_2.SetAttribute("ПризСГ", getFieldComma(ss, 12));
                                elt_r23_1.AppendChild(elt_r21_2);
                            }
                            k_d++;
                        }

                        pr1 = 0;
                        k_d = 0;
                        while (k_d < kol_doc)
                        {
                            ss = myStringArray[k_d];
                            // A member of the second group uses fields 13 to 17 in the same way:
                            // surname, first name, optional patronymic, position and the chair
                            // flag.
                            if ((getFieldComma(ss, 13) != "") || (getFieldComma(ss, 14) != "") || (getFieldComma(ss, 16) != ""))
                            {
                                elt_r21_2 = xml.CreateElement("ЧленПВ");
                                AppendAttribute(elt_r21_2, "ПорНом", (pr1 + 1).ToString()); pr1++;
                                elt_r21_2.SetAttribute("Фамилия", getFieldComma(ss, 13));
                                elt_r21_2.SetAttribute("Имя", getFieldComma(ss, 14));
                                if (getFieldComma(ss, 15) != "")
                                    elt_r21_2.SetAttribute("Отчество", getFieldComma(ss, 15));
                                elt_r21_2.SetAttribute("ДолжЧКсПВ", getFieldComma(ss, 16));
                                elt_r21_2.SetAttribute("ПризПредКом", getFieldComma(ss, 17));
                                elt_r23_1.AppendChild(elt_r21_2);
                            }
                            myStringArray[k_d] = null;
                            k_d++;
                        }
                    }

                    elt_r23_1 = xml.CreateElement("Комитет");
                    elt_r23_1.SetAttribute("НомСтроки", getFieldComma(stroka, 0));
                    elt_r23_1.SetAttribute("НаимКом", getFieldComma(stroka, 1));
                    elt_r23.AppendChild(elt_r23_1);

                    myStringArray[kol_doc] = stroka;
                    kol_doc++;
                }
                else
                {
                    myStringArray[kol_doc] = stroka;
                }
                kol_doc++;
            }
            if (kol_doc > 0)      //разложить по частям прошлую запись при вставке новой!
            {
                int pr1 = 0;
                k_d = 0;
                while (k_d < kol_doc)
                {
                    ss = myStringArray[k_d];
                    if ((getFieldComma(ss, 2) != "") || (getFieldComma(ss, 5) != ""))
                    {
                        elt_r21_2 = xml.CreateElement("Функция");
                        AppendAttribute(elt_r21_2, "ПорНом", (pr1 + 1).ToString()); pr1++;
                        if (getFieldComma(ss, 5) != "")
                        {
                            elt_r21_2.SetAttribute("Код", getFieldComma(ss, 5));
                            elt_r21_2.SetAttribute("РасшифИнКода", getFieldComma(ss, 6));
                        }
                        else elt_r21_2.SetAttribute("Код", getFieldComma(ss, 2));
                        elt_r23_1.AppendChild(elt_r21_2);
                    }
                    k_d++;
                }

                pr1 = 0;
                k_d = 0;
                while (k_d < kol_doc)
                {
                    ss = myStringArray[k_d];
                    if ((getFieldComma(ss, 7) != "") || (getFieldComma(ss, 8) != "") || (getFieldComma(ss, 10) != ""))
                    {
                        elt_r21_2 = xml.CreateElement("ЧленПГ");
                        AppendAttribute(elt_r21_2, "ПорНом", (pr1 + 1).ToString()); pr1++;
                        elt_r21_2.SetAttribute("Фамилия", getFieldComma(ss, 7));
                        elt_r21_2.SetAttribute("Имя", getFieldComma(ss, 8));
                        if (getFieldComma(ss, 9) != "")
                            elt_r21_2.SetAttribute("Отчество", getFieldComma(ss, 9));
                        elt_r21_2.SetAttribute("ДолжЧКсПГ", getFieldComma(ss, 10));
                        elt_r21_2.SetAttribute("ПризПредКом", getFieldComma(ss, 11));
                        if (getFieldComma(ss, 12) != "")
                            elt_r21_2.SetAttribute("ПризСГ", getFieldComma(ss, 12));
                        elt_r23_1.AppendChild(elt_r21_2);
                    }
                    k_d++;
                }

                pr1 = 0;
                k_d = 0;
                while (k_d < kol_doc)
                {
                    ss = myStringArray[k_d];
                    if ((getFieldComma(ss, 13) != "") || (getFieldComma(ss, 14) != "") || (getFieldComma(ss, 16) != ""))
                    {
                        elt_r21_2 = xml.CreateElement("ЧленПВ");
                        AppendAttribute(elt_r21_2, "ПорНом", (pr1 + 1).ToString()); pr1++;
                        elt_r21_2.SetAttribute("Фамилия", getFieldComma(ss, 13));
                        elt_r21_2.SetAttribute("Имя", getFieldComma(ss, 14));
                        if (getFieldComma(ss, 15) != "")
                            elt_r21_2.SetAttribute("Отчество", getFieldComma(ss, 15));
                        elt_r21_2.SetAttribute("ДолжЧКсПВ", getFieldComma(ss, 16));
                        elt_r21_2.SetAttribute("ПризПредКом", getFieldComma(ss, 17));
                        elt_r23_1.AppendChild(elt_r21_2);
                    }
                    myStringArray[k_d] = null;
                    k_d++;
                }
            }
            kol_doc = 0;

            // The committee subsection is removed only when no opening row was seen.
            if (ii == 0) dat.RemoveChild(elt_r23);


            // In 2.4, every row is buffered without grouping. The two period dates are taken from
            // the first row that carries them.
            XmlElement elt_r24 = xml.CreateElement("Подраздел2_4");
            XmlElement elt_r24_1 = xml.CreateElement("ДостатКапитал");
            stroka = ""; ii = 0; npp = 0; npp_1 = 0;
            kol_doc = 0;
            string i_date1 = "", i_date2 = "";

            // Подраздел 2.4	Оценка достаточности капитала
            jj = seekFormLine("R2_4");
            for (; jj < SolsavanStrings.Length; jj++)
            {
                try
                {
                    stroka = SolsavanStrings[jj];
                }
                catch
                {
                    stroka = "";
                }
                if (isEndForm(stroka)) break;

                // Once i_date1 is set, later values are ignored. For example, if field 3 is empty
                // in row 1 and holds a date in rows 2 and 3, row 2's date is used. The same holds
                // for i_date2 and field 9.
                if ((i_date1 == "") & (getFieldComma(stroka, 3) != ""))
                    i_date1 = getFieldComma(stroka, 3);

                if ((i_date2 == "") & (getFieldComma(stroka, 9) != ""))
                    i_date2 = getFieldComma(stroka, 9);

                //разложить по частям прошлую запись при вставке новой!                    
                myStringArray[kol_doc] = stroka;
                kol_doc++;
                ii++;
            }

            // The subsection element is built after the scan so that the dates found can be set on
            // it before the rows are added. Each date goes through CnvStrDateToDisDate, and an
            // empty date is left out.
            elt_r24 = xml.CreateElement("Подраздел2_4");

            if (i_date1 != "")
                elt_r24.SetAttribute("ПрДата", CnvStrDateToDisDate(i_date1));
            if (i_date2 != "")
                elt_r24.SetAttribute("СлДата", CnvStrDateToDisDate(i_date2));

            dat.AppendChild(elt_r24);
            k_d = 0;

            // Each buffered row becomes one ДостатКапитал. The row number goes through
            // AppendAttribute_2, and the four figures (fields 4, 6, 8 and 10) go through
            // AppendAttribute.
            while (k_d < kol_doc)
            {
                ss = myStringArray[k_d];
                elt_r24_1 = xml.CreateElement("ДостатКапитал");
                AppendAttribute_2(elt_r24_1, "НомСтроки", getFieldComma(ss, 1));
                AppendAttribute(elt_r24_1, "НаимДрИсточ", getFieldComma(ss, 2));
                AppendAttribute(elt_r24_1, "ФактПрДата", getFieldComma(ss, 4));
                AppendAttribute(elt_r24_1, "ФактОтчДата", getFieldComma(ss, 6));
                AppendAttribute(elt_r24_1, "ПланОтчДата", getFieldComma(ss, 8));
                AppendAttribute(elt_r24_1, "ПланСлДата", getFieldComma(ss, 10));
                elt_r24.AppendChild(elt_r24_1);
                k_d++;
            }

            // ii counts every row of the block here, so only an empty R2_4 block removes the
            // subsection.
            if (ii == 0) dat.RemoveChild(elt_r24);


            XmlElement elt_r25 = xml.CreateElement("Подраздел2_5");
            XmlElement elt_r25_1 = xml.CreateElement("СтруктураРиска");
            stroka = ""; ii = 0; npp = 0; npp_1 = 0;
            kol_doc = 0;
            i_date1 = ""; i_date2 = "";

            // Подраздел 2.5	Выявление и оценка риска
            jj = seekFormLine("R2_5");
            for (; jj < SolsavanStrings.Length; jj++)
            {
                try
                {
                    stroka = SolsavanStrings[jj];
                }
                catch
                {
                    stroka = "";
                }
                if (isEndForm(stroka)) break;

                // Field 11 is checked before field 13 on each row, and the first row that has
                // either sets i_date2. If row 1 has only field 13 set, that value is used even if
                // a later row has field 11 set.
                if ((i_date2 == "") & (getFieldComma(stroka, 11) != ""))
                    i_date2 = getFieldComma(stroka, 11);

                if ((i_date2 == "") & (getFieldComma(stroka, 13) != ""))
                    i_date2 = getFieldComma(stroka, 13);

                //разложить по частям прошлую запись при вставке новой!                    
                myStringArray[kol_doc] = stroka;
                kol_doc++;
                ii++;

            }

            elt_r25 = xml.CreateElement("Подраздел2_5");
            if (i_date2 != "")
                elt_r25.SetAttribute("СлДата", CnvStrDateToDisDate(i_date2));

            dat.AppendChild(elt_r25);
            k_d = 0;

            while (k_d < kol_doc)
            {
                ss = myStringArray[k_d];
                elt_r25_1 = xml.CreateElement("СтруктураРиска");
                AppendAttribute_2(elt_r25_1, "НомСтроки", getFieldComma(ss, 1));
                if (getFieldComma(ss, 2) != "")
                {
                    // The liquidity risk name is compared after ToUpper on both sides, so letter
                    // case does not matter, and it maps straight to code 6. That is the same code
                    // the fixed list in 2.15 gives this name. Any other name goes to
                    // Shershe_la_Risk in mode 1, and the code is then read from kod_in_riska.
                    if (getFieldComma(ss, 2).ToUpper() != "риск ликвидности".ToUpper())
                     Shershe_la_Risk(getFieldComma(ss, 2), 1);
                    else kod_in_riska = "6";
 
                    // КодИнРиска is written only when the row names a risk in field 2.
                    AppendAttribute_2(elt_r25_1, "КодИнРиска", kod_in_riska);
                }
                // The six figures alternate between the value without stress tests and the value
                // with them, for the reporting date and the planned dates, in fields 4 to 14 at
                // even positions.
                AppendAttribute(elt_r25_1, "ФактОтчДатаБезСТ", getFieldComma(ss, 4));
                AppendAttribute(elt_r25_1, "ФактОтчДатаССТ", getFieldComma(ss, 6));
                AppendAttribute(elt_r25_1, "ПланОтчДатаБезСТ", getFieldComma(ss, 8));
                AppendAttribute(elt_r25_1, "ПланОтчДатаССТ", getFieldComma(ss, 10));
                AppendAttribute(elt_r25_1, "ПланСлДатаБезСТ", getFieldComma(ss, 12));
                AppendAttribute(elt_r25_1, "ПланСлДатаССТ", getFieldComma(ss, 14));
                elt_r25.AppendChild(elt_r25_1);
                k_d++;
            }

            if (ii == 0) dat.RemoveChild(elt_r25);


            XmlElement elt_r26 = xml.CreateElement("Подраздел2_6");
            XmlElement elt_r26_1 = xml.CreateElement("НеобходКапитал");
            stroka = ""; ii = 0; npp = 0; npp_1 = 0;
            kol_doc = 0;
            i_date1 = ""; i_date2 = "";
                       // Подраздел 2.6	Потребность в капитале
            
            jj = seekFormLine("R2_6");
            for (; jj < SolsavanStrings.Length; jj++)
            {
                try
                {
                    stroka = SolsavanStrings[jj];
                }
                catch
                {
                    stroka = "";
                }
                if (isEndForm(stroka)) break;

                if ((i_date2 == "") & (getFieldComma(stroka, 11) != ""))
                    i_date2 = getFieldComma(stroka, 11);

                if ((i_date2 == "") & (getFieldComma(stroka, 13) != ""))
                    i_date2 = getFieldComma(stroka, 13);

                //разложить по частям прошлую запись при вставке новой!                    
                if (getFieldComma(stroka, 1) != "")
                {
                    myStringArray[kol_doc] = stroka;
                    kol_doc++;
                }
                ii++;
            }

            elt_r26 = xml.CreateElement("Подраздел2_6");

            if (i_date2 != "")
                elt_r26.SetAttribute("СлДата", CnvStrDateToDisDate(i_date2));
            
            dat.AppendChild(elt_r26);
            k_d = 0;

            while (k_d < kol_doc)
            {
                ss = myStringArray[k_d];
                // Marker field 17 controls grouping. О, ОИ, or ДИ without an asterisk in field 16
                // opens a new НеобходКапитал. The previous element is attached only when the next
                // one opens, so the last one is attached after the loop.
                if (((getFieldComma(ss, 17) == "О") || (getFieldComma(ss, 17) == "ОИ")) || ((getFieldComma(ss, 17) == "ДИ") & (getFieldComma(ss, 16) != "*")))
                {
                    if (k_d != 0) elt_r26.AppendChild(elt_r26_1);

                    elt_r26_1 = xml.CreateElement("НеобходКапитал");
                    AppendAttribute_2(elt_r26_1, "НомСтроки", getFieldComma(ss, 1));
                    if (getFieldComma(ss, 2) != "")
                    {
                        Shershe_la_Risk(getFieldComma(ss, 2), 1);
                        AppendAttribute_2(elt_r26_1, "КодИнРиска", kod_in_riska);
                    }
                    AppendAttribute(elt_r26_1, "ФактОтчДатаБезСТ", getFieldComma(ss, 4));
                    AppendAttribute(elt_r26_1, "ФактОтчДатаССТ", getFieldComma(ss, 6));
                    AppendAttribute(elt_r26_1, "ПланОтчДатаБезСТ", getFieldComma(ss, 8));
                    AppendAttribute(elt_r26_1, "ПланОтчДатаССТ", getFieldComma(ss, 10));
                    AppendAttribute(elt_r26_1, "ПланСлДатаБезСТ", getFieldComma(ss, 12));
                    AppendAttribute(elt_r26_1, "ПланСлДатаССТ", getFieldComma(ss, 14));
                    AppendAttribute(elt_r26_1, "Примечание", getFieldComma(ss, 15));
                }
                // A row marked Д, or ДИ with an asterisk, adds no element. It passes its field 15
                // as Примечание to the element that is still open, so a note can go on after the
                // opening row.
                if ((getFieldComma(ss, 17) == "Д") || ((getFieldComma(ss, 17) == "ДИ") & (getFieldComma(ss, 16) == "*")))
                    AppendAttribute(elt_r26_1, "Примечание", getFieldComma(ss, 15));
                k_d++;
            }
            elt_r26.AppendChild(elt_r26_1);

            if (ii == 0) dat.RemoveChild(elt_r26);


            // In 2.7, a row with field 12 equal to О opens a СнижРиска. The buffered rows,
            // including the opening row itself, later become its Метод list. ii counts only
            // opening rows.
            XmlElement elt_r27 = xml.CreateElement("Подраздел2_7");
            dat.AppendChild(elt_r27);

            XmlElement elt_r27_1 = xml.CreateElement("СнижРиска");
            XmlElement elt_r27_2 = xml.CreateElement("Метод");
            stroka = ""; ii = 0; npp = 0; npp_1 = 0; kol_doc = 0;
            i_date1 = ""; i_date2 = "";

            // Подраздел 2.7	Мероприятия по снижению риска
            jj = seekFormLine("R2_7");
            for (; jj < SolsavanStrings.Length; jj++)
            {
                try
                {
                    stroka = SolsavanStrings[jj];
                }
                catch
                {
                    stroka = "";
                }
                if (isEndForm(stroka)) break;

                if (getFieldComma(stroka, 12) == "О")
                {
                    // Every buffered row becomes a Метод numbered by its position, even when its
                    // method fields are empty. An opening row followed by two rows gives ПорНом 1,
                    // 2 and 3. The code is taken from field 10, or from field 8 when field 10 is
                    // empty.
                    if (kol_doc > 0)
                    {
                        k_d = 0;
                        while (k_d < kol_doc)
                        {
                            ss = myStringArray[k_d];
                            elt_r27_2 = xml.CreateElement("Метод");
                            AppendAttribute_2(elt_r27_2, "ПорНом", (k_d + 1).ToString());
                            if (getFieldComma(ss, 10) != "")
                                AppendAttribute_2(elt_r27_2, "КодМетода", getFieldComma(ss, 10));
                            else AppendAttribute_2(elt_r27_2, "КодМетода", getFieldComma(ss, 8));
                            AppendAttribute(elt_r27_2, "НаимИнМетода", getFieldComma(ss, 11));
                            elt_r27_1.AppendChild(elt_r27_2);
            
                           k_d++;
                        }
                        kol_doc = 0;
                    }

                    elt_r27_1 = xml.CreateElement("СнижРиска");
                    AppendAttribute_2(elt_r27_1, "НомСтроки", getFieldComma(stroka, 0));
                    // The risk code prefers field 3 over field 1, in the same way as the method
                    // code. The capital need, the reduction result and the remaining need come
                    // from fields 5 to 7.
                    if (getFieldComma(stroka, 3) != "")
                    AppendAttribute_2(elt_r27_1, "КодРиска", getFieldComma(stroka, 3));
                    else AppendAttribute_2(elt_r27_1, "КодРиска", getFieldComma(stroka, 1));
                    AppendAttribute_2(elt_r27_1, "НеобКап", getFieldComma(stroka, 5));
                    AppendAttribute_2(elt_r27_1, "РезСнижРиск", getFieldComma(stroka, 6));
                    AppendAttribute_2(elt_r27_1, "НеобКапСнижРиск", getFieldComma(stroka, 7));
                    elt_r27.AppendChild(elt_r27_1);

                    myStringArray[kol_doc] = stroka;
                    kol_doc++;
                    ii++;
                }
                else
                { 
                   myStringArray[kol_doc] = stroka; kol_doc++;
                }
            }

            // The rows still buffered at the block end become the methods of the last СнижРиска.
            if (kol_doc > 0)
            {
                k_d = 0;
                while (k_d < kol_doc)
                {
                    ss = myStringArray[k_d];
                    elt_r27_2 = xml.CreateElement("Метод");
                    AppendAttribute_2(elt_r27_2, "ПорНом", (k_d + 1).ToString());
                    if (getFieldComma(ss, 10) != "")
                        AppendAttribute_2(elt_r27_2, "КодМетода", getFieldComma(ss, 10));
                    else AppendAttribute_2(elt_r27_2, "КодМетода", getFieldComma(ss, 8));
                    AppendAttribute(elt_r27_2, "НаимИнМетода", getFieldComma(ss, 11));
                    elt_r27_1.AppendChild(elt_r27_2);

                    k_d++;
                }
                kol_doc = 0;
            }
            if (ii == 0) dat.RemoveChild(elt_r27);


            XmlElement elt_r28 = xml.CreateElement("Подраздел2_8");
            XmlElement elt_r28_1 = xml.CreateElement("РаспредКапитал");
            XmlElement elt_r28_2 = xml.CreateElement("Лимит");
            stroka = ""; ii = 0; npp = 0; npp_1 = 0;
            kol_doc = 0;
            i_date1 = ""; i_date2 = "";
            // For 2.8, s_in_risk is rebuilt from this block's direction columns, and speckod28
            // collects the department columns. Both start with "!," so that every pair follows a
            // separator.
            s_in_risk = "!,"; string speckod28 = "!,";
            int kpr=0;

            // Подраздел 2.8	Распределение капитала
            jj = seekFormLine("R2_8");
            for (; jj < SolsavanStrings.Length; jj++)
            {
                try
                {
                    stroka = SolsavanStrings[jj];
                }
                catch
                {
                    stroka = "";
                }
                if (isEndForm(stroka)) break;

                if ((i_date2 == "") & (getFieldComma(stroka, 8) != ""))
                    i_date2 = getFieldComma(stroka, 8);

                //разложить по частям прошлую запись при вставке новой!                    
                myStringArray[kol_doc] = stroka;
                kol_doc++;

                ii++;
                
                // npp_1 is increased before it is used, so the first code goes to index 1 and
                // index 0 is not written here. Convert.ToInt32 throws a FormatException when field
                // 4 is not a whole number, and the same holds for field 6 below.
                if (getFieldComma(stroka, 4) != "")
                {
                    npp_1++;
                    myIntArray1[npp_1] = Convert.ToInt32(getFieldComma(stroka, 4));
                    s_in_risk = s_in_risk + getFieldComma(stroka, 4) + "*" + getFieldComma(stroka, 5) + "!,";
                }

                if (getFieldComma(stroka, 6) != "")
                {
                    kpr++;
                    myIntArray2[kpr] = Convert.ToInt32(getFieldComma(stroka, 6));
                    speckod28 = speckod28 + getFieldComma(stroka, 6) + "*" + getFieldComma(stroka, 7) + "!,";
                }
            }

            // After sorting, indices 0 to 149 are read, so the array must have at least 150
            // entries. Zeros are skipped, and because sorting puts equal codes next to each other,
            // the comparison with posl writes each distinct code once in ascending order. Stored
            // codes 3, 1 and 3 give Направление 1 and then 3.
            Array.Sort(myIntArray1);
            if (i_date2 != "")
                elt_r28.SetAttribute("ПрДата", CnvStrDateToDisDate(i_date2));
            dat.AppendChild(elt_r28);
            string posl, str2;
            posl = "";
            k_d = 0;
            while (k_d < 150)
            {
                str2 = myIntArray1[k_d].ToString();
                if ((str2 != "0") && (str2!=posl))
                {
                    XmlElement elt_r281 = xml.CreateElement("Направление");
                    AppendAttribute_2(elt_r281, "ПорНом", str2);
                    // Here the number is passed in mode 2, while s_in_risk holds this block's
                    // "number*name" pairs from fields 4 and 5. kod_in_riska is then written as the
                    // direction's name, not as a code.
                    Shershe_la_Risk(str2, 2);
                    AppendAttribute_2(elt_r281, "НаимНаправ", kod_in_riska);
                    elt_r28.AppendChild(elt_r281);
                    posl = str2;
                }
                   
                k_d++;
            }
            
            Array.Sort(myIntArray2);
            // The department list is built the same way from myIntArray2. Before the lookups,
            // s_in_risk is switched to the department pairs collected in speckod28.
            posl = ""; s_in_risk = speckod28;
            k_d = 0;
            while (k_d < 150)
            {
                str2 = myIntArray2[k_d].ToString();
                if ((str2 != "0") && (str2 != posl))
                {
                    XmlElement elt_r281 = xml.CreateElement("Подразделение");
                    AppendAttribute_2(elt_r281, "ПорНом", str2);
                    Shershe_la_Risk(str2, 2);
                    AppendAttribute_2(elt_r281, "НаимПодр", kod_in_riska);
                    elt_r28.AppendChild(elt_r281);
                    posl = str2;
                }
                
                k_d++;
            }

            npp = 0;
            k_d = 0;
            while (k_d < kol_doc)
            {
                ss = myStringArray[k_d];
                // A row with field 21 equal to О opens a new РаспредКапитал. The previous one is
                // attached only when a later row opens another one, and the last is attached after
                // the loop.
                if (((getFieldComma(ss, 21) == "О")) & (k_d>0)) elt_r28.AppendChild(elt_r28_1);

                if ((getFieldComma(ss, 21) == "О"))
                {
                    elt_r28_1 = xml.CreateElement("РаспредКапитал");

                    string mstr = "";
                    // The row number joins three columns with dots. Field 2 is used as the first
                    // part when set, otherwise field 0. With fields 0, 4 and 6 equal to 1, 2 and 5
                    // and field 2 empty, the result is "1.2.5".
                    if (getFieldComma(ss, 2) != "")
                        mstr = getFieldComma(ss, 2) + "." + getFieldComma(ss, 4) + "." + getFieldComma(ss, 6);
                    else mstr = getFieldComma(ss, 0) + "." + getFieldComma(ss, 4) + "." + getFieldComma(ss, 6);
                    AppendAttribute_2(elt_r28_1, "НомСтроки", mstr);
                    AppendAttribute_2(elt_r28_1, "КапиталПрДата", getFieldComma(ss, 9));
                    AppendAttribute_2(elt_r28_1, "КапиталОтчДата", getFieldComma(ss, 11));

                    npp = 0;
                }
                // Every row, including the opening one, produces a Лимит under the current
                // distribution. npp goes back to zero on each opening row, so its first limit is
                // always ПорНом 1.
                elt_r28_2 = xml.CreateElement("Лимит");
                AppendAttribute_2(elt_r28_2, "ПорНом", (npp + 1).ToString());
                AppendAttribute_2(elt_r28_2, "КодЛимита", getFieldComma(ss, 12));
                // Limit code 1 writes the numeric limit from field 13, and code 2 writes the
                // percentage limit from field 14. Both write the signal values from fields 15 and
                // 16, in a different order.
                if (getFieldComma(ss, 12) == "1")
                {
                    AppendAttribute(elt_r28_2, "ЗнЛимЧисл", getFieldComma(ss, 13));
                    AppendAttribute(elt_r28_2, "СигнЗнЧисл", getFieldComma(ss, 15));
                    AppendAttribute(elt_r28_2, "СигнЗнПроц", getFieldComma(ss, 16));
                }
                if (getFieldComma(ss, 12) == "2")
                {
                    AppendAttribute(elt_r28_2, "ЗнЛимПроц", getFieldComma(ss, 14));
                    AppendAttribute(elt_r28_2, "СигнЗнПроц", getFieldComma(ss, 16));
                    AppendAttribute(elt_r28_2, "СигнЗнЧисл", getFieldComma(ss, 15));
              }
                AppendAttribute_2(elt_r28_2, "КолНарЛим", getFieldComma(ss, 17));
                AppendAttribute_2(elt_r28_2, "ДлитНарЛим", getFieldComma(ss, 18));
                AppendAttribute(elt_r28_2, "КолДостСигнЗн", getFieldComma(ss, 19));
                AppendAttribute(elt_r28_2, "ДлитДостСигнЗн", getFieldComma(ss, 20));
                elt_r28_1.AppendChild(elt_r28_2);
                npp++;
                k_d++;
            }
            elt_r28.AppendChild(elt_r28_1);
            // The risk list saved after the first section is put back, so later name lookups use
            // the risk names again and not the department pairs.
            s_in_risk = s_in_risk_2;

            if (ii == 0) dat.RemoveChild(elt_r28);


            XmlElement elt_r29 = xml.CreateElement("Подраздел2_9");
            XmlElement elt_r29_1 = xml.CreateElement("Строка");
            stroka = ""; ii = 0; npp = 0; npp_1 = 0;
            kol_doc = 0;
            i_date1 = ""; i_date2 = "";

            // Подраздел 2.9	Информация о кредитном риске
            jj = seekFormLine("R2_9");
            for (; jj < SolsavanStrings.Length; jj++)
            {
                try
                {
                    stroka = SolsavanStrings[jj];
                }
                catch
                {
                    stroka = "";
                }
                if (isEndForm(stroka)) break;

                // The earlier date comes from the first non-empty field 7 and the later one from
                // the first non-empty field 16, each over the whole block.
                if ((i_date1 == "") & (getFieldComma(stroka, 7) != ""))
                    i_date1 = getFieldComma(stroka, 7);

                if ((i_date2 == "") & (getFieldComma(stroka, 16) != ""))
                    i_date2 = getFieldComma(stroka, 16);

                //разложить по частям прошлую запись при вставке новой!                    
                myStringArray[kol_doc] = stroka;
                kol_doc++;

                ii++;
            }

            elt_r29 = xml.CreateElement("Подраздел2_9");

            if (i_date1 != "")
                elt_r29.SetAttribute("ПрДата", CnvStrDateToDisDate(i_date1));
            if (i_date2 != "")
                elt_r29.SetAttribute("СлДата", CnvStrDateToDisDate(i_date2));
            dat.AppendChild(elt_r29);

            int u = 0;
            str2 = "";
            string fr = "";
            k_d = 0;
            while (k_d < kol_doc)
            {
                ss = myStringArray[k_d];
                // A row with field 19 equal to О only records the line number in fr and works out
                // the risk code, setting u. No element is created yet.
                if (getFieldComma(ss, 19) == "О")
                {
                    fr = getFieldComma(ss, 1);
                    if (getFieldComma(ss, 5) != "")
                    {
                        // The counterparty credit risk name maps straight to code 2, matching the
                        // fixed list in 2.15. Other names are looked up in mode 1.
                        if (getFieldComma(ss, 5).ToUpper() != "кредитный риск контрагента".ToUpper())
                            Shershe_la_Risk(getFieldComma(ss, 5), 1);
                        else kod_in_riska = "2";
                       u = 1;
                    }
                }
                // A Строка is created at the first detail row after its opening row, and only when
                // fr differs from the last one written. An opening row with no detail rows
                // therefore produces no element. The code recorded on the opening row is still in
                // kod_in_riska here, because only opening rows call the lookup.
                if (getFieldComma(ss, 19) != "О")
                {
                    if (str2 != fr)
                    {
                        elt_r29_1 = xml.CreateElement("Строка");
                        AppendAttribute_2(elt_r29_1, "НомСтроки", fr);
                        str2 = fr;
                        npp = 0;
                        if (u == 1)
                        {
                            AppendAttribute_2(elt_r29_1, "КодИнРиска", kod_in_riska);
                            u = 0;
                        }
                        elt_r29.AppendChild(elt_r29_1);
                    }

                    XmlElement elt_r291 = xml.CreateElement("СклонКРиску");
                    AppendAttribute_2(elt_r291, "ПорНом", (npp + 1).ToString());
                    // The indicator code prefers field 3 over field 2, as other codes in this
                    // method do.
                    if (getFieldComma(ss, 3) != "")
                        AppendAttribute_2(elt_r291, "КодПоказ", getFieldComma(ss, 3));
                    else AppendAttribute_2(elt_r291, "КодПоказ", getFieldComma(ss, 2));
                    AppendAttribute(elt_r291, "НаимИнПоказ", getFieldComma(ss, 4));
                    AppendAttribute(elt_r291, "ЕдИзм", getFieldComma(ss, 6));
                    // Unit 1 writes the four numeric values (fields 8, 11, 14 and 17) and unit 2
                    // the four percentages (fields 9, 12, 15 and 18). Any other unit writes
                    // neither set.
                    if (getFieldComma(ss, 6) == "1")
                    {
                        AppendAttribute(elt_r291, "ФактПрДатаЧисл", getFieldComma(ss, 8));
                        AppendAttribute(elt_r291, "ФактОтчДатаЧисл", getFieldComma(ss, 11));
                        AppendAttribute(elt_r291, "ПланОтчДатаЧисл", getFieldComma(ss, 14));
                        AppendAttribute(elt_r291, "ПланСлДатаЧисл", getFieldComma(ss, 17));
                    }
                    if (getFieldComma(ss, 6) == "2")
                    {
                        AppendAttribute(elt_r291, "ФактПрДатаПроц", getFieldComma(ss, 9));
                        AppendAttribute(elt_r291, "ФактОтчДатаПроц", getFieldComma(ss, 12));
                        AppendAttribute(elt_r291, "ПланОтчДатаПроц", getFieldComma(ss, 15));
                        AppendAttribute(elt_r291, "ПланСлДатаПроц", getFieldComma(ss, 18));
                    }

                    elt_r29_1.AppendChild(elt_r291);

                    npp++;
                }
                k_d++;
            }

            if (ii == 0) dat.RemoveChild(elt_r29);

            // Подраздел2_10 is attached before the scan because its ПрДата is set while the rows
            // are read.
            XmlElement elt_r210 = xml.CreateElement("Подраздел2_10");
            dat.AppendChild(elt_r210);
            XmlElement elt_r210_1 = xml.CreateElement("Риск");
            stroka = ""; ii = 0; npp = 0; npp_1 = 0;
            kol_doc = 0; u = 0;
            str2 = "";
            i_date1 = "";

            //Подраздел 2.10	Информация об операционном риске
            jj = seekFormLine("R2_10");
            for (; jj < SolsavanStrings.Length; jj++)
            {
                try
                {
                    stroka = SolsavanStrings[jj];
                }
                catch
                {
                    stroka = "";
                }
                if (isEndForm(stroka)) break;

                // Only the first non-empty field 25 becomes ПрДата. Once i_date1 is set, this
                // branch does not run again.
                if ((i_date1 == "") & (getFieldComma(stroka, 25) != ""))
                {
                        i_date1 = getFieldComma(stroka, 25);
                        elt_r210.SetAttribute("ПрДата", CnvStrDateToDisDate(i_date1));
                }

                //разложить по частям прошлую запись при вставке новой!                    
                myStringArray[kol_doc] = stroka;
                kol_doc++;

                ii++;

                ss = stroka;
                // Opening rows (field 38 equal to О) record the line number and look up the risk
                // in mode 1. Detail rows then fill a Риск, created when the line number changes.
                if (getFieldComma(ss, 38) == "О")
                {
                    fr = getFieldComma(ss, 1);
                    if (getFieldComma(ss, 2) != "")
                    {
                        Shershe_la_Risk(getFieldComma(ss, 2), 1);
                        u = 1;
                    }
                }
                if (getFieldComma(ss, 38) != "О")
                {
                    if (str2 != fr)
                    {
                        elt_r210_1 = xml.CreateElement("Риск");
                        AppendAttribute_2(elt_r210_1, "НомСтроки", fr);
                        str2 = fr;
                        npp = 0;
                        // The risk code is written only when u is set and the detail row's field
                        // 39 equals 2. u is cleared only once the code has been written.
                        if ((u==1) & (getFieldComma(ss, 39)=="2"))
                        {
                            AppendAttribute_2(elt_r210_1, "КодИнРиска", kod_in_riska);
                            u = 0;
                        }
                        elt_r210.AppendChild(elt_r210_1);
                    }

                    XmlElement elt_r2101 = xml.CreateElement("ИнфОЛимитах");
                    AppendAttribute_2(elt_r2101, "ПорНом", (npp + 1).ToString());

                    // For each limit type after A, the second column of the pair wins when set:
                    // field 7 over 5, 11 over 9, 15 over 13, 19 over 17 and 23 over 21.
                    AppendAttribute_2(elt_r2101, "ТипЛимA", getFieldComma(ss, 3));
                    if (getFieldComma(ss, 7) != "")
                        AppendAttribute(elt_r2101, "ТипЛимB", getFieldComma(ss, 7));
                    else AppendAttribute(elt_r2101, "ТипЛимB", getFieldComma(ss, 5));
                    if (getFieldComma(ss, 11) != "")
                        AppendAttribute(elt_r2101, "ТипЛимС", getFieldComma(ss, 11));
                    else AppendAttribute(elt_r2101, "ТипЛимС", getFieldComma(ss, 9));
                    if (getFieldComma(ss, 15) != "")
                        AppendAttribute(elt_r2101, "ТипЛимD", getFieldComma(ss, 15));
                    else AppendAttribute(elt_r2101, "ТипЛимD", getFieldComma(ss, 13));
                    if (getFieldComma(ss, 19) != "")
                        AppendAttribute(elt_r2101, "ТипЛимE", getFieldComma(ss, 19));
                    else AppendAttribute(elt_r2101, "ТипЛимE", getFieldComma(ss, 17));
                    if (getFieldComma(ss, 23) != "")
                        AppendAttribute(elt_r2101, "ТипЛимF", getFieldComma(ss, 23));
                    else AppendAttribute(elt_r2101, "ТипЛимF", getFieldComma(ss, 21));

                    AppendAttribute(elt_r2101, "ЗнЛимПрДатаЧисл", getFieldComma(ss, 26));
                    AppendAttribute(elt_r2101, "ЗнЛимОтчДатаЧисл", getFieldComma(ss, 28));
                    AppendAttribute(elt_r2101, "СигнЗнЧисл", getFieldComma(ss, 30));
                    AppendAttribute(elt_r2101, "ЗнЛимПрДатаПроц", getFieldComma(ss, 27));
                    AppendAttribute(elt_r2101, "ЗнЛимОтчДатаПроц", getFieldComma(ss, 29));
                    AppendAttribute(elt_r2101, "СигнЗнПроц", getFieldComma(ss, 31));
                    AppendAttribute(elt_r2101, "КолНарЛим", getFieldComma(ss, 32));
                    AppendAttribute(elt_r2101, "ДлитНарЛим", getFieldComma(ss, 33));
                    AppendAttribute(elt_r2101, "КолДостСигнЗн", getFieldComma(ss, 34));
                    AppendAttribute(elt_r2101, "ДлитДостСигнЗн", getFieldComma(ss, 35));
                    // The comment joins fields 36 and 37 with no separator, so a text split across
                    // the two columns is put back together.
                    AppendAttribute(elt_r2101, "Комментарий", getFieldComma(ss, 36) + getFieldComma(ss, 37));

                    elt_r210_1.AppendChild(elt_r2101);
                    npp++;
                }
            }

            //ТипЛимИнойB
            string speck = ",";
            k_d = 0;
            while (k_d < kol_doc)
            {
                ss = myStringArray[k_d];
                if ((getFieldComma(ss, 7) != "") & (speck.IndexOf("," + getFieldComma(ss, 7) + "B,") == -1))
                {
                    speck = speck + getFieldComma(ss, 7) + "B,";
                    elt_r21_2 = xml.CreateElement("ТипЛимИнойB");
                    AppendAttribute_2(elt_r21_2, "ТипЛимИной", getFieldComma(ss, 7));
                    AppendAttribute_2(elt_r21_2, "НаимЛимИной", getFieldComma(ss, 8));
                    elt_r210.AppendChild(elt_r21_2);
                }
                k_d++;
            }

            //ТипЛимИнойC
            k_d = 0;
            while (k_d < kol_doc)
            {
                ss = myStringArray[k_d];
                if ((getFieldComma(ss, 11) != "") & (speck.IndexOf("," + getFieldComma(ss, 11) + "C,") == -1))
                {
                    speck = speck + getFieldComma(ss, 11) + "C,";
                    elt_r21_2 = xml.CreateElement("ТипЛимИнойC");
                    AppendAttribute_2(elt_r21_2, "ТипЛимИной", getFieldComma(ss, 11));
                    AppendAttribute_2(elt_r21_2, "НаимЛимИной", getFieldComma(ss, 12));
                    elt_r210.AppendChild(elt_r21_2);
                }
                k_d++;
            }

            //ТипЛимИнойD
            k_d = 0;
            while (k_d < kol_doc)
            {
                ss = myStringArray[k_d];
                if ((getFieldComma(ss, 15) != "") & (speck.IndexOf("," + getFieldComma(ss, 15) + "D,") == -1))
                {
                    speck = speck + getFieldComma(ss, 15) + "D,";
                    elt_r21_2 = xml.CreateElement("ТипЛимИнойD");
                    AppendAttribute_2(elt_r21_2, "ТипЛимИной", getFieldComma(ss, 15));
                       AppendAttribute_2(elt_r21_2, "НаимЛимИной", getFieldComma(ss, 16));
                    elt_r210.AppendChild(elt_r21_2);
                }
                k_d++;
            }

            //ТипЛимИнойE
            k_d = 0;
            while (k_d < kol_doc)
            {
                ss = myStringArray[k_d];
                // For column E, the key also includes field 13, so the same code with different D
                // positions gives separate entries. ТипЛимПозD is written only when field 13 is 22
                // or 23.
                if ((getFieldComma(ss, 19) != "") & (speck.IndexOf("," + getFieldComma(ss, 19) + getFieldComma(ss, 13) + "E,") == -1))
                {
                    speck = speck + getFieldComma(ss, 19) + getFieldComma(ss, 13) + "E,";
                    elt_r21_2 = xml.CreateElement("ТипЛимИнойE");
                    AppendAttribute_2(elt_r21_2, "ТипЛимИной", getFieldComma(ss, 19));
                    if ((getFieldComma(ss, 13) == "22") || (getFieldComma(ss, 13) == "23"))
                      AppendAttribute(elt_r21_2, "ТипЛимПозD", getFieldComma(ss, 13));
                    AppendAttribute_2(elt_r21_2, "НаимЛимИной", getFieldComma(ss, 20));
                    elt_r210.AppendChild(elt_r21_2);
                }
                k_d++;
            }

            //ТипЛимИнойF
            k_d = 0;
            while (k_d < kol_doc)
            {
                ss = myStringArray[k_d];
                if ((getFieldComma(ss, 23) != "") & (speck.IndexOf("," + getFieldComma(ss, 23) + "F,") == -1))
                {
                    speck = speck + getFieldComma(ss, 23) + "F,";
                    elt_r21_2 = xml.CreateElement("ТипЛимИнойF");
                    AppendAttribute_2(elt_r21_2, "ТипЛимИной", getFieldComma(ss, 23));
                    AppendAttribute_2(elt_r21_2, "НаимЛимИной", getFieldComma(ss, 24));
                    elt_r210.AppendChild(elt_r21_2);
                }
                k_d++;
            }


            if (ii == 0) dat.RemoveChild(elt_r210);

            // Подраздел 2.11 Параметры стресс-тестов

            XmlElement elt_r211 = xml.CreateElement("Подраздел2_11");
            dat.AppendChild(elt_r211);
            // In 2.11, a row with field 12 equal to О opens a Сценарий, and a row marked Д without
            // an asterisk starts a Параметр. A parameter is attached only when the next one starts
            // or after the loop. For rows О, Д, Д, О, Д: the second Д attaches the first, the
            // second О attaches the second to scenario one, and the loop end attaches the last to
            // scenario two.
            XmlElement elt_r211_1 = xml.CreateElement("Сценарий");
            XmlElement elt_r211_2 = xml.CreateElement("Параметр");
            stroka = ""; ii = 0; npp = 0; npp_1 = 0;
            kol_doc = 0;
            
            jj = seekFormLine("R2_11");
            for (; jj < SolsavanStrings.Length; jj++)
            {
                try
                {
                    stroka = SolsavanStrings[jj];
                }
                catch
                {
                    stroka = "";
                }
                if (isEndForm(stroka)) break;

                ii++;
                ss = stroka;
                if (getFieldComma(ss, 12) == "О")
                {
                    
                    if ((ii > 1) & (npp > 0)) elt_r211_1.AppendChild(elt_r211_2);
                    elt_r211_1 = xml.CreateElement("Сценарий");
                    AppendAttribute_2(elt_r211_1, "НомСцен", getFieldComma(ss, 0));
                    AppendAttribute_2(elt_r211_1, "НаимСцен", getFieldComma(ss, 2));
                    elt_r211.AppendChild(elt_r211_1);
                    npp = 0;
                }
                // npp is zero right after an opening row, so the first parameter of a scenario
                // does not attach anything. The one before it was already attached to the previous
                // scenario.
                if ((getFieldComma(ss, 12) == "Д") & (getFieldComma(ss, 11) != "*"))
                {
                    if ((ii > 2) & (npp != 0)) elt_r211_1.AppendChild(elt_r211_2);

                    elt_r211_2 = xml.CreateElement("Параметр");
                    AppendAttribute_2(elt_r211_2, "НомПарам", getFieldComma(ss, 1));
                    AppendAttribute_2(elt_r211_2, "НаимПарамСцен", getFieldComma(ss, 3));
                    AppendAttribute(elt_r211_2, "ЗначПарам", getFieldComma(ss, 4));
                    AppendAttribute(elt_r211_2, "ИзмПарам", getFieldComma(ss, 5));
                    AppendAttribute_2(elt_r211_2, "ЕдИзм", getFieldComma(ss, 6));
                    // Unit 4 adds the name of the other unit from field 7, and unit 3 adds a
                    // currency code from field 8.
                    if (getFieldComma(ss, 6) == "4")
                        AppendAttribute_2(elt_r211_2, "НаимДрЕдИзм", getFieldComma(ss, 7));
                    if (getFieldComma(ss, 6) == "3")
                        AppendAttribute_2(elt_r211_2, "КодВал", getFieldComma(ss, 8));
                    AppendAttribute_2(elt_r211_2, "Горизонт", getFieldComma(ss, 9));
                    AppendAttribute(elt_r211_2, "Описание", getFieldComma(ss, 10));
                    npp++;
                }

                // A Д row with an asterisk in field 11 continues the description. It passes field
                // 10 as Описание to the parameter that is still open.
                if ((getFieldComma(ss, 12) == "Д")  & (getFieldComma(ss, 11) == "*"))
                    AppendAttribute(elt_r211_2, "Описание", getFieldComma(ss, 10));
            }

            // The parameter still open at the end goes to the last scenario. With an empty block,
            // this happens on elements that are not in the tree and are then dropped with the
            // subsection.
            elt_r211_1.AppendChild(elt_r211_2);

            if (ii == 0) dat.RemoveChild(elt_r211);

            // Подраздел 2.12 Результаты проведения стресс-теста

            XmlElement elt_r212 = xml.CreateElement("Подраздел2_12");
            dat.AppendChild(elt_r212);
            stroka = ""; ii = 0; npp = 0; npp_1 = 0;
            kol_doc = 0;
            jj = seekFormLine("R2_12");
            for (; jj < SolsavanStrings.Length; jj++)
            {
                try
                {
                    stroka = SolsavanStrings[jj];
                }
                catch
                {
                    stroka = "";
                }
                if (isEndForm(stroka)) break;

                ii++;
                ss = stroka;
                // In 2.12, each row gives one РезультатСТ. Both test dates go through
                // CnvStrDateToDisDate, and the risk code is added only when field 2 names a risk.
                elt_r211_1 = xml.CreateElement("РезультатСТ");
                AppendAttribute_2(elt_r211_1, "НомСтроки", getFieldComma(ss, 1));
                if (getFieldComma(ss, 2) != "")
                {
                    Shershe_la_Risk(getFieldComma(ss, 2), 1);
                    AppendAttribute_2(elt_r211_1, "КодИнРиска", kod_in_riska);
                }
                AppendAttribute(elt_r211_1, "ДатаСТПрОтчПер", CnvStrDateToDisDate(getFieldComma(ss, 3)));
                AppendAttribute(elt_r211_1, "КапРискПрОтчПер", getFieldComma(ss, 4));
                AppendAttribute(elt_r211_1, "ДатаСТОтчПер", CnvStrDateToDisDate(getFieldComma(ss, 5)));
                AppendAttribute(elt_r211_1, "КапРискОтчПер", getFieldComma(ss, 6));
                   elt_r212.AppendChild(elt_r211_1);
            }

            if (ii == 0) dat.RemoveChild(elt_r212);

            XmlElement elt_r213 = xml.CreateElement("Подраздел2_13");
            dat.AppendChild(elt_r213);
            stroka = ""; ii = 0; npp = 0; npp_1 = 0;
            kol_doc = 0;
            jj = seekFormLine("R2_13");
            for (; jj < SolsavanStrings.Length; jj++)
            {
                try
                {
                    stroka = SolsavanStrings[jj];
                }
                catch
                {
                    stroka = "";
                }
                if (isEndForm(stroka)) break;

                ii++;
                
                // In 2.13, a row with field 30 equal to О opens a МетодологияСТ. Its buffered
                // rows, including itself, later give СтрессТест entries from field 11 and document
                // references.
                if (getFieldComma(stroka, 30) == "О")
                {
                    //разложить по частям прошлую запись при вставке новой!  
                    if (kol_doc > 0)
                    {
                        int pr1 = 0;
                        k_d = 0;
                        while (k_d < kol_doc)
                        {
                            ss = myStringArray[k_d];
                            if (getFieldComma(ss, 11) != "")
                            {
                                elt_r21_2 = xml.CreateElement("СтрессТест");
                                AppendAttribute_2(elt_r21_2, "ПорНом", (pr1 + 1).ToString());
                                AppendAttribute_2(elt_r21_2, "Тип", getFieldComma(ss, 11)); pr1++;
                                   elt_r211_1.AppendChild(elt_r21_2);
                            }
                            k_d++;
                        }

                        pr1 = 0;
                        k_d = 0;
                        while (k_d < kol_doc)
                        {
                            ss = myStringArray[k_d];
                            // Whether a document is present depends on fields 24 to 29, while
                            // ТехНомер is taken from field 23.
                            if ((getFieldComma(ss, 24) != "") || (getFieldComma(ss, 25) != "") || (getFieldComma(ss, 26) != "") || (getFieldComma(ss, 27) != "") || (getFieldComma(ss, 28) != "") || (getFieldComma(ss, 29) != ""))
                            {
                                elt_r21_2 = xml.CreateElement("Документ");
                                AppendAttribute_2(elt_r21_2, "ПорНом", (pr1 + 1).ToString()); pr1++;
                                AppendAttribute_2(elt_r21_2, "ТехНомер", getFieldComma(ss, 23));
                                AppendAttribute(elt_r21_2, "NГлавы", getFieldComma(ss, 25));
                                AppendAttribute(elt_r21_2, "NРаздела", getFieldComma(ss, 26));
                                AppendAttribute(elt_r21_2, "NСтр", getFieldComma(ss, 27));
                                AppendAttribute(elt_r21_2, "NПункта", getFieldComma(ss, 28));
                                AppendAttribute(elt_r21_2, "Другое", getFieldComma(ss, 29));

                                   elt_r211_1.AppendChild(elt_r21_2);
                            }
                            myStringArray[k_d] = null;
                            k_d++;
                        }
                        kol_doc = 0;
                    }

                    ss = stroka;
                    elt_r211_1 = xml.CreateElement("МетодологияСТ");
                    AppendAttribute_2(elt_r211_1, "НомСтроки", getFieldComma(ss, 1));
                    if (getFieldComma(ss, 2) != "")
                    {
                        Shershe_la_Risk(getFieldComma(ss, 2), 1);
                        AppendAttribute_2(elt_r211_1, "КодИнРиска", kod_in_riska);
                    }
                    // The long texts are spread over four columns each and are joined with no
                    // separator. Goals come from fields 3 to 6, scope from 7 to 10, type
                    // descriptions from 12 to 15 and methodology from 19 to 22.
                    AppendAttribute(elt_r211_1, "ЦелиЗадачи", getFieldComma(ss, 3) + getFieldComma(ss, 4) + getFieldComma(ss, 5) + getFieldComma(ss, 6));
                    AppendAttribute(elt_r211_1, "ОбластьПрим", getFieldComma(ss, 7) + getFieldComma(ss, 8) + getFieldComma(ss, 9) + getFieldComma(ss, 10));
                    AppendAttribute(elt_r211_1, "ТипыОписание", getFieldComma(ss, 12) + getFieldComma(ss, 13) + getFieldComma(ss, 14) + getFieldComma(ss, 15));
                    AppendAttribute(elt_r211_1, "Периодичность", getFieldComma(ss, 16));
                    // As elsewhere, only periodicity ИПД brings a decoding, here from field 18.
                    if (getFieldComma(ss, 16) == "ИПД") AppendAttribute_2(elt_r211_1, "РасшифрПериод", getFieldComma(ss, 18));
                    AppendAttribute(elt_r211_1, "Методология", getFieldComma(ss, 19) + getFieldComma(ss, 20) + getFieldComma(ss, 21) + getFieldComma(ss, 22));
                    elt_r213.AppendChild(elt_r211_1);

                    myStringArray[kol_doc] = stroka;
                    kol_doc++;
                }
                else
                {
                    myStringArray[kol_doc] = stroka;
                    kol_doc++;
                }
            }

            //разложить по частям прошлую запись при вставке новой!  
            if (kol_doc > 0)
            {
                int pr1 = 0;
                k_d = 0;
                while (k_d < kol_doc)
                {
                    ss = myStringArray[k_d];
                    if (getFieldComma(ss, 11) != "")
                    {
                        elt_r21_2 = xml.CreateElement("СтрессТест");
                        AppendAttribute_2(elt_r21_2, "ПорНом", (pr1 + 1).ToString());
                        AppendAttribute_2(elt_r21_2, "Тип", getFieldComma(ss, 11)); pr1++;
                        elt_r211_1.AppendChild(elt_r21_2);
                    }
                    k_d++;
                }

                pr1 = 0;
                k_d = 0;
                while (k_d < kol_doc)
                {
                    ss = myStringArray[k_d];
                    if ((getFieldComma(ss, 24) != "") || (getFieldComma(ss, 25) != "") || (getFieldComma(ss, 26) != "") || (getFieldComma(ss, 27) != "") || (getFieldComma(ss, 28) != "") || (getFieldComma(ss, 29) != ""))
                    {
                        elt_r21_2 = xml.CreateElement("Документ");
                        AppendAttribute_2(elt_r21_2, "ПорНом", (pr1 + 1).ToString()); pr1++;
                        AppendAttribute_2(elt_r21_2, "ТехНомер", getFieldComma(ss, 23));
                        AppendAttribute(elt_r21_2, "NГлавы", getFieldComma(ss, 25));
                        AppendAttribute(elt_r21_2, "NРаздела", getFieldComma(ss, 26));
                        AppendAttribute(elt_r21_2, "NСтр", getFieldComma(ss, 27));
                        AppendAttribute(elt_r21_2, "NПункта", getFieldComma(ss, 28));
                        AppendAttribute(elt_r21_2, "Другое", getFieldComma(ss, 29));

                        elt_r211_1.AppendChild(elt_r21_2);
                    }
                    myStringArray[k_d] = null;
                    k_d++;
                }
                kol_doc = 0;
            }


            if (ii == 0) dat.RemoveChild(elt_r213);


            // Подраздел 2.14	Контроль за выполнением требований внутренних документов

            XmlElement elt_r214 = xml.CreateElement("Подраздел2_14");
            dat.AppendChild(elt_r214);
            XmlElement elt_r214_1 = xml.CreateElement("ДатаПериод");
            stroka = ""; ii = 0; npp = 0; npp_1 = 0;
            kol_doc = 0;
            jj = seekFormLine("R2_14");
            for (; jj < SolsavanStrings.Length; jj++)
            {
                try
                {
                    stroka = SolsavanStrings[jj];
                }
                catch
                {
                    stroka = "";
                }
                if (isEndForm(stroka)) break;

                ii++;
                // In 2.14, an element is opened by a row marked О, or by О1 or Д1 when field 2
                // names a risk. The buffered rows are then sorted by the kind in field 3: 1 is the
                // board of directors, 2 the executive body and 3 the head of the risk service,
                // each kind numbered from 1.
                if ((getFieldComma(stroka , 8) == "О") || ((getFieldComma(stroka, 8) == "О1") & (getFieldComma(stroka, 2) != "")) || ((getFieldComma(stroka, 8) == "Д1") & (getFieldComma(stroka, 2) != "")))
                {
                    //разложить по частям прошлую запись при вставке новой!  
                    if (kol_doc > 0)
                    {
                        int pr1 = 0;
                        k_d = 0;
                        while (k_d < kol_doc)
                        {
                            ss = myStringArray[k_d];
                            if (getFieldComma(ss, 3) =="1")
                            {
                                elt_r21_2 = xml.CreateElement("СоветДиректор");
                                AppendAttribute_2(elt_r21_2, "ПорНом", (pr1 + 1).ToString());
                                AppendAttribute(elt_r21_2, "Дата", CnvStrDateToDisDate(getFieldComma(ss, 4)));
                                AppendAttribute_2(elt_r21_2, "Периодичность", getFieldComma(ss, 5));
                                if (getFieldComma(ss, 5) == "ИПД")
                                    AppendAttribute_2(elt_r21_2, "РасшифрПериод", getFieldComma(ss, 7));
                                pr1++;
                                elt_r214_1.AppendChild(elt_r21_2); 
                            }
                            k_d++;
                        }
                        pr1 = 0;
                        k_d = 0;
                        while (k_d < kol_doc)
                        {
                            ss = myStringArray[k_d];
                            if (getFieldComma(ss, 3) == "2")
                            {
                                elt_r21_2 = xml.CreateElement("ИсполнитОрган");
                                AppendAttribute_2(elt_r21_2, "ПорНом", (pr1 + 1).ToString());
                                AppendAttribute(elt_r21_2, "Дата", CnvStrDateToDisDate(getFieldComma(ss, 4)));
                                AppendAttribute_2(elt_r21_2, "Периодичность", getFieldComma(ss, 5));
                                if (getFieldComma(ss, 5) == "ИПД")
                                    AppendAttribute_2(elt_r21_2, "РасшифрПериод", getFieldComma(ss, 7));
                                pr1++;
                                elt_r214_1.AppendChild(elt_r21_2);
                            }
                            k_d++;
                        }
                        pr1 = 0;
                        k_d = 0;
                        while (k_d < kol_doc)
                        {
                            ss = myStringArray[k_d];
                            if (getFieldComma(ss, 3) == "3")
                            {
                                elt_r21_2 = xml.CreateElement("РукСлУпрРиск");
                                AppendAttribute_2(elt_r21_2, "ПорНом", (pr1 + 1).ToString());
                                AppendAttribute(elt_r21_2, "Дата", CnvStrDateToDisDate(getFieldComma(ss, 4)));
                                AppendAttribute_2(elt_r21_2, "Периодичность", getFieldComma(ss, 5));
                                if (getFieldComma(ss, 5) == "ИПД")
                                    AppendAttribute_2(elt_r21_2, "РасшифрПериод", getFieldComma(ss, 7));
                                pr1++;
                                elt_r214_1.AppendChild(elt_r21_2);
                            }
                            myStringArray[k_d] = null;
                            k_d++;
                        }

                        kol_doc = 0;
                    }

                    ss = stroka;
                    elt_r214_1 = xml.CreateElement("ДатаПериод");
                    AppendAttribute_2(elt_r214_1, "НомСтроки", getFieldComma(ss, 1)+".1");
                    if (getFieldComma(ss, 2) != "")
                    {
                        Shershe_la_Risk(getFieldComma(ss, 2), 1);
                        AppendAttribute_2(elt_r214_1, "КодИнРиска", kod_in_riska);
                    }
                    // The new element is attached only if the next line is neither another О row
                    // nor the R2_14 end marker, so an opening row followed directly by either is
                    // left out. The next line is read outside the try block, so an opening row
                    // must not be the last line of SolsavanStrings.
                    if ((getFieldComma(SolsavanStrings[jj + 1], 8) != "О") & (SolsavanStrings[jj + 1].IndexOf("END_FORM R2_14") == -1))
                        elt_r214.AppendChild(elt_r214_1);

                }
                // Rows marked Д or Д1 are buffered. A Д1 row that also opened an element above is
                // buffered after that element was created, so its own kind counts for it.
                if ((getFieldComma(stroka, 8) == "Д") || (getFieldComma(stroka, 8) == "Д1"))
                {
                    myStringArray[kol_doc] = stroka;
                    kol_doc++;
                }
            }

            //разложить по частям прошлую запись при вставке новой!  
            if (kol_doc > 0)
            {
                 int pr1 = 0;
                k_d = 0;
                while (k_d < kol_doc)
                {
                    ss = myStringArray[k_d];
                    if (getFieldComma(ss, 3) == "1")
                    {
                        elt_r21_2 = xml.CreateElement("СоветДиректор");
                        AppendAttribute_2(elt_r21_2, "ПорНом", (pr1 + 1).ToString());
                        AppendAttribute(elt_r21_2, "Дата", CnvStrDateToDisDate(getFieldComma(ss, 4)));
                        AppendAttribute_2(elt_r21_2, "Периодичность", getFieldComma(ss, 5));
                        if (getFieldComma(ss, 5) == "ИПД")
                            AppendAttribute_2(elt_r21_2, "РасшифрПериод", getFieldComma(ss, 7));
                        pr1++;
                        elt_r214_1.AppendChild(elt_r21_2);
                    }
                    k_d++;
                }
                pr1 = 0;
                k_d = 0;
                while (k_d < kol_doc)
                {
                    ss = myStringArray[k_d];
                    if (getFieldComma(ss, 3) == "2")
                    {
                        elt_r21_2 = xml.CreateElement("ИсполнитОрган");
                        AppendAttribute_2(elt_r21_2, "ПорНом", (pr1 + 1).ToString());
                        AppendAttribute(elt_r21_2, "Дата", CnvStrDateToDisDate(getFieldComma(ss, 4)));
                        AppendAttribute_2(elt_r21_2, "Периодичность", getFieldComma(ss, 5));
                        if (getFieldComma(ss, 5) == "ИПД")
                            AppendAttribute_2(elt_r21_2, "РасшифрПериод", getFieldComma(ss, 7));
                        pr1++;
                        elt_r214_1.AppendChild(elt_r21_2);
                    }
                    k_d++;
                }
                pr1 = 0;
                k_d = 0;
                while (k_d < kol_doc)
                {
                    ss = myStringArray[k_d];
                    if (getFieldComma(ss, 3) == "3")
                    {
                        elt_r21_2 = xml.CreateElement("РукСлУпрРиск");
                        AppendAttribute_2(elt_r21_2, "ПорНом", (pr1 + 1).ToString());
                        AppendAttribute(elt_r21_2, "Дата", CnvStrDateToDisDate(getFieldComma(ss, 4)));
                        AppendAttribute_2(elt_r21_2, "Периодичность", getFieldComma(ss, 5));
                        if (getFieldComma(ss, 5) == "ИПД")
                            AppendAttribute_2(elt_r21_2, "РасшифрПериод", getFieldComma(ss, 7));
                        pr1++;
                        elt_r214_1.AppendChild(elt_r21_2);
                    }
                    myStringArray[k_d] = null;
                    k_d++;
                }

                kol_doc = 0;
            }


            if (ii == 0) dat.RemoveChild(elt_r214);



            // Раздел 2.15

            XmlElement elt6 = xml.CreateElement("Подраздел2_15");
            // In 2.15, the R2_15 block is read twice. The first pass writes ИнфНоменклатур for row
            // numbers with a first part above 2, or exactly 1.1. The second writes ЗначРиск groups
            // for the other dotted row numbers.
            dat.AppendChild(elt6);
            xml.CreateElement("ИнфНоменклатур");

            stroka = ""; ii = 0; npp = 0; npp_1 = 0;
            kol_doc = 0;
            s = ""; ss = "";

            //  Раздел 2.15 процесс 1
            jj = seekFormLine("R2_15");
            for (; jj < SolsavanStrings.Length; jj++)
            {
                try
                {
                    stroka = SolsavanStrings[jj];
                }
                catch
                {
                    stroka = "";
                }
                if (isEndForm(stroka)) break;

                ii++;
                s = getFieldComma(stroka,1);
                int i = s.IndexOf(".");
                if (i != -1)
                {
                    s = s.Substring(0,i);
                    // The part before the first dot is converted with Convert.ToInt32, which
                    // throws if it is not a whole number. "3.2" passes (3 > 2), "1.1" passes by
                    // the exact match, and "2.4" is left to the second pass.
                    if ((Convert.ToInt32(s) > 2) || (getFieldComma(stroka, 1) == "1.1"))
                    {
                        // A new ИнфНоменклатур opens when the row number changes and the row
                        // carries any document field (7 to 12). Its Документ list is numbered from
                        // 1. A row with no document fields neither opens a group nor adds a
                        // document.
                        if (ss != getFieldComma(stroka, 1))
                        {
                            if (
                                (getFieldComma(stroka, 7) != "") || (getFieldComma(stroka, 8) != "") || (getFieldComma(stroka, 9) != "") ||
                                 (getFieldComma(stroka, 10) != "") || (getFieldComma(stroka, 11) != "") || (getFieldComma(stroka, 12) != "")
                                )
                            {
                                elt_r21_2 = xml.CreateElement("ИнфНоменклатур");
                                AppendAttribute_2(elt_r21_2, "НомСтроки", getFieldComma(stroka, 1));
                                AppendAttribute(elt_r21_2, "НаимИнИнф", getFieldComma(stroka, 5));
                                elt6.AppendChild(elt_r21_2);
                                ss = getFieldComma(stroka, 1);
                                npp = 0;
                            }
                        }

                        if (
                                (getFieldComma(stroka, 7) != "") || (getFieldComma(stroka, 8) != "") || (getFieldComma(stroka, 9) != "") ||
                                 (getFieldComma(stroka, 10) != "") || (getFieldComma(stroka, 11) != "") || (getFieldComma(stroka, 12) != "")
                         )
                        {
                        elt_r211_1 = xml.CreateElement("Документ");
                        AppendAttribute_2(elt_r211_1, "ПорНом", (npp + 1).ToString()); npp++;
                        AppendAttribute_2(elt_r211_1, "ТехНомер", getFieldComma(stroka, 7));
                        AppendAttribute(elt_r211_1, "NГлавы", getFieldComma(stroka, 8));
                        AppendAttribute(elt_r211_1, "NРаздела", getFieldComma(stroka, 9));
                        AppendAttribute(elt_r211_1, "NСтр", getFieldComma(stroka, 10));
                        AppendAttribute(elt_r211_1, "NПункта", getFieldComma(stroka, 11));
                        AppendAttribute(elt_r211_1, "Другое", getFieldComma(stroka, 12));
                        elt_r21_2.AppendChild(elt_r211_1);
                        }
                    }
                }
            }

            //  Раздел 2.15 процесс 2
            npp = 0;
            s_in_risk = s_in_risk_2;
            ss = ""; 
            // The second pass looks names up in the first section's risk list plus seven fixed
            // risk names with codes 1 to 7, so common names resolve even if the first section did
            // not list them.
            s_in_risk = s_in_risk + "кредитный риск*1!,кредитный риск контрагента*2!,рыночный риск*3!,операционный риск*4!,процентный риск*5!,риск ликвидности*6!,риск концентрации*7!,";
            string stroka1 = ""; string t = "";

            jj = seekFormLine("R2_15");
            for (; jj < SolsavanStrings.Length; jj++)
            {
                try
                {
                    stroka = SolsavanStrings[jj];
                }
                catch
                {
                    stroka = "";
                }
                if (isEndForm(stroka)) break;

                ii++;
                s = getFieldComma(stroka, 1);
                int i = s.IndexOf(".");
                // Rows marked П1 or П2 in field 13 choose the current risk group, even without a
                // dot in the row number. Every other row that gets in has a dot, so the Substring
                // in the else branch always finds one.
                if ((i != -1) || ((getFieldComma(stroka, 13) == "П1") || (getFieldComma(stroka, 13) == "П2")))
                {
                    if ((getFieldComma(stroka, 13) == "П1") || (getFieldComma(stroka, 13) == "П2"))
                    {
                        elt_r21_2 = xml.CreateElement("ЗначРиск");
                        Shershe_la_Risk(getFieldComma(stroka, 3), 1);
                        // An existing ЗначРиск with the same КодРиска is reused, so one risk
                        // yields one group. Appending a reused element moves it to the end of the
                        // subsection instead of copying it.
                        XmlNodeList nodeList = elt6.GetElementsByTagName("ЗначРиск");

                        for (int j = 0; j < nodeList.Count; j++)
                        {
                            if (nodeList[j].Attributes["КодРиска"].Value == kod_in_riska)
                            {
                                elt_r21_2 = (XmlElement)nodeList[j];
                                break;
                            }
                        }

                        AppendAttribute_2(elt_r21_2, "КодРиска", kod_in_riska);
                        stroka1 = getFieldComma(stroka, 3);
                        elt6.AppendChild(elt_r21_2);
                    }
                    else
                    {
                    s = s.Substring(0,i);
                    // This is the counterpart of the first pass: only first parts 1 and 2, except
                    // 1.1. Their document references are grouped under the current ЗначРиск.
                    if ((Convert.ToInt32(s) < 3) & (getFieldComma(stroka, 1) != "1.1"))
                    {
                  
                        // A new ИнфЗначРиск opens when the row number changes or when the risk
                        // name has changed since the last group (t against stroka1). elt_r210 is
                        // only reused as a variable, and Подраздел2_10, already in the tree, is
                        // not affected.
                        if ((ss != getFieldComma(stroka, 1)) || (t != stroka1))
                        {
                            if (
                                (getFieldComma(stroka, 7) != "") || (getFieldComma(stroka, 8) != "") || (getFieldComma(stroka, 9) != "") ||
                                 (getFieldComma(stroka, 10) != "") || (getFieldComma(stroka, 11) != "") || (getFieldComma(stroka, 12) != "")
                                )
                            {
                                elt_r210 = xml.CreateElement("ИнфЗначРиск");
                                AppendAttribute_2(elt_r210, "НомСтроки", getFieldComma(stroka, 1));
                                AppendAttribute(elt_r210, "НаимИнИнф", getFieldComma(stroka, 5));
                                elt_r21_2.AppendChild(elt_r210);
                                ss = getFieldComma(stroka, 1);
                                npp = 0;
                                t = stroka1;
                            }
                        }

                        if (
                                (getFieldComma(stroka, 7) != "") || (getFieldComma(stroka, 8) != "") || (getFieldComma(stroka, 9) != "") ||
                                 (getFieldComma(stroka, 10) != "") || (getFieldComma(stroka, 11) != "") || (getFieldComma(stroka, 12) != "")
                         )
                        {
                            elt_r211_1 = xml.CreateElement("Документ");
                            AppendAttribute_2(elt_r211_1, "ПорНом", (npp + 1).ToString()); npp++;
                            AppendAttribute_2(elt_r211_1, "ТехНомер", getFieldComma(stroka, 7));
                            AppendAttribute(elt_r211_1, "NГлавы", getFieldComma(stroka, 8));
                            AppendAttribute(elt_r211_1, "NРаздела", getFieldComma(stroka, 9));
                            AppendAttribute(elt_r211_1, "NСтр", getFieldComma(stroka, 10));
                            AppendAttribute(elt_r211_1, "NПункта", getFieldComma(stroka, 11));
                            AppendAttribute(elt_r211_1, "Другое", getFieldComma(stroka, 12));
                            elt_r210.AppendChild(elt_r211_1);
                        }
                    }
                  }
                }
            }

            // ii is not reset between the two passes, so the subsection is removed only if the
            // R2_15 block is empty.
            if (ii == 0) dat.RemoveChild(elt6);


            // #######################################   Оценки Значимых Рисков  ####################################

            XmlElement elt3 = xml.CreateElement("Раздел3");
            root.AppendChild(elt3);

            stroka = ""; ii = 0; npp = 0; npp_1 = 0;
            kol_doc = 0;

            // In Раздел3, a row with field 17 equal to О opens a Документ. The code comes from
            // field 2, or from field 0 when field 2 is empty. These rows also count toward
            // kod_nepred.
            jj = seekFormLine("F111_R3");
            for (; jj < SolsavanStrings.Length; jj++)
            {
                try
                {
                    stroka = SolsavanStrings[jj];
                }
                catch
                {
                    stroka = "";
                }
                if (isEndForm(stroka)) break;

                ii++;

                kod_nepred++;
                if (getFieldComma(stroka, 17) == "О")
                {
                    elt_r21_2 = xml.CreateElement("Документ");
                    if (getFieldComma(stroka, 2) != "")
                        AppendAttribute_2(elt_r21_2, "КодДок", getFieldComma(stroka, 2));
                    else AppendAttribute_2(elt_r21_2, "КодДок", getFieldComma(stroka, 0));

                    elt3.AppendChild(elt_r21_2);
                    npp = 0;
                }


                // A Д row adds a numbered reference to the Документ opened last, but only when the
                // technical number (field 5) or a location field (12 to 16) is set.
                if (getFieldComma(stroka, 17) == "Д")
                {
                    if ((getFieldComma(stroka, 5) != "") || (getFieldComma(stroka, 12) != "") || (getFieldComma(stroka, 13) != "") ||
                    (getFieldComma(stroka, 14) != "") || (getFieldComma(stroka, 15) != "") || (getFieldComma(stroka, 16) != ""))
                    {
                        elt_r211_1 = xml.CreateElement("СсылкаНаДок");
                        AppendAttribute_2(elt_r211_1, "ПорНом", (npp + 1).ToString());
                        npp++;
                        AppendAttribute_2(elt_r211_1, "ТехНомер", getFieldComma(stroka, 5));
                        AppendAttribute(elt_r211_1, "NГлавы", getFieldComma(stroka, 12));
                        AppendAttribute(elt_r211_1, "NРаздела", getFieldComma(stroka, 13));
                        AppendAttribute(elt_r211_1, "NСтр", getFieldComma(stroka, 14));
                        AppendAttribute(elt_r211_1, "NПункта", getFieldComma(stroka, 15));
                        AppendAttribute(elt_r211_1, "Другое", getFieldComma(stroka, 16));

                        elt_r21_2.AppendChild(elt_r211_1);
                    }
                }

            }
            
            // #######################################   Раздел 4 Границы  ####################################

            XmlElement elt4 = xml.CreateElement("Раздел4");
            root.AppendChild(elt4);

            stroka = ""; ii = 0; npp = 0; npp_1 = 0;
            kol_doc = 0;

            // In Раздел4, every row gives one ОбластьСрок. Unlike most subsections, the empty
            // section is removed from the data element and not from Раздел2.
            jj = seekFormLine("F111_R4");
            for (; jj < SolsavanStrings.Length; jj++)
            {
                try
                {
                    stroka = SolsavanStrings[jj];
                }
                catch
                {
                    stroka = "";
                }
                if (isEndForm(stroka)) break;

                ii++;

                elt_r21_2 = xml.CreateElement("ОбластьСрок");
                AppendAttribute_2(elt_r21_2, "НомСтроки", getFieldComma(stroka, 0));
                // The area text joins fields 1 and 2 with no separator, and the deadline goes
                // through CnvStrDateToDisDate.
                AppendAttribute_2(elt_r21_2, "ОблВПОДК", getFieldComma(stroka, 1) + getFieldComma(stroka, 2));
                AppendAttribute_2(elt_r21_2, "Срок", CnvStrDateToDisDate(getFieldComma(stroka, 3)));
                AppendAttribute(elt_r21_2, "Примечание", getFieldComma(stroka, 4));

                elt4.AppendChild(elt_r21_2);
            }

            if (ii == 0) root.RemoveChild(elt4);


            // #######################################   Раздел 56 Идентификация документов   ####################################

            XmlElement elt7 = xml.CreateElement("ИдентДок");
            XmlElement elt_rr;

            root.AppendChild(elt7);

            //  Раздел 56 см.	  №строки	    Наименование
            //                  0	          1	          2	3	4	        5	      6	          7	         8	      9	10
            //               GLOSS_DOC	 КодТекста	 Гриф	 Дата	   NДок	 ОтветИсполн	Статус	НаимОрганиз	  ИмяФайла	 Язык Примечание
            jj = seekFormLine("GLOSS");
            for (; jj < SolsavanStrings.Length; jj++)
            {
                try
                {
                    s = SolsavanStrings[jj];
                }
                catch
                {
                    s = "";
                }
                if (isEndForm(s)) break;

                kod_nepred++;

                // Only rows with something in the first five columns describe a document. Each
                // such row also counts toward kod_nepred.
                if ((getFieldComma(s, 0) != "") || (getFieldComma(s, 1) != "") || (getFieldComma(s, 2) != "") || (getFieldComma(s, 3) != "") || (getFieldComma(s, 4) != ""))
                {
                    XmlElement elt16 = xml.CreateElement("ОписаниеДок");
                    elt7.AppendChild(elt16);
                    AppendAttribute_2(elt16, "NТехнДок", getFieldComma(s, 0));
                    AppendAttribute_2(elt16, "ДатаДок", CnvStrDateToDisDate(getFieldComma(s, 1)));
                    AppendAttribute_2(elt16, "NДок", getFieldComma(s, 2));
                    // The name joins fields 3 and 4 with a space and trims the end. Field 3
                    // "Положение" with an empty field 4 gives "Положение" with no trailing space.
                    AppendAttribute_2(elt16, "НаимДок", (getFieldComma(s, 3) + " " + getFieldComma(s, 4)).TrimEnd());
                    AppendAttribute(elt16, "КодОргана", getFieldComma(s, 5));
                    AppendAttribute(elt16, "НаимИнОргана", getFieldComma(s, 7));
                    AppendAttribute_2(elt16, "ИмяФайлаДок", getFieldComma(s, 8));
                    if (getFieldComma(s, 10) == "*")
                        AppendAttribute(elt16, "ПризПредОтчДата", "1");
                    // stroka now holds the document's technical number. The scan below uses it to
                    // find this document's codes.
                    stroka = getFieldComma(s, 0);

                    // This second AppendChild of the same element moves it to the end, where it
                    // already is, so the document is not listed twice.
                    elt7.AppendChild(elt16);

                    int j = 0;
                    // For each document, the whole GLOSS_COD_DOC block is scanned again from its
                    // start. Every row whose field 0 equals the technical number adds a КодДок,
                    // using field 3 when set, otherwise field 1.
                    j = seekFormLine("GLOSS_COD_DOC");
                    for (; j < SolsavanStrings.Length; j++)
                    {
                        try
                        {
                            sss = SolsavanStrings[j];
                        }
                        catch
                        {
                            sss = "";
                        }
                        if (isEndForm(sss)) break;

                        if (getFieldComma(sss, 0) == stroka)
                        {
                            elt_rr = xml.CreateElement("КодДок");
                            if (getFieldComma(sss, 3) != "")
                                AppendAttribute_2(elt_rr, "КодДок", getFieldComma(sss, 3));
                            else AppendAttribute_2(elt_rr, "КодДок", getFieldComma(sss, 1));
                            elt16.AppendChild(elt_rr);
                        }

                    }
                }

            }

            XmlElement elt8 = xml.CreateElement("Файлы");
            root.AppendChild(elt8);

            //  Раздел 57	    №строки	    Наименование
            //                  0	  1	          2	          3	        4	    5	        6	      7	          8	         9	         
            //               KUR_OP	Файл	НомерВХ	ТипФайла	КолБайт	ИН_КО	ИИНН_ЮЛ	ИНН_ФЛ	ДатаФормир	Кол_предст	Кол_пред_соб 
            //                10	       11	 
            //             КонтрСумма	КодУТетОСП				

            jj = seekFormLine("KUR_OP");
            for (; jj < SolsavanStrings.Length; jj++)
            {
                try
                {
                    s = SolsavanStrings[jj];
                }
                catch
                {
                    s = "";
                }
                if (isEndForm(s)) break;

                kod_nepred++;

                if ((getFieldComma(s, 1) != "") || (getFieldComma(s, 2) != "") || (getFieldComma(s, 3) != ""))
                {
                    XmlElement elt16 = xml.CreateElement("ИнфФайл");
                    AppendAttribute_2(elt16, "ТипФайла", getFieldComma(s, 2));
                    AppendAttribute_2(elt16, "КолБайт", getFieldComma(s, 3));
                    ss = getFieldComma(s, 1);
                    // The file field is split at its first hyphen: "12-report.xml" gives
                    // НомерФайла "12" and ИмяФайла "report.xml". Without a hyphen IndexOf returns
                    // -1, so i1 is 0, the number is empty and the whole text becomes the name.
                    int i1 = ss.IndexOf("-") + 1;
                    AppendAttribute_2(elt16, "НомерФайла", ss.Substring(0, Math.Max(i1 - 1, 0)));
                    AppendAttribute_2(elt16, "ИмяФайла", ss.Substring(i1));
                    elt8.AppendChild(elt16);
                }

            }

            XmlElement elt9 = xml.CreateElement("ИнКодДокум");
            root.AppendChild(elt9);
            ii = 0;
            stroka = ",";
            XmlElement elt91 = xml.CreateElement("ИнойКод");

            jj = seekFormLine("GLOSS_COD_DOC");
            for (; jj < SolsavanStrings.Length; jj++)
            {
                try
                {
                    sss = SolsavanStrings[jj];
                }
                catch
                {
                    sss = "";
                }
                if (isEndForm(sss)) break;

                // Each distinct code in field 3 of GLOSS_COD_DOC is listed once. stroka serves
                // here as a comma-wrapped list of codes already written, and the name joins fields
                // 4 and 5.
                if ((getFieldComma(sss, 3) != "") && (stroka.IndexOf("," + getFieldComma(sss, 3) + ",") == -1))
                {
                    elt91 = xml.CreateElement("ИнойКодДокум");

                    AppendAttribute_2(elt91, "ИнКодДок", getFieldComma(sss, 3));
                    AppendAttribute_2(elt91, "НаимИнКодДок", getFieldComma(sss, 4) + getFieldComma(sss, 5));
                    elt9.AppendChild(elt91);
                    ii++;

                    stroka = stroka + getFieldComma(sss, 3) + ",";
                }

            }
            // ii counts the codes written, so the container is removed when there are none.
            if (ii == 0) root.RemoveChild(elt9);

            // When no counted data rows were seen, the whole Данные111 is taken off the root and
            // an НетДанных element is written instead.
            if (kod_nepred == 0)
            {
                elt_root.RemoveChild(root);
                XmlElement ss1 = xml.CreateElement("НетДанных");
                jj = seekFormLine("F111_FTX4");
                for (; jj < SolsavanStrings.Length; jj++)
                {
                    try
                    {
                        ss = SolsavanStrings[jj];
                    }
                    catch
                    {
                        ss = "";
                    }
                    if (isEndForm(ss)) break;
                 
                    // The same НетДанных element gets its code from each F111_FTX4 line, and
                    // appending it again only moves it. Lines with code 2 also add their field 1
                    // text to poyasn_str.
                    AppendAttribute_2(ss1, "КодНепредставления", getFieldComma(ss, 0));
                    elt_root.AppendChild(ss1);
                    if (getFieldComma(ss, 0) == "2")
                        poyasn_str = poyasn_str+getFieldComma(ss, 1);
                }
            }

            // Создание Пояснительного файла
            makePoyasnLine();

            // Создание Файла с протоколом
            makeXmlProtocolLine();

            // Создание Файла справочника
            makeXmlInfPCLine();
                     
            // Сохранение XML-файла в строку и возврат строки
            out1[0] = SaveXmlToLine();

            // Удаление xmlns из пространства имен корневого элемента
            out1[0] = removeXmlnsLine(out1[0]);

            // outl still refers to the same out1 array set at the start, so this assignment hands
            // back the same result.
            outl = out1;
        }
    }
}
