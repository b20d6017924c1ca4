/*
 * Round-trip tests for ten reporting forms. Each test builds a SOLSAVAN report text in memory,
 * runs it through Conv to XML and through Conv again back to a report, and compares the data rows.
 * Report wraps the form rows, written with "|" between fields and "\n" between rows, into a quoted
 * report with CRLF line ends and a REKW header form. RoundTrip reproduces the CP866/1251 code-page
 * mismatch on both legs. Check compares every form not named SOD_ after the trip, ignoring
 * template rows that come back empty. Several tests also inspect the intermediate XML from
 * RoundTrip's out parameter, such as namespace versions and conditional sections.
 */
using System;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using CnvSolsavanXml;
using Xunit;
using static CnvSolsavan.Tests.KxRun;

namespace CnvSolsavan.Tests
{
    // Формы 0409301, 110, 135, 610, 706, 713, 121, 159, 170, 406: SOLSAVAN -> XML -> SOLSAVAN через KxConverter.Conv
    [Collection("CnvSolsavanXml")]
    public class OldConverterForms5Tests
    {
        private static readonly Encoding Dos = Encoding.GetEncoding(866), Win = Encoding.GetEncoding(1251);

        // Строки формы: поля через "|", строки через "\n"
        private static string Quote(string rows) => rows == "" ? "" :
            string.Concat(rows.Split('\n').Select(r => "\"" + r.Replace("|", "\",\"") + "\"\n"));

        // Отчет из пар (имя формы, строки)
        private static string Report(string code, string date, params string[] forms)
        {
            // Every report shares one fixed header and a REKW form. Quote turns each "|"-separated
            // row into a quoted comma-separated line: "a|b\nc" becomes "a","b" and "c" on two
            // newline-terminated lines, and an empty string yields no rows.
            var sb = new StringBuilder("BEGIN_REPORT " + code + " " + date + " 02.04.2020 10:00 31.12.2099 1481/0000 БАНК\nBEGIN_FORM REKW FULL\n" +
                                       Quote("BNK_REGN|1481\nBNK_SNAME|БАНК\nBNK_TYPE|E\nBNK_RUKDLG|Председатель") + "END_FORM REKW 0\n");
            // forms alternates names and row texts, so forms[i] is a form name and forms[i + 1]
            // its rows; an odd count makes forms[i + 1] throw.
            for (int i = 0; i < forms.Length; i += 2)
                sb.Append("BEGIN_FORM " + forms[i] + " FULL\n" + Quote(forms[i + 1]) + "END_FORM " + forms[i] + " 0\n");
            // Newlines become CRLF only at the end, so Quote and the form headers can use plain
            // "\n".
            return sb.Append("END_REPORT 0\n").ToString().Replace("\n", "\r\n");
        }

        // Файл CP866 читается программами как 1251; ответ пишется в 1251 и дает снова CP866
        private static string RoundTrip(string report, out XElement xml)
        {
            // The intermediate XML is returned through xml so tests can check it; XElement.Parse
            // throws if Conv's output is not well-formed XML.
            string x = Conv(Win.GetString(Dos.GetBytes(report)));
            xml = XElement.Parse(x);
            return Dos.GetString(Win.GetBytes(Conv(x)));
        }

        // Строки данных возвращаются те же (строки типовой таблицы без значений, добавленные при обратном преобразовании, не считаются)
        private static XElement Check(string code, string date, params string[] forms)
        {
            // Forms whose names start with SOD_ hold report settings rather than data rows, so the
            // comparison skips them.
            string back = RoundTrip(Report(code, date, forms), out XElement xml);
            for (int i = 0; i < forms.Length; i += 2)
            {
                if (forms[i].StartsWith("SOD_")) continue;
                // An empty row text means the form must come back with no data rows.
                string[] rows = forms[i + 1] == "" ? new string[0] : forms[i + 1].Split('\n');
                // A returned row is kept if it equals an input row or has any non-empty field
                // after the first. So a template row like "5||" is dropped while "5|x" is kept,
                // and the kept rows must equal the input rows in order.
                Assert.Equal(rows, Rows(back, forms[i]).Where(r => rows.Contains(r) || r.Split('|').Skip(1).Any(f => f != "")));
            }
            return xml;
        }

