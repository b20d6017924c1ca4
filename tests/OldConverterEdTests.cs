/*
 * Exercises the converters behind KxConverter.Conv for several report kinds. KGP and KHP SOLSAVAN
 * reports become C103 and C104 documents, and 13Spr becomes a СПРБННАЛИЧ file. XML forms 0415002,
 * 0415003, 0409303 and 0409501 become SOLSAVAN reports. A KN report goes through Cnv7504 to XML
 * and back. There is also a direct test of dbfwork.DbfWork. Report and Xml build inputs with a
 * fixed bank header. Conv requires result code 0, Rows converts an XML to text and splits one form
 * into unquoted fields, and Names lists the output file names.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using CnvSolsavanXml;
using CnvSolsavanXML7504;
using Xunit;

namespace CnvSolsavan.Tests
{
    [Collection("CnvSolsavanXml")]
    public class OldConverterEdTests
    {
        /// <summary>
        /// Dos and Win are the encoding pair used in both directions to move text between the CP866
        /// file form and the 1251 string the converter sees.
        /// </summary>
        private static readonly Encoding Dos = Encoding.GetEncoding(866), Win = Encoding.GetEncoding(1251);

        private const string Sost = "<Составитель КодОрг=\"1234\" ОГРН=\"1027700000001\" СокрНаимен=\"АО ТЕСТБАНК\" ВидОрг=\"КО\">" +
            "<Руководитель Должность=\"Председатель\" ФИО=\"Иванов И.И.\"/></Составитель>";

        /// <summary>
        /// The header dates 01.07.2024, 02.07.2024 and 10:15 are fixed here. The forms are inserted
        /// between REKW and END_REPORT, and the whole text is rejoined with CRLF before
        /// reinterpretation.
        /// </summary>
        private static string Report(string code, string forms) =>
            Win.GetString(Dos.GetBytes(("BEGIN_REPORT " + code + " 01.07.2024 02.07.2024 10:15 31.12.2099 1234/0000 АО ТЕСТБАНК\n" +
                "BEGIN_FORM REKW FULL\n\"BNK_REGN\",\"1234\"\nEND_FORM REKW 0\n" + forms + "END_REPORT 0\n").Replace("\n", "\r\n")));

        /// <summary>
        /// The root element is Ф plus the form code, and the namespace is
        /// urn:cbr-ru:rep{form}:v1.0.4.5. The dates match those in Report, so the converted headers
        /// can be checked against 01.07.2024.
        /// </summary>
        private static string Xml(string form, string data) =>
            "<?xml version=\"1.0\" encoding=\"windows-1251\"?>\n<Ф" + form + " xmlns=\"urn:cbr-ru:rep" + form + ":v1.0.4.5\" КодФормы=\"" + form +
            "\" ВидОтчета=\"1\" ОтчДата=\"2024-07-01\" ДатаВремяФормирования=\"2024-07-02T10:15:00\">\n" + Sost + "\n" + data + "\n</Ф" + form + ">";

        private static string[] Conv(string input, out string retXml)
        {
            KxConverter.Conv(AppDomain.CurrentDomain.BaseDirectory, new[] { input }, 1, out string[] outputs, out int n, out retXml, "");
            // The explicit int cast throws if Code is missing, so a malformed result fails here
            // rather than later.
            Assert.Equal(0, (int)XElement.Parse(retXml).Element("Code"));
            return outputs;
        }

        // отчет X->S и строки его формы (поля без кавычек)
        private static string[][] Rows(string xml, string form, out string report)
        {
            // Single asserts that the XML gave exactly one report.
            report = Dos.GetString(Win.GetBytes(Conv(xml, out _).Single()));
            // Stripping the first and last character removes the outer quotes, and splitting on
            // "," between quotes gives the fields. A form that is absent yields an empty array.
            return report.Replace("\r\n", "\n").Split('\n').SkipWhile(l => l != "BEGIN_FORM " + form + " FULL").Skip(1)
                .TakeWhile(l => !l.StartsWith("END_FORM")).Select(l => l.Substring(1, l.Length - 2).Split(new[] { "\",\"" }, StringSplitOptions.None)).ToArray();
        }

        /// <summary>
        /// Takes the values of all attributes of OutFileNames in order; the tests expect one per
        /// output text.
        /// </summary>
        private static string[] Names(string retXml) =>
            XElement.Parse(retXml).Element("OutFileNames").Attributes().Select(a => a.Value).ToArray();

        [Fact]
        public void Kgp_OneC103PerHeaderRow_NamedByEdFileName()
        {
            // Each C103 header row becomes its own document, named by its sixth field. The second
            // row's seventh field is empty, so its document gets no AssetNum attribute.
            string[] o = Conv(Report("KGP", "BEGIN_FORM C103 FULL\n" +
                "\"C103\",\"101\",\"01.07.2024\",\"4525000000\",\"1234567890\",\"K1_001.xml\",\"5\",\"1\"\n" +
                "\"C103\",\"102\",\"02.07.2024\",\"4525000000\",\"1234567890\",\"K1_002.xml\",\"\",\"2\"\nEND_FORM C103 0\n"), out string ret);
            Assert.Equal(new[] { "K1_001.xml", "K1_002.xml" }, Names(ret));
            XElement[] x = o.Select(XElement.Parse).ToArray();
            Assert.Equal(2, x.Length);
            Assert.Equal(XName.Get("C103", "urn:cbr-ru:edo:v1.0"), x[1].Name);
            // 02.07.2024 from the header row is written as the ISO date 2024-07-02.
            Assert.Equal("2024-07-02", (string)x[1].Attribute("EDDate"));
            Assert.Null(x[1].Attribute("AssetNum"));
        }

        [Fact]
        public void Khp_OneC104PerHeader_WithItsLstRowsAsBlocks()
        {
            // Each LST row becomes a child element of the C104 document for the header above it:
            // two for P1_001.xml and one for P1_002.xml. The last child's attributes are the item
            // name, the old value and the new value.
            string[] o = Conv(Report("KHP", "BEGIN_FORM C104 FULL\n" +
                "\"C104\",\"201\",\"01.07.2024\",\"4525000000\",\"1234567890\",\"P1_001.xml\",\"1234\",\"7700000001\",\"30.06.2024\"\n" +
                "\"LST\",\"\",\"\",\"\",\"\",\"\",\"\",\"\",\"\",\"Наименование\",\"АО СТАРЫЙ\",\"АО НОВЫЙ\"\n" +
                "\"LST\",\"\",\"\",\"\",\"\",\"\",\"\",\"\",\"\",\"Адрес\",\"г. Москва\",\"г. Тверь\"\n" +
                "\"C104\",\"202\",\"02.07.2024\",\"4525000000\",\"1234567890\",\"P1_002.xml\",\"1234\",\"7700000001\",\"01.07.2024\"\n" +
                "\"LST\",\"\",\"\",\"\",\"\",\"\",\"\",\"\",\"\",\"БИК\",\"044525999\",\"044525998\"\nEND_FORM C104 0\n"), out string ret);
            Assert.Equal(new[] { "P1_001.xml", "P1_002.xml" }, Names(ret));
            XElement[] x = o.Select(XElement.Parse).ToArray();
            Assert.Equal(new[] { 2, 1 }, x.Select(e => e.Elements().Count()).ToArray());
            XElement b = x[0].Elements().Last();
            Assert.Equal("Адрес|г. Москва|г. Тверь", string.Join("|", b.Attributes().Select(a => a.Value)));
            Assert.Equal("2024-07-01", (string)x[1].Attribute("ChangeDate"));
            // Here the first header has no LST rows. It still produces a file, but with no
            // children, and the single LST row after the second header goes only to that header.
            o = Conv(Report("KHP", "BEGIN_FORM C104 FULL\n" +
                "\"C104\",\"201\",\"01.07.2024\",\"4525000000\",\"1234567890\",\"P1_001.xml\",\"1234\",\"7700000001\",\"30.06.2024\"\n" +
                "\"C104\",\"202\",\"02.07.2024\",\"4525000000\",\"1234567890\",\"P1_002.xml\",\"1234\",\"7700000001\",\"01.07.2024\"\n" +
                "\"LST\",\"\",\"\",\"\",\"\",\"\",\"\",\"\",\"\",\"БИК\",\"044525999\",\"044525998\"\nEND_FORM C104 0\n"), out ret);
            Assert.Equal(new[] { "P1_001.xml", "P1_002.xml" }, Names(ret));
            Assert.Equal(new[] { 0, 1 }, o.Select(s => XElement.Parse(s).Elements().Count()).ToArray());
        }

        [Fact]
        public void Spr13_ReportWithForms213_GivesFileXmlAndItsName()
        {
            // The file name is built from NFIL_213: "BNS" + "1234" + "_REQ_1" (the .xml dropped) +
            // "_20240701" + "_000001" + ".xml".
            string[] o = Conv(Report("13Spr", "BEGIN_FORM NFIL_213 FULL\n\"BNS\",\"1234\",\"REQ_1.xml\",\"01.07.2024\",\"000001\"\nEND_FORM NFIL_213 0\n" +
                "BEGIN_FORM SVED_213 FULL\n\"ID-1\",\"\",\"1.0\",\"123-45-67\",\"Специалист\",\"Петров\"\nEND_FORM SVED_213 0\n" +
                "BEGIN_FORM SPRAV_213 FULL\n\"15\",\"1\",\"77-1\",\"25.06.2024\",\"\",\"1\",\"30.06.2024\",\"01.07.2024\",\"01.07.2024\"\nEND_FORM SPRAV_213 0\n" +
                "BEGIN_FORM SVPLT_213 FULL\n\"ФЛ\",\"\",\"\",\"\",\"770000000001\",\"Сидоров\",\"Сидор\",\"\"\nEND_FORM SVPLT_213 0\n" +
                "BEGIN_FORM SVSCH_213 FULL\n\"40817810000000000001\",\"1\",\"01.02.2020\",\"\",\"810\"\nEND_FORM SVSCH_213 0\n"), out string ret);
            Assert.Equal(new[] { "BNS1234_REQ_1_20240701_000001.xml" }, Names(ret));
            XElement s = XElement.Parse(o.Single()).Element("СПРБННАЛИЧ");
            Assert.Equal("2024-06-25", (string)s.Attribute("ДатаЗапр"));
            Assert.Equal("Сидоров", (string)s.Element("ПлФЛ").Element("ФИО").Attribute("Фамилия"));
            // The empty patronymic field is left out as an attribute rather than written empty.
            Assert.Null(s.Element("ПлФЛ").Element("ФИО").Attribute("Отчество"));
            Assert.Equal("40817810000000000001", (string)s.Element("Сведения").Attribute("НомСч"));
        }

        [Fact]
        public void Dbf_ReadsRecordsInOrder_SkipsDeleted()
        {
            // The header is 32 bytes, plus two 32-byte field descriptors and a 1-byte terminator,
            // for 97 bytes. Byte 4 holds the record count 3, byte 8 the header length, and byte 10
            // the record length 18: the deletion flag plus 13 and 4.
            byte[] h = new byte[32 + 2 * 32 + 1];
            h[0] = 3; h[4] = 3; h[8] = (byte)h.Length; h[10] = 1 + 13 + 4;
            // Each descriptor gets the ASCII name at its start, type 'C' at offset 11 and the
            // field length at offset 16.
            Action<int, string, int> fld = (p, name, size) => { Encoding.ASCII.GetBytes(name).CopyTo(h, p); h[p + 11] = (byte)'C'; h[p + 16] = (byte)size; };
            fld(32, "OGRN", 13);
            fld(64, "H_NUM", 4);
            h[96] = 0x0D;
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".dbf");
            // There are three 18-byte records, each starting with a flag byte; the second starts
            // with '*', which marks it deleted. The third record's H_NUM is "003 " with a trailing
            // space, and the data ends with the 0x1A marker.
            File.WriteAllBytes(path, h.Concat(Encoding.ASCII.GetBytes(" 10277000000010001*10277000000020002 1027700000003003 \x1a")).ToArray());

            var dbf = new dbfwork.DbfWork();
            // Opening a path that does not exist gives a negative code; an existing file gives 0.
            Assert.True(dbf.openDbf(path + ".none") < 0);
            Assert.Equal(0, dbf.openDbf(path));
            // The test reads the header and then the field descriptors before the first
            // getNextRecord.
            dbf.processDbfHeader();
            dbf.processFldDescr();
            Assert.True(dbf.getNextRecord());
            Assert.Equal("0001", dbf.getFieldByName("H_NUM"));
            // The second call skips the deleted record and lands on the third. Its H_NUM "003 "
            // comes back as "003", and the lowercase name "h_num" is found too.
            Assert.True(dbf.getNextRecord());
            Assert.Equal("1027700000003", dbf.getFieldByName("OGRN"));
            Assert.Equal("003", dbf.getFieldByName("h_num"));
            Assert.False(dbf.getNextRecord());
        }

        [Fact]
        public void Klp_TakesBhldNumberFromGohCorr_AndWritesHeadOrganization()
        {
            // Form 0415002 is converted to a KLP report. The head organization goes to BHLD_SU,
            // Раздел3 to BHLD_SP, and the fund with its unit purchases and sale to BHLD_PIF.
            string[][] su = Rows(Xml("0415002", "<Данные0415002 ОГРН=\"1027700000002\"><Раздел1ГОБХ>" +
                "<ГО ОГРН=\"1027700000002\" ПолнНаим=\"АО Холдинг\" СокрНаим=\"Холдинг\" МестоНахожд=\"Москва\" КодСтраны=\"643\" " +
                "ФактМестоНахожд=\"Москва\" ФактКодСтраны=\"643\" ОКВЭД=\"64.19\"><Доля ПорНомер=\"1\" УдВесАкций=\"75.5\"/></ГО></Раздел1ГОБХ>" +
                "<Раздел2ПИФ><ПИФ ПорНомФонда=\"1\" ПолнНаимПИФ=\"ПИФ Первый\" МестоНахождУКПИФ=\"Москва\" КодСтраныПИФ=\"643\" " +
                "ФактМестонахождУКПИФ=\"Москва\" ФактКодСтраныПИФ=\"643\" РегНомПИФ=\"0001-1\" ТипПИФ=\"1\"/></Раздел2ПИФ>" +
                "<Раздел2ПаиПИФПриобретение><ПИФ ПорНомФонда=\"1\"><Пай ПорНомОрг=\"1\" УдВесАкцийПИФ=\"10\" СтоимостьПИФ=\"500\" " +
                "ДатаПриобретПаевПИФ=\"2023-01-10\"/><Пай ПорНомОрг=\"2\" УдВесАкцийПИФ=\"5\" СтоимостьПИФ=\"250\" " +
                "ДатаПриобретПаевПИФ=\"2023-02-15\"/><Пай ПорНомОрг=\"3\" УдВесАкцийПИФ=\"2\" СтоимостьПИФ=\"100\" " +
                "ДатаПриобретПаевПИФ=\"2023-03-20\"/></ПИФ></Раздел2ПаиПИФПриобретение><Раздел2ПаиПИФПродажа><Пр ПорНомФонда=\"1\">" +
                "<Пай ПорНомОрг=\"1\" УдВесАкцийПИФ=\"1.5\" СтоимостьПИФ=\"50\" ДатаПродажиПаевПИФ=\"2024-05-05\"/></Пр></Раздел2ПаиПИФПродажа>" +
                "<Раздел3><Доля.Данные ГодДолиДеят=\"2023\" ДоляДеятельности=\"42.5\"/></Раздел3></Данные0415002>"), "BHLD_SU", out string report);
            Assert.StartsWith("BEGIN_REPORT KLP 01.07.2024 02.07.2024 10:15 ", report);
            Assert.Contains(" 500002/", report.Split('\r')[0]);
            // In the first BHLD_SU row, field 1 holds the full name, field 10 the ОГРН, field 12
            // the share 75.5 and field 19 the ОКВЭД.
            Assert.Equal("0|АО Холдинг|2|1027700000002|1|75.5|64.19|A", string.Join("|", new[] { 0, 1, 9, 10, 11, 12, 19, 21 }.Select(i => su[0][i])));
            Assert.Contains("BEGIN_FORM BHLD_SP FULL\r\n\"2023\",\"42.5\"\r\n", report);
            // следующие приобретения и продажа паев фонда - своими строками
            Assert.Contains("BEGIN_FORM BHLD_PIF FULL\r\n\"1\",\"ПИФ Первый\",\"\",\"\",\"Москва\",\"643\",\"Москва\",\"643\",\"0001-1\"," +
                "\"1\",\"10\",\"500\",\"1\",\"10.01.2023\",\"1\",\"\",\"А\",\"1\",\"1\",\"\"\r\n" +
                "\"\",\"\",\"\",\"\",\"\",\"\",\"\",\"\",\"\",\"2\",\"5\",\"250\",\"1\",\"15.02.2023\",\"\",\"\",\"B\",\"1\",\"0\",\"1\"\r\n" +
                "\"\",\"\",\"\",\"\",\"\",\"\",\"\",\"\",\"\",\"3\",\"2\",\"100\",\"1\",\"20.03.2023\",\"\",\"\",\"B\",\"1\",\"0\",\"1\"\r\n" +
                "\"\",\"\",\"\",\"\",\"\",\"\",\"\",\"\",\"\",\"1\",\"1.5\",\"50\",\"0\",\"05.05.2024\",\"\",\"\",\"B\",\"1\",\"0\",\"1\"\r\nEND_FORM BHLD_PIF 0", report);
        }

        [Fact]
        public void Kop_WritesRowsInOrderOfLineNumbers_JoiningColumn4()
        {
            // Rows come out sorted by НомерСтроки, so "1" precedes "3.1" even though it follows it
            // in the XML. The Гр4 values "А" and "Б" are joined with no separator, and a row
            // without Гр4 ends in an empty field.
            string[][] r = Rows(Xml("0415003", "<Данные0415003><ДанныеОтчет>" +
                "<Строка НомерСтроки=\"3.1\" ЗначГр3=\"31\"/><Строка НомерСтроки=\"1\" ЗначГр3=\"100\"><Гр4 ЗначГр4=\"А\"/><Гр4 ЗначГр4=\"Б\"/></Строка>" +
                "</ДанныеОтчет></Данные0415003>"), "F0415003", out _);
            Assert.Equal(new[] { "1,100,АБ", "3.1,31," }, r.Select(l => string.Join(",", l)).ToArray());
        }

        [Fact]
        public void Kpo_TwoContracts_GiveMainRowsSubRowsAndTranche()
        {
            // Field 114 marks the row kind: С for a contract, "-" for its sub-rows, Т for a
            // tranche and "~" for the tranche's collateral. The tilde is written doubled, which is
            // why "~~" is replaced. The collateral row comes before the Р10 row although the XML
            // lists Р10 first.
            string[][] r = Rows(Xml("0409303", "<Данные303>\n<Договор Р2_1=\"Д-1\"><Р1 Р1_1=\"ООО Заемщик\" Р1_4=\"2001-02-03\"/>" +
                "<Р10 Р10_1=\"X\"/><Р4Обесп Р4_1=\"2\" Р4_3=\"2020-01-20\"/><Транш Р5_2=\"T-1\"><Р2т Р2_10=\"100\"/><Р4ОбеспТ Р4_1=\"9\"/></Транш></Договор>\n" +
                "<Договор Р2_1=\"Д-2\"><Р1 Р1_1=\"ООО Второй\"/></Договор>\n</Данные303>"), "F303_1", out _);
            Assert.Equal(new[] { "С", "-", "-", "Т", "~", "С" }, r.Select(l => l[114].Replace("~~", "~")).ToArray());
            // Р1_4 2001-02-03 is written as 03.02.2001 in field 3.
            Assert.Equal("ООО Заемщик|Д-1|03.02.2001", string.Join("|", r[0][0], r[0][12], r[0][3]));
            Assert.Equal("2|20.01.2020", r[1][55] + "|" + r[1][57]);
            Assert.Equal("X", r[2][105]);
            Assert.Equal("T-1|100", r[3][62] + "|" + r[3][21]);
            Assert.Equal("9", r[4][55]);
            Assert.Equal("Д-2", r[5][12]);
        }

        [Fact]
        public void Krj_WritesOneRowPerKoDataAndEncumbrance()
        {
            // The form yields four rows: one for each КОДанные that has a ДанныеБС, and one more
            // for each Обременение. The КОДанные under РезидентыВекс has neither, so it adds no
            // row.
            string[][] r = Rows(Xml("0409501", "<Данные501>\n<РезидентыРазмещ>\n<КОДанные НаимКО=\"ПАО БАНК\" РегНом=\"1481\" КодСтраны=\"643\">" +
                "<ДанныеБС НомерСделки=\"1\" БС=\"32002\" ОбДет=\"10\" ДатаИсполнОбяз=\"2020-12-31\"/></КОДанные>\n</РезидентыРазмещ>\n" +
                "<БРПривлеч><КОДанные БИК=\"044525000\"><ДанныеБС НомерСделки=\"2\" БС=\"32003\"/><Обременение КодОбременения=\"1\" " +
                "НаимОбремЛица=\"ООО Х\" СрокПогашения=\"2021-06-30\"></Обременение></КОДанные>" +
                "<КОДанные БИК=\"044525001\"><ДанныеБС НомерСделки=\"3\" БС=\"32004\"/><Обременение КодОбременения=\"2\" НаимОбремЛица=\"ООО У\"/></КОДанные>" +
                "<КОДанные БИК=\"044525002\"><ДанныеБС НомерСделки=\"4\" БС=\"32005\"/></КОДанные></БРПривлеч>\n" +
                "<РезидентыВекс><КОДанные НаимКО=\"В\"/></РезидентыВекс>\n</Данные501>"), "F501", out string report);
            Assert.StartsWith("BEGIN_REPORT KRJ 01.01.3001 ", report);
            Assert.Equal(4, r.Length);
            // ДатаИсполнОбяз 2020-12-31 is written as 20201231, with no separators, unlike
            // СрокПогашения below.
            Assert.Equal("1|ПАО БАНК|1481|643|32002|10|20201231", string.Join("|", new[] { 0, 1, 2, 4, 8, 11, 14 }.Select(i => r[0][i])));
            // A row from БРПривлеч gets the name "Банк России" in field 1 even though the XML
            // gives no НаимКО. With an encumbrance, field 27 is "S" and СрокПогашения becomes
            // 30.06.2021.
            Assert.Equal("2|Банк России|044525000|1|ООО Х|30.06.2021|S", string.Join("|", new[] { 0, 1, 2, 16, 18, 24, 27 }.Select(i => r[1][i])));
            // <Обременение .../> дает свою строку, следующий КОДанные без обременения - свою
            Assert.Equal("3|044525001|32004|2|ООО У|S", string.Join("|", new[] { 0, 2, 8, 16, 18, 27 }.Select(i => r[2][i])));
            Assert.Equal("4|044525002|32005||", string.Join("|", new[] { 0, 2, 8, 16, 18 }.Select(i => r[3][i])));
        }

        [Fact]
        public void Kn_ReportTo7504AndBack_GivesFounderRows()
        {
            // f1 and f2 are two UCH_F2 rows, and n1 is one UCH_NOMD row. They are split on commas,
            // and their quotes are trimmed before comparison.
            string[] f1 = Cnv7504Tests.Row(58, 0, "1", 1, "Y", 2, "1", 3, "1", 10, "Сидоров", 11, "Сидор", 12, "Сидорович", 17, "4500", 18, "123456",
                19, "ОВД", 20, "01.02.2003", 23, "60.0000", 24, "600000000", 34, "600000", 35, "600000", 36, "600000000", 46, "770000000001", 47, "У", 56, "1", 57, "1").Split(','),
                f2 = Cnv7504Tests.Row(58, 0, "2", 1, "Y", 2, "2", 3, "1", 4, "ООО Инвест", 5, "12300", 23, "40.0000", 24, "400000000", 28, "1", 35, "400000", 36, "400000000",
                37, "40702810000000000001", 40, "044525225", 43, "1027700000002", 46, "7700000002", 47, "У", 56, "1", 57, "1").Split(','),
                n1 = Cnv7504Tests.Row(21, 0, "1", 1, "1", 2, "1", 3, "Орлов", 4, "Олег", 5, "Олегович", 6, "4510", 7, "102030", 8, "ОВД 10 р-на",
                9, "02.03.2004", 13, "643", 14, "г. Москва", 15, "10.0000", 16, "100000000").Split(',');
            string kn = "BEGIN_REPORT KN 01.07.2024 02.07.2024 10:15 31.12.2099 1234/0000 АО ТЕСТБАНК\n" +
                "BEGIN_FORM REKW FULL\n\"BNK_REGN\",\"1234\"\n\"BNK_SNAME\",\"АО ТЕСТБАНК\"\nEND_FORM REKW 0\n" +
                "BEGIN_FORM REKWN1 FULL\n\"ДАТА ПРИНЯТИЯ СПИСКА\",\"01.07.2024\"\nEND_FORM REKWN1 0\n" +
                "BEGIN_FORM PERIOD_N FULL\n\"1\",\"1\"\nEND_FORM PERIOD_N 0\n" +
                "BEGIN_FORM UCH_F2 FULL\n" + string.Join(",", f1) + "\n" + string.Join(",", f2) + "\nEND_FORM UCH_F2 0\n" +
                "BEGIN_FORM UCH_NOMD FULL\n" + string.Join(",", n1) + "\nEND_FORM UCH_NOMD 0\n" +
                "BEGIN_FORM SOD_N FULL\n\"0409504\",\"0409504\",\"urn:cbr-ru:rep7504:v1.4.4.5\",\"Отчетность КО\",\"1\",\"нерегулярная\",\"SOLSAVAN\"," +
                "\"1.4.4.5\",\"01.01.2024\",\"1.0.0\",\"01.01.2024\",\"\",\"\",\"N\",\"\"\nEND_FORM SOD_N 0\nEND_REPORT 0\n";
            // The KN text is written to a file and converted by Cnv7504 into an XML beside it,
            // with a protocol path. That XML is then converted back by KxConverter through Rows.
            string input = Cnv7504Tests.WriteFile(kn), output = Path.ChangeExtension(input, ".xml");
            new Cnv7504(input, output, false, Path.ChangeExtension(input, ".prot")).Convert();

            string[][] back = Rows(File.ReadAllText(output, Win), "UCH_F2", out string report);
            Assert.StartsWith("BEGIN_REPORT KN 01.07.2024 ", report);
            Assert.Contains("BEGIN_FORM PERIOD_N FULL\r\n\"1\",\"1\"\r\n", report);
            Assert.Equal(2, back.Length);
            // Each original row is paired with the returned row in the same position. A field
            // passes if both sides parse to the same decimal under the invariant culture, so
            // "60.0000" and "60" would match; otherwise the strings must be equal.
            foreach (var (orig, got) in new[] { f1, f2 }.Zip(back, (a, b) => (a.Select(s => s.Trim('"')).ToArray(), b)))
            {
                Assert.Equal(58, got.Length);
                for (int i = 0; i < 58; i++)
                {
                    decimal d1, d2;
                    bool num = decimal.TryParse(orig[i], NumberStyles.Number, CultureInfo.InvariantCulture, out d1) &&
                        decimal.TryParse(got[i], NumberStyles.Number, CultureInfo.InvariantCulture, out d2) && d1 == d2;
                    Assert.True(num || orig[i] == got[i], "поле " + i + ": " + orig[i] + " <> " + got[i]);
                }
            }
            // паспорт владельца у номинального держателя: серия, номер и кем выдан - как были
            Assert.Equal(n1.Take(16).Select(s => s.Trim('"')), Rows(File.ReadAllText(output, Win), "UCH_NOMD", out _).Single().Take(16));
        }
    }
}
