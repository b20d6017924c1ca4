/*
 * Lists the row codes used by the square-table forms of subsections 6–9.
 */
using System.Collections.Generic;
using CnvSolsavanXmlAdvanced.Extensions;

namespace CnvSolsavanXmlAdvanced.Converters.Cnv111BG.Data.Reverse.Part2
{
    internal static class CodesForSquareFormList
    {
        /// <summary>
        /// All eight listed forms share the single array of row codes 1–5.
        /// </summary>
        private static readonly string[] rowCodes = { "1", "2", "3", "4", "5" };

        // номера строк подразделов ПР2.x.1, ПР2.x.2
        internal static readonly Dictionary<string, IEnumerable<string>> codesByForms = new Dictionary<string, IEnumerable<string>>
        {
            { new[] { "R2_BG_61", "R2_BG_62", "R2_BG_71", "R2_BG_72", "R2_BG_81", "R2_BG_82", "R2_BG_91", "R2_BG_92" }, rowCodes }
        };
    }
}
