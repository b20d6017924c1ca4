/*
 * Round-trip tests for ten more forms: each test builds a report from form texts, converts it to
 * XML and back with Conv, and checks the returned forms. F and B assemble quoted form blocks, and
 * Report adds a header, a REKW form and a SOD_ form carrying the report kind. Forms splits any
 * report text into raw quoted lines per form name. RoundTrip compares each data form exactly, or,
 * for forms listed as templated, only requires that every input line appears. F402 also edits the
 * intermediate XML to add correction and link records before converting back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using CnvSolsavanXml;
using Xunit;
using static CnvSolsavan.Tests.KxRun;

namespace CnvSolsavan.Tests
{
    // Формы 0409702, 722, 714, 024, 202, 801, 410, 125, 127, 402 старого конвертера: SOLSAVAN -> XML -> SOLSAVAN
    [Collection("CnvSolsavanXml")]
    public class OldConverterForms6Tests
    {
        private static readonly Encoding W = Encoding.GetEncoding(1251), D = Encoding.GetEncoding(866);

        // n пустых полей в конце строки
        private static string B(int n) => new string('|', n);

        // Форма: строки полей через |
        private static string F(string name, params string[] rows) =>
            "BEGIN_FORM " + name + " FULL\n" + string.Concat(rows.Select(r => "\"" + r.Replace("|", "\",\"") + "\"\n")) + "END_FORM " + name + " 0\n";

        /// <summary>
        /// The SOD_ form name comes from the second and third characters of the code, so "KTR"
        /// gives SOD_TR. Its row puts the report kind in the fifth field and "месячная" in the
        /// sixth.
        /// </summary>
        private static string Report(string code, string date, string kind, params string[] forms) =>
            "BEGIN_REPORT " + code + " " + date + " 05.03.2019 10:15 01.01.2019 1234/0000 Банк\n" + F("REKW", "BNK_REGN|1234", "BNK_SNAME|Банк") +
            F("SOD_" + code.Substring(1, 2), "|||Отчетность КО|" + kind + "|месячная") + string.Concat(forms) + "END_REPORT 0\n";

        /// <summary>
        /// Lines keep their quoted form. A BEGIN_FORM line starts a new list under its second word,
        /// any line starting with END_ closes it, and lines outside a form are ignored. A repeated
        /// form name replaces the earlier list.
        /// </summary>
        private static Dictionary<string, List<string>> Forms(string text)
        {
            var r = new Dictionary<string, List<string>>();
            List<string> cur = null;
            foreach (var l in text.Replace("\r\n", "\n").Split('\n'))
            {
                if (l.StartsWith("BEGIN_FORM ")) r[l.Split(' ')[1]] = cur = new List<string>();
                else if (l.StartsWith("END_")) cur = null;
                else cur?.Add(l);
            }
            return r;
        }

        // Отчет (файл CP866, прочитанный как 1251) -> XML -> отчет; формы данных возвращаются теми же строками,
        // формы по шаблону (templated) содержат все строки входа
        private static string RoundTrip(string report, params string[] templated)
        {
            // The input gets CRLF line ends, is encoded as CP866 and read as 1251, and is
            // converted twice; the result is encoded as 1251 and read as CP866.
            var back = D.GetString(W.GetBytes(Conv(Conv(W.GetString(D.GetBytes(report.Replace("\n", "\r\n")))))));
            var o = Forms(back);
            // REKW and SOD_ forms are excluded. Every other input form must come back, compared
            // line by line in order unless it is templated.
            foreach (var f in Forms(report).Where(f => f.Key != "REKW" && !f.Key.StartsWith("SOD_")))
            {
                Assert.True(o.ContainsKey(f.Key), f.Key);
                if (templated.Contains(f.Key)) Assert.All(f.Value, l => Assert.Contains(l, o[f.Key]));
                else Assert.Equal(f.Value, o[f.Key]);
            }
            return back;
        }

        [Fact]
        public void F702_RoundTrip()
        {
            // B(28) before the second row gives it 28 empty leading fields.
            RoundTrip(Report("KTR", "01.03.2019", "", F("F702",
                "1|SD1|01.02.2019|02.02.2019||03.02.2019|1|7701||2|7702|||||Банк Б|1|810|1000|840|15|100|0|1|2|||1||||||S|1|1|",
                B(28) + "1|A|RU000A0|B|X1|P|1|0|1",
                "2|SD2|04.02.2019|||05.02.2019|2|7703|LEI0001|1|7704||||||0|978|200|||50|5|2|1|Р1||||||||S|1|1|")));
        }

        [Fact]
        public void F722_RoundTrip()
        {
            // The forms are given in R1, R3, R2 order; Forms keys them by name, so the output
            // order does not matter.
            RoundTrip(Report("KXR", "01.03.2019", "", F("F722R1", "1|100", "2|"), F("F722R3", "30102|500", "30110|20"), F("F722R2", "Н1|12.5", "Н2|50")));
        }

        [Fact]
        public void F714_RoundTrip()
        {
            // F714_2 is passed as templated, so its output may hold extra lines as long as all six
            // input lines are present.
            RoundTrip(Report("KTP", "01.03.2019", "",
                F("F714_01", "1||||||L|1|1|", "|||1|01.01.2018|ООО Брокер|S|2|1|", "2||||||L|1|1|", "|||2||АО Дилер|S|2|1|", "1|045-1|01.02.2019||||L|1|1|"),
                F("F714_1", "1|1|ООО Клиент|7701000001|1027700000010|1|2|810||||1000||ООО ЮЛ|7702000002|1027700000011|S|1|1|",
                    "2|2|Иванов И.И.|770100000003||2|1|840||||500|||||S|1|1|"),
                F("F714_2", "||Финансовые инструменты" + B(11) + "|B|1|1|", "|1|акции" + B(11) + "|Z|1|2|",
                    "1|1|||ПАО Эмитент|1-01-0001|RU0001|100|||90|||шт|F|1|0|2", "||Денежные средства" + B(12) + "|1|10|",
                    "1||РОССИЙСКИЙ РУБЛЬ|810||||700||1000|800||900|руб|D|1|0|10", "1||Золото|||||5||6|7||8|г|D|1|0|11")), "F714_2");
        }

        [Fact]
        public void F024_RoundTrip()
        {
            const string a = "|А - Данные по договору и аудиторской организации|2018|";
            RoundTrip(Report("KME", "01.03.2019", "", F("F024P", "1"), F("F024B",
                "1|ООО Аудит||1027700000002|Москва|Москва|01.01.2010|СРО ААС||11606||годовая" + a + "01.02.2019|01.02.2019|01.04.2019|прим|1|1|",
                B(6) + "02.02.2012|СРО РСА||22707|||Б" + B(6) + "1|1|", B(11) + "годовая|1 - Данные только по договору|2018|05.02.2019|05.02.2019|05.04.2019||1|1|",
                B(11) + "годовая|Д|2018|05.02.2019|06.04.2019|07.05.2019||1|1|",
                B(11) + "промежуточная|2 - Данные по дополнительному соглашению к договору|2019|10.02.2019|10.02.2019|30.04.2019||1|1|",
                "2|АО Проверка|ЗАО Проверка|1027700000003|Тула|Тула|02.02.2011|СРО РСА||11607||годовая" + a + "03.02.2019|03.02.2019|03.05.2019||3|1|")));
        }

        [Fact]
        public void F202_RoundTrip()
        {
            // F202R is templated, so its six input lines need only appear somewhere in the
            // returned form.
            RoundTrip(Report("GIH", "01.03.2019", "", F("PERIOD_IH", "1|Основной|месячная|КО - не позднее 3-го рабочего дня месяца, следующего за отчетным;"),
                F("F202R", "45000||||||1|1|1|", "45000|1234|ПРИХОД||РАСХОД||2|2|1|", "45000||02|1|40|101|3|2|2|", "45000||11||41|102|3|2|3|",
                    "45000||12|5|||3|2|4|", "45000|||||||2|17|")), "F202R");
        }

        [Theory]
        [InlineData("01.12.2018", false)]
        [InlineData("01.04.2019", true)]
        public void F801_RoundTrip_LayoutByReportDate(string date, bool v3045)
        {
            // v3045 changes only the F801B rows: with the later date, each row has one more field,
            // and a second security follows for the same issuer.
            RoundTrip(Report("KEF", date, "", F("PERIOD_EF", "1|Основной|квартальная|"), F("F801PS", "1"),
                F("F801PR", "||" + date, "2||", "|2|", "||10.01.2019"),
                F("F801O", "1|1|ПАО Банк||Москва|643|||1027700000001||||||100|||1|64.19|1||100|1|1|", "|U" + B(8) + "|2|||51||1000|1|||||200|2|1|",
                    "2|4|Foreign Ltd||London|826|||GB123|1||||||||||||100|1|1|"),
                F("F801SV", "SU|1|2|Расшифровка|1|1|"),
                F("F801B", v3045 ? new[] { "1|2|Foreign Ltd" + B(6) + "|У|1|1|", "|||АК0001" + B(5) + "|Б|3|1|", "||||10.5||3.1|2|0.5|Г|3|0|1",
                                           "|||АК0002" + B(5) + "|Б|3|1|", "||||11.5||4.1|3|0.6|Г|3|0|1" }    // тот же эмитент, другой тип ЦБ
                                 : new[] { "1|2|Foreign Ltd" + B(5) + "|У|1|1|", "|||АК0001" + B(4) + "|Б|3|1|", "||||10.5||2|0.5|Г|3|0|1" }),
                F("F801_R2", "2|Foreign Ltd|GB123|1|10|1000||1|1|"),
                F("F801_R3", "1|ПИФ Первый|||0001-1|1" + B(7) + "|100|1|1|", "||01.01.2018|31.12.2018" + B(10) + "110|1|0|1", B(6) + "1|ПАО Банк|1027700000001||10|500||200|2|1|")));
        }

        [Fact]
        public void F410_RoundTrip()
        {
            RoundTrip(Report("KRX", "01.04.2019", "Основной отчет", F("KRX_OKOPF", "12300|", "|SABRRUMM"),
                F("F410_R1", "ST|А1|||||||1|1|", "1.1|А1||S1|643|810|1|1000|1|0|1", "1.2|А1||S2|840||2|500|1|0|1"),
                F("F410_R2", "ST|П1|||||||1|1|", "2.1|П1||S1||840||300|1|0|1"), F("F410_R3", "3.1||К1|S1|643|810|1|100|1|1|"),
                F("F410_R4", "4.1||||||1|700|1|1|"), F("F410_R5", "5.1|||S1|643||||1|1|")));
        }

        // KOK с 01.02.2019 и KVD с 02.01.2019 - строки 8.1, 9.2, 9.2.1, 10.1, 11.1
        [Theory]
        [InlineData("KVD", "01.01.2019", false)]
        [InlineData("KVD", "15.01.2019", true)]
        [InlineData("KVD", "15.01.2019", true, "3")]
        [InlineData("KOK", "15.01.2019", false)]
        [InlineData("KOK", "01.02.2019", true)]
        public void F125_RoundTrip_RowsByCodeAndDate(string code, string date, bool newRows, string period = "1")
        {
            // KOK uses F125D and KVD uses F125C.
            var f = code == "KOK" ? "F125D" : "F125C";
            var rows = new List<string>();
            // The row numbers depend on newRows. Rows 1, 8 and 14 are each preceded by a "-" row
            // of 11 fields, and every numbered row carries the values 1 to 10.
            foreach (var n in ("1 1.1 2 3 3.1 4 4.1 5 5.1 6 6.1 7 8 " + (newRows ? "8.1 9 9.1 9.2 9.2.1 10 10.1 11 11.1" : "9 9.1 10 11") + " 12 13 14").Split(' '))
            {
                if (n == "1" || n == "8" || n == "14") rows.Add("-" + B(10));
                rows.Add(n + "|1|2|3|4|5|6|7|8|9|10");
            }
            // Only KVD gets an NF1255 form, holding the period code; for KOK the empty string adds
            // no form.
            RoundTrip(Report(code, date, "", F(f, rows.ToArray()), F(f + "/2", "15|1.00|2.00|3.00|4.00|5.00|6.00|7.00|8.00|9.00|10.00"),
                code == "KVD" ? F("NF1255", period) : ""));
        }

        [Theory]
        [InlineData("KJR", "БГ", "F127BG", "F127BG_PRIM")]
        [InlineData("KXN", "КО", "F127A", "F127_PRIM")]
        public void F127_RoundTrip_CodeByReportKind(string code, string kind, string form, string prim)
        {
            // The report kind decides which F127 form and notes form are used; the returned report
            // must keep the original report code in its header.
            var back = RoundTrip(Report(code, "01.04.2019", kind,
                F(form, "1|БАЛАНСОВЫЕ АКТИВЫ|810" + B(14) + "|1|1|", "1.1|Денежные средства и их эквиваленты||10|11|12|13|14|15|16|17|18|19|20|21|22||1|2|"),
                F(prim, "810|Примечание|*|1|1|", "||-|1|0|1")), form);
            Assert.StartsWith("BEGIN_REPORT " + code + " ", back);
        }

        [Fact]
        public void F402_RoundTrip()
        {
            // A report with only F402_FL, first checked by a plain round trip.
            var report = Report("KOA", "01.03.2019", "", F("F402_FL", "5", "3"));
            RoundTrip(report);
            // запись раздела 1 в XML: СВИФТ из 8 знаков дает код банка и пустой код филиала
            // связь раздела 1 без аннулирующей записи; записи раздела 2 с агрегацией в середине и в начале длинного примечания с "/"
            string r2 = "<Запись НомЗаписи=\"{0}\" РегнКОФил=\"1234/1\" ДатаОпер=\"2019-02-1{0}\" ПримНаимТов=\"{1}\" />";
            // The XML from the first conversion is edited as text. The empty Запись gains a
            // section-1 record, and after </Раздел1> the correction and link sections and the
            // section-2 annulling and correcting records are inserted. In r2, {0} is the record
            // number and also the last digit of the day in ДатаОпер; {1} is the ПримНаимТов text.
            var xml = Conv(W.GetString(D.GetBytes(report.Replace("\n", "\r\n"))))
                .Replace("<Запись />", "<Запись РегнКОФил=\"1234/1\" СВИФТ=\"DEUTDEFF\" КодСтрБНрзд=\"276\" />")
                .Replace("</Раздел1>", "</Раздел1><Раздел1Уточняющ><Запись НомЗаписи=\"2\" РегнКОФил=\"1234/1\" /></Раздел1Уточняющ>" +
                    "<Раздел1Связь><Запись РегнКОФил=\"1234/1\" НомЗапР1Аннулирующ=\"1\" НомЗапР1Уточняющ=\"2\" /></Раздел1Связь>" +
                    "<Раздел2Аннулирующ>" + string.Format(r2, 5, "станки Агрегация") + "</Раздел2Аннулирующ><Раздел2Уточняющ>" +
                    string.Format(r2, 6, "Агрегация" + string.Concat(Enumerable.Repeat("/т", 60))) + "</Раздел2Уточняющ>" +
                    "<Раздел2Связь><Запись РегнКОФил=\"1234/1\" НомЗапР2Аннулирующ=\"5\" НомЗапР2Уточняющ=\"6\" /></Раздел2Связь>");
            var back = Forms(D.GetString(W.GetBytes(Conv(xml))));
            // The section-1 record must come back as one 19-field F402 row, with СВИФТ in field 9,
            // КодСтрБНрзд in field 11 and the other fields after field 0 empty.
            Assert.Equal(Forms(F("F402", "1" + B(8) + "|DEUTDEFF||276" + B(7)))["F402"], back["F402"]);
            // F402_DOP must hold exactly one row, starting with the fields shown.
            Assert.StartsWith("\"12\",\"\",\"1\",", back["F402_DOP"].Single());
            // In the expected F402_R2D rows, "/" in the note becomes a space and the text is split
            // across fields. "станки Агрегация" comes back as "Агрегация" then "станки ".
            // "Агрегация" followed by 60 "/т" gives "Агрегация", then 57 " т" with a trailing
            // space, then the remaining "т т т". The ДатаОпер value comes back as dd.mm.yyyy.
            Assert.Equal(new[] { "\"111\",\"2\",\"1\",\"15.02.2019\"" + string.Concat(Enumerable.Repeat(",\"\"", 13)) + ",\"Агрегация\",\"станки \",\"\",\"\"",
                                 "\"121\",\"1\",\"1\",\"16.02.2019\"" + string.Concat(Enumerable.Repeat(",\"\"", 13)) + ",\"Агрегация\",\"" +
                                 string.Concat(Enumerable.Repeat(" т", 57)) + " \",\"т т т\",\"\"" }, back["F402_R2D"]);
        }
    }
}
