using System;

namespace CnvSolsavanXml
{
    /// <summary>
    /// Параметры текущего преобразования
    /// </summary>
    public static class PrgPubl
    {
        /// <summary>
        /// Set by KxConverter.Conv for each input before its converter runs; converters read them
        /// from here.
        /// </summary>
        public static string CurrentSolsavanCode = "";
        public static string CurrentXmlCode = "";
        public static string CurrentRepType = "";
        // имя выходного файла, выбранное преобразователем
        public static string OutFileName;
        /// <summary>
        /// DateTime.MinValue when the header has no date or the date is unparsable.
        /// </summary>
        public static DateTime CurrentRepDate;
    }
}
