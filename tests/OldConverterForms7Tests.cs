/*
 * Tests the converter on several report forms. Each test builds SOLSAVAN report text and passes it
 * through Conv, then checks the XML produced or the report returned by a second Conv. Report
 * assembles a header, a fixed REKW requisites form and the given (name, rows) pairs. ToXml parses
 * one conversion, while RoundTrip converts twice and compares each data form's rows with its
 * input. Attr reads attributes by local name, so expectations need no namespace, and the Dos/Win
 * encoding pair carries text in and out of Conv.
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
    // Формы UP1, UP2, MSG1, MSG2, AFL, 0403021, 0403232, 0403202, FO_BH, MSAZ, MSPRIM, 0409025 через KxConverter.Conv
    [Collection("CnvSolsavanXml")]
    public class OldConverterForms7Tests
    {
        /// <summary>
        /// Text given to Conv is CP866 bytes read as Windows-1251 characters; encoding with one and
        /// decoding with the other moves text across that boundary in either direction.
        /// </summary>
        private static readonly Encoding Dos = Encoding.GetEncoding(866), Win = Encoding.GetEncoding(1251);

        // Отчет из пар (имя формы, строки): поля через "|", строки через "\n"
        private static string Report(string code, params string[] forms)
        {
            // The header carries the report code given by the test; the dates and bank fields are
            // the same in every report.
            var sb = new StringBuilder("BEGIN_REPORT " + code + " 01.04.2020 02.04.2020 10:00 31.12.2099 1481/0000 БАНК\n");
            // REKW is put first in every report so that bank requisites are always present; forms
            // must hold an even number of items, or forms[i + 1] throws on the last name.
            forms = new[] { "REKW", "BNK_REGN|1481\nBNK_NAME|АО БАНК\nBNK_OKPO|12345678\nBNK_SOATO|45286000000\nBNK_KOD_KP|45\nBNK_RUKDLG|Председатель" }.Concat(forms).ToArray();
            // Forms are read two items at a time, a name followed by its rows. Each row becomes
            // one quoted CSV line, so "1|a" is written as "1","a". RemoveEmptyEntries drops blank
            // rows, which means an empty string gives a form with no rows.
            for (int i = 0; i < forms.Length; i += 2)
                sb.Append("BEGIN_FORM " + forms[i] + " FULL\n" + string.Concat(forms[i + 1].Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries)
                    .Select(r => "\"" + r.Replace("|", "\",\"") + "\"\n")) + "END_FORM " + forms[i] + " 0\n");
            // Rows are split and joined on "\n" while building; line ends become CRLF only once
            // the whole text is done.
            return Win.GetString(Dos.GetBytes(sb.Append("END_REPORT 0\n").ToString().Replace("\n", "\r\n")));
        }

        /// <summary>
        /// Conv receives the report once, and its output is parsed as an XML element.
        /// </summary>
        private static XElement ToXml(string code, params string[] forms) => XElement.Parse(Conv(Report(code, forms)));

        /// <summary>
        /// ElementAt throws when fewer than i + 1 such elements exist, so a null result means that
        /// element exists but lacks the attribute.
        /// </summary>
        private static string Attr(XElement x, string elem, string attr, int i = 0) =>
            (string)x.Descendants().Where(e => e.Name.LocalName == elem).ElementAt(i).Attribute(attr);

        // SOLSAVAN -> XML -> SOLSAVAN: формы данных возвращаются теми же строками; ответ - отчет в CP866
        private static string RoundTrip(string code, params string[] forms)
        {
            // The first Conv gives XML and the second gives a report back. That report arrives in
            // the same byte-as-1251 form, so re-encoding with Win and decoding with Dos makes it
            // readable for comparison.
            string back = Dos.GetString(Win.GetBytes(Conv(Conv(Report(code, forms)))));
            for (int i = 0; i < forms.Length; i += 2)
            {
                if (forms[i].StartsWith("SOD_") || forms[i].StartsWith("OED_") || forms[i] == "F202_D") continue;   // F202_D уходит в REKW
                // Rows are compared after the same blank-row removal Report applied, so an empty
                // form must come back with no rows.
                Assert.Equal(forms[i + 1].Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries), Rows(back, forms[i]));
            }
            return back;
        }

        /// <summary>
        /// The three rows are reused by both UP1 tests; the UP1B test widens each row with five
        /// more fields.
        /// </summary>
        private const string Up1 = "1|Здание|1||1|ООО Ромашка|1027700000000||1000|1200|1100|31.12.2020|5.5|1||2|900\n" +
                                   "2|Акции|9|иная сделка|4|Bank AG|DEUTDEFF|XXX|||500|30.06.2021||5|ежегодно||\n" +
                                   "3|Облигации|9|иная сделка|4|Bank of China|BKCHCNBJ||||700|31.12.2021||5|ежегодно||";

        // ФUP1 общий для KAJ и KBJ: обратно отчет уходит классу своего кода
        [Fact]
        public void Kaj_UP1A_PlannedDeals()
        {
            Assert.StartsWith("BEGIN_REPORT KAJ ", RoundTrip("KAJ", "UP1A", Up1));
        }

        [Fact]
        public void Kbj_UP1B_CompletedDeals()
        {
            string[] r = Up1.Split('\n');
            // The first row gets five filled fields, and the other two rows get five empty ones.
            Assert.StartsWith("BEGIN_REPORT KBJ ", RoundTrip("KBJ", "UP1B", r[0] + "|01.03.2020|7|1|01.02.2020|3\n" + r[1] + "|||||\n" + r[2] + "|||||"));
        }

        [Theory]
        [InlineData("KAJ", "UP1A", "0||1|1|")]
        [InlineData("KBJ", "UP1B", "1||2|1|")]
        public void UP1_NoDataForm(string code, string form, string ftx4)
        {
            // The data form has no rows, so its FTX4 companion form alone carries the flag fields,
            // and the round trip must still keep it.
            Assert.StartsWith("BEGIN_REPORT " + code + " ", RoundTrip(code, form, "", "F" + form + "_FTX4", ftx4));
        }

        [Fact]
        public void Kcj_UP2_ContinuationRow()
        {
            // Rows whose first field is empty follow the numbered row above them, and the round
            // trip has to return them unchanged and in the same order.
            RoundTrip("KCJ", "UP2A", "1|1|ООО Принципал|1027700000000||01|1|2||цель|1000|4|Bank AG|DEUTDEFF|XXX|02|3|31.12.2021|500|1|1.5|1|1|\n" +
                                     "|K||||03||||||||||04||||||1|0|1\n" +
                                     "2|5|ИП Иванов|770000000000||01|1|2|иное|||1|ООО Бенефициар|1027700000001|||3||700|2||1|1|\n" +
                                     "||ИП Петров|||01|1|2|иное||||ООО Б||||3||700|2||1|1|");
        }

        [Fact]
        public void Kgu_MSG1()
        {
            RoundTrip("KGU", "FMSG1_R1", "1||1|31.12.2019|Основание 1\n2||x|30.06.2019|Основание 2\n3|x|1||Основание 3");
        }

        [Fact]
        public void Kmt_MSG2()
        {
            // Rows end in S, P or F. The F row names file1.pdf, and KMT_OP describes that file
            // with a size of 1024.
            XElement x = ToXml("KMT", "FMSG2_R1", "1|||01|Основание||||||S\n|1||||СЕ|0409101|5|1||P\n||1|||||||file1.pdf|F",
                               "KMT_OP", "1|file1.pdf|PDF|1024|");
            // Single requires exactly one Подстрока element in the output; the file name must
            // reach it from the F row.
            Assert.Equal("file1.pdf", Attr(x.Descendants().Single(e => e.Name.LocalName == "Подстрока"), "Файл", "ИмяФайла"));
            Assert.Equal("1024", Attr(x, "ИнфФайл", "КолБайт"));
        }

        [Fact]
        public void Khc_AFL_ReasonRows()
        {
            // SOD_HC is skipped in RoundTrip's row check, so its content is checked only through
            // the Contains assertion below.
            string back = RoundTrip("KHC", "SOD_HC", "0409051||urn:cbr-ru:repAFL:v1.1.4.5|Отчетность КО|КО|нерегулярная|SOLSAVAN|1.0|01.01.2020|2.0|01.02.2020|||N|",
                "F051", "1|01.03.2020|101|1|ООО А|Общество А|Москва|Москва п/я||12345678|7700000000|01.02.2020|1|прим|10|20|1|1|\n" +
                        "|||||||||||05.02.2020|2||||1|0|1\n2|02.03.2020|102|2|Иванов|Иван Иванович|РФ|Москва|21|4500|123456|03.02.2020|3||||1|1|",
                "F052", "1|01.03.2020|1|101|102|50|1|75|1|1|\n||||||2||1|0|1\n2|01.03.2020|2|102|101||3|75|1|1|\n3|01.03.2020|3|101|102|||75|1|1|");
            Assert.Contains("\"КО\",\"нерегулярная\"", back);    // ВидОтчета из SOD_HC
        }

        [Fact]
        public void Knt_0403021()
        {
            // F021's second row has empty start and end dates.
            XElement x = ToXml("KNT", "OED_NT", "OKATO|45286", "F021_PU", "1\n3", "F021", "1|ИПС А|Оператор А|01.01.2020|31.12.2020|комм\n2|ИПС Б|Оператор Б|||");
            // OED_NT holds OKATO 45286 and REKW holds BNK_KOD_KP 45, while the expected attribute
            // is "45".
            Assert.Equal("45", Attr(x, "Составитель", "ОКАТО"));
            // The date 31.12.2020 is written in XML as 2020-12-31.
            Assert.Equal("2020-12-31", Attr(x, "Строка", "ДатаКон"));
            // An empty date produces no ДатаКон attribute rather than an empty one.
            Assert.Null(Attr(x, "Строка", "ДатаКон", 1));
        }

        [Fact]
        public void Ktt_0403232()
        {
            RoundTrip("KTT", "F232", "1|ОУ Альфа|1|1|2|643|alfa.ru|Л-1|01.01.2019|31.12.2022|УОИГ|7700000000||||1|2|1|1|1|\n" +
                                     "1|||||||||||||||3||2|1|0|1\n2|ОУ Бета|2|||840|||||||R-2|TIN1||1|1|1|1|1|");
        }

        // Пространство имен - из формы SOD_ отчета; пустые Строки1-3 и Строка4 в XML не выводятся
        [Theory]
        [InlineData("20", "30", "0|12345678|ООО Оценщик")]
        [InlineData("", "", "1||")]
        public void Kum_0403202(string ev2, string r, string f4)
        {
            // The two cases differ only in whether the F202_13 values and the F202_4 data fields
            // are filled.
            string back = RoundTrip("KUM", "SOD_UM", "0403202||urn:cbr-ru:rep0403202:v1.0.4.5|Отчетность КО|КО|нерегулярная|SOLSAVAN|1.0|01.01.2020|2.0|01.02.2020|||N|",
                "OED_UM", "OKATO|45286", "F202_D", "1",
                "F202_0", "1|I. Субъект национальной платежной системы|СУБ1|S|1|1|\n1||СУБ2|P|1|0|1\n2|II. Регистрационный номер оператора платежной системы||S|1|2|\n" +
                          "3|III. Предоставление услуг платежной инфраструктуры|ОПС3|S|1|3|\n4|IV. Участие в платежных системах||S|1|4|",
                "F202_13", "1|\n2|" + ev2 + "\n3|" + r,
                "F202_4", "4|Проведение оценки выполнения требований к обеспечению защиты информации при осуществлении переводов денежных средств|" + f4 + "|S|1|1|");
            Assert.Contains("\"urn:cbr-ru:rep0403202:v1.0.4.5\"", back);
            Assert.Contains("\"BNK_REGN\",\"1481\"", back);
            // F202_D holds "1" and is not row-checked; instead its value is expected inside REKW
            // as BNK_VID_ORG.
            Assert.Contains("\"BNK_VID_ORG\",\"1\"", back);
        }

        [Fact]
        public void Kgo_FO_BH_WithoutOptionalForm()
        {
            XElement x = ToXml("KGO", "KGO_OP", "1|rep.pdf|PDF|2048|пояснение\n2|rep2.xls|XLS|100|");
            Assert.Equal("45", Attr(x, "Составитель", "КодОрг"));
            // The second file row has type "XLS", and the expected attribute is the lower-case
            // "xls".
            Assert.Equal("xls", Attr(x, "ИнфФайл", "ТипФайла", 1));
        }

        [Theory]
        [InlineData("KVM", "FAUDIT", "ГКО")]
        [InlineData("KUO", "FAUDITS", "КО")]
        public void Kvm_MSAZ_KindOfCode(string code, string form, string kind)
        {
            // Insert(2, ...) puts the namespace into the third field, after the two leading empty
            // fields, as in other SOD_ rows. The SOD_ form name uses the code without its first
            // letter, for example SOD_VM for KVM.
            XElement x = ToXml(code, "SOD_" + code.Substring(1), "|||||||||||||N|".Insert(2, "urn:cbr-ru:repMSAZ:v1.0.4.5"), form, "12345|1027700000000|ООО Аудит",
                               code + "_OP", "1|az.pdf|PDF|2048|заключение\n2|az2.pdf|PDF|100|", code + "_OP2", "1");
            Assert.Equal("urn:cbr-ru:repMSAZ:v1.0.4.5", x.Name.NamespaceName);
            // Only the code differs between cases, and the expected ВидОтчета is ГКО for KVM and
            // КО for KUO.
            Assert.Equal(kind, (string)x.Attribute("ВидОтчета"));
            Assert.Equal("12345", Attr(x, "ДанныеMSAZ", "ОРНЗ"));
            // Each of the two _OP rows yields one ИнфФайл element.
            Assert.Equal(2, x.Descendants().Count(e => e.Name.LocalName == "ИнфФайл"));
        }

        [Theory]
        [InlineData("KWM", "ГКО", "1")]
        [InlineData("KXO", "КО", null)]
        public void Kwm_MSPRIM_KindOfCode(string code, string kind, string risks)
        {
            // The KWM_OP2 form name is fixed. For KXO it therefore does not match the code, and
            // the expected ПризнакРисков is absent; only the code-named _OP2_1 form feeds Пр in
            // both cases.
            XElement x = ToXml(code, "SOD_" + code.Substring(1), "|||||||||||||N|".Insert(2, "urn:cbr-ru:repMSPRIM:v1.0.4.5"), "KWM_OP2", "1",
                               code + "_OP", "1|pr.pdf|PDF|2048|примечание\n2|pr2.pdf|PDF|100|", code + "_OP2_1", "2");
            Assert.Equal(kind, (string)x.Attribute("ВидОтчета"));
            Assert.Equal(risks, Attr(x, "ДанныеОтчет", "ПризнакРисков"));
            Assert.Equal("2", Attr(x, "ДанныеMSPRIM", "Пр"));
            Assert.Equal(2, x.Descendants().Count(e => e.Name.LocalName == "ИнфФайл"));
        }

        [Fact]
        public void Kvp_0409025_TwoMeetings()
        {
            // Twelve pipes, together with the one before "|D", leave twelve empty fields between
            // 200 and D.
            string e = new string('|', 12);
            // Each meeting row is followed by rows whose first seven fields are empty; the first
            // meeting has two such rows and the second has one.
            RoundTrip("KVP", "SVR", "2|1|П-1|15.03.2020|1000|800|200" + e + "|D|1|1|\n|||||||1|1|1|ООО Акц|1027700000000|643|Москва|ул. 1|21|4500|паспорт|600|U|1|2|\n" +
                                    "|||||||2|2|5|Иванов|770000000000|643|||21|||200|U|1|0|2\n1|2|П-2|20.03.2020|500|500|0" + e + "|D|1|1|\n" +
                                    "|||||||1|1|2|Банк|1481|643|Москва|ул. 2||||500|U|1|2|");
        }
    }
}
