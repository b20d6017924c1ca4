/*
 * Copies attributes from the reader's current element into fixed Fields slots of one output row.
 * No method checks the element name first, so the caller must position the reader before each
 * call. KoDat, DatBS and Obrem each copy their own set of attributes. Obrem and Substr also stamp
 * slots 25 to 30 with the values that mark the row.
 */
namespace CnvSolsavanXml {
    using System.Xml;

    class SolsavanStrKRJ : SolsavanStr {
        public SolsavanStrKRJ(int count): base(count) { }

        public void KoDat(XmlReader xmlReader) {

            // If БИК is present, slot 1 gets the fixed text Банк России and slot 2 gets the БИК,
            // and slot 4 keeps its earlier value. Otherwise slots 1, 2 and 4 come from НаимКО,
            // РегНом and КодСтраны.
            if (xmlReader.GetAttribute("БИК") != null) {
                Fields[1] = "Банк России";
                Fields[2] = xmlReader.GetAttribute("БИК");
            }
            else {
                Fields[1] = xmlReader.GetAttribute("НаимКО");
                Fields[2] = xmlReader.GetAttribute("РегНом");
                Fields[4] = xmlReader.GetAttribute("КодСтраны");
            }

            return;
        }

        public void DatBS(XmlReader xmlReader) {
            Fields[0] = xmlReader.GetAttribute("НомерСделки");
            Fields[8] = xmlReader.GetAttribute("БС");
            Fields[9] = xmlReader.GetAttribute("ЛС_рез");
            Fields[10] = xmlReader.GetAttribute("ОстНаНачало");
            Fields[11] = xmlReader.GetAttribute("ОбДет");
            Fields[12] = xmlReader.GetAttribute("ОбКт");
            Fields[13] = xmlReader.GetAttribute("ОстНаКонец");
            string date = xmlReader.GetAttribute("ДатаИсполнОбяз");
            // В формате кликовской выгрузки дата указывается без разделителей между годом, месяцем и днём.
            Fields[14] = string.IsNullOrEmpty(date) ? date : date.Replace("-", string.Empty);
            Fields[15] = xmlReader.GetAttribute("ПС");
            Fields[16] = xmlReader.GetAttribute("ПризнакГарантДепоз");
            Fields[17] = xmlReader.GetAttribute("НомерКред");
        }

        public void Obrem(XmlReader xmlReader) {
            // Slots 16 and 17 are also written by DatBS, so calling Obrem after DatBS replaces
            // ПризнакГарантДепоз and НомерКред with КодОбременения and КодОбременЛица.
            Fields[16] = xmlReader.GetAttribute("КодОбременения");
            Fields[17] = xmlReader.GetAttribute("КодОбременЛица");
            Fields[18] = xmlReader.GetAttribute("НаимОбремЛица");
            Fields[19] = xmlReader.GetAttribute("ИдентификаторЛица");
            Fields[21] = xmlReader.GetAttribute("ВидОбязательства");
            Fields[22] = xmlReader.GetAttribute("РасшифровкаВО");
            Fields[23] = xmlReader.GetAttribute("Стоимость");
            Fields[24] = KcConverter.CnvDisDateToStrDate(xmlReader.GetAttribute("СрокПогашения"));

            Fields[25] = "1";
            Fields[26] = "1";
            Fields[27] = "S";
            Fields[28] = "1";
            Fields[29] = "1";
            Fields[30] = "";

            return;
        }

        public void Substr(XmlReader xmlReader) {
            // The reader is not used. Compared with Obrem, this leaves 26 empty, puts P instead of
            // S in 27, and sets 29 to 0 and 30 to 1.
            Fields[25] = "1";
            Fields[26] = "";
            Fields[27] = "P";
            Fields[28] = "1";
            Fields[29] = "0";
            Fields[30] = "1";

            return;
        }
    }
}
