/*
 * Lists the XSD attribute names in SOLSAVAN column order, keyed by form name or element name.
 * Forms that share a layout point at the same array, so editing one array changes every form
 * mapped to it.
 */
using System.Collections.Generic;

namespace CnvSolsavanXmlAdvanced.Converters.Cnv114.FormWriter.Part
{
    // Атрибуты элементов формы 0409114 в порядке граф SOLSAVAN (имена по XSD-схеме)
    internal static class Attributes
    {
        private static readonly string[] row = { "НомСтроки", "Знач" };
        private static readonly string[] rowNumber = { "НомСтроки" };
        private static readonly string[] amount = { "Кол", "Сумма" };

        /// <summary>
        /// Keys mix form names with the child element names НаНачало and НаКонец, so a lookup may
        /// use either kind.
        /// </summary>
        internal static readonly Dictionary<string, string[]> attrsByFormOrElement = new Dictionary<string, string[]>
        {
            { "F114_R1", row }, { "F114_R21", row }, { "F114_R22", row }, { "F114_SPR", row },
            { "F114_R31", rowNumber }, { "F114_R32", rowNumber }, { "F114_R33", rowNumber }, { "F114_R4", rowNumber },
            { "F114_R51", rowNumber }, { "F114_R52", rowNumber }, { "F114_R6", rowNumber },
            { "НаНачало", amount }, { "НаКонец", amount }
        };
    }
}
