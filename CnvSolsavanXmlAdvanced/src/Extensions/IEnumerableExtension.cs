/*
 * Splits a sequence into its first element, passed to head, and every later element, passed to
 * tail in order.
 */
using System;
using System.Collections.Generic;

namespace CnvSolsavanXmlAdvanced.Extensions
{
    internal static class IEnumerableExtension
    {
        internal static void HeadAndTail<T>(this IEnumerable<T> colletion, Action<T> head, Action<T> tail) where T : class
        {
            IEnumerator<T> enumerator = colletion.GetEnumerator();
            bool next = enumerator.MoveNext();
            if (next)
            {
                head(enumerator.Current);
                while (enumerator.MoveNext())
                {
                    tail(enumerator.Current);
                }
                return;
            }
            // An empty sequence still calls head once, with null, which is why T must be a
            // reference type.
            head(null);
        }
    }
}
