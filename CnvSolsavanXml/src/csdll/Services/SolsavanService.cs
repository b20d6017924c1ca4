/*
 * Splits a line whose fields are quoted and comma-separated, e.g. "\"a\",\"b\"" gives "a" and "b".
 */
using System;

namespace csdll.Services
{
    internal static class SolsavanService
    {
        internal static string[] SplitSolsavan(string s)
        {
            string[] fields = s.Split(new string[] { "\",\"" }, StringSplitOptions.None);
            for (int i = 0; i < fields.Length; i++)
            {
                // Only the outer fields keep quotes after splitting; Trim removes every leading
                // and trailing quote, so a value that ends in a quote loses it too.
                fields[i] = fields[i].Trim('"');
            }
            return fields;
        }

    }
}
