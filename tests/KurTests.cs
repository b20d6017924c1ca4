/*
 * Builds a KUR report in SOLSAVAN text from small helpers, converts it with KxConverter.Conv and
 * reads back the 0409111 XML. Row quotes fields and ends the line; E pads with empty fields; Form
 * wraps rows in BEGIN_FORM and END_FORM. The assertions follow the data into the question of
 * subsection 1.12, the other-risk question of subsection 13, subdivisions, risk limits, document
 * descriptions and file entries.
 */
using System;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using CnvSolsavanXml;
using Xunit;

namespace CnvSolsavan.Tests
{
    // Конвертеры 004 хранят параметры текущего отчета в статическом PrgPubl
    [Collection("CnvSolsavanXml")]
    public class KurTests
    {
        private static string Row(params string[] f)
        {
            // Row("a", "b") gives "a","b" (each field quoted), followed by a newline, so rows can
            // be concatenated straight into a form.
            return "\"" + string.Join("\",\"", f) + "\"\n";
        }

        private static string[] E(int n)
        {
            // E(3) gives three empty strings; E(0) gives an empty array.
            return new string[n].Select(x => "").ToArray();
        }

        private static string Form(string name, params string[] rows)
        {
            return "BEGIN_FORM " + name + " FULL\n" + string.Concat(rows) + "END_FORM " + name + " 0\n";
        }

