/*
 * Parses protocol lines and data lines. A protocol line is split into space-separated words, and
 * the status letter and code are read from the second word. A data line is split into its quoted,
 * comma-separated values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using CnvSolsavanXmlAdvanced.CommonData;

namespace CnvSolsavanXmlAdvanced.Services.SolsavanService
{
    internal sealed class SolsavanDirect : ISolsavanDirect
    {
        public int GetProtocolCode(string currentSolsavanString)
        {
            string[] words = GetSolsavanWord(currentSolsavanString);
            if (words.Length < 2)
            {
                return 0;
            }
            // For a second word "W123" the status is 1, for "E5" it is 2, and any other first
            // letter gives 0.
            string code = words[1].Substring(0, 1);
            if (code == "E")
            {
                return 2;
            }
            if (code == "W")
            {
                return 1;
            }
            return 0;
        }
        public string GetProtocolCodeFromSolsavanString(string currentSolsavanString)
        {
            string[] words = GetSolsavanWord(currentSolsavanString);
            if (words.Length < 2)
            {
                return "";
            }
            string code = words[1].Substring(1);
            return code;
        }
        private string[] GetSolsavanWord(string currentSolsavanString)
        {
            return currentSolsavanString.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        }
        public List<string> GetSolsavanDataFromString(string currentSolsavanString)
        {
            // Double backslashes become spaces and "~~" becomes "~" before control characters in
            // the listed ranges are removed; tab, line feed and carriage return are kept.
            string input = currentSolsavanString.Replace(@"\\", " ").Replace("~~", "~");
            string cleanInput = Regex.Replace(input, @"[\u0000-\u0008\u0011-\u0012\u0014-\u0019]", "", RegexOptions.Compiled);
            // Values are split on ",", their outer quotes are trimmed and "~^" is turned into a
            // quote mark, so "a","b~^c" gives a and b"c.
            List<string> solsavanData = cleanInput.Split(new string[] { "\",\"" }, StringSplitOptions.None).Select(x => x.Trim('"').Replace("~^", "\"")).ToList();
            return solsavanData;
        }
    }
}
