using System.Collections;
using System.Collections.Generic;

namespace Solsavan.Text
{
    /// <summary>
    /// Реализация индекса
    /// Идекс содержит ключ и набор значений
    /// </summary>
    /// <typeparam name="TKey">Ключ</typeparam>
    /// <typeparam name="TValue">Значение</typeparam>
    public class Index<TKey, TValue> : IEnumerable<KeyValuePair<TKey, List<TValue>>>
    {
        /// <summary>
        /// Внутреннее представление индекса
        /// </summary>
        private readonly Dictionary<TKey, List<TValue>> dict;
        /// <summary>
        /// Конструктор
        /// </summary>
        public Index()
        {
            dict = new Dictionary<TKey, List<TValue>>();
        }
        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="capacity">Первоначальный размер</param>
        public Index(int capacity)
        {
            dict = new Dictionary<TKey, List<TValue>>(capacity);
        }
        /// <summary>
        /// Индексхер
        /// </summary>
        /// <param name="index">Ключ</param>
        /// <returns>Список значений</returns>
        public List<TValue> this[TKey index] => dict.ContainsKey(index) ? dict[index] : new List<TValue>();

        /// <summary>
        /// Добавление ключа со значением
        /// </summary>
        /// <param name="Key">Ключ</param>
        /// <param name="Value">Значение</param>
        public void Add(TKey Key, TValue Value)
        {
            // A key's list is created on its first value, so every stored key has at least one
            // value.
            if (!dict.ContainsKey(Key))
            {
                dict.Add(Key, new List<TValue>());
            }
            // Duplicates are kept in insertion order. For an existing key the indexer returns this
            // same list, so edits made through it change the index.
            dict[Key].Add(Value);
        }

        /// <summary>
        /// A foreach over an Index variable binds to this method, so items arrive as object and
        /// need a cast to KeyValuePair.
        /// </summary>
        public IEnumerator GetEnumerator() => dict.GetEnumerator();

        IEnumerator<KeyValuePair<TKey, List<TValue>>> IEnumerable<KeyValuePair<TKey, List<TValue>>>.GetEnumerator() => dict.GetEnumerator();

        /// <summary>
        /// Коллекция ключей
        /// </summary>
        public Dictionary<TKey, List<TValue>>.KeyCollection Keys => dict.Keys;
    }
}
