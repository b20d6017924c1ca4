/*
 * Builds one SOLSAVAN row: a list of string fields rendered as quoted values joined by commas.
 */
using System.Collections.Generic;

namespace CnvSolsavanXml
{
    /// <summary>
    /// Строка формы SOLSAVAN: "f0","f1",...
    /// </summary>
    public class SolsavanLine
    {
        internal List<string> Fields = new List<string>();

        public SolsavanLine(params string[] fields)
        {
            // A null params array leaves the row empty instead of throwing.
            if (fields != null) Fields.AddRange(fields);
        }

        public void Add(string s)
        {
            Fields.Add(s);
        }

        // добавить значение n раз
        public void AddN(string s, int n)
        {
            // If n is zero or negative, nothing is added.
            for (int i = 0; i < n; i++) Fields.Add(s);
        }

        public void Clear()
        {
            Fields.Clear();
        }

        // спецсимволы: " -> ~^, ~ -> ~~, перевод строки -> пробел
        public override string ToString()
        {
            List<string> r = new List<string>();
            foreach (string s in Fields)
            {
                // "~" is doubled first, so the "~^" produced afterwards for quotes is not doubled
                // again. For example, a"b~ becomes "a~^b~~". A null field becomes "".
                r.Add("\"" + (s ?? "").Replace("~", "~~").Replace("&quot;", "~^").Replace("\"", "~^")
                    .Replace("\r\n", " ").Replace("\n", " ").Replace("\r", " ") + "\"");
            }
            // Fields are joined with commas and no spaces.
            return string.Join(",", r);
        }
    }
}
