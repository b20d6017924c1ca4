/*
 * Checks that XML reports for four forms go through that form's stylesheet into the text report
 * format. Each case builds the same small document under the given root and namespace, converts
 * it, decodes the CP1251 output as CP866, and checks the header, a requisites line, the form rows
 * and the closing line.
 */
using System;
using System.Text;
using CnvSolsavanXml;
using Xunit;

namespace CnvSolsavan.Tests
{
    [Collection("CnvSolsavanXml")]
    public class OldConverterXsltTests
    {
        [Theory]
        [InlineData("Ф0409401", "urn:cbr-ru:rep0409401:v1.0.4.5", "KDD", "F401")]
        [InlineData("ФBICSW", "urn:cbr-ru:repBICSW:v1.0.4.5", "KGL", "FBICSW")]
        [InlineData("Ф0409257", "urn:cbr-ru:rep0409257:v1.0.4.5", "KHM", "F257")]
        [InlineData("Ф0409258", "urn:cbr-ru:rep0409258:v1.0.4.5", "KXM", "F258")]
        public void Conv_Xml_GoesThroughTheFormStylesheetIntoReport(string root, string ns, string code, string form)
        {
            // The form code attribute is the root name without its first character.
            string xml = "<?xml version=\"1.0\" encoding=\"windows-1251\"?><" + root + " xmlns=\"" + ns + "\" КодФормы=\"" + root.Substring(1) +
                "\" ОтчДата=\"2020-04-01\" ДатаВремяФормирования=\"2020-04-02T10:15:00\"><Составитель КодОрг=\"1481\" СокрНаимен=\"ПАО &quot;БАНК&quot;\">" +
                "<Руководитель Должность=\"Председатель\" ФИО=\"Иванов И.И.\"/></Составитель><Данные><Строка Ном=\"1\" Наим=\"Счет ~ один\" Дата=\"2020-03-31\"/>" +
                "<Строка Ном=\"2\" Наим=\"\" Дата=\"\"/></Данные><ИнфПК ИмяПК=\"SOLSAVAN\" ДатаВерсииМета=\"2020-01-01\"/></" + root + ">";

            KxConverter.Conv(AppDomain.CurrentDomain.BaseDirectory, new[] { xml }, 1, out string[] outputs, out int nOut, out string retXml, "");

            Assert.Contains("<Code>0</Code>", retXml);
            // строки отчета разделяет Environment.NewLine (вывод XSLT в текст)
            string report = Encoding.GetEncoding(866).GetString(Encoding.GetEncoding(1251).GetBytes(outputs[0])).Replace("\r\n", "\n");
            // The header carries the report date, the creation date and time down to minutes, the
            // meta version date, the organization code with "/0000", and the unescaped short name.
            Assert.StartsWith("BEGIN_REPORT " + code + " 01.04.2020 02.04.2020 10:15 01.01.2020 1481/0000 ПАО \"БАНК\"\n", report);
            Assert.Contains("\"BNK_RUK_FIO\",\"Иванов И.И.\"\n", report);
            // ISO dates become dd.MM.yyyy, a single "~" is doubled, and empty attributes become
            // empty quoted fields.
            Assert.Contains("BEGIN_FORM " + form + " FULL\n\"1\",\"Счет ~~ один\",\"31.03.2020\"\n\"2\",\"\",\"\"\nEND_FORM " + form + " 0\n", report);
            Assert.EndsWith("END_REPORT 0\n", report);
        }
    }
}
