/*
 * Holds one SOLSAVAN report form in memory: it collects rows as SolsavanLine copies and writes
 * them out between a BEGIN_FORM header and an END_FORM trailer. replaceParamValueByAttr treats the
 * form as key/value pairs in the first two columns. ToString builds the whole text, and outForm
 * writes that same text to an open stream.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace CnvSolsavanXml
{
    /// <summary>
    /// Форма отчета SOLSAVAN
    /// </summary>
    public class SolsavanForm
    {
        string name;
        /// <summary>
        /// Rows keep the order they were added in, and ToString writes them in that order.
        /// </summary>
        List<SolsavanLine> lines = new List<SolsavanLine>();

        public SolsavanForm(string name)
        {
            this.name = name;
        }

        // строка копируется: объект строки можно очистить и заполнить заново
        public void addLine(SolsavanLine line)
        {
            lines.Add(new SolsavanLine(line.Fields.ToArray()));
        }

        public string getFormName()
        {
            return name;
        }

        // форма вида "ПАРАМЕТР","ЗНАЧЕНИЕ" (REKW): заменить значение, при отсутствии - добавить строку
        public void replaceParamValueByAttr(string key, string value)
        {
            // The search is linear, and only the first row whose column 0 equals key is changed.
            foreach (SolsavanLine l in lines)
            {
                if (l.Fields.Count > 0 && l.Fields[0] == key)
                {
                    // A row that holds only the key gets the value appended, so it becomes a
                    // two-column row.
                    if (l.Fields.Count > 1) l.Fields[1] = value; else l.Fields.Add(value);
                    return;
                }
            }
            // If no row has the key, a new row is appended after all existing rows.
            lines.Add(new SolsavanLine(key, value));
        }

        public void outForm(StreamWriter sw)
        {
            sw.Write(ToString());
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            // FTX gets a bare header, and every other name gets " FULL". For example, "R1" gives
            // "BEGIN_FORM R1 FULL" and, at the end, "END_FORM R1 0". All lines end with CRLF.
            sb.Append(name == "FTX" ? "BEGIN_FORM FTX" : "BEGIN_FORM " + name + " FULL").Append("\r\n");
            foreach (SolsavanLine l in lines) sb.Append(l.ToString()).Append("\r\n");
            sb.Append("END_FORM " + name + " 0\r\n");
            return sb.ToString();
        }
    }
}
