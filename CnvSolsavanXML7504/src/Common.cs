/*
 * Static helpers: one reorders a dd.mm.yyyy date string into yyyy-mm-dd for XML attributes, and
 * the other two read the executing assembly's version and name through reflection.
 */
using System.Reflection;

namespace CnvSolsavanXML7504
{
    public class Common
    {
        /// <summary>Формирование разделенной даты</summary>
        /// <param name="strDate">строка даты 01.01.1900</param>
        /// <returns>строка даты 1900-01-01</returns>
        public static string CnvStrDateToDisDate(string strDate)
        {
            // Any input that is not exactly 10 characters long, including null and empty, gives an
            // empty string rather than a partial date.
            if (string.IsNullOrEmpty(strDate) || strDate.Length != 10)
            {
                return string.Empty;
            }
            // Characters 6–9 become the year, 3–4 the month and 0–1 the day, so dd.mm.yyyy turns
            // into yyyy-mm-dd; the separators themselves are not checked.
            return string.Join("-", strDate.Substring(6, 4),
                strDate.Substring(3, 2), strDate.Substring(0, 2));
        }

        /// <summary>Получение версии программы</summary>
        /// <returns>Номер версии программы</returns>
        public static string GetAssemblyVersion()
        {
            return Assembly.GetExecutingAssembly().GetName().Version.ToString();
        }

        public static string GetAssemblyName()
        {
            return Assembly.GetExecutingAssembly().GetName().Name;
        }
    }
}
