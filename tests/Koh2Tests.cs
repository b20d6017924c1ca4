/*
 * Builds a Данные800I XML for forms 802, 803 and 805 with two participants, numbered 0 and 1, and
 * runs it through KxRun.Conv. It then checks the SOLSAVAN KOH report form by form. Conv turns the
 * output back from CP866-as-1251 text into readable text. Form cuts out the lines of one named
 * form. The theory checks that the namespace version and the report date choose which rows and how
 * many fields are written.
 */
using System;
using System.Linq;
using System.Text;
using CnvSolsavanXml;
using Xunit;

namespace CnvSolsavan.Tests
{
    [Collection("CnvSolsavanXml")]
    public class Koh2Tests
    {
        /// <summary>XML отчета 0409802/803/805 (Данные800I): участники 0 (КО) и 1 (ЛО), по строке в каждом разделе</summary>
        private static string Xml(string ver, string date)
        {
            // {0} is the suffix of the Значение attribute (802, 803 or 805); {1} and {2} are the
            // values for participants 0 and 1.
            const string org = "<Орг НомерОрганизации=\"0\" Значение{0}=\"{1}\"/><Орг НомерОрганизации=\"1\" Значение{0}=\"{2}\"/>";
            // The suffix comes from the row's attributes: a КодСтроки gives 805, and an Итого
            // starting with 102 gives 802. Anything else gives 803, so Итого="52" in Ф803 yields
            // Значение803.
            Func<string, string, string, string> row = (a, v0, v1) =>
                "<Строка " + a + ">" + string.Format(org, a.Contains("КодСтроки") ? "805" : a.Contains("Итого=\"102") ? "802" : "803", v0, v1) + "</Строка>";
            return "<?xml version=\"1.0\" encoding=\"windows-1251\"?>\n" +
                "<Ф800I xmlns=\"urn:cbr-ru:rep800I:" + ver + ".4.5\" ОтчДата=\"" + date + "\" ДатаВремяФормирования=\"" + date + "T10:00:00\"" +
                " ВидОЭС=\"Отчетность КО\" КодФормы=\"0409802\" ВидОтчета=\"КО\" Периодичность=\"квартальная\">\n" +
                " <Составитель КодОрг=\"1481/0000\" СокрНаимен=\"ПАО БАНК\" БИК=\"044525000\"/>\n" +
                " <Данные800I Пояснение=\"Пояснения ГКО\">\n" +
                "  <НаимУчастников><Участник НомерОрганизации=\"0\" ПолноеНаим=\"ПАО БАНК\" СокрНаим=\"БАНК\" Категория=\"КО\"/>" +
                "<Участник НомерОрганизации=\"1\" ПолноеНаим=\"ООО ЛИЗИНГ\" СокрНаим=\"ЛИЗИНГ\" Категория=\"ЛО\"/></НаимУчастников>\n" +
                "  <Ф802>" + row("НомерСтроки=\"1\" КонсКорр=\"-5\" Итого=\"102\"", "100", "7") + "</Ф802>\n" +
                "  <Ф802_Спр1><Строка НомерСтроки=\"1\" КонсКорр=\"3\" Итого=\"4\"/></Ф802_Спр1>\n" +
                "  <Ф802_Спр2><Строка НомерСтроки=\"1\" Итого=\"9\"/></Ф802_Спр2>\n" +
                "  <Ф803><Раздел>" + row("НомерСтроки=\"1\" КонсКорр=\"-1\" Итого=\"52\"", "50", "3") + "</Раздел>\n" +
                "   <Раздел>" + row("НомерСтроки=\"1\" КонсКорр=\"0\" Итого=\"8\"", "6", "2") + "</Раздел></Ф803>\n" +
                "  <Ф805><Раздел НомерРаздела=\"1\">" + row("КодСтроки=\"1\" НомерСтроки=\"1\" ПризнакСтроки=\"0\"", "11", "12") + "</Раздел>\n" +
                "   <Раздел НомерРаздела=\"2\">" + row("КодСтроки=\"7701\" НомерСтроки=\"1\" ПризнакСтроки=\"0\"", "21", "22") + "</Раздел>\n" +
                "   <Раздел НомерРаздела=\"3\">" + row("КодСтроки=\"H20_4\"", "13.5", "14.5") + "</Раздел></Ф805>\n" +
                "  <Ф805_Р4><Строка КодСтроки=\"H20_0\" НормЗначение=\"8\" ФактЗначение=\"12.5\"/></Ф805_Р4>\n" +
                " </Данные800I>\n</Ф800I>\n";
        }

        /// <summary>Отчет SOLSAVAN, который KxConverter.Conv вернул для XML (вывод в CP866, прочитанной как 1251)</summary>
        private static string Conv(string xml)
        {
            // Reverses the reading convention: the converter's output is encoded as 1251 bytes and
            // decoded as 866, so Cyrillic in assertions can be written plainly.
            return Encoding.GetEncoding(866).GetString(Encoding.GetEncoding(1251).GetBytes(KxRun.Conv(xml)));
        }