        [Fact]
        public void Kur_ToF0409111_CarriesRowValues()
        {
            // Раскладка строк - как у обратного конвертера 003 (Cnv111): признаки строки в 4 последних графах,
            // перед ними 6 граф документа (в R1_13 еще 2 графы риска) и комментарий
            string report = "BEGIN_REPORT KUR 31.12.2019 15.01.2020 10:00 31.12.2099 1481/0000 БАНК\n" +
                Form("REKW", Row("BNK_REGN", "1481"), Row("BNK_NAME", "БАНК"), Row("BNK_RUKDLG", "Председатель"), Row("BNK_RUK_FIO", "Иванов И.И."),
                    Row("BNK_BUHDLG", "Главный бухгалтер"), Row("BNK_BUH_FIO", "Петров П.П.")) +
                Form("R1_13_2", Row("8", "иной риск А")) +
                Form("R1_1",
                    Row(new[] { "1", "1", "да", "другое", "20.12.2019", "СД", "совет директоров (наблюдательный совет)" }.Concat(E(4)).Concat(new[] { "Поясн", "", "Комм", "101", "2", "3", "4", "5", "", "О", "1", "1", "" }).ToArray()),
                    Row(new[] { "1", "", "", "", "21.12.2019", "ДР", "иной орган", "правление" }.Concat(E(3)).Concat(new[] { "ение", "", "ентарий", "102" }).Concat(E(5)).Concat(new[] { "Д", "1", "0", "1" }).ToArray())) +
                Form("R1_13",
                    Row(E(26).Concat(new[] { "1", "иной риск А", "О", "1", "1", "" }).ToArray()),
                    Row(new[] { "632", "2", "нет", "" }.Concat(E(12)).Concat(new[] { "П632", "", "", "К632", "201" }).Concat(E(7)).Concat(new[] { "О", "1", "2", "" }).ToArray())) +
                Form("R2_1", Row("1", "1", "", "Служба рисков", "Иванов", "Иван", "", "начальник", "Петров", "Петр", "", "1", "", "", "", "", "", "", "99", "иная функция", "", "О1", "1", "1", "")) +
                Form("R2_10",
                    Row(new[] { "иной значимый риск", "8", "иной риск А" }.Concat(E(35)).Concat(new[] { "О", "2", "1", "" }).ToArray()),
                    Row(new[] { "", "8.1", "", "1" }.Concat(E(21)).Concat(new[] { "31.12.2019", "100", "", "200" }).Concat(E(7)).Concat(new[] { "Ком", "", "Д", "2", "0", "1" }).ToArray())) +
                Form("GLOSS", Row("1", "10.01.2019", "15", "Положение", "о рисках", "1", "", "", "pol.pdf", "1-pol.pdf", "")) +
                Form("GLOSS_COD_DOC", Row("1", "5", "", "", "", "")) +
                Form("KUR_OP", Row("1", "1-kurfile.xml", "xml", "100", ""), Row("2", "plain.xml", "xml", "5", "")) +
                "END_REPORT 0\n";
            string[] outputs;
            int n;
            string ret;

            // Arguments are an empty directory, one input text and the count 1. outputs receives
            // the converted texts, and ret receives the XML status checked below.
            KxConverter.Conv("", new[] { Encoding.GetEncoding(1251).GetString(Encoding.GetEncoding(866).GetBytes(report.Replace("\n", "\r\n"))) },
                1, out outputs, out n, out ret, "");

            Assert.Contains("<Code>0</Code>", ret);
            XNamespace ns = "urn:cbr-ru:rep0409111:v1.0.4.5";
            XElement d = XDocument.Parse(outputs[0]).Root.Element(ns + "Данные111");
            // The cast to string gives null for a missing attribute rather than throwing, so
            // absent values compare as null.
            Func<XElement, string, string> a = (x, name) => (string)x.Attribute(name);

            XElement q1 = d.Element(ns + "Раздел1").Element(ns + "Подраздел_1_12").Element(ns + "Вопрос");
            Assert.Equal(new[] { "1", "1", "другое" }, new[] { "NВопроса", "Ответ", "КомментДругое" }.Select(x => a(q1, x)));
            Assert.Equal("Пояснение", a(q1.Element(ns + "Пояснение"), "Пояснение"));
            Assert.Equal("Комментарий", a(q1.Element(ns + "ДопКоммент"), "ПояснКОтвету"));
            // Dates go from dd.MM.yyyy to yyyy-MM-dd, and ПорНом numbers the dates from 1. The
            // first date has no other-organ name, so it ends with an empty part.
            Assert.Equal(new[] { "1:2019-12-20:СД:", "2:2019-12-21:ДР:правление" }, q1.Element(ns + "во1_ДатаУтв").Elements(ns + "Дата")
                .Select(x => a(x, "ПорНом") + ":" + a(x, "ДатаУтв") + ":" + a(x, "КодОргана") + ":" + a(x, "НаимИнОргана")));
            // Document 101 carries point 5 from the first row; document 102 from the continuation
            // row has no point.
            Assert.Equal(new[] { "1:101:5", "2:102:" }, q1.Elements(ns + "Документ").Select(x => a(x, "ПорНом") + ":" + a(x, "ТехНомер") + ":" + a(x, "NПункта")));

            XElement r13 = d.Element(ns + "Раздел1").Element(ns + "Подраздел_13").Element(ns + "ИнРиск");
            Assert.Equal("8", a(r13, "КодИнРиска"));
            XElement q632 = r13.Element(ns + "Вопрос");
            Assert.Equal(new[] { "632", "2", "П632", "К632", "201" }, new[] { a(q632, "NВопроса"), a(q632, "Ответ"),
                a(q632.Element(ns + "Пояснение"), "Пояснение"), a(q632.Element(ns + "ДопКоммент"), "ПояснКОтвету"), a(q632.Element(ns + "Документ"), "ТехНомер") });

            XElement dep = d.Element(ns + "Раздел2").Element(ns + "Подраздел2_1").Element(ns + "Подразделение");
            // НомерПодр "1.1" is built from the first two fields "1" and "1" of the R2_1 row.
            Assert.Equal(new[] { "1.1", "Служба рисков", "Петров", "99" }, new[] { a(dep, "НомерПодр"), a(dep, "НаимПодр"),
                a(dep.Element(ns + "Куратор"), "Фамилия"), a(dep.Element(ns + "Функция"), "Код") });
            XElement risk = d.Element(ns + "Раздел2").Element(ns + "Подраздел2_10").Element(ns + "Риск");
            XElement lim = risk.Element(ns + "ИнфОЛимитах");
            // The second R2_10 row (number "8.1", limit type "1") does not become a separate risk;
            // it becomes the ИнфОЛимитах of risk 8.
            Assert.Equal(new[] { "8", "8", "1", "100", "200", "Ком" }, new[] { a(risk, "НомСтроки"), a(risk, "КодИнРиска"),
                a(lim, "ТипЛимA"), a(lim, "ЗнЛимПрДатаЧисл"), a(lim, "ЗнЛимОтчДатаЧисл"), a(lim, "Комментарий") });

            XElement doc = d.Element(ns + "ИдентДок").Element(ns + "ОписаниеДок");
            // НаимДок joins the two name fields "Положение" and "о рисках" with a space, and the
            // date 10.01.2019 becomes 2019-01-10.
            Assert.Equal(new[] { "1", "2019-01-10", "15", "Положение о рисках", "pol.pdf", "5" }, new[] { a(doc, "NТехнДок"), a(doc, "ДатаДок"),
                a(doc, "NДок"), a(doc, "НаимДок"), a(doc, "ИмяФайлаДок"), a(doc.Element(ns + "КодДок"), "КодДок") });
            XElement file = d.Element(ns + "Файлы").Element(ns + "ИнфФайл");
            // The numeric prefix "1-" is stripped from "1-kurfile.xml", while "plain.xml", which
            // has no such prefix, is kept unchanged.
            Assert.Equal(new[] { "1", "kurfile.xml" }, new[] { a(file, "НомерФайла"), a(file, "ИмяФайла") });
            Assert.Equal("plain.xml", a(d.Element(ns + "Файлы").Elements(ns + "ИнфФайл").Last(), "ИмяФайла"));
        }
    }
}
