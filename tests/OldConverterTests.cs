/*
 * Tests conversion between the text report format and XML, along with the form writer and the
 * report comparer. Helpers build a KQX report whose F602 rows follow the column order of namespace
 * version 1, 3 or 4. The report is saved as CP866 bytes with CRLF and read as CP1251 text, then
 * converted, and one form's rows are pulled back out of the result for comparison. The xUnit
 * collection attribute groups these tests with the stylesheet tests, so the two classes never run
 * in parallel.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using CnvSolsavanXml;
using Xunit;

namespace CnvSolsavan.Tests
{
    [Collection("CnvSolsavanXml")]
    public class OldConverterTests
    {
        /// <summary>
        /// Every text report here moves between CP866 bytes and CP1251 strings, in one direction or
        /// the other.
        /// </summary>
        private static readonly Encoding Dos = Encoding.GetEncoding(866), Win = Encoding.GetEncoding(1251);

        // Строки F602 в раскладке каждой версии 0409602: "~^" - кавычка, "~~" - тильда, пустые поля
        private static string F602(int v)
        {
            // Version 1 starts each row with the name, version 3 puts the period before the
            // number, and any other version starts with the number. The second row leaves fields
            // blank so that empty values are checked in each layout.
            return v == 1 ? "\"ООО ~^Ромашка~^\",\"1\",\"12/2020\",\"01.02.2020\",\"1481\",\"1027700000000\",\"7700000000\",\"770001001\",\"1\",\"31.12.2020\"\n" +
                            "\"ИП ~~А~~\",\"2\",\"13\",\"05.03.2020\",\"\",\"\",\"770000000001\",\"\",\"2\",\"\"\n"
                : v == 3 ? "\"ООО ~^Ромашка~^\",\"12/2020\",\"1\",\"01.02.2020\",\"31.12.2020\",\"1481\",\"1027700000000\",\"7700000000\",\"770001001\"\n" +
                           "\"ИП ~~А~~\",\"13\",\"2\",\"05.03.2020\",\"\",\"\",\"\",\"770000000001\",\"\"\n"
                : "\"1\",\"ООО ~^Ромашка~^\",\"1481\",\"1027700000000\",\"7700000000\",\"770001001\",\"1\",\"12/2020\",\"1\",\"01.02.2020\",\"31.12.2020\"\n" +
                  "\"2\",\"ИП ~~А~~\",\"\",\"\",\"770000000001\",\"\",\"2\",\"13\",\"2\",\"05.03.2020\",\"\"\n";
        }

        /// <summary>
        /// Builds a whole KQX report around the given F602 rows. The third field of SOD_QX carries
        /// the namespace with version v. KQX_PROT holds one E line and one W line. Passing rekw
        /// changes only the requisites, which the comparer test relies on.
        /// </summary>
        private static string Kqx(int v, string rows, string rekw = "\"BNK_REGN\",\"1481\"\n\"BNK_SNAME\",\"БАНК\"\n")
        {
            return "BEGIN_REPORT KQX 01.04.2020 02.04.2020 10:00 31.12.2099 1481/0000 БАНК\n" +
                   "BEGIN_FORM REKW FULL\n" + rekw + "\"BNK_BUHDLG\",\"Главный бухгалтер\"\nEND_FORM REKW 0\n" +
                   "BEGIN_FORM F602 FULL\n" + rows + "END_FORM F602 0\n" +
                   "BEGIN_FORM SOD_QX FULL\n\"0409602\",\"0409602\",\"urn:cbr-ru:rep0409602:v" + v + ".0.4.5\",\"Отчетность КО\",\"КО\",\"нерегулярная\"," +
                   "\"SOLSAVAN\",\"1.0\",\"01.01.2020\",\"20.1\",\"15.03.2020\",\"\",\"\",\"N\",\"\"\nEND_FORM SOD_QX 0\n" +
                   "BEGIN_FORM KQX_PROT FULL\n\"12:00:01 E00123 Ошибка строки 2\"\n\"12:00:02 W00045 Предупреждение\"\nEND_FORM KQX_PROT 0\nEND_REPORT 0\n";
        }

        // Файл CP866 с CRLF так, как его читают программы (1251)
        private static string AsRead(string report) => Win.GetString(Dos.GetBytes(report.Replace("\n", "\r\n")));

        /// <summary>
        /// Runs the converter on a single input, using the test output folder as the base
        /// directory. It checks that the returned count matches the array length and hands back the
        /// outputs. efs is passed through unchanged; "E" asks for the error protocol.
        /// </summary>
        private static string[] Conv(string input, out string retXml, string efs = "")
        {
            KxConverter.Conv(AppDomain.CurrentDomain.BaseDirectory, new[] { input }, 1, out string[] outputs, out int n, out retXml, efs);
            Assert.Equal(outputs.Length, n);
            return outputs;
        }

        /// <summary>
        /// Takes the lines after the exact header of the named form, up to the first END_FORM, and
        /// joins them with LF plus a trailing LF so the result can equal F602(v). If the form is
        /// absent, the result is just "\n".
        /// </summary>
        private static string FormRows(string text, string form) => string.Join("\n", text.Replace("\r\n", "\n").Split('\n')
            .SkipWhile(l => l != "BEGIN_FORM " + form + " FULL").Skip(1).TakeWhile(l => !l.StartsWith("END_FORM"))) + "\n";

        [Theory]
        [InlineData(1)]
        [InlineData(3)]
        [InlineData(4)]
        public void Kqx_ToXmlAndBack_KeepsRowsInTheLayoutOfItsNamespace(int v)
        {
            string xml = Conv(AsRead(Kqx(v, F602(v))), out string ret)[0];
            Assert.Contains("<Code>0</Code>", ret);
            XElement root = XDocument.Parse(xml).Root;
            Assert.Equal("urn:cbr-ru:rep0409602:v" + v + ".0.4.5", root.Name.NamespaceName);
            // The "~^" escape in the text row must come out as a real quotation mark in the
            // attribute.
            Assert.Equal("ООО \"Ромашка\"", (string)root.Descendants(root.Name.Namespace + "ПровИдентифик").First().Attribute("НаимОрг"));

            string[] back = Conv(xml, out ret);
            Assert.Contains("<Code>0</Code>", ret);
            // Reverses AsRead so the Cyrillic text can be compared with the source strings.
            string report = Dos.GetString(Win.GetBytes(back[0]));
            Assert.StartsWith("BEGIN_REPORT KQX 01.04.2020 ", report);
            // Exact equality shows the rows are written back in that version's own column order,
            // with the ~^ and ~~ escapes restored.
            Assert.Equal(F602(v), FormRows(report, "F602"));
            Assert.Contains("rep0409602:v" + v + ".0.4.5", FormRows(report, "SOD_QX"));
        }

        [Fact]
        public void Conv_WithE_AddsErrorProtocolAsLastOutput()
        {
            // The extra output holds only the E line of KQX_PROT, ending in CRLF. The W line is
            // dropped.
            string[] o = Conv(AsRead(Kqx(1, F602(1))), out _, "E");
            Assert.Equal(2, o.Length);
            Assert.Equal("12:00:01 E00123 Ошибка строки 2\r\n", o[1]);
            // преобразование не удалось: нет и протокола
            Assert.Empty(Conv(AsRead(Kqx(1, F602(1))).Replace("KQX", "ZZZ"), out _, "E"));
        }

        [Theory]
        [InlineData("BEGIN_REPORT ZZZ 01.04.2020 02.04.2020 10:00 31.12.2099 1481/0000 БАНК\r\nEND_REPORT 0\r\n", "ZZZ")]
        [InlineData("<?xml version=\"1.0\" encoding=\"windows-1251\"?><Ф0000000 xmlns=\"urn:x\"/>", "Ф0000000")]
        [InlineData("<?xml version=\"1.0\" encoding=\"windows-1251\"?><MSAZ xmlns=\"urn:cbr-ru:repMSAZ:v1.0.4.5\"/>", "MSAZ")]
        public void Conv_UnknownReport_ReturnsErrorCode(string input, string code)
        {
            string[] o = Conv(input, out string ret);
            XElement r = XElement.Parse(ret);
            Assert.NotEqual(0, (int)r.Element("Code"));
            Assert.Contains(code, (string)r.Element("Message"));
            Assert.Empty(o);
        }

        [Fact]
        public void Form_KeepsRowAtAddTime_AndEscapesFields()
        {
            var f = new SolsavanForm("F232");
            var l = new SolsavanLine("a\"b", "x~y", null, "");
            f.addLine(l);
            // The form keeps the row's text from the moment it was added, so clearing and
            // refilling l afterwards leaves the first row unchanged.
            l.Clear();
            // A CRLF inside a field is written as a single space.
            l.Add("c\r\nd");
            l.AddN("", 2);
            f.addLine(l);
            Assert.Equal("BEGIN_FORM F232 FULL\r\n\"a~^b\",\"x~~y\",\"\",\"\"\r\n\"c d\",\"\",\"\"\r\nEND_FORM F232 0\r\n", f.ToString());
        }

        [Fact]
        public void CompareFiles_FindsDataRowDifference_IgnoresRekw()
        {
            // The same temporary folder is reused, and each run overwrites its files.
            string dir = Path.Combine(Path.GetTempPath(), "cmp004");
            Directory.CreateDirectory(dir);
            Func<string, string, string> file = (name, text) =>
            {
                string p = Path.Combine(dir, name);
                File.WriteAllBytes(p, Dos.GetBytes(text.Replace("\n", "\r\n")));
                return p;
            };
            string a = file("a.txt", Kqx(4, F602(4)));
            // Only the "13" field of row 2 changes, so only row 2 should be reported.
            string b = file("b.txt", Kqx(4, F602(4).Replace("\"13\"", "\"14\"")));
            // Only the REKW values differ, and the comparer must ignore them.
            string c = file("c.txt", Kqx(4, F602(4), "\"BNK_REGN\",\"1482\"\n\"BNK_SNAME\",\"ДРУГОЙ\"\n"));

            var diff = ComparerKlokoFiles.CompareFiles(a, b);
            Assert.Contains("Форма F602 строка 2 не совпадает", diff);
            Assert.Contains("Отчеты не совпадают.", diff);
            Assert.DoesNotContain(diff, m => m.Contains("строка 1 "));

            var same = ComparerKlokoFiles.CompareFiles(a, c);
            Assert.Contains("Отчеты совпадают.", same);
            Assert.DoesNotContain(same, m => m.Contains("не совпадает"));
        }
    }
}
