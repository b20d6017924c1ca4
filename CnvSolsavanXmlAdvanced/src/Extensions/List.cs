/*
 * Helpers for building lists of key–value tuples, with one name or several names sharing a value,
 * and for padding a list to a minimum length.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace CnvSolsavanXmlAdvanced.Extensions
{
    internal static class List
    {
        internal static void Add<TKey, TValue>(this List<Tuple<TKey, TValue>> formWriters, TKey[] formNames, TValue formWriter)
        {
            foreach (TKey formName in formNames)
            {
                formWriters.Add(new Tuple<TKey, TValue>(formName, formWriter));
            }
        }

        internal static void Add<TKey, TValue>(this List<Tuple<TKey, TValue>> formWriters, TKey formName, TValue formWriter)
        {
            formWriters.Add(new Tuple<TKey, TValue>(formName, formWriter));
        }

        /// <summary>
        /// Pads in place and returns the same list: for strings, ["a"] padded to 3 becomes ["a",
        /// null, null]. A list already that long is left as it is and never cut.
        /// </summary>
        internal static List<T> Pad<T>(this List<T> solsavanData, int maxCount, T defaultValue = default(T))
        {
            while (solsavanData.Count < maxCount)
            {
                solsavanData.Add(defaultValue);
            }
            return solsavanData;
        }
        /// <summary>
        /// The array overload pads a new list copied from the array, leaving the array unchanged.
        /// </summary>
        internal static List<T> Pad<T>(this T[] solsavanData, int maxCount, T defaultValue = default(T))
        {
            return solsavanData.ToList().Pad(maxCount, defaultValue);
        }
    }
}
