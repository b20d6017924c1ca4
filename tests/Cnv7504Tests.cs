/*
 * Tests for the Cnv7504 converter and the DaltaLix line reader. A KN report with founders, shares,
 * accounts and a nominee holder is written to a temp file in code page 866, converted, and the XML
 * is read back as code page 1251 to check single attributes. Further cases vary the PERIOD_N
 * value, leave out SOD_N, and read a small file by line number with both line endings.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using CnvSolsavanXML7504;
using Solsavan.Text;
using Xunit;

namespace CnvSolsavan.Tests
{
    public class Cnv7504Tests
    {
        private static readonly XNamespace Ns = "urn:cbr-ru:rep7504:v1.4.4.5";

        /// <summary>Строка формы из count полей; пары индекс, значение</summary>
        internal static string Row(int count, params object[] idxVal)
        {
            // Fields not named in the pairs stay null and are written as empty strings, so Row(3,
            // 0, "a", 2, "b") gives "a","","b".
            var f = new string[count];
            for (int i = 0; i < idxVal.Length; i += 2)
            {
                f[(int)idxVal[i]] = (string)idxVal[i + 1];
            }
            return "\"" + string.Join("\",\"", f.Select(s => s ?? "")) + "\"";
        }

        internal static string WriteFile(string text, string newLine = "\r\n")
        {
            // A new GUID name per call keeps files from different tests apart, and newLine lets a
            // test write LF-only files.
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".txt");
            File.WriteAllBytes(path, Encoding.GetEncoding(866).GetBytes(text.Replace("\n", newLine)));
            return path;
        }

        private static string Report(string sostav, bool withSod = true)
        {
            // sostav fills the first cell of PERIOD_N, and withSod decides whether SOD_N is
            // written. Continuation rows of UCH_F2 repeat the founder number in column 0 and fill
            // only share or account cells.
            return "BEGIN_REPORT KN 01.07.2024 02.07.2024 10:15 31.12.2099 1234/0000 АО ТЕСТБАНК\n" +
                "BEGIN_FORM REKW FULL\n\"BNK_REGN\",\"1234\"\n\"BNK_SNAME\",\"АО ТЕСТБАНК\"\nEND_FORM REKW 0\n" +
                "BEGIN_FORM PERIOD_N FULL\n\"" + sostav + "\",\"1\"\nEND_FORM PERIOD_N 0\n" +
                "BEGIN_FORM UCH_F2 FULL\n" +
                Row(58, 0, "1", 1, "Y", 2, "1", 3, "1", 10, "Сидоров", 11, "Сидор", 16, "(495) 111-11-12", 23, "60.0000", 24, "600000000",
                    33, "акции обыкновенная", 34, "600000", 35, "600000", 36, "600000000", 46, "770000000001", 47, "У") + "\n" +
                Row(58, 0, "1", 33, "акции привилегированная", 34, "1000", 35, "0", 36, "1000000", 47, "Ц") + "\n" +
                Row(58, 0, "2", 1, "Y", 2, "2", 3, "1", 4, "ООО Инвест", 23, "0.5000", 24, "5000000", 33, "акции обыкновенная", 34, "5000",
                    37, "40702810000000000001", 43, "1027700000002", 46, "7700000002", 47, "У") + "\n" +
                Row(58, 0, "2", 37, "40702810000000000002", 47, "П") + "\n" +
                "END_FORM UCH_F2 0\n" +
                "BEGIN_FORM UCH_NOMD FULL\n" + Row(21, 0, "1", 1, "2", 2, "2", 10, "ООО Держатель", 11, "1027700000009", 13, "RUS") + "\nEND_FORM UCH_NOMD 0\n" +
                "BEGIN_FORM KN_PROT FULL\n\"0002: W000303 Предупреждение: три\"\nEND_FORM KN_PROT 0\n" +
                (withSod ? "BEGIN_FORM SOD_N FULL\n\"0409504\",\"0409504\",\"urn:cbr-ru:rep7504:v1.4.4.5\",\"Отчетность КО\",\"1\",\"нерегулярная\",\"SOLSAVAN\",\"1.4.4.5\",\"01.01.2024\",\"1.0.0\",\"01.01.2024\",\"\",\"\",\"N\",\"\"\nEND_FORM SOD_N 0\n" : "") +
                "END_REPORT 0\n";
        }

        private static XDocument Convert(string report)
        {
            string input = WriteFile(report);
            // The XML output and the .prot protocol take the input's name with new extensions.
            string output = Path.ChangeExtension(input, ".xml");
            new Cnv7504(input, output, false, Path.ChangeExtension(input, ".prot")).Convert();
            return XDocument.Parse(File.ReadAllText(output, Encoding.GetEncoding(1251)));
        }

        [Fact]
        public void Convert_KnReport_WritesHeaderFoundersSharesAndAccounts()
        {
            XElement root = Convert(Report("1")).Root;

            // The second date and time of BEGIN_REPORT combine into one ISO date-time.
            Assert.Equal("2024-07-02T10:15:00", (string)root.Attribute("ДатаВремяФормирования"));
            Assert.Equal("1234", (string)root.Element(Ns + "Составитель").Attribute("КодОрг"));
            var founders = root.Element(Ns + "Данные7504").Elements(Ns + "УчастникУчредитель").ToList();
            Assert.Equal(new[] { "1", "2" }, founders.Select(f => (string)f.Attribute("КодУчУчр")));
            XElement fl = founders[0].Descendants(Ns + "ФИОАдресФЛ").Single();
            Assert.Equal("Сидоров", (string)fl.Attribute("Фамилия"));
            Assert.Equal("(495) 111-11-12", (string)fl.Attribute("Факс"));
            // Founder 1's continuation row adds a second share, so both share counts appear in row
            // order.
            Assert.Equal(new[] { "600000", "1000" }, founders[0].Descendants(Ns + "Акция").Select(a => (string)a.Attribute("КолАкций")));
            Assert.Equal(new[] { "40702810000000000001", "40702810000000000002" },
                founders[1].Descendants(Ns + "СчетУчастника").Select(a => (string)a.Attribute("РасчСчет")));
            // The UCH_NOMD row has 2 in column 1, and its owner must appear under the second
            // founder.
            Assert.Equal("1027700000009", (string)founders[1].Descendants(Ns + "ЮЛВладелец").Single().Attribute("ОГРНЮЛ"));
            Assert.Equal("1", (string)root.Element(Ns + "Данные7504").Element(Ns + "СписокУчУчр").Attribute("КолУчастниковД1"));
            XElement message = root.Element(Ns + "ПротоколКонтроля").Element(Ns + "Сообщение");
            // The protocol line is split: the digits after the letter code become Код, Статус is
            // 1, and the text after the leading number and colon is kept.
            Assert.Equal(new[] { "000303", "1", "W000303 Предупреждение: три" }, new[] { (string)message.Attribute("Код"), (string)message.Attribute("Статус"), message.Value });
        }

        [Fact]
        public void Convert_PeriodN2_KeepsOnlyFoundersAboveOnePercent()
        {
            // With PERIOD_N 2, the second founder is left out; its column 23 holds 0.5000, against
            // 60.0000 for the first founder.
            var founders = Convert(Report("2")).Root.Descendants(Ns + "УчастникУчредитель");

            Assert.Equal(new[] { "1" }, founders.Select(f => (string)f.Attribute("КодУчУчр")));
        }

        [Fact]
        public void Convert_WithoutSodN_ReportsTheMissingSection()
        {
            // Without SOD_N, the converter throws its own exception naming the missing form.
            var ex = Assert.Throws<CnvSolsavanXml7504Exception>(() => Convert(Report("1", false)));

            Assert.Contains("SOD_N", ex.Message);
        }

        [Theory]
        [InlineData("\r\n")]
        [InlineData("\n")]
        public void DaltaLix_IndexAndSeek_ReadLinesInAnyOrder(string newLine)
        {
            // In the file, ~^ stands for a quote and ~~ for a tilde inside a field, as the parsed
            // row at index 2 shows.
            string path = WriteFile("BEGIN_REPORT KN 01.07.2024\nBEGIN_FORM FTX\n\"Первая ~^строка~^\",\"a~~b\"\n\"Вторая\"\nEND_FORM FTX 0\nEND_REPORT 0\n", newLine);
            using (var reader = new DaltaLix())
            {
                reader.Open(path);
                // After BuidIndex, Read and the indexer take zero-based line numbers in any order.
                // Read returns the raw line, and the indexer returns the unescaped fields.
                reader.BuidIndex();

                Assert.Equal("\"Вторая\"", reader.Read(3));
                Assert.Equal(new[] { "Первая \"строка\"", "a~b" }, reader[2]);
                Assert.Equal("END_REPORT 0", reader.Read(5));
                // FindByName gives the numbers of the FTX form's data lines, here 2 and 3.
                Assert.Equal(new[] { 2, 3 }, reader.FindByName("FTX").ToArray());
            }
        }
    }
}
