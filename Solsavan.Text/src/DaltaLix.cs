using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Solsavan.Text
{
    /// <summary>
    /// Тип RepBlock
    /// </summary>
    public enum RepBlockType
    {
        None,            // Нет
        RepStart,        // Начало отчета
        RepEnd,            // Конец отчета
        FormStart,        // Начало формы
        FormEnd,        // Конец формы
        FormRow            // Строка формы
    }

    /// <summary>
    /// Ридер, позволяющий работать с большими текстовыми файлами как с массивом строк
    /// </summary>
    public class DaltaLix : StringTextReader
    {
        /// <summary>
        /// Массив управляющих символов
        /// </summary>
        private static readonly char[] ControlChars = GetControlChars();
        /// <summary>
        /// Массив сепараторов для разбора строки на поля
        /// </summary>
        private static readonly string[] SplitSeparator = new string[] { "\",\"" };
        /// <summary>
        /// Количество строк в файле
        /// </summary>
        private int StringCount { get; set; }
        /// <summary>
        /// Получить массив управляющих символов
        /// </summary>
        private static char[] GetControlChars()
        {
            // Backslash and tilde are included because ReplaceControlChars treats them as escape
            // prefixes. The bound must stay strict: a char cannot exceed 0xFFFF, so "<=" would
            // wrap to 0 and never end.
            var list = new List<char> { '\\', '~' };
            for (char c = (char)0; c < 0xFFFF; c++)
            {
                if (Char.IsControl(c))
                {
                    list.Add(c);
                }
            }
            return list.ToArray();
        }
        /// <summary>
        /// Текущая строка
        /// </summary>
        private int CurrentStringNum { get; set; }
        /// <summary>
        /// Индекс строк
        /// </summary>
        private Dictionary<int, long> indexFile = new Dictionary<int, long>();
        /// <summary>
        /// Индекс блоков отчета
        /// </summary>
        private Dictionary<int, RepBlockInfo> repBlocks = new Dictionary<int, RepBlockInfo>();
        /// <summary>
        /// Индекс блоков отчета
        /// </summary>
        private Index<int, int> indexRepBlock = new Index<int, int>();
        /// <summary>
        /// Индексы
        /// </summary>
        private readonly Dictionary<string, Index<int, int>> indexes = new Dictionary<string, Index<int, int>>();
        /// <summary>
        /// Конструктор
        /// </summary>
        public DaltaLix() : base() { }
        /// <summary>
        /// Открыть файл для чтения
        /// </summary>
        /// <param name="path">Путь к файлу</param>
        public void Open(string path)
        {
            Open(path, Encoding.GetEncoding(866));
        }
        /// <summary>
        /// Построить индекс строк
        /// </summary>
        public void BuidIndex()
        {
            // Everything is rebuilt from scratch, so a repeat call leaves no stale entries.
            indexFile = new Dictionary<int, long>();
            repBlocks = new Dictionary<int, RepBlockInfo>();
            indexRepBlock = new Index<int, int>();

            Seek(0);
            int lineNum = 0;    // Счетчик строк
            int repBlockNum = 0;    // Счетчик блоков
            bool canCreateNewRepBlock = false;
            string reportName = string.Empty;
            while (!EndOfFile)
            {
                // This is a byte offset, so Seek can later return exactly to the start of the
                // line.
                var iniPos = this.Position;    // Позиция начала текущей строки в файле
                var str = this.ReadLine();

                // The prefix test is case-insensitive. Any other line, including an empty one, is
                // a form row.
                var repType = str.StartsWith("BEGIN_REPORT", StringComparison.OrdinalIgnoreCase) ? RepBlockType.RepStart
                    :str.StartsWith("END_REPORT", StringComparison.OrdinalIgnoreCase) ? RepBlockType.RepEnd
                    : str.StartsWith("BEGIN_FORM", StringComparison.OrdinalIgnoreCase) ? RepBlockType.FormStart
                    : str.StartsWith("END_FORM", StringComparison.OrdinalIgnoreCase) ? RepBlockType.FormEnd
                    :RepBlockType.FormRow;

                //Если это строка формы, то не включаем ее в репорт
                if (repType != RepBlockType.FormRow)
                {
                    // Rows inherit the upper-cased text of the last marker line, such as
                    // "BEGIN_FORM F1 FULL". Rows before any marker get an empty name.
                    reportName = str.ToUpper();
                }
                if (repType != RepBlockType.FormRow || (repType == RepBlockType.FormRow && !canCreateNewRepBlock))
                {
                    repBlocks.Add(repBlockNum++, new RepBlockInfo { RepBlockType = repType, Name = reportName });
                    canCreateNewRepBlock = repType == RepBlockType.FormRow;
                }

                indexFile.Add(lineNum, iniPos);
                // The first line always opens a block, so repBlockNum - 1 is never negative and
                // names the block this line belongs to.
                indexRepBlock.Add(repBlockNum - 1, lineNum);
                lineNum++;
            }
            StringCount = indexFile.Count;
            Seek(0);
            CurrentStringNum = -1;
        }
        /// <summary>
        /// Прочитать строку из файла
        /// </summary>
        /// <param name="lineNum">Номер строки</param>
        /// <returns>Строка</returns>
        public string Read(int lineNum)
        {
            if (lineNum < 0 || lineNum >= StringCount)
            {
                throw new ArgumentOutOfRangeException("lineNum");
            }
            Seek(indexFile[lineNum]);
            CurrentStringNum = lineNum;
            // This leaves the stream at the next line, so ReadNext continues from here.
            return ReadLine();
        }
        /// <summary>
        /// Прочитать следующую строку
        /// </summary>
        /// <returns>Строка</returns>
        public string ReadNext()
        {
            // There is no range check. ReadNext reads from the current stream position, which
            // matches CurrentStringNum only after BuidIndex or Read. Past the end it returns null.
            CurrentStringNum++;
            return ReadLine();
        }
        /// <summary>
        /// Прочитать предыдущую строку
        /// </summary>
        /// <returns>Строка</returns>
        public string ReadPrev() => Read(--CurrentStringNum);
        /// <summary>
        /// Разбить строку на массив полей
        /// </summary>
        /// <param name="str">Строка</param>
        /// <returns>Массив полей</returns>
        private static string[] ParseFields(string str)
        {
            // Order matters: quotes and escapes are handled on the whole row first, then the row
            // is split on "," between quotes, then ~^ becomes a quote. For example, "a","b~^c"
            // gives [a, b"c]. This reverses Writer.WriteLineData.
            str = ReplaceControlChars(str);
            var b = str.Split(SplitSeparator, StringSplitOptions.None);
            int i, n = b.Length;
            var a = new string[n];
            for (i = 0; i < n;)
            {
                a[i] = b[i++].Replace("~^", "\"");
            }
            return a;
        }
        /// <summary>
        /// Убрать кавычки вокруг строки
        /// </summary>
        /// <param name="str">Строка</param>
        /// <returns>Строка без кавычек</returns>
        private static string TrimQuotes(string str)
        {
            // At most one quote is removed from each end. The i > j guard turns a lone quote into
            // an empty string.
            if (str.Length == 0)
            {
                return str;
            }
            int i = str.Length, j = 0;
            if (str[0].CompareTo('"') == 0)
            {
                j++;
            }
            if (i > j && str[i - 1].CompareTo('"') == 0)
            {
                i--;
            }
            return str.Substring(j, i - j);
        }
        /// <summary>
        /// Проверить строку на наличие управляющих символов
        /// </summary>
        /// <param name="str">Проверяемая строка</param>
        /// <returns>Наличие угравляющих символов в строке</returns>
        private static bool HasControlChars(string str)
        {
            return str.IndexOfAny(ControlChars) > -1;
        }
        /// <summary>
        /// Замена управляющих спецсимволов на пробелы
        /// </summary>
        /// <param name="str">Строка с управляющими символами</param>
        /// <returns>Строка без управляющих символов</returns>
        private static string ReplaceControlChars(string str)
        {
            str = TrimQuotes(str);
            int l = str.Length;
            // Fast path: rows with no backslash, tilde or control character are returned
            // untouched.
            if (!HasControlChars(str))
            {
                return str;
            }
            var sb = new StringBuilder(str.Length);
            for (int i = 0; i < l; i++)
            {
                char c = str[i];
                switch (c)
                {
                    // A doubled backslash becomes a space and "~~" becomes one tilde. A single
                    // backslash or tilde is kept, so ~^ survives for ParseFields. Other control
                    // characters are dropped, not replaced.
                    case '\\':
                        if ((i + 1) < l)
                        {
                            char c1 = str[i + 1];
                            if (c1.CompareTo('\\') == 0)
                            {
                                sb.Append(' ');
                                i++;
                                continue;
                            }
                        }
                        break;
                    case '~':
                        if ((i + 1) < l)
                        {
                            if (str[i + 1].CompareTo('~') == 0)
                            {
                                sb.Append('~');
                                i++;
                                continue;
                            }
                        }
                        break;
                    default:
                        if (Char.IsControl(c))
                        {
                            continue;
                        }
                        break;
                }
                sb.Append(c);
            }
            return sb.ToString();
        }
        /// <summary>
        /// Получить массив полей из строки с номером lineNum
        /// </summary>
        /// <param name="lineNum">Номер строки</param>
        /// <returns>Массив значений полей</returns>
        private string[] ReadFields(int lineNum)
        {
            // Every access re-reads and re-parses the line from the file. Nothing is cached.
            return ParseFields(Read(lineNum));
        }
        public IEnumerable<int> FindByName(string name, RepBlockType repBlockType = RepBlockType.FormRow)
        {
            // Name.Contains is ordinal and case-sensitive against upper-cased names, so pass name
            // in upper case. The result is lazy and yields the line numbers of all matching
            // blocks.
            return indexRepBlock.Where(b => repBlocks[b.Key].RepBlockType == repBlockType && repBlocks[b.Key].Name.Contains(name))
                .SelectMany(b => b.Value);
        }
        public IEnumerable<string> FindStrByName(string name, RepBlockType repBlockType = RepBlockType.FormRow)
        {
            // Each Read seeks and moves CurrentStringNum, so interleaving this enumeration with
            // ReadNext changes what ReadNext returns.
            return indexRepBlock.Where(b => repBlocks[b.Key].RepBlockType == repBlockType && repBlocks[b.Key].Name.Contains(name))
                .SelectMany(b => b.Value).Select(n => Read(n));
        }
        /// <summary>
        /// Индекс записи
        /// </summary>
        /// <param name="name">Имя</param>
        /// <returns>Индекс записи</returns>
        public Index<int, int> CreateIndex(string name)
        {
            // An existing index is returned as it is. In the other overload, the capacity is then
            // ignored.
            if (!indexes.ContainsKey(name))
            {
                indexes.Add(name, new Index<int, int>());
            }
            return indexes[name];
        }
        /// <summary>
        /// Индекс записи
        /// </summary>
        /// <param name="name">Имя</param>
        /// <param name="capacity">Начальный размер</param>
        /// <returns>Индекс</returns>
        public Index<int, int> CreateIndex(string name, int capacity)
        {
            if (!indexes.ContainsKey(name))
            {
                indexes.Add(name, new Index<int, int>(capacity));
            }
            return indexes[name];
        }
        /// <summary>
        /// Удалить индекс по имени
        /// </summary>
        /// <param name="name">Имя</param>
        public void DeleteIndex(string name)
        {
            if (indexes.ContainsKey(name))
            {
                indexes.Remove(name);
            }
        }
        /// <summary>
        /// Получить индекс по имени
        /// </summary>
        /// <param name="name">Имя</param>
        /// <returns>Индекс</returns>
        public Index<int, int> GetIndex(string name) => indexes[name];
        /// <summary>
        /// Читать строку из файла
        /// </summary>
        /// <param name="lineNum">Номер строки</param>
        /// <returns>Массив, содержащий поля с данными</returns>
        public string[] this[int lineNum] => ReadFields(lineNum);
    }
}
