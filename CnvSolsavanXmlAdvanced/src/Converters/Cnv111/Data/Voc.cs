/*
 * Lookup tables for form 0409111 that map codes found in the data to the row names and
 * descriptions written into the report. Most tables are keyed by string codes. riskDescr and
 * creditProcentRisk use int block numbers. The DictionaryWithDefault tables are built with a
 * fallback text for codes they do not list.
 */
using System;
using System.Collections.Generic;
using CnvSolsavanXmlAdvanced.Services;

namespace CnvSolsavanXmlAdvanced.Converters.Cnv111.Data
{
    // Справочники наименований строк и кодов формы 0409111
    internal static class Voc
    {
        // Ответ на вопрос раздела 1
        internal static Dictionary<string, string> answers = new Dictionary<string, string>
        {
            { "1", "да" },
            { "2", "нет" },
            { "3", "иное" },
        };

        // Значимые риски (строки 1-7), иные значимые риски кодируются с 8
        internal static DictionaryWithDefault<string, string> risks = new DictionaryWithDefault<string, string>("иной значимый риск")
        {
            { "1", "кредитный риск" },
            { "2", "кредитный риск контрагента" },
            { "3", "рыночный риск" },
            { "4", "операционный риск" },
            { "5", "процентный риск" },
            { "6", "риск ликвидности" },
            { "7", "риск концентрации" },
        };

        // Подраздел 2.14, строка 6 идет после иных значимых рисков
        internal static Dictionary<string, string> indicators = new Dictionary<string, string>
        {
            { "1", "О кредитном риске" },
            { "2", "О рыночном риске" },
            { "3", "Об операционном риске" },
            { "4", "О процентном риске" },
            { "5", "О риске ликвидности" },
            { "6", "О результатах стресс-тестирования" },
        };

        // Подраздел 2.14: элемент органа -> код органа
        internal static Dictionary<string, string> organCodes = new Dictionary<string, string>
        {
            { "СоветДиректор", "1" },
            { "ИсполнитОрган", "2" },
            { "РукСлУпрРиск", "3" },
        };

        /// <summary>
        /// Periodicity codes are single Cyrillic letters except the three-letter "ИПД". The "" key
        /// maps to "", so an empty code can be looked up with the indexer without throwing.
        /// </summary>
        internal static Dictionary<string, string> periods = new Dictionary<string, string>
        {
            { "", "" },
            { "Е", "ежедневно" },
            { "М", "ежемесячно" },
            { "К", "ежеквартально" },
            { "П", "раз в полгода" },
            { "Г", "ежегодно" },
            { "ИПД", "иная периодичность" },
        };

        // Подраздел 2.10: тип лимита A и типы лимитов B-F
        internal static Dictionary<string, string> limitA = new Dictionary<string, string>
        {
            { "1", "лимит" },
            { "2", "сигнальное значение" },
        };

        /// <summary>
        /// The outer key is the limit letter. Each letter gets its own inner dictionary instance,
        /// so entries added under one letter do not appear under another.
        /// </summary>
        internal static Dictionary<string, Dictionary<string, string>> limits = new Dictionary<string, Dictionary<string, string>>
        {
            { "B", new Dictionary<string, string>() },
            { "C", new Dictionary<string, string>() },
            { "D", new Dictionary<string, string>() },
            { "E", new Dictionary<string, string>() },
            { "F", new Dictionary<string, string>() },
        };

        // Подраздел 2.9
        internal static Dictionary<string, string> riskInfo = new Dictionary<string, string>
        {
            { "1", "Показатели, характеризующие достаточность капитала" },
            { "2.1", "кредитный риск" },
            { "2.2", "рыночный риск" },
            { "2.3", "операционный риск" },
            { "2.4", "процентный риск" },
            { "2.5", "риск ликвидности" },
            { "2.6", "риск концентрации" },
        };

        /// <summary>
        /// The codes are 1–4 and 9. Indexing with 5–8 throws KeyNotFoundException, because this is
        /// a plain Dictionary without a fallback.
        /// </summary>
        internal static Dictionary<string, string> riskIndicators = new Dictionary<string, string>
        {
            { "1", "норматив достаточности собственных средств (капитала) (Н1.0)" },
            { "2", "норматив достаточности базового капитала (Н1.1)" },
            { "3", "норматив достаточности основного капитала (Н1.2)" },
            { "4", "внутренняя оценка достаточности капитала" },
            { "9", "иной показатель" },
        };

        // Подраздел 2.6
        internal static Dictionary<string, string> totalVolumes = new Dictionary<string, string>
        {
            { "1", "Совокупный объем необходимого капитала для покрытия значимых рисков" },
            { "2", "Потенциальные потери в стрессовом сценарии (резерв капитала)" },
        };