        /// <summary>
        /// Row(3, c =&gt; c.ToString()) gives "0|1|2".
        /// </summary>
        private static string Row(int n, Func<int, string> f) => string.Join("|", Enumerable.Range(0, n).Select(f));

        [Fact]
        public void K4_0409301_WithoutExplanationForm()
        {
            // Three rows of 34 columns: columns 13 and 27 hold the row label, and the first two
            // rows leave columns 10–12 and 26 empty. Every other cell is r*100+c, so row 1 column
            // 5 is "105".
            string[] t = { "До 1 года", "Свыше 1 года", "Итого" };
            Check("K4", "01.04.2020", "F301", string.Join("\n", t.Select((s, r) =>
                Row(34, c => c == 13 || c == 27 ? s : r < 2 && (c >= 10 && c <= 12 || c == 26) ? "" : (r * 100 + c).ToString()))));
        }

        [Fact]
        public void K7_0409110_EmptyNoDataForm()
        {
            // F110_FTX4 is passed with no rows, so it must come back empty.
            Check("K7", "01.04.2020", "F110_1", "1|100|*|1\n2|200|12|3", "F110_2", "1|300|5|7", "F110_3", "1|400|K1|-",
                  "F110_4", "1|10||-|1_2_3\n2|30|20|-|4_5", "F110_FTX4", "");
        }

        [Theory]
        [InlineData("31.03.2020", true)]
        [InlineData("30.04.2020", false)]
        public void Kas_0409135_Section7OnlyAtQuarterEnd(string date, bool quarter)
        {
            string[] f = { "F135R7PP", "1", "F135R7", "1.5|2.0\n0.5|0.7\n|\n|2.7\n|3.0", "F135R7S", "840||0.5|1000|100|1|1|\n|Совокупная величина требований||3000|200|1|2|" };
            // At quarter end the full row comparison runs through Check. Otherwise only RoundTrip
            // runs and fills xml through its out parameter, and the section-7 rows must be missing
            // from both the XML and the returned F135R7.
            XElement xml = quarter ? Check("KAS", date, f) : null;
            string back = quarter ? null : RoundTrip(Report("KAS", date, f), out xml);
            // Данные135 is found by local name because the elements carry the form's namespace.
            Assert.Equal("3", (string)xml.Elements().First(e => e.Name.LocalName == "Данные135").Attribute("ПризнакЭмис"));
            Assert.Equal(quarter, xml.ToString().Contains("Р7_Надбавки"));
            Assert.Equal("urn:cbr-ru:rep0409135:v2.0.4.5", xml.Name.NamespaceName);
            if (!quarter) Assert.Empty(Rows(back, "F135R7"));
        }

        [Fact]
        public void Kbe_0409610_OnlySomeSections()
        {
            // Only some F610 sections are supplied, and each must come back with its rows
            // unchanged.
            Check("KBE", "01.04.2020", "F610_R1", "1|10|100||||||\n3.1||200|5|50||||", "F610_S1", "30102|100|200\n30110||300",
                  "F610_R5", "2.1|5|6|", "F610_PS", "E01|Пояснение|100|1|1|", "F610_FTX4", "");
        }

        [Fact]
        public void Kcp_0409706()
        {
            // F706_11 mixes a total row, a subtotal and two detail rows, the last with empty
            // identifier fields; every row must return unchanged.
            Check("KCP", "01.04.2020", "F706_3", "1|ЛИЦ-1|01.02.2010|СРО-1|Иванов И.И.|Контролер|Г|1|1|\n|ЛИЦ-2|||||П|1|0|1",
                  "F706_11", "1|Ценные бумаги российских эмитентов, всего, в том числе:|X|X|10|20||40|50|60|Г|1|1|\n" +
                             "1.1|акции, в том числе по каждой акции:|X|X|3||||||Г|1|2|\n1.1.1|Акция А|1-01-00001-A|RU0000000001|1||||||П|1|0|2\n" +
                             "1.1.2|Акция Б|||2||||||П|1|0|2",
                  "F706_2", "2|Иностранные ценные бумаги, квалифицированные в качестве ценных бумаг, всего:|X|X|1|1|1|1|1|1|Г|1|1|");
        }

