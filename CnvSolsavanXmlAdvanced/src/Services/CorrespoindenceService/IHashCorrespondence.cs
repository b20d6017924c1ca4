using System.Collections;

namespace CnvSolsavanXmlAdvanced.Services.CorrespoindenceService
{
    /// <summary>
    /// Hashtable is non-generic, so keys and values come back as object and need casting.
    /// </summary>
    public interface IHashCorrespondence
    {
        /// <summary>
        /// Возвращаем хэш таблицу
        /// </summary>
        /// <returns>Хэш таблица</returns>
        Hashtable GetHashTable();
    }
}
