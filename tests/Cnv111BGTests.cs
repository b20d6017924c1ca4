/*
 * Round-trip tests for the VPODKBG report. A SOLSAVAN text built from the Forms table is converted
 * to XML, the log and a few XML values are checked, and the XML is converted back and compared
 * form by form with the input. Further tests check that files in a Documents folder are packed
 * with the XML into a zip, and read a hand-built Paradox table through the internal
 * ParadoxProvider by reflection.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using CnvSolsavanXmlAdvanced;
using Xunit;

namespace CnvSolsavan.Tests
{
    // Конвертеры 003 хранят состояние в статических полях: классы их тестов не выполняются параллельно
    [Collection("CnvSolsavanXmlAdvanced")]
    public class Cnv111BGTests
    {
        /// <summary>
        /// This namespace must match the one Report writes into the SOD_HT form.
        /// </summary>
        private static readonly XNamespace Ns = "urn:cbr-ru:repVPODKBG:v1.0";

        // Строка из ячеек: число задает номер следующей ячейки, строка - её значение
        private static string[] Row(int width, params object[] cells)
        {
            // Unset cells stay empty strings, so every row has exactly width cells.
            var row = Enumerable.Repeat("", width).ToArray();
            var pos = 0;
            foreach (var cell in cells)
            {
                // An int moves the write position without writing, and each string fills the
                // current cell and advances. For example, Row(4, "a", 3, "b") gives a, empty,
                // empty, b.
                if (cell is int) pos = (int)cell;
                else row[pos++] = (string)cell;
            }
            return row;
        }

        // Строка вопроса формы R1_BG_15 по риску 10.1: первая строка вопроса или продолжение
        private static string[] Q15(string question, int number, bool first, params object[] cells)
        {
            // Columns 0-3 hold the risk code, an empty cell, the question and a first-row flag,
            // followed by the caller's cells. Column 12 gets ДА, and columns 58-61 get 1, 1, the
            // number, empty on a first row, or 2, 1, 0, the number on a continuation row.
            return Row(62, new object[] { 0, "10.1", "", question, first ? "1" : "" }.Concat(cells)
                .Concat(new object[] { 12, "ДА", 58, first ? "1" : "2", "1", first ? number.ToString() : "0", first ? "" : number.ToString() }).ToArray());
        }

        // Формы в порядке, в котором их пишет обратный конвертер
        private static readonly Dictionary<string, string[][]> Forms = new Dictionary<string, string[][]>
        {
            { "GLOSS_BG", new[]
            {
                Row(18, "1", "15.01.2024", "12-р", "Положение о ВПОДК", "20.01.2024", "СД", "", 9, "polozh.pdf", "", "1-polozh.pdf", "1", "01.01.2024", "1", "1", "1"),
                Row(18, "1", 7, "КОД1", 14, "2", "1", "0", "1")
            } },
            { "R1_BG", new[] { Row(2, "1", "1"), Row(2, "2", "2"), Row(2, "3"), Row(2, "4", "1"), Row(2, "5", "2") } },
            { "R1_BG_14", new[]
            {
                Row(107, "ПУР 3.292", "1", "", "пояснение", "1", "2", "3", "4", "5", "прил", "ДА", "1", "", 103, "1", "1", "1"),
                Row(107, "ПУР 3.292", 4, "2", 11, "10.1", "риск репутации", 103, "2", "1", "0", "1")
            } },
            { "R1_BG_15", new[] { Row(62, "10.1", "риск репутации", 58, "1", "1", "1") }
                .Concat(Enumerable.Range(0, 14).SelectMany(i =>
                {
                    // Questions are numbered from 2, following the leading risk row that has 1 in
                    // the same column 60.
                    var q = new[] { "ПУР 3.360", "ПУР 3.361", "ПУР 3.371", "ПУР 3.372", "ПУР 3.374", "ПУР 3.380", "ПУР 3.381", "ПУР 3.382", "ПУР 3.384",
                        "ПУР 3.385", "ПУР 3.386", "ПУР 3.388", "ПУР 3.389", "ПУР 3.390" }[i];
                    // Only some questions get extra cells or a continuation row; the rest produce
                    // just their first row.
                    switch (q)
                    {
                        case "ПУР 3.360": return new[] { Q15(q, i + 2, true, 6, "1", "", "", "", "", "", 36, "Отдел рисков", "Петров П.П.", "начальник", "01", "оценка",
                            "Правление", "", "", "02", "контроль", "Служба ВА", "Сидоров", "", "03", "аудит") };
                        case "ПУР 3.361": return new[] { Q15(q, i + 2, true, 51, "СД", "Совет директоров", "", "01", "утверждение", "Положение", "10.03.2024"),
                            Q15(q, i + 2, false, 54, "02", "контроль") };
                        case "ПУР 3.371": return new[] { Q15(q, i + 2, true, 30, "10.03.2024", "5", "Приказ", "ПР", "Правление", "") };
                        case "ПУР 3.382": return new[] { Q15(q, i + 2, true, 13, "01.02.2024", "эффективно", "5", "", "Отдел рисков", "Петров П.П.", "начальник"),
                            Q15(q, i + 2, false, 17, "Служба ВА", "Сидоров", "") };
                        case "ПУР 3.384": return new[] { Q15(q, i + 2, true, 26, "обучение", "01.04.2024", "квартал", "") };
                        case "ПУР 3.386": return new[] { Q15(q, i + 2, true, 20, "15.02.2024", "7", "Отчет", "СД", "", "") };
                        default: return new[] { Q15(q, i + 2, true) };
                    }
                })).ToArray() },
            { "R1_BG_17", new[] { Row(107, "ПР 4.6", "2", "", "пояснение 4.6", 103, "1", "1", "1") } },
            { "R2_BG_1KL", new[] { Row(8, "1", "Активы", "тыс. руб.", "", "1", "1", "1") } },
            { "R2_BG_1", new[]
            {
                Row(18, "1", "1", "Банк", "1027700000000", "", "ГКО", "банковская", "", 14, "1", "1", "1"),
                Row(18, "1", 8, "1", "Активы", "100", 14, "2", "2", "1"),
                Row(18, "1", 11, "1", "", "да", "3", "3", "1"),
                Row(18, "2", "3", "ООО Лизинг", "12345678", "0001", "участник", "лизинг", "прим", 14, "1", "1", "1")
            } },
            { "R2_BG_2", new[]
            {
                Row(11, "1", "1", "кредитный риск", "", "значим", "по ВПОДК", "", "1", "1", "1"),
                Row(11, "2", "10.1", "", "риск репутации", "значим", "по ВПОДК", "к", "1", "1", "1")
            } },
            { "R2_BG_61", new[]
            {
                Row(8, "1", "1.5", "1.6", "1.7", "1.8", "2.0", "2.1", "к"), Row(8, "2"), Row(8, "3", "5"), Row(8, "4", 7, "только комментарий"), Row(8, "5")
            } },
            { "R4_BG", new[] { Row(3, "1", "область", "31.12.2024") } },
            { "KHT_OP", new[] { Row(5, "1", "1-polozh.pdf", "pdf", "1024") } }
        };

        /// <summary>
        /// Wraps the forms between a fixed header with the REKW requisites and fixed trailing
        /// forms, with SOD_HT carrying the namespace URI. Each row becomes a line of
        /// comma-separated quoted cells, in the given order.
        /// </summary>
        private static string Report(IEnumerable<KeyValuePair<string, string[][]>> forms)
        {
            return "BEGIN_REPORT KHT 01.01.2024 15.01.2024 10:00 31.12.2099 0001/0000 ТЕСТБАНК\n" +
                "BEGIN_FORM REKW FULL\n\"BNK_REGN\",\"0001\"\n\"BNK_BIK\",\"044525000\"\n\"BNK_RUK_FIO\",\"Иванов И.И.\"\n" +
                "\"REP_OI_FIO\",\"Сидоров С.С.\"\nEND_FORM REKW 0\n" +
                string.Concat(forms.Select(f => "BEGIN_FORM " + f.Key + " FULL\n" +
                    string.Concat(f.Value.Select(r => "\"" + string.Join("\",\"", r) + "\"\n")) + "END_FORM " + f.Key + " 0\n")) +
                "BEGIN_FORM KHT_PROT FULL\n\"** Контроль выполнен\"\nEND_FORM KHT_PROT 0\n" +
                "BEGIN_FORM OED_HT FULL\n\"OKUD\",\"VPODKBG\"\nEND_FORM OED_HT 0\n" +
                "BEGIN_FORM SOD_HT FULL\n\"VPODKBG\",\"VPODKBG\",\"urn:cbr-ru:repVPODKBG:v1.0\",\"1\",\"1\",\"1\",\"SOLSAVAN\",\"1.0\",\"2024-01-01\"," +
                "\"1.0\",\"2024-01-01\",\"\",\"11111111-2222-3333-4444-555555555555\",\"N\",\"\"\nEND_FORM SOD_HT 0\nEND_REPORT 0\n";
        }

        // Конвертирует файл через Converter в папке dir, возвращает путь результата
        private static string Convert(string dir, string name, byte[] input, string outName)
        {
            // Both directions use this same call: the tests pass a SOLSAVAN text here, and later
            // the XML it produced.
            Directory.CreateDirectory(dir);
            File.WriteAllBytes(Path.Combine(dir, name), input);
            new Converter(Path.Combine(dir, name), Path.Combine(dir, outName)).Convert();
            return Path.Combine(dir, outName);
        }

        private static string Dir(string name) => Path.Combine(Path.GetTempPath(), "cnv111bg", name);

        /// <summary>
        /// Turns the LF-joined report into CRLF lines encoded in code page 866.
        /// </summary>
        private static byte[] Solsavan(string text) => Encoding.GetEncoding(866).GetBytes(text.Replace("\n", "\r\n"));

        private static void AssertConvertedWithoutErrors(string inputName)
        {
            // The log lies under Logs in the test's base directory and is named after the input
            // file. A clean run contains the phrase ошибок не выявлено.
            Assert.Contains("ошибок не выявлено", File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Logs", "CnvLog_" + inputName + ".txt")));
        }

        // Без форм раздела 2 в XML нет Раздел2, наименование иного риска (из ПР2.2) возвращается пустым
        [Theory]
        [InlineData("kht_rt", false)]
        [InlineData("kht_rt_nor2", true)]
        public void Kht_ToXml_PassesSchema_AndBackToSameRows(string name, bool withoutSection2)
        {
            // Drops every form whose key starts with R2_ when section 2 is to be left out.
            var input = Forms.Where(x => !withoutSection2 || !x.Key.StartsWith("R2_")).ToList();
            var xmlPath = Convert(Dir("rt"), name, Solsavan(Report(input)), name + ".xml");
            AssertConvertedWithoutErrors(name);
            var data = XDocument.Load(xmlPath).Root.Element(Ns + "ДанныеVPODKBG");
            // Both variants must give exactly the risk codes 1 and 10.1 in ПояснРиск, in that
            // order.
            Assert.Equal(new[] { "1", "10.1" }, data.Descendants(Ns + "ПояснРиск").Descendants(Ns + "КодРиска").Select(x => x.Value));
            // The dd.MM.yyyy date from the input must come out in yyyy-MM-dd form on the single
            // Полож element.
            Assert.Equal("2024-03-10", (string)data.Descendants(Ns + "Полож").Single().Attribute("Дата"));

            // Converts the XML back to SOLSAVAN text in the same folder; the input copy is named
            // with _back.xml.
            var back = Convert(Dir("rt"), name + "_back.xml", File.ReadAllBytes(xmlPath), name + "_back.txt");
            var forms = new Dictionary<string, List<string>>();
            var rows = new List<string>();
            foreach (var line in File.ReadAllText(back, Encoding.GetEncoding(866)).Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries))
            {
                // Each BEGIN_FORM line starts a new list under the form code, and quoted lines go
                // to the current list; other lines are skipped.
                if (line.StartsWith("BEGIN_FORM ")) forms[line.Split(' ')[1]] = rows = new List<string>();
                else if (line.StartsWith("\"")) rows.Add(line);
            }
            foreach (var form in input)
            {
                // Every input form must come back row for row. Without section 2, any cell equal
                // to the risk name is expected to be empty, in every form.
                Assert.Equal(form.Value.Select(r => "\"" + string.Join("\",\"", r.Select(c => withoutSection2 && c == "риск репутации" ? "" : c)) + "\""), forms[form.Key]);
            }
        }

        [Fact]
        public void Kht_WithDocumentsFolder_PacksXmlAndDocumentsIntoZip()
        {
            var dir = Dir("zip");
            // Starts from an empty folder, so no documents or archives from earlier runs remain.
            if (Directory.Exists(dir)) Directory.Delete(dir, true);
            Directory.CreateDirectory(Path.Combine(dir, "Documents"));
            File.WriteAllText(Path.Combine(dir, "Documents", "1-polozh.pdf"), "pdf");
            // Заголовок.xml sits next to the document but must not end up in the archive.
            File.WriteAllText(Path.Combine(dir, "Documents", "Заголовок.xml"), "<a/>");
            // Архив прошлого запуска в той же папке заменяется новым
            using (var old = ZipFile.Open(Path.Combine(dir, "kht_zip.zip"), ZipArchiveMode.Create))
            {
                // The old archive holds an entry with the same name as the new one, so appending
                // to it instead of replacing it would show up as a duplicate.
                old.CreateEntry("OES.xml");
            }
            // Only the KHT_OP form is needed; it names the document file.
            var xmlPath = Convert(dir, "kht_zip", Solsavan(Report(Forms.Where(x => x.Key == "KHT_OP"))), "kht_zip.xml");
            AssertConvertedWithoutErrors("kht_zip");
            using (var zip = ZipFile.OpenRead(Path.Combine(dir, "kht_zip.zip")))
            {
                // Expects exactly OES.xml and polozh.pdf, sorted ordinally so the entry order does
                // not matter. The document is stored as polozh.pdf although the file on disk is
                // 1-polozh.pdf.
                Assert.Equal(new[] { "OES.xml", "polozh.pdf" }, zip.Entries.Select(x => x.FullName).OrderBy(x => x, StringComparer.Ordinal));
                using (var oes = new StreamReader(zip.GetEntry("OES.xml").Open(), Encoding.GetEncoding(1251)))
                {
                    // The text of OES.xml must equal the converted XML, both decoded as code page
                    // 1251.
                    Assert.Equal(File.ReadAllText(xmlPath, Encoding.GetEncoding(1251)), oes.ReadToEnd());
                }
            }
        }

        [Fact]
        public void ParadoxProvider_ReadsAlphaFieldsOfTable()
        {
            var dir = Dir("paradox");
            Directory.CreateDirectory(dir);
            // Таблица Paradox 7 (кодовая страница 1251) из двух полей Alpha по 10 байт, блок 1 Кб
            var db = new byte[0x800 + 0x400];
            var header = new MemoryStream(db);
            var w = new BinaryWriter(header);
            // Writes recordSize 20 at offset 0, headerSize 0x800 at offset 2, and 1 at offset 5
            // for a block size of 1024.
            w.Write((ushort)20); w.Write((ushort)0x800); w.Write((byte)2); w.Write((byte)1); w.Write(2);
            header.Position = 0x0E; w.Write((ushort)1);
            header.Position = 0x21; w.Write((ushort)2);
            // Version 0x0C selects the long header, so the field table starts at 0x78 and 261
            // bytes of table-name area are skipped.
            header.Position = 0x39; w.Write((byte)0x0C);
            header.Position = 0x6A; w.Write((ushort)1251);
            // Two field descriptors, each of type 1 (Alpha) with size 10.
            header.Position = 0x78; w.Write(new byte[] { 1, 10, 1, 10 });
            header.Position += 4 + 2 * 4 + 261;
            w.Write(Encoding.ASCII.GetBytes("DOC_CD_1\0DOC_CD_2\0"));
            // Block 1 sits at headerSize. Its next value of 0 ends the chain, and last offset 20
            // with record size 20 gives two records.
            header.Position = 0x800; w.Write((ushort)0); w.Write((ushort)0); w.Write((short)20);
            w.Write(Encoding.GetEncoding(1251).GetBytes("ВПБГ01".PadRight(10, '\0') + "Положение".PadRight(10, '\0')));
            // The second record's second field is all zero bytes, so it must read as DBNull.
            w.Write(Encoding.GetEncoding(1251).GetBytes("ВПБГ02".PadRight(20, '\0')));
            File.WriteAllBytes(Path.Combine(dir, "ST_VPBGDOC.db"), db);

            // The provider and its constructor are internal, so the test reaches them by
            // reflection with NonPublic binding.
            var type = typeof(Converter).Assembly.GetType("CnvSolsavanXmlAdvanced.Services.ParadoxService.ParadoxProvider");
            using (var provider = (IDisposable)Activator.CreateInstance(type, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic,
                null, new object[] { "ST_VPBGDOC.db", dir }, null))
            {
                var table = (DataTable)type.GetMethod("GetData").Invoke(provider, null);
                Assert.Equal(new object[] { "ВПБГ01", "Положение", "ВПБГ02", DBNull.Value }, table.Rows.Cast<DataRow>().SelectMany(r => new[] { r["DOC_CD_1"], r["DOC_CD_2"] }));
            }
        }
    }
}