        private static string[] Form(string rep, string name)
        {
            // If the BEGIN_FORM line is absent, SkipWhile consumes everything and an empty array
            // comes back; the F805R1_K assertion relies on that.
            return rep.Split(new[] { "\r\n" }, StringSplitOptions.None)
                .SkipWhile(l => l != "BEGIN_FORM " + name + " FULL").Skip(1).TakeWhile(l => l != "END_FORM " + name + " 0").ToArray();
        }

        [Fact]
        public void Conv_Xml800I_FormsF802F803F805CarryValues()
        {
            string rep = Conv(Xml("v4.0", "2020-07-01"));

            // ОтчДата 2020-07-01 becomes the header date 01.07.2020.
            Assert.StartsWith("BEGIN_REPORT KOH 01.07.2020 ", rep);
            // Participant 0's value 100 stays in the main row, followed by six empty fields, the
            // correction -5 and the total 102. Participant 1's value 7 goes into a separate "L"
            // row in F802KK_1.
            Assert.Contains("\"1\",\"100\",\"\",\"\",\"\",\"\",\"\",\"\",\"-5\",\"102\"", Form(rep, "F802KK"));
            Assert.StartsWith("\"L\",\"1\",\"\",\"7\",\"\",", Form(rep, "F802KK_1").Single());
            Assert.Equal(new[] { "\"1\",\"3\",\"4\"" }, Form(rep, "F802KK_S1"));
            Assert.Equal(new[] { "\"1\",\"9\"" }, Form(rep, "F802KK_S2"));
            Assert.Contains("\"1\",\"50\",\"\",\"\",\"\",\"\",\"\",\"\",\"-1\",\"52\"", Form(rep, "F803KK"));
            Assert.StartsWith("\"L\",\"1\",\"3\",\"\",", Form(rep, "F803KK_1").Single());
            Assert.Contains("\"1\",\"6\",\"\",\"\",\"\",\"\",\"\",\"\",\"0\",\"8\"", Form(rep, "F803KK_R2"));
            Assert.StartsWith("\"L\",\"1\",\"2\",\"\",", Form(rep, "F803KK_R2_1").Single());
            // Participant categories КО and ЛО come out as K and L, with an empty field before
            // them.
            Assert.Equal(new[] { "\"0\",\"ПАО БАНК\",\"БАНК\",\"\",\"K\"", "\"1\",\"ООО ЛИЗИНГ\",\"ЛИЗИНГ\",\"\",\"L\"" }, Form(rep, "FS801"));
            Assert.Equal(new[] { "\"PP\",\"Пояснения ГКО\",\"1\",\"1\",\"\"" }, Form(rep, "PPKO"));
            Assert.Contains("\"1\",\"11\",\"\",\"\",\"\",\"\",\"\",\"\",\"1\",\"0\"", Form(rep, "F805R1_1"));
            Assert.Contains("\"\",\"1\",\"12\",\"1\",\"4\",\"\"", Form(rep, "F805R1_L"));
            Assert.Empty(Form(rep, "F805R1_K"));
            Assert.Contains("\"7701\",\"21\",\"\",\"\",\"\",\"\",\"\",\"\",\"1\",\"0\",\"1\",\"0\",\"1\"", Form(rep, "F805R2_1"));
            // In section 2, three descriptive rows NUM, NAMU and SNAMU precede the row for code
            // 7701, which carries participant 1's value 22.
            Assert.Equal(new[] { "\"\",\"NUM\",\"1\",\"1\",\"1\",\"\"", "\"\",\"NAMU\",\"\",\"1\",\"2\",\"\"", "\"\",\"SNAMU\",\"\",\"1\",\"3\",\"\"",
                "\"\",\"7701\",\"22\",\"1\",\"4\",\"\"" }, Form(rep, "F805R2_L"));
            Assert.Contains(Form(rep, "F805R3_1"), l => l.StartsWith("\"Н20_4\",\"13.5\","));
            Assert.Contains("\"\",\"Н20_4\",\"14.5\",\"1\",\"10\",\"\"", Form(rep, "F805R3_L"));
            Assert.Equal("\"Н20_0\",\"8\",\"12.5\"", Form(rep, "F805R4")[0]);
        }

        // v2.0: строка Н20.4 раздела 3 - с отчета на 01.04.2020; v4.0 - всегда; v2.0 и v4.0 - разные перечни строк Ф802
        [Theory]
        [InlineData("v2.0", "2020-03-01", false)]
        [InlineData("v2.0", "2020-04-01", true)]
        [InlineData("v4.0", "2020-01-01", true)]
        public void Conv_Xml800I_VersionAndDateChooseRows(string ver, string date, bool h20_4)
        {
            string rep = Conv(Xml(ver, date));

            // Only v2.0 with a report date before 01.04.2020 leaves out the Н20_4 row of section
            // 3.
            Assert.Equal(h20_4, Form(rep, "F805R3_1").Any(l => l.StartsWith("\"Н20_4\",")));
            // строка участника Ф802: 3 поля, 79 строк формы v2.0 или 82 строки v3.0/v4.0, 3 поля
            Assert.Equal(ver == "v2.0" ? 85 : 88, Form(rep, "F802KK_1").Single().Split(',').Length);
        }
    }
}
