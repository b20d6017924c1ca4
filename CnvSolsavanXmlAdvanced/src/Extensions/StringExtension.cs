/*
 * String helpers for exact matching against several values and for cutting a string at a given
 * length.
 */
using System;

namespace CnvSolsavanXmlAdvanced.Extensions
{
    internal static class StringExtension
    {

        /// <summary>
        /// The comparison is ordinal and case-sensitive; with no values it returns false.
        /// </summary>
        internal static bool In(this string s, params string[] values)
        {
            foreach (string value in values)
            {
                if (s.Equals(value, StringComparison.Ordinal))
                {
                    return true;
                }
            }
            return false;
        }
        internal static string Left(this string input, int length = 254)
        {
            if (input != null && input.Length > length)
            {
                return input.Substring(0, length);
            }
            return input;
        }
        /// <summary>
        /// Returns the part after the first length characters: "abcdef".RightStr(2) is "cdef".
        /// Null, or a string no longer than length, gives "".
        /// </summary>
        internal static string RightStr(this string input, int length)
        {
            if (input != null && input.Length > length)
            {
                return input.Substring(length, input.Length - length);
            }
            return "";
        }
    }
}
