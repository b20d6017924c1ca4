/*
 * Writes form-structured text. WriteForm brackets a caller-supplied body between BEGIN_FORM and
 * END_FORM lines, and WriteLineData turns values into one line of quoted, comma-separated fields.
 * Subclasses decide where lines go; StringWriter collects them in memory, recoding each line for
 * code page 866.
 */
using System.Collections.Generic;
using System.Text;
using System.Xml.Linq;

namespace CnvSolsavanXmlAdvanced.Services
{
    namespace IOService
    {
        internal abstract class Writer
        {
            internal abstract void WriteLine(string line);

            internal void WriteForm(XElement data, string formName, System.Action writeFormBody)
            {
                // FTX forms get a header without the FULL suffix. The body callback runs only when
                // data is not null, so an empty form is still opened and closed.
                string formHeader = (formName == "FTX" ? "BEGIN_FORM FTX" : $"BEGIN_FORM {formName} FULL");

                this.WriteLine(formHeader);
                if (data != null)
                {
                    writeFormBody();
                }
                this.WriteLine($"END_FORM {formName} 0");
            }

            internal void WriteLineData(IEnumerable<string> solsavanData)
            {
                var es = new StringBuilder();
                foreach (var s in solsavanData)
                {
                    es.Append("\"" + ChangeSpecialSymbols(s) + "\",");
                }

                // Cuts the trailing comma, so ["a", "b"] becomes "a","b". An empty input leaves
                // the builder empty, and Substring(0, -1) throws.
                WriteLine(es.ToString().Substring(0, es.Length - 1));
            }

            internal void WriteLineData(params IEnumerable<string>[] solsavanDataArrays)
            {
                var es = new StringBuilder();

                foreach (var solsavanData in solsavanDataArrays)
                {
                    foreach (var s in solsavanData)
                    {
                        es.Append("\"" + ChangeSpecialSymbols(s) + "\",");
                    }
                }
                WriteLine(es.ToString().Substring(0, es.Length - 1));
            }

            private string ChangeSpecialSymbols(string line)
            {
                // Quotes inside a value become ~^ so they cannot end the field early, and line
                // breaks become spaces to keep a record on one line. "\r\n" is replaced first so
                // that it yields one space, not two.
                line = line?.Replace("&quot;", "~^").Replace("\"", "~^").Replace("\r\n", " ").Replace("\n", " ").Replace("\r", " ");
                return line ?? "";
            }
            
            protected string EncodingWin2Dos(string str)
            {
                // Converts the 1251 bytes to 866 bytes and reads those back as 1251, so the
                // characters turn into the 866 bytes when the string is later encoded as 1251.
                return Encoding.GetEncoding(1251).GetString(Encoding.Convert(Encoding.GetEncoding(1251),
                                                                             Encoding.GetEncoding(866),
                                                                             Encoding.GetEncoding(1251).GetBytes(str)));
            }
        }

        sealed class StringWriter : Writer
        {
            internal StringWriter(int solsavanSize)
            {
                this.SolsavanReport = new StringBuilder(solsavanSize);
            }

            internal StringBuilder SolsavanReport { get; private set; }

            internal override void WriteLine(string line)
            {
                this.SolsavanReport.Append(base.EncodingWin2Dos(line)).Append("\r\n");
            }
        }
    }
}