        [Theory]
        [InlineData("0.1", 21)]
        [InlineData("2.0", 22)]
        [InlineData("2.0", 0)]    // нет данных: только код непредставления в F713_02
        public void Kct_0409713_LayoutOfNamespace(string v, int cols)
        {
            // The SOD_CT row supplies the namespace version v that the root must carry. cols sets
            // the width of the F713_1 rows, with columns 17 and 18 holding dates and the second
            // row leaving column 14 empty. cols == 0 sends only the F713_02 code and leaves every
            // other form empty.
            XElement xml = Check("KCT", "01.07.2020", "F713_01", v == "0.1" ? "1|ЛИЦ-1|||||L|1|1|" : "", "F713_02", cols == 0 ? "1" : "",
                "F713_1", cols == 0 ? "" : Row(cols, c => c == 17 || c == 18 ? "01.02.2020" : c + "a") + "\n" + Row(cols, c => c == 14 ? "" : c == 17 || c == 18 ? "03.02.2020" : c + "b"),
                "F713_2", cols == 0 ? "" : Row(25, c => c == 17 || c == 19 || c == 20 || c == 23 ? "04.02.2020" : c + "c"),
                "SOD_CT", "0409713|0409713|urn:cbr-ru:rep0409713:v" + v + ".4.5|Отчетность КО|КО|полугодовая|SOLSAVAN|1.0|01.01.2020|2.0|01.02.2020|||N|");
            Assert.Equal("urn:cbr-ru:rep0409713:v" + v + ".4.5", xml.Name.NamespaceName);
        }

        [Fact]
        public void Kds_0409121_FullTableAndExplanationBeforeOtherForms()
        {
            // типовая таблица 0409121 - из обратного преобразования отчета "нет данных"
            string src = RoundTrip(Report("KDS", "01.04.2020", "F0409121", "", "F0409121R2", "", "F121_SPR", "", "F121_FTX4", "0||1|1|"), out _)
                .Replace("\r\n", "\n").Replace("\"0\",\"\",\"1\",\"1\",\"\"\n", "").Replace("\"1.1\",\"\",\"\",\"0\"", "\"1.1\",\"100\",\"\",\"0\"")
                .Replace("END_FORM F0409121 0", Quote("3||||||||||0.55") + "END_FORM F0409121 0").Replace("F0409121R2 FULL\n", "F0409121R2 FULL\n" + Quote("1|Н6|1.5|01.02.2020"))
                .Replace("END_REPORT", "BEGIN_FORM DS_PROT FULL\n\"**\"\nEND_FORM DS_PROT 0\nEND_REPORT").Replace("\n", "\r\n");
            // src is the template table from the first round trip, edited to drop the explanation
            // row, give row 1.1 a value, add row 3 and a F0409121R2 row, and insert a DS_PROT
            // form. Its second round trip must return all 170 template rows and both forms
            // unchanged.
            string back = RoundTrip(src, out XElement xml);
            Assert.Equal(170, Rows(back, "F0409121").Length);
            Assert.Equal(Rows(src, "F0409121"), Rows(back, "F0409121"));
            Assert.Equal(Rows(src, "F0409121R2"), Rows(back, "F0409121R2"));
            // The single Пояснение element is found by local name and must hold the fixed text
            // shown.
            Assert.Equal("Операции не выполнялись", (string)xml.Elements().Single(e => e.Name.LocalName == "Пояснение"));
            // A report holding only two of the rows must come back as the full 170-row table, with
            // the given row present exactly once.
            string part = RoundTrip(Report("KDS", "01.04.2020", "F0409121", "2.2.1|1|2|3|0.05|0.05|0.05|0.00|0.00|0.00|0.00\n3||||||||||0.55", "F0409121R2", "", "F121_SPR", "", "F121_FTX4", ""), out _);
            Assert.Equal(new[] { 170, 1 }, new[] { Rows(part, "F0409121").Length, Rows(part, "F0409121").Count(r => r == "2.2.1|1|2|3|0.05|0.05|0.05|0.00|0.00|0.00|0.00") });
        }

