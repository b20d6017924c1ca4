/*
 * Dictionary helpers: one adds several keys that all map to the same value, and the other returns
 * the type's default for a null or absent key.
 */
using System.Collections.Generic;

namespace CnvSolsavanXmlAdvanced.Extensions
{
    internal static class DictionaryExtension
    {

        internal static void Add<Tkey, TValue>(this Dictionary<Tkey, TValue> formParsers, Tkey[] keys, TValue value)
        {
            foreach (Tkey key in keys)
            {
                // A repeated key throws from Dictionary.Add, leaving the keys before it already
                // added.
                formParsers.Add(key, value);
            }
        }
        internal static TValue GetValue<TValue, TKey>(this Dictionary<TKey, TValue> dict, TKey key)
        {
            TValue res = default(TValue);
            if (key != null)
            {

                dict.TryGetValue(key, out res);
            }
            return res;
        }
    }
}
