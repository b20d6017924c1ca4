using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Linq;

namespace CnvSolsavanXmlAdvanced.Services
{
    internal sealed class VocChecker
    {
        /// <summary>
        /// The base folder is the one holding the executing assembly, not the current directory.
        /// Its name must be a yyyyMMdd date.
        /// </summary>
        private readonly string _workingPathDirectory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
        private string _shortDirectoryName;

        //Проверяем на: совпадение формат даты; наличие справочника. Если ок, передаем в vocPathDirectory путь к словарю.
        internal bool CheckDirectory(string vocName, out string vocPathDirectory)
        {
            vocPathDirectory = "";
            // получаем название папки в которой лежит справочник, в том же отчетном периоде, что и реестр
            _shortDirectoryName = Path.GetFileName(_workingPathDirectory);
            // проверяем, соответствует ли название директории формату "ГГГГмммдд", из которого потом получим отчетную дату
            DateTime dt;
            // On failure vocPathDirectory stays "", which callers read as not found.
            if (!DateTime.TryParseExact(_shortDirectoryName, "yyyyMMdd", CultureInfo.CurrentCulture, DateTimeStyles.None, out dt))
                return false;
            //получаем путь к папке с соответсвующих справочником
            //если такой имеется, то записываем его в выходной путь vocPathDirectory
            var vocFolderOrderedByDate = GetVocFolderOrderedByDate(vocName);
            if (!string.IsNullOrEmpty(vocFolderOrderedByDate))
                vocPathDirectory = Path.GetFullPath(Path.Combine(_workingPathDirectory, "..", "SPR", vocFolderOrderedByDate));

            return !string.IsNullOrEmpty(vocPathDirectory);
        }

        //возвращаем: путь к подходящей по даты папке, с соответсвующих справочником; либо пустую строку
        private string GetVocFolderOrderedByDate(string vocName)
        {
            string directoryVoc = Path.GetFullPath(Path.Combine(_workingPathDirectory, "..", "SPR"));   // относительный путь к папке SPR
            //проверяем есть ли папка SPR
            if (Directory.Exists(directoryVoc))
            { // если есть, то начинаем поиск папки нужного справочника
                // выводим список папок в папке SPR, найденных по шаблону "ГГГГмммдд", упорядочивая по дате
                var directoryInDirectoryVoc = Directory.GetDirectories(directoryVoc)
                                                            .Where(y => { DateTime d; return DateTime.TryParseExact(Path.GetFileName(y), "yyyyMMdd", CultureInfo.CurrentCulture, DateTimeStyles.None, out d); })
                                                            .OrderByDescending(y => DateTime.ParseExact(Path.GetFileName(y), "yyyyMMdd", CultureInfo.CurrentCulture))
                                                            .Where(y => DateTime.ParseExact(Path.GetFileName(y), "yyyyMMdd", CultureInfo.CurrentCulture) <= DateTime.ParseExact(_shortDirectoryName, "yyyyMMdd", CultureInfo.CurrentCulture))
                                                            .Where(q => File.Exists(Path.Combine(q, vocName)));
                return directoryInDirectoryVoc.FirstOrDefault();    // возвращем первую в списке папку
            }
            // No match gives null from FirstOrDefault, while a missing SPR gives "".
            // CheckDirectory treats both as not found.
            return "";  // иначе возвращаем пустую строку
        }
    }
}
