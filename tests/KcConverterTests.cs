/*
 * Checks two things in KcConverter on hand-built report text: how getFieldComma unquotes fields,
 * and how the form lookups treat a form that is missing versus one that has no rows. The
 * collection attribute makes xUnit run these tests one at a time alongside the other classes in
 * the same collection.
 */
using System.Text;
using CnvSolsavanXml;
using Xunit;

namespace CnvSolsavan.Tests
{
    // Конвертеры 004 хранят параметры текущего отчета в статическом PrgPubl
    [Collection("CnvSolsavanXml")]
    public class KcConverterTests
    {
        // Текст отчета так, как его читают программы: файл CP866, прочитанный как 1251
        private static KcConverter Read(string report)
        {
            var kc = new KcConverter();
            // Lines are rejoined with CRLF before the 866-to-1251 reinterpretation, so Cyrillic
            // such as "БАНК" reaches the converter altered. getValueRekw must still return it
            // readable.
            kc.GetSolsavanStrings(Encoding.GetEncoding(1251).GetString(Encoding.GetEncoding(866).GetBytes(report.Replace("\n", "\r\n"))));
            return kc;
        }

        [Fact]
        public void GetFieldComma_UnescapesQuotesAndTildes()
        {
            var kc = new KcConverter();
            // Inside quotes, "~^" stands for a double quote and "~~" for a tilde. So "~~~^" reads
            // as "~~" then "~^", which gives a tilde followed by a quote.
            const string row = "\"ООО ~^Ромашка~^\",\"\",\"a~~^b\",\"~~~^\",\"\"";

            Assert.Equal("ООО \"Ромашка\"", kc.getFieldComma(row, 0));
            Assert.Equal("", kc.getFieldComma(row, 1));
            Assert.Equal("a~^b", kc.getFieldComma(row, 2));
            Assert.Equal("~\"", kc.getFieldComma(row, 3));
            Assert.Equal("", kc.getFieldComma(row, 4));
            // Index 5 lies past the five fields, and an unquoted line has no fields at all; both
            // give an empty string rather than null.
            Assert.Equal("", kc.getFieldComma(row, 5));
            Assert.Equal("", kc.getFieldComma("END_FORM F602 0", 0));
        }

        [Fact]
        public void Forms_MissingOrEmpty_AreSeenAsAbsent()
        {
            var kc = Read("BEGIN_REPORT KQX 01.04.2020 02.04.2020 10:00 31.12.2099 1481/0000 БАНК\n" +
                          "BEGIN_FORM REKW FULL\n\"BNK_NAME\",\"БАНК\"\nEND_FORM REKW 0\n" +
                          "BEGIN_FORM F602_FTX4 FULL\nEND_FORM F602_FTX4 0\nEND_REPORT 0\n");

            Assert.Equal("БАНК", kc.getValueRekw("REKW", "BNK_NAME"));
            Assert.Equal(kc.SolsavanStrings.Length, kc.seekFormLine("F602"));
            Assert.Null(kc.getFirstFormLine("F602"));
            Assert.False(kc.containsSolsavanForm("F602"));
            Assert.Null(kc.getFirstFormLine("F602_FTX4"));
            Assert.False(kc.FTX4IsEmpty("F602_FTX4"));
            Assert.Equal("", kc.empty);
        }
    }
}
