using CnvSolsavanXmlAdvanced.Extensions;

namespace CnvSolsavanXmlAdvanced.Services.SolsavanService
{
    // Разбивка длинного текста на ячейки SOLSAVAN не длиннее 254 символов
    internal static class StringCutter
    {
        // Возвращает очередные 254 символа, остаток оставляет в s (пустая строка, когда текст кончился)
        internal static string Cut(ref string s)
        {
            // s is replaced, so the caller's variable shrinks on each call. Callers loop until it
            // is empty.
            var part = s.Left(254);
            s = s.RightStr(254);
            return part;
        }
    }
}
