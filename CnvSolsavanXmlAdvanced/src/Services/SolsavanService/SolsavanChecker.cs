/*
 * Reads the first line of the file once in code page 866, checks it for a SOLSAVAN report header,
 * and extracts the form code from it.
 */
using System.IO;
using System.Text;

namespace CnvSolsavanXmlAdvanced.Services.SolsavanService
{
    internal sealed class SolsavanChecker : ISolsavanChecker
    {
        private readonly string firstFileRow;

        internal SolsavanChecker(string inputFileName)
        {
            using (var reader = new StreamReader(inputFileName, Encoding.GetEncoding(866)))
            {
                firstFileRow = reader.ReadLine();
            }
        }

        public bool IsSolsavanLine()
        {
            return !string.IsNullOrEmpty(firstFileRow) &&
                   firstFileRow.Length > 13 &&
                   firstFileRow.Substring(0, 12).ToUpper() == "BEGIN_REPORT" &&
                   firstFileRow.IndexOf(" ", 14) >= 0;
        }

        public string GetFormCodeFromLine()
        {
            // The code runs from column 13 up to the next space and is padded to three characters,
            // so "BEGIN_REPORT KN ..." gives "KN ". IsSolsavanLine must hold first, since it
            // guarantees that space exists.
            return firstFileRow.Substring(13, firstFileRow.IndexOf(" ", 14) - 13).PadRight(3, ' ');
        }
    }
}