        [Fact]
        public void Ker_0409159_WithoutSection2()
        {
            // No F159_2 form is supplied; the first F159_1 record spans two rows, the second
            // starting with empty fields.
            Check("KER", "01.04.2020",
                  "F159_1", "1|ООО Ромашка|1027700000001|7700000001|40702810000000000001|1|810|01.02.2019|100|50|20|130|1|||Г|1|1|\n" +
                            "||||40702840000000000002|1|840|01.03.2019|0|10|0|10|1||прим|П|1|0|1\n" +
                            "2|ООО Лютик|1027700000002|7700000002|40702810000000000003|2|810|01.02.2019|1|2|3|4|0|10.03.2020||Г|1|1|",
                  "F159_3", "1|ООО Астра|1027700000003|7700000003|40702810000000000004|810|01.02.2019|5|6|7|8|1||1|1||Г|1|1|", "F159_FTX4", "");
        }

        /// <summary>
        /// Hdr(n, t) yields 20 fields: an empty first field, the text, 13 empty fields, then Г, n,
        /// 1, n and an empty last field. That is the same width as the data rows of the newer
        /// layout.
        /// </summary>
        private static string Hdr(int n, string t) => "|" + t + new string('|', 13) + "|Г|" + n + "|1|" + n + "|";

        [Theory]
        [InlineData("01.12.2018", "0.1")]
        [InlineData("01.04.2019", "1.0")]
        public void Kjl_0409170_LayoutByReportDate(string date, string v)
        {
            // The report date alone selects the layout. The earlier date uses 14-field rows and
            // expects namespace version 0.1; the later one uses Hdr headers with 20-field data
            // rows and expects 1.0.
            string rows = v == "0.1"
                ? "Bank A|01.02.2010|12|01.03.2010||1000|10|Адрес 1|123|Ф|И|О|1|\nBank B|01.02.2011|13|01.03.2011|01.04.2018|2000||Адрес 2|456|Ф2|И2|О2|2|"
                : Hdr(1, "Приобретен статус дочерней организации") + "\nA1|Bank A|840|Addr|01.02.2010|N-1|1|01.03.2010|1;3|1000|USD|10|1||прим|П|1|1|0|1\n" +
                  "B2|Bank B|840|Addr|01.02.2010|N-2|1|01.03.2010|2||USD|10|1|||П|1|1|0|1\n" + Hdr(2, "Внесены изменения в существующие реквизиты") + "\n" +
                  Hdr(3, "Без изменений") + "\n" + Hdr(4, "Утрачен статус дочерней организации (в прошлых отчетах)");
            XElement xml = Check("KJL", date, "NF170", rows);
            Assert.Equal("urn:cbr-ru:rep0409170:v" + v + ".4.5", xml.Name.NamespaceName);
        }

        [Fact]
        public void Ktl_0409406()
        {
            Check("KTL", "01.04.2020", "PERIOD_TL", "1|КО|месячная|", "F406_FL", "5\n4\n0",
                  "F406", "1481/1|01.02.2020|10100|Описание|840|100|200|044525000|DEUTDEFF|500||Резидент|1|7700000001|Покупка|Nonres|123|1|2|3|п15|п16|прим\n" +
                          "1481/2|02.02.2020|10200||978|300|||||643|Резидент 2|4|7700000002|Продажа|Nonres2|456|2|3|4|||", "F406_FTX4", "");
        }
    }
}
