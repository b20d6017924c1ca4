using System.Globalization;

namespace CnvSolsavanXml
{
    /// <summary>
    /// Строка формы SOLSAVAN с полями по номерам (разбор больших XML через XmlReader)
    /// </summary>
    public class SolsavanStr
    {
        public string[] Fields;

        public SolsavanStr(int count)
        {
            Fields = new string[count];
        }

        public override string ToString()
        {
            return new SolsavanLine(Fields).ToString();
        }

        public static string CnvDisDateToStrDate(string s)
        {
            return KcConverter.CnvDisDateToStrDate(s);
        }

        // тысячи рублей (XML) -> рубли (отчет)
        public static string Div1000(string s)
        {
            decimal d;
            // Text that is not a number comes back unchanged, and null comes back as "". "1.5"
            // becomes "1500", with trailing zeros dropped.
            if (!decimal.TryParse(s, NumberStyles.Number, CultureInfo.InvariantCulture, out d)) return s ?? "";
            return (d * 1000).ToString("0.############", CultureInfo.InvariantCulture);
        }

        // почтовый индекс - первые 6 цифр адреса до запятой
        public static string GetAdrIndex(string adr)
        {
            // Only a 6-digit first comma part counts: "123456, street" gives "123456".
            string s = (adr ?? "").Split(',')[0].Trim();
            int i;
            return s.Length == 6 && int.TryParse(s, out i) ? s : "";
        }

        // адрес без индекса
        public static string GetAdr(string adr)
        {
            adr = adr ?? "";
            if (GetAdrIndex(adr) == "") return adr;
            // With an index, the text after the first comma is returned trimmed. Without one, the
            // whole address is kept.
            return adr.IndexOf(',') < 0 ? "" : adr.Substring(adr.IndexOf(',') + 1).Trim();
        }
    }
}
