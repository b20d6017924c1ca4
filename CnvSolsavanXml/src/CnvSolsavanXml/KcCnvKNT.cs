/*
 * Turns a Solsavan report of payment-system operator activity into the 0403021 XML document.
 * CreateXMLHeader builds and adjusts the root. "Данные3021" then gets operator attributes from the
 * key/value lines of the REKW block, a Пункт1 with one Причина per F021_PU line, and a Пункт2 with
 * one Строка per F021 line. Each block loop stops at the first line beginning with END_FORM,
 * compared case-insensitively. Data is attached to the root before makePoyasnLine and the protocol
 * lines, so it comes before them in the document.
 */
using System;
using System.Xml;

namespace CnvSolsavanXml
{
    /// <summary>
    /// Класс конвертации отчетов о деятельности операторов НПС 
    /// </summary>
    class KcCnvKNT : KcConverter
    {
        #region Конструкторы и деструкторы
        /// <summary>
        /// Конструктор объекта конвертации для работы с Xml.
        /// </summary>
        public KcCnvKNT()
        {
        }
        #endregion

        #region Методы
        #region Методы перегрузки базового класса
        /// <summary>
        /// Перегружаеммый метод конвертации строк.
        /// </summary>
        /// <param name="inl">Массив входных строк.</param>
        /// <param name="outl">Массив выходных строк.</param>
        public override void ConvertToXmlLine(string[] inl, out string[] outl)
        {
            #region В начало процедуры

            string[] tmpOut;
            outl = tmpOut = new string[1];

            tmpOut[0] = "";
            outl = tmpOut;

            // Преобразовать входной массив строк в массив строк формата Solsavan
            GetSolsavanStrings(inl[0]);
            #endregion
            #region Создаем структуру XML
            xml = new System.Xml.XmlDocument();

            CreateXMLHeader();

            // Data is filled while still detached and is appended only after both items are built.
            System.Xml.XmlElement Data = xml.CreateElement("Данные3021");

            xml.DocumentElement.SetAttribute("Периодичность", "нерегулярная");
            //
            int ind = seekFormLine("REKW");
            //
            string line;
            // In REKW lines, field 0 is the key and field 1 is the value, and the last occurrence
            // of a key wins. The name and OGRN are set only when non-empty, but ОперРегНомер is
            // set even when its value is empty.
            for (; ind < SolsavanStrings.Length && !SolsavanStrings[ind].StartsWith("END_FORM", StringComparison.InvariantCultureIgnoreCase); ind++)
            {
                line = SolsavanStrings[ind];
                if (getFieldComma(line, 0) == "BNK_NAME" && getFieldComma(line, 1) != "")
                    Data.SetAttribute("ОперНаим", getFieldComma(line, 1));
                if (getFieldComma(line, 0) == "BNK_MNSNUM" && getFieldComma(line, 1) != "")
                    Data.SetAttribute("ОперОГРН", getFieldComma(line, 1));
                if (getFieldComma(line, 0) == "BNK_REGN")
                    Data.SetAttribute("ОперРегНомер", getFieldComma(line, 1));
            }
            //
            #region Заполняем первый пункт
            ind = seekFormLine("F021_PU");
            XmlElement Punkt1 = xml.CreateElement("Пункт1");
            // Every line of the block becomes a Причина with field 0 as its code; no line is
            // skipped.
            for (; ind < SolsavanStrings.Length && !SolsavanStrings[ind].StartsWith("END_FORM", StringComparison.InvariantCultureIgnoreCase); ind++)
            {
                line = SolsavanStrings[ind];
                XmlElement Prichina = xml.CreateElement("Причина");
                Prichina.SetAttribute("КодПричины", getFieldComma(line, 0));
                Punkt1.AppendChild(Prichina);
            }
            Data.AppendChild(Punkt1);
            #endregion
            #region Заполняем второй пункт
            ind = seekFormLine("F021");
            XmlElement Punkt2 = xml.CreateElement("Пункт2");
            for (; ind < SolsavanStrings.Length && !SolsavanStrings[ind].StartsWith("END_FORM", StringComparison.InvariantCultureIgnoreCase); ind++)
            {
                line = SolsavanStrings[ind];
                XmlElement Stroka = xml.CreateElement("Строка");
                Stroka.SetAttribute("НомСтр", getFieldComma(line, 0));
                Stroka.SetAttribute("НаимИПС", getFieldComma(line, 1));
                Stroka.SetAttribute("НаимОперИПС", getFieldComma(line, 2));
                // The start date, end date and comment are optional: they are written only when
                // present, and the dates are converted to the XML date format first.
                if (getFieldComma(line, 3) != "")
                    Stroka.SetAttribute("ДатаНач", CnvStrDateToDisDate(getFieldComma(line, 3)));
                if (getFieldComma(line, 4) != "")
                    Stroka.SetAttribute("ДатаКон", CnvStrDateToDisDate(getFieldComma(line, 4)));
                if (getFieldComma(line, 5) != "")
                    Stroka.SetAttribute("Комментарий4", getFieldComma(line, 5));
                Punkt2.AppendChild(Stroka);
            }
            Data.AppendChild(Punkt2);
            #endregion
            xml.DocumentElement.AppendChild(Data);
            //


            #region Сохраняем дополнительные поля
            makePoyasnLine();
            makeXmlProtocolLine();
            makeXmlInfPCLine();
            #endregion
            #endregion
            #region В конец процедуры
            // Сохранить XML-файл в память как массив строк
            tmpOut[0] = SaveXmlToLine();

            // Удалить лишние пространства имен
            tmpOut[0] = removeXmlnsLine(tmpOut[0]);

            outl = tmpOut;
            #endregion
        }


        #endregion
        /// <summary>
        /// Метод создания корневого раздела XML-документа. 
        /// </summary>
        private void CreateXMLHeader()
        {
            createRoot("Ф0403021", "urn:cbr-ru:rep0403021:v1.0.4.5"); // Создание корневой ноды XMl-документа
            
            servRekvLine();            
            
            // All of the Составитель edits below require that element to exist; the RemoveChild
            // further down also requires a ГлавБух child.
            var edit = xml.DocumentElement["Составитель"];
            //Значение атрибутов в по заголовку и в реквизитах не соотносится всвязи с этим изменяем их в соотв. со шаблоном.
            edit.RemoveAttribute("ОГРН");
            edit.RemoveAttribute("КодТУ");
            edit.RemoveAttribute("БИК");
            edit.RemoveAttribute("Адрес");
            edit.RemoveAttribute("ОКПО");
            edit.RemoveAttribute("СокрНаимен");
            //Поскольку ТУ имеет фиксированный код, то заполняем автоматически.
            edit.Attributes["ВидОрг"].Value = "ТУ";
            edit.Attributes["КодОрг"].Value = "45";
            edit.RemoveChild(edit["ГлавБух"]);
            //Пытаемся заполнить поля, но если есть засада, то плевать
            try
            {                
                edit.Attributes["ВидОрг"].Value = "ТУ";
                edit.Attributes["КодОрг"].Value = "45";
                // Takes the first two characters of the OKATO value in the OED_NT details. Any
                // exception, such as a value shorter than two characters, is swallowed and leaves
                // ОКАТО unset.
                edit.SetAttribute("ОКАТО", getValueRekw("OED_NT", "OKATO").Substring(0, 2));
            }
            catch
            { }
        }
        #endregion
    }
}
