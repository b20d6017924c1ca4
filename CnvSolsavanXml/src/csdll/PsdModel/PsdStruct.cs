using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace csdll.PsdModel
{
    /// <summary>
    /// Parsed "ARR+" record: header and attribute parts go to Attr, and "~name=value~" pieces go to
    /// Fields.
    /// </summary>
    public struct PsdStruct
    {
        public string Name;
        public List<String> Attr;
        public List<KeyValuePair<String, String>> Fields;

        public PsdStruct(String s)
        {
            Attr = new List<String>();
            Fields = new List<KeyValuePair<String, String>>();

            if (s.StartsWith("ARR+"))//если строка из Архива
            {
                var regEx = new Regex(@":(?=~[^;])|(?<=~);(?=~)|(?<=~);'|(?<=~);:");
                // регулярное выражение для множества разделителей:
                // двоеточие перед ~ и символом, отличным от точки с запятой
                // или точка с запятой между двумя ~
                // или точка с запятой после одной ~ и перед одинарной кавычкой
                // или точка с запятой с двоеточием после ~
                // это разделители полей, атрибутов и заголовка
                foreach (var item in regEx.Split(s))
                {
                    // если строка представлена как поле между ~, сохраняем ее как поле
                    var stringIsField = new Regex(@"^~.*=.*~$");
                    if (stringIsField.IsMatch(item))
                    {
                        var str = item.Trim('~');
                        var regExEqSign = new Regex(@"(?<![\?])=");
                        // "?=" is an escaped equals sign, so the name ends at the first "=" with
                        // no "?" before it. Lone "?" are then dropped: "~A=x?=y~" gives A → "x=y",
                        // and "??" leaves one "?".
                        var name = regExEqSign.Split(str)[0];
                        var valueField = regExEqSign.Split(str)[1];
                        var regExQuestSign = new Regex(@"(?<!\?)\?");
                        valueField = regExQuestSign.Replace(valueField, "");
                        Fields.Add(new KeyValuePair<string, string>(name, valueField));
                    }
                    else
                    {
                        foreach (var s1 in item.Split(':'))
                        {
                            Attr.Add(s1);
                        }
                    }
                }
                
                // Takes the first piece as the header. "ARR+" is 4 characters, so "ARR+XYZ" yields
                // Name "XYZ".
                Name = Attr[0].Substring(4);
            }
            else
            {
                throw new Exception("Строка не соответсвует формату u365");
            }
        }

        /// <summary>
        /// Получение значения поля по имени
        /// </summary>
        /// <param name="fieldName">Имя поля</param>
        /// <returns>Значение поля</returns>
        public string GetField(string fieldName)
        {
            // The first field with that name wins. A missing field gives "".
            foreach (var item1 in Fields)
            {
                if (item1.Key == fieldName)
                {
                    return item1.Value;
                }
            }
            return "";
        }


        public string getFieldTrancSpcSymb(string fieldName)
        {
            // "&" is escaped first so the entities added after it are not escaped again: "a~^b"
            // becomes "a&quot;b".
            return GetField(fieldName).Replace("&", "&amp;").Replace("~^", "&quot;").Replace("<", "&lt;").Replace(">", "&gt;").Replace("~~", "~").Replace("~^", "\"");
        }


        public string GetDateField(string fieldName)
        {
            string dateField = GetField(fieldName);
            try
            {
                // dd-MM-yyyy becomes yyyy-MM-dd. Anything else, including "" for a missing field,
                // comes back unchanged.
                DateTime dt = DateTime.ParseExact(dateField, "dd-MM-yyyy", System.Globalization.CultureInfo.InvariantCulture);
                return dt.ToString("yyyy-MM-dd");
            }
            catch
            {
                return dateField;
            }
        }
    }
}
