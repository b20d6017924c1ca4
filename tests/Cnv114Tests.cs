/*
 * Tests for the 0409114 converter. A SOLSAVAN text built by Klt from the Rows forms goes to XML
 * and back, and the quoted rows of the F114 forms must match. Other tests cover an unknown form
 * being skipped, a schema version with no XSD, and the string-based ReverseConverter with its
 * result codes.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using CnvSolsavanXmlAdvanced;
using CnvSolsavanXmlAdvanced.Exceptions;
using Xunit;

namespace CnvSolsavan.Tests
{
    // Конвертеры 003 хранят состояние в статических полях: классы их тестов не выполняются параллельно
    [Collection("CnvSolsavanXmlAdvanced")]
    public class Cnv114Tests
    {
        private static readonly XNamespace Ns = "urn:cbr-ru:rep0409114:v1.0";

        // Строки форм F114_* в порядке, в котором их пишет обратный конвертер
        private const string Rows =
            "BEGIN_FORM F114_R1 FULL\n\"1\",\"100\"\n\"2\",\"\"\nEND_FORM F114_R1 0\n" +
            "BEGIN_FORM F114_R21 FULL\n\"1\",\"7\"\nEND_FORM F114_R21 0\n" +
            "BEGIN_FORM F114_R31 FULL\n\"1\",\"10\",\"500\",\"S\",\"1\",\"1\",\"\"\n\"\",\"20\",\"\",\"P\",\"1\",\"0\",\"1\"\nEND_FORM F114_R31 0\n" +
            "BEGIN_FORM F114_R4 FULL\n\"1\",\"5\",\"50\",\"S\",\"1\",\"1\",\"\"\nEND_FORM F114_R4 0\n" +
            "BEGIN_FORM F114_R52 FULL\n\"1\",\"2\",\"30\",\"3\",\"40\"\nEND_FORM F114_R52 0\n" +
            "BEGIN_FORM F114_R6 FULL\n\"1\",\"\",\"\",\"1\",\"9\"\nEND_FORM F114_R6 0\n" +
            "BEGIN_FORM F114_SPR FULL\n\"1\",\"справка\"\nEND_FORM F114_SPR 0\n";

        /// <summary>
        /// The ns argument goes into SOD_LT, so a test can ask for a schema version that has no
        /// XSD. FTX carries a free-text explanation.
        /// </summary>
        private static string Klt(string forms, string ns = "urn:cbr-ru:rep0409114:v1.0")
        {
            return "BEGIN_REPORT KLT 01.01.2024 15.01.2024 10:00 31.12.2099 0001/0000 ТЕСТБАНК\n" +
                "BEGIN_FORM REKW FULL\n\"BNK_REGN\",\"0001\"\n\"BNK_BIK\",\"044525000\"\n\"BNK_RUK_FIO\",\"Иванов И.И.\"\n" +
                "\"REP_OI_FIO\",\"Сидоров С.С.\"\nEND_FORM REKW 0\n" + forms +
                "BEGIN_FORM FTX\nПояснение к отчету\nEND_FORM FTX 0\n" +
                "BEGIN_FORM KLT_PROT FULL\n\"** Контроль выполнен\"\nEND_FORM KLT_PROT 0\n" +
                "BEGIN_FORM OED_LT FULL\n\"OKUD\",\"0409114\"\nEND_FORM OED_LT 0\n" +
                "BEGIN_FORM SOD_LT FULL\n\"0409114\",\"0409114\",\"" + ns + "\",\"1\",\"1\",\"1\",\"SOLSAVAN\",\"1.0\",\"2024-01-01\"," +
                "\"1.0\",\"2024-01-01\",\"\",\"11111111-2222-3333-4444-555555555555\",\"N\",\"\"\nEND_FORM SOD_LT 0\nEND_REPORT 0\n";
        }

        // Конвертирует файл через Converter, возвращает путь результата
        private static string Convert(string name, byte[] input, string outExt)
        {
            // All files share one temp folder, and the output path is the input path plus outExt,
            // so input names must differ between tests.
            var dir = Path.Combine(Path.GetTempPath(), "cnv114");
            Directory.CreateDirectory(dir);
            var inPath = Path.Combine(dir, name);
            var outPath = inPath + outExt;
            File.WriteAllBytes(inPath, input);
            new Converter(inPath, outPath).Convert();
            return outPath;
        }

        private static byte[] Solsavan(string text) => Encoding.GetEncoding(866).GetBytes(text.Replace("\n", "\r\n"));

        /// <summary>
        /// Keeps only quoted lines from the F114_R1 form up to F114_FTX4, splitting on CRLF or LF.
        /// The comparison therefore covers the F114 rows alone, whatever line ends the text uses.
        /// </summary>
        private static string F114Rows(string text) => string.Join("\n", text.Split(new[] { "\r\n", "\n" }, StringSplitOptions.None)
            .SkipWhile(l => !l.StartsWith("BEGIN_FORM F114_R1 ")).TakeWhile(l => !l.StartsWith("BEGIN_FORM F114_FTX4"))
            .Where(l => l.StartsWith("\"")));

        [Fact]
        public void Klt_ToXml_PassesSchema_AndBackToSameRows()
        {
            var xmlPath = Convert("klt_rt", Solsavan(Klt(Rows)), ".xml");
            var log = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Logs", "CnvLog_klt_rt.txt"));
            Assert.Contains("ошибок не выявлено", log);
            var root = XDocument.Load(xmlPath).Root;
            Assert.Equal("0409114", (string)root.Attribute("ОКУД"));
            // The second Показатель of ПР3.1 comes from the P row of F114_R31, whose value column
            // holds 20.
            Assert.Equal(new[] { "20" }, root.Descendants(Ns + "ПР3.1").Descendants(Ns + "Показатель").Skip(1).Select(x => (string)x.Attribute("Знач")));

            var back = Convert("klt_rt_back.xml", File.ReadAllBytes(xmlPath), ".txt");
            var text = File.ReadAllText(back, Encoding.GetEncoding(866));
            Assert.DoesNotContain("\n", text.Replace("\r\n", "")); // строки через CRLF, как читает прямой конвертер
            // Rows written back must equal the input rows in both order and content.
            Assert.Equal(F114Rows(Rows), F114Rows(text));
            // Adding an F114_FTX4 row and removing the FTX form must make the F114_FTX4 text the
            // report's Пояснение.
            var noData = Convert("klt_ftx4", Solsavan(Klt(Rows + "BEGIN_FORM F114_FTX4 FULL\n\"2\",\"нет данных\",\"\",\"\",\"\"\nEND_FORM F114_FTX4 0\n")
                .Replace("BEGIN_FORM FTX\nПояснение к отчету\nEND_FORM FTX 0\n", "")), ".xml");
            Assert.Equal("нет данных", (string)XDocument.Load(noData).Root.Element(Ns + "Пояснение"));
        }

        [Fact]
        public void Klt_UnknownForm_IsSkipped()
        {
            // F114_XX is unknown, yet the XML must hold exactly the seven sections of the known
            // forms, in this order.
            var xmlPath = Convert("klt_unknown", Solsavan(Klt("BEGIN_FORM F114_XX FULL\n\"1\",\"2\"\nEND_FORM F114_XX 0\n" + Rows)), ".xml");
            Assert.Equal(new[] { "Р1", "Р2", "Р3", "Р4", "Р5", "Р6", "РСправ" },
                XDocument.Load(xmlPath).Root.Element(Ns + "Данные114").Elements().Select(x => x.Name.LocalName));
        }

        [Fact]
        public void Klt_SchemaNotFound_ThrowsXsdValidationException()
        {
            // The error may arrive wrapped, so GetBaseException unwraps it. If nothing is thrown,
            // e is null and the type check fails.
            var e = Record.Exception(() => Convert("klt_noxsd", Solsavan(Klt(Rows, "urn:cbr-ru:rep0409114:v9.9")), ".xml"));
            Assert.IsType<XsdValidationException>(e?.GetBaseException());
        }

        [Fact]
        public void ReverseConverter_String_ReturnsResultCodes()
        {
            // Данные114 без Р2 и Р3
            var xml = File.ReadAllText(Convert("klt_str", Solsavan(Klt("BEGIN_FORM F114_R1 FULL\n\"1\",\"100\"\nEND_FORM F114_R1 0\n")), ".xml"), Encoding.GetEncoding(1251));
            string retXml;
            // Takes XML text and returns the SOLSAVAN report, putting a result XML with Code and
            // Message into retXml; Code 0 marks success.
            var report = new Converter().ReverseConverter(xml, out retXml);
            Assert.Contains("BEGIN_FORM F114_R1 FULL\r\n\"1\",\"100\"", report);
            Assert.Equal("0", XDocument.Parse(retXml).Root.Element("Code").Value);
            // Сохраненный отчет (строки через CRLF) конвертируется снова
            var again = Convert("klt_str_again", Encoding.GetEncoding(1251).GetBytes(report), ".xml");
            // The report, saved in code page 1251 and converted again, must give one Р1 element
            // with Знач 100.
            Assert.Equal("100", (string)XDocument.Load(again).Root.Descendants(Ns + "Р1").Elements().Single().Attribute("Знач"));
            // Malformed XML yields code -2.
            new Converter().ReverseConverter("<Ф0409114", out retXml);
            Assert.Equal("-2", XDocument.Parse(retXml).Root.Element("Code").Value);
            // Well-formed XML of a form with no converter yields code -1 and a message containing
            // не существует.
            new Converter().ReverseConverter("<Ф0409999 xmlns=\"urn:cbr-ru:rep0409999:v1.0\"/>", out retXml);
            Assert.Equal("-1", XDocument.Parse(retXml).Root.Element("Code").Value);
            Assert.Contains("не существует", XDocument.Parse(retXml).Root.Element("Message").Value);
        }
    }
}