        // Подраздел 2.4
        internal static Dictionary<string, string> capitalAdequacies = new Dictionary<string, string>
        {
            { "1", "Доступный капитал, всего, в том числе:" },
            { "2", "Совокупный объем необходимого капитала" },
            { "3", "Достаточность капитала (по ВПОДК)" },
        };

        // Подраздел 2.5
        internal static Dictionary<string, string> levelAndStructureRisks = new Dictionary<string, string>
        {
            { "1", "уровень кредитного риска" },
            { "2", "уровень рыночного риска" },
            { "3", "уровень операционного риска" },
            { "4", "уровень процентного риска" },
        };

        // Подраздел 2.7: методы снижения риска
        internal static Dictionary<string, string> naim27 = new Dictionary<string, string>();

        // Подраздел 2.2: строка -> орган управления
        internal static Dictionary<string, string> orgupr = new Dictionary<string, string>
        {
            { "1", "совет директоров (наблюдательный совет)" },
            { "2", "единоличный исполнительный орган" },
            { "3", "коллегиальный исполнительный орган" },
        };

        // Органы, утвердившие документ
        internal static Dictionary<string, string> organizations = new Dictionary<string, string>
        {
            { "", "" },
            { "ОСА", "общее собрание акционеров (участников)" },
            { "СД", "совет директоров (наблюдательный совет)" },
            { "ЕИО", "единоличный исполнительный орган" },
            { "КИО", "коллегиальный исполнительный орган" },
            { "ДР", "иной орган" },
        };

        /// <summary>
        /// Only the two codes "ВА" and "ИН" are listed. Unlike periods and organizations, there is
        /// no "" key, so an empty code makes the indexer throw.
        /// </summary>
        internal static Dictionary<string, string> vo19Department = new Dictionary<string, string>
        {
            { "ВА", "служба внутреннего аудита" },
            { "ИН", "иное подразделение" },
        };

        // Функция подразделения (органа): код -> (вид функции, содержание)
        internal static Dictionary<string, Tuple<string, string>> functions = new Dictionary<string, Tuple<string, string>>
        {
            { "1", Tuple.Create("управление рисками", "выявление и оценка значимых рисков") },
            { "2", Tuple.Create("управление рисками", "контроль за соблюдением лимитов") },
            { "3", Tuple.Create("управление капиталом", "оценка достаточности капитала") },
            { "4", Tuple.Create("внутренний контроль", "контроль за выполнением ВПОДК") },
            { "5", Tuple.Create("внутренний аудит", "оценка эффективности ВПОДК") },
        };

        // Подраздел 2.15: блоки отчетов
        internal static Dictionary<int, string> riskDescr = new Dictionary<int, string>
        {
            { 1, "Отчет о значимых рисках" },
            { 2, "Отчет о результатах стресс-тестирования" },
            { 3, "Отчет о кредитном риске" },
            { 4, "Отчет о процентном риске" },
        };

        /// <summary>
        /// This covers block 1 of riskDescr. Only "1.2" and "1.3" have their own text. Every other
        /// code in the block, "1.1" included, is not a key here and relies on the text passed to
        /// the constructor.
        /// </summary>
        internal static DictionaryWithDefault<string, string> significantRiskInfo1 = new DictionaryWithDefault<string, string>("иная информация (указать какая)")
        {
            { "1.2", "объем значимого риска" },
            { "1.3", "использование лимитов" },
        };

        /// <summary>
        /// This covers block 2 of riskDescr, where only "2.1" is named. Other codes rely on the
        /// constructor's fallback text.
        /// </summary>
        internal static DictionaryWithDefault<string, string> significatRiskInfo2 = new DictionaryWithDefault<string, string>("иная информация (указать какая)")
        {
            { "2.1", "результаты стресс-тестирования" },
        };

        /// <summary>
        /// The keys 3 and 4 match the riskDescr blocks for credit risk and interest-rate risk. Each
        /// block has a separate dictionary with the same fallback text. Blocks 1 and 2 use the two
        /// fields above, so this map has no keys 1 or 2.
        /// </summary>
        internal static Dictionary<int, DictionaryWithDefault<string, string>> creditProcentRisk = new Dictionary<int, DictionaryWithDefault<string, string>>
        {
            { 3, new DictionaryWithDefault<string, string>("иная информация (указать какая)") { { "3.1", "о крупных кредитных рисках" }, { "3.2", "о концентрации кредитного риска" } } },
            { 4, new DictionaryWithDefault<string, string>("иная информация (указать какая)") { { "4.1", "об изменении процентных ставок" } } },
        };
    }
}
