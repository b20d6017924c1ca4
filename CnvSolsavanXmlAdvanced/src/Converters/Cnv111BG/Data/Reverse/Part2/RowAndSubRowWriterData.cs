/*
 * Static lookup tables pairing report section codes with the ordered rows each section holds, each
 * row given as a number string and a RowInfo built from a Russian caption, a short code string and
 * sometimes a field name. A second table holds two RowInfo templates keyed "Row" and "SubRow".
 * Both tables are filled once, by static field initializers, the first time RowAndSubRowWriterData
 * is touched; the class has no methods, so all reading and any use of the values happens in
 * callers. Within each list, entries whose number ends with a dot, such as "1." or "2.9.", are the
 * ones built with a third RowInfo argument naming a field such as КодРиска or НаимПок.
 */
using CnvSolsavanXmlAdvanced.CommonReverseConverter;
using CnvSolsavanXmlAdvanced.Extensions;
using System;
using System.Collections.Generic;

namespace CnvSolsavanXmlAdvanced.Converters.Cnv111BG.Data.Reverse.Part2
{
    /// <summary>
    /// Holds data only, with no behaviour. Because every member is a static field with an
    /// initializer, a bad entry (for example a repeated dictionary key) fails inside the type
    /// initializer. Any later access to the class then raises TypeInitializationException instead
    /// of the original exception.
    /// </summary>
    internal static class RowAndSubRowWriterData
    {
        #region rowsAndCodes
        /// <summary>
        /// Maps a section code to its rows in form order. List keeps insertion order, so the
        /// position of a tuple is the order callers see, and Item1 is the row number text, compared
        /// as a string, so "1.10" and "1.1" are distinct. Some entries use a string array as the
        /// key. Dictionary&lt;string, T&gt; has no Add that takes an array, so those entries bind
        /// to an extension Add, which C# allows inside collection initializers and which the
        /// imported Extensions namespace supplies. String-keyed entries go through Dictionary.Add,
        /// which throws ArgumentException if a code is already present. New codes must therefore be
        /// unique across all groups. Lookups are case-sensitive under the default comparer, so
        /// "R2_BG_5D" and "R2_BG_5d" would be different keys.
        /// </summary>
        internal static Dictionary<string, List<Tuple<string, RowInfo>>> rowsAndCodes = new Dictionary<string, List<Tuple<string, RowInfo>>>
        {
            {
                new[] { "R2_BG_33", "R2_BG_34" },
                new List<Tuple<string, RowInfo>>
                {
                    new Tuple<string, RowInfo>("1", new RowInfo("Фактический объем необходимого капитала по видам риска:", "1")),
                    new Tuple<string, RowInfo>("1.1", new RowInfo("кредитный риск", "1")),
                    new Tuple<string, RowInfo>("1.2", new RowInfo("кредитный риск контрагента", "1")),
                    new Tuple<string, RowInfo>("1.3", new RowInfo("рыночный риск", "1")),
                    new Tuple<string, RowInfo>("1.4", new RowInfo("операционный риск (за исключением киберриска)", "1")),
                    new Tuple<string, RowInfo>("1.5", new RowInfo("операционный риск в части киберриска", "1")),
                    new Tuple<string, RowInfo>("1.6", new RowInfo("процентный риск банковского портфеля", "1")),
                    new Tuple<string, RowInfo>("1.7", new RowInfo("риск ликвидности", "1")),
                    new Tuple<string, RowInfo>("1.8", new RowInfo("риск концентрации в кредитном риске", "1")),
                    new Tuple<string, RowInfo>("1.", new RowInfo("иной значимый риск", "2", "КодРиска")),
                    new Tuple<string, RowInfo>("2", new RowInfo("Фактический объем необходимого капитала по видам риска:", "1")),
                    new Tuple<string, RowInfo>("2.1", new RowInfo("кредитный риск", "1")),
                    new Tuple<string, RowInfo>("2.2", new RowInfo("кредитный риск контрагента", "1")),
                    new Tuple<string, RowInfo>("2.3", new RowInfo("рыночный риск", "1")),
                    new Tuple<string, RowInfo>("2.4", new RowInfo("операционный риск (за исключением киберриска)", "1")),
                    new Tuple<string, RowInfo>("2.5", new RowInfo("операционный риск в части киберриска", "1")),
                    new Tuple<string, RowInfo>("2.6", new RowInfo("процентный риск банковского портфеля", "1")),
                    new Tuple<string, RowInfo>("2.7", new RowInfo("риск ликвидности", "1")),
                    new Tuple<string, RowInfo>("2.8", new RowInfo("риск концентрации в кредитном риске", "1")),
                    new Tuple<string, RowInfo>("2.", new RowInfo("иной значимый риск", "2", "КодРиска")),
                    new Tuple<string, RowInfo>("3", new RowInfo("Фактический объем необходимого капитала по видам риска:", "1")),
                    new Tuple<string, RowInfo>("3.1", new RowInfo("кредитный риск", "1")),
                    new Tuple<string, RowInfo>("3.2", new RowInfo("кредитный риск контрагента", "1")),
                    new Tuple<string, RowInfo>("3.3", new RowInfo("рыночный риск", "1")),
                    new Tuple<string, RowInfo>("3.4", new RowInfo("операционный риск (за исключением киберриска)", "1")),
                    new Tuple<string, RowInfo>("3.5", new RowInfo("операционный риск в части киберриска", "1")),
                    new Tuple<string, RowInfo>("3.6", new RowInfo("процентный риск банковского портфеля", "1")),
                    new Tuple<string, RowInfo>("3.7", new RowInfo("риск ликвидности", "1")),
                    new Tuple<string, RowInfo>("3.8", new RowInfo("риск концентрации в кредитном риске", "1")),
                    new Tuple<string, RowInfo>("3.", new RowInfo("иной значимый риск", "2", "КодРиска")),
                    new Tuple<string, RowInfo>("4", new RowInfo("Фактический объем необходимого капитала по видам риска:", "1")),
                    new Tuple<string, RowInfo>("4.1", new RowInfo("кредитный риск", "1")),
                    new Tuple<string, RowInfo>("4.2", new RowInfo("кредитный риск контрагента", "1")),
                    new Tuple<string, RowInfo>("4.3", new RowInfo("рыночный риск", "1")),
                    new Tuple<string, RowInfo>("4.4", new RowInfo("операционный риск (за исключением киберриска)", "1")),
                    new Tuple<string, RowInfo>("4.5", new RowInfo("операционный риск в части киберриска", "1")),
                    new Tuple<string, RowInfo>("4.6", new RowInfo("процентный риск банковского портфеля", "1")),
                    new Tuple<string, RowInfo>("4.7", new RowInfo("риск ликвидности", "1")),
                    new Tuple<string, RowInfo>("4.8", new RowInfo("риск концентрации в кредитном риске", "1")),
                    new Tuple<string, RowInfo>("4.", new RowInfo("иной значимый риск", "2", "КодРиска"))
                }
            },// Part2.Данные контроля.Раздел_1
            {
                "R2_BG_35",
                new List<Tuple<string, RowInfo>>
                {
                    new Tuple<string, RowInfo>("1", new RowInfo("Совокупный объем необходимого капитала всего, в том числе:", "1")),
                    new Tuple<string, RowInfo>("1.1", new RowInfo("Совокупный необходимый капитал ГКО, всего, в том числе:", "1")),
                    new Tuple<string, RowInfo>("1.1.1", new RowInfo("по направлениям деятельности:", "5")),
                    new Tuple<string, RowInfo>("1.1.1.", new RowInfo("наименование направления", "3", "НаимНапрДеят")),
                    new Tuple<string, RowInfo>("1.1.2", new RowInfo("по видам риска:", "5")),
                    new Tuple<string, RowInfo>("1.1.2.1", new RowInfo("кредитный риск", "1")),
                    new Tuple<string, RowInfo>("1.1.2.2", new RowInfo("кредитный риск контрагента", "1")),
                    new Tuple<string, RowInfo>("1.1.2.3", new RowInfo("рыночный риск", "1")),
                    new Tuple<string, RowInfo>("1.1.2.4", new RowInfo("операционный риск (за исключением киберриска)", "1")),
                    new Tuple<string, RowInfo>("1.1.2.5", new RowInfo("операционный риск в части киберриска", "1")),
                    new Tuple<string, RowInfo>("1.1.2.6", new RowInfo("процентный риск банковского портфеля", "1")),
                    new Tuple<string, RowInfo>("1.1.2.7", new RowInfo("риск ликвидности", "1")),
                    new Tuple<string, RowInfo>("1.1.2.8", new RowInfo("риск концентрации в кредитном риске", "1")),
                    new Tuple<string, RowInfo>("1.1.2.", new RowInfo("иной значимый риск", "2", "КодРиска")),
                    new Tuple<string, RowInfo>("1.2", new RowInfo("Совокупный необходимый капитал крупного и прочего крупного участника банковской группы, всего", "1")),
                    new Tuple<string, RowInfo>("1.2.", new RowInfo("участник банковской группы", "4", "NппУч")),
                    new Tuple<string, RowInfo>("1.3", new RowInfo("Совокупный необходимый капитал прочих участников банковской группы", "1")),
                }
            },// Part2.Данные контроля.Раздел_2
            {
                "R2_BG_4",
                new List<Tuple<string, RowInfo>>
                {
                    new Tuple<string, RowInfo>("1", new RowInfo("Показатели, характеризующие достаточность капитала:", "1")),
                    new Tuple<string, RowInfo>("1.", new RowInfo("показатель (указать какой)", "11", "НаимПок")),
                    new Tuple<string, RowInfo>("2", new RowInfo("Показатели, характеризующие отдельные виды значимых рисков, в том числе:", "1")),
                    new Tuple<string, RowInfo>("2.1", new RowInfo("кредитный риск", "1")),
                    new Tuple<string, RowInfo>("2.1.", new RowInfo("показатель (указать какой)", "11", "НаимПок")),
                    new Tuple<string, RowInfo>("2.2", new RowInfo("кредитный риск контрагента", "1")),
                    new Tuple<string, RowInfo>("2.2.", new RowInfo("показатель (указать какой)", "11", "НаимПок")),
                    new Tuple<string, RowInfo>("2.3", new RowInfo("рыночный риск", "1")),
                    new Tuple<string, RowInfo>("2.3.", new RowInfo("показатель (указать какой)", "11", "НаимПок")),
                    new Tuple<string, RowInfo>("2.4", new RowInfo("операционный риск (за исключением киберриска)", "1")),
                    new Tuple<string, RowInfo>("2.4.", new RowInfo("показатель (указать какой)", "11", "НаимПок")),
                    new Tuple<string, RowInfo>("2.5", new RowInfo("операционный риск в части киберриска", "1")),
                    new Tuple<string, RowInfo>("2.5.", new RowInfo("показатель (указать какой)", "11", "НаимПок")),
                    new Tuple<string, RowInfo>("2.6", new RowInfo("процентный риск банковского портфеля", "1")),
                    new Tuple<string, RowInfo>("2.6.", new RowInfo("показатель (указать какой)", "11", "НаимПок")),
                    new Tuple<string, RowInfo>("2.7", new RowInfo("риск ликвидности", "1")),
                    new Tuple<string, RowInfo>("2.7.", new RowInfo("показатель (указать какой)", "11", "НаимПок")),
                    new Tuple<string, RowInfo>("2.8", new RowInfo("риск концентрации в кредитном риске", "1")),
                    new Tuple<string, RowInfo>("2.8.", new RowInfo("показатель (указать какой)", "11", "НаимПок")),
                    new Tuple<string, RowInfo>("3", new RowInfo("Иные показатели", "3")),
                    new Tuple<string, RowInfo>("3.", new RowInfo("показатель (указать какой)", "33", "НаимПок")),
                }
            },// Part2.Комментарии.Раздел_4
            {
                new[] { "R2_BG_65", "R2_BG_76", "R2_BG_85", "R2_BG_96" },
                new List<Tuple<string, RowInfo>>
                {
                    new Tuple<string, RowInfo>("1", new RowInfo("Показатели склонности к риску, характеризующие достаточность капитала", "1")),
                    new Tuple<string, RowInfo>("1.", new RowInfo("показатель (указать какой)", "11", "НаимПок")),
                    new Tuple<string, RowInfo>("2", new RowInfo("Показатели склонности к риску, характеризующие отдельные виды значимых рисков, в том числе", "1")),
                    new Tuple<string, RowInfo>("2.1", new RowInfo("кредитный риск", "1")),
                    new Tuple<string, RowInfo>("2.1.", new RowInfo("показатель (указать какой)", "11", "НаимПок")),
                    new Tuple<string, RowInfo>("2.2", new RowInfo("кредитный риск контрагента", "1")),
                    new Tuple<string, RowInfo>("2.2.", new RowInfo("показатель (указать какой)", "11", "НаимПок")),
                    new Tuple<string, RowInfo>("2.3", new RowInfo("рыночный риск", "1")),
                    new Tuple<string, RowInfo>("2.3.", new RowInfo("показатель (указать какой)", "11", "НаимПок")),
                    new Tuple<string, RowInfo>("2.4", new RowInfo("операционный риск (за исключением киберриска)", "1")),
                    new Tuple<string, RowInfo>("2.4.", new RowInfo("показатель (указать какой)", "11", "НаимПок")),
                    new Tuple<string, RowInfo>("2.5", new RowInfo("операционный риск в части киберриска", "1")),
                    new Tuple<string, RowInfo>("2.5.", new RowInfo("показатель (указать какой)", "11", "НаимПок")),
                    new Tuple<string, RowInfo>("2.6", new RowInfo("процентный риск банковского портфеля", "1")),
                    new Tuple<string, RowInfo>("2.6.", new RowInfo("показатель (указать какой)", "11", "НаимПок")),
                    new Tuple<string, RowInfo>("2.7", new RowInfo("риск ликвидности", "1")),
                    new Tuple<string, RowInfo>("2.7.", new RowInfo("показатель (указать какой)", "11", "НаимПок")),
                    new Tuple<string, RowInfo>("2.8", new RowInfo("риск концентрации в кредитном риске", "1")),
                    new Tuple<string, RowInfo>("2.8.", new RowInfo("показатель (указать какой)", "11", "НаимПок")),
                    new Tuple<string, RowInfo>("3", new RowInfo("Иные показатели склонности к риску", "3")),
                    new Tuple<string, RowInfo>("3.", new RowInfo("показатель (указать какой)", "33", "НаимПок")),
                }
            },// Part2.Комментарии.Раздел_5
            {
                new[] { "R2_BG_63", "R2_BG_73", "R2_BG_83", "R2_BG_93" },
                new List<Tuple<string, RowInfo>>
                {
                    new Tuple<string, RowInfo>("1", new RowInfo("Совокупный объем необходимого капитала, рассчитанный с применением внутренних методов, всего, в т.ч. для покрытия:", "1")),
                    new Tuple<string, RowInfo>("1.1", new RowInfo("кредитного риска", "1")),
                    new Tuple<string, RowInfo>("1.2", new RowInfo("кредитного риска контрагента", "1")),
                    new Tuple<string, RowInfo>("1.3", new RowInfo("рыночного риска", "1")),
                    new Tuple<string, RowInfo>("1.4", new RowInfo("операционного риска (за исключением киберриска)", "1")),
                    new Tuple<string, RowInfo>("1.5", new RowInfo("операционного риска в части киберриска", "1")),
                    new Tuple<string, RowInfo>("1.6", new RowInfo("процентного риска банковского портфеля", "1")),
                    new Tuple<string, RowInfo>("1.7", new RowInfo("риска ликвидности", "1")),
                    new Tuple<string, RowInfo>("1.8", new RowInfo("риска концентрации в кредитном риске", "1")),
                    new Tuple<string, RowInfo>("1.9", new RowInfo("иных значимых рисков", "1")),
                    new Tuple<string, RowInfo>("1.9.", new RowInfo("иной значимый риск", "2", "КодРиска")),
                    new Tuple<string, RowInfo>("1.10", new RowInfo("эффект диверсификации между рисками", "1")),
                    new Tuple<string, RowInfo>("2", new RowInfo("Совокупный объем активов, взвешенных по уровню риска, рассчитанный с применением подхода, предусмотренного Банком России, всего, в т.ч. для покрытия:", "1")),
                    new Tuple<string, RowInfo>("2.1", new RowInfo("кредитного риска", "1")),
                    new Tuple<string, RowInfo>("2.2", new RowInfo("кредитного риска контрагента", "1")),
                    new Tuple<string, RowInfo>("2.3", new RowInfo("рыночного риска", "1")),
                    new Tuple<string, RowInfo>("2.4", new RowInfo("операционного риска (за исключением киберриска)", "1"))
                }
            },// Part2.Комментарии.Раздел_6
            {
                new[] { "R2_BG_74", "R2_BG_94" },
                new List<Tuple<string, RowInfo>>
                {
                    new Tuple<string, RowInfo>("1", new RowInfo("Потери в стрессовом сценарии, всего, в том числе от реализации", "1")),
                    new Tuple<string, RowInfo>("1.1", new RowInfo("кредитного риска, всего, в том числе:", "1")),
                    new Tuple<string, RowInfo>("1.1.1", new RowInfo("по кредитам юридическим лицам", "1")),
                    new Tuple<string, RowInfo>("1.1.2", new RowInfo("по жилищным ипотечным кредитам физическим лицам", "1")),
                    new Tuple<string, RowInfo>("1.1.3", new RowInfo("по прочим кредитам физическим лицам", "1")),
                    new Tuple<string, RowInfo>("1.1.4", new RowInfo("по ценным бумагам инвестиционного портфеля, подверженным кредитному риску", "1")),
                    new Tuple<string, RowInfo>("1.1.5", new RowInfo("по прочим активам, подверженным кредитному риску", "1")),
                    new Tuple<string, RowInfo>("1.2", new RowInfo("кредитного риска контрагента", "1")),
                    new Tuple<string, RowInfo>("1.3", new RowInfo("рыночного риска", "1")),
                    new Tuple<string, RowInfo>("1.4", new RowInfo("операционного риска (за исключением киберриска)", "1")),
                    new Tuple<string, RowInfo>("1.5", new RowInfo("операционного риска в части киберриска", "1")),
                    new Tuple<string, RowInfo>("1.6", new RowInfo("процентного риска банковского портфеля", "1")),
                    new Tuple<string, RowInfo>("1.7", new RowInfo("риска ликвидности", "1")),
                    new Tuple<string, RowInfo>("1.8", new RowInfo("риска концентрации в кредитном риске", "1")),
                    new Tuple<string, RowInfo>("1.9", new RowInfo("иных значимых рисков", "1")),
                    new Tuple<string, RowInfo>("1.9.", new RowInfo("иной значимый риск", "2", "КодРиска"))
                }
            },// Part2.Комментарии.Раздел_7
            {
                "R2_BG_31",
                new List<Tuple<string, RowInfo>>
                {
                    new Tuple<string, RowInfo>("1", new RowInfo("Доступный капитал, всего, в том числе:", "1")),
                    new Tuple<string, RowInfo>("1.1", new RowInfo("Регулятивный капитал, всего, в том числе:", "1")),
                    new Tuple<string, RowInfo>("1.1.1", new RowInfo("базовый капитал", "1")),
                    new Tuple<string, RowInfo>("1.1.2", new RowInfo("добавочный капитал", "1")),
                    new Tuple<string, RowInfo>("1.1.3", new RowInfo("дополнительный капитал", "1")),
                    new Tuple<string, RowInfo>("1.", new RowInfo("корректировка (указать наименование)", "2", "НаимКорр"))
                }
            },// Part2.Данные контроля.Раздел_3
            {
                new[] { "R2_BG_64", "R2_BG_75", "R2_BG_84", "R2_BG_95" },
                new List<Tuple<string, RowInfo>>
                {
                    new Tuple<string, RowInfo>("1", new RowInfo("Доступный капитал, всего, в том числе:", "1")),
                    new Tuple<string, RowInfo>("1.1", new RowInfo("Регулятивный капитал, всего, в том числе:", "1")),
                    new Tuple<string, RowInfo>("1.1.1", new RowInfo("базовый капитал", "1")),
                    new Tuple<string, RowInfo>("1.1.2", new RowInfo("добавочный капитал", "1")),
                    new Tuple<string, RowInfo>("1.1.3", new RowInfo("дополнительный капитал", "1")),
                    new Tuple<string, RowInfo>("1.", new RowInfo("корректировка (указать наименование)", "2", "НаимКорр")),
                    new Tuple<string, RowInfo>("2", new RowInfo("Достаточность капитала (по ВПОДК)", "1")),
                    new Tuple<string, RowInfo>("3", new RowInfo("Значение норматива достаточности капитала банковской группы Н20.0", "1")),
                    new Tuple<string, RowInfo>("4", new RowInfo("Значение норматива достаточности капитала банковской группы Н20.1", "1")),
                    new Tuple<string, RowInfo>("5", new RowInfo("Значение норматива достаточности капитала банковской группы Н20.2", "1"))
                }
            },// Part2.Комментарии.Раздел_3
            {
                new[] { "R2_BG_77", "R2_BG_97" },
                new List<Tuple<string, RowInfo>>
                {
                    new Tuple<string, RowInfo>("1", new RowInfo("Оттоки средств", "1")),
                    new Tuple<string, RowInfo>("1.1", new RowInfo("Оттоки средств юридических лиц", "1")),
                    new Tuple<string, RowInfo>("1.2", new RowInfo("Оттоки средств физических лиц", "1")),
                    new Tuple<string, RowInfo>("1.3", new RowInfo("Оттоки по межбанковским кредитам", "1")),
                    new Tuple<string, RowInfo>("1.4", new RowInfo("Планируемые оттоки по ценным бумагам", "1")),
                    new Tuple<string, RowInfo>("1.5", new RowInfo("Прочие оттоки средств", "1")),
                    new Tuple<string, RowInfo>("2", new RowInfo("Притоки средств", "1")),
                    new Tuple<string, RowInfo>("2.1", new RowInfo("Притоки средств юридических лиц", "1")),
                    new Tuple<string, RowInfo>("2.2", new RowInfo("Притоки средств физических лиц", "1")),
                    new Tuple<string, RowInfo>("2.3", new RowInfo("Притоки по межбанковским кредитам", "1")),
                    new Tuple<string, RowInfo>("2.4", new RowInfo("Планируемые притоки по ценным бумагам", "1")),
                    new Tuple<string, RowInfo>("2.5", new RowInfo("Прочие притоки средств", "1")),
                    new Tuple<string, RowInfo>("3", new RowInfo("Величина гэпа ликвидности", "1")),
                    new Tuple<string, RowInfo>("4", new RowInfo("Доступные средства для покрытия гэпа ликвидности", "1")),
                    new Tuple<string, RowInfo>("4.", new RowInfo("Источник покрытия гэпа ликвидности (указать какой)", "2", "НаимИст")),
                    new Tuple<string, RowInfo>("5", new RowInfo("Избыток / дефицит ликвидности", "1"))
                }
            },// Part2.Комментарии.Раздел_8
            {
                new[] { "R2_BG_78", "R2_BG_98" },
                new List<Tuple<string, RowInfo>>
                {
                    new Tuple<string, RowInfo>("1", new RowInfo("Предпосылки для прогнозирования оттоков", "3")),
                    new Tuple<string, RowInfo>("1.1", new RowInfo("Размер оттоков средств юридических лиц, %", "1")),
                    new Tuple<string, RowInfo>("1.2", new RowInfo("Размер оттоков средств физических лиц, %", "1")),
                    new Tuple<string, RowInfo>("1.3", new RowInfo("Размер оттоков средств по межбанковским кредитам, %", "1")),
                    new Tuple<string, RowInfo>("1.4", new RowInfo("Размер оттоков средств по ценным бумагам, %", "1")),
                    new Tuple<string, RowInfo>("2", new RowInfo("Иные предпосылки", "3")),
                    new Tuple<string, RowInfo>("2.", new RowInfo("предпосылка (указать какая)", "2", "НаимИнойПредп"))
                }
            },// Part2.Комментарии.Раздел_9
            {
                "R2_BG_32",
                new List<Tuple<string, RowInfo>>
                {
                    new Tuple<string, RowInfo>("1", new RowInfo("Совокупный объем необходимого капитала банковской группы с учетом эффекта диверсификации", "1")),
                    new Tuple<string, RowInfo>("2", new RowInfo("Совокупный объем необходимого капитала банковской группы без учета эффекта диверсификации, всего, в том числе для покрытия:", "1")),
                    new Tuple<string, RowInfo>("2.1", new RowInfo("кредитного риска, всего, в том числе:", "1")),
                    new Tuple<string, RowInfo>("2.1.1", new RowInfo("рассчитанный с применением стандартизированного подхода, предусмотренного Банком России", "1")),
                    new Tuple<string, RowInfo>("2.1.2", new RowInfo("рассчитанный с применением методов, отличных от установленных Банком России (указать метод)", "3")),
                    new Tuple<string, RowInfo>("2.2", new RowInfo("кредитного риска контрагента, всего, в том числе:", "1")),
                    new Tuple<string, RowInfo>("2.2.1", new RowInfo("рассчитанный с применением подхода, предусмотренного Банком России", "1")),
                    new Tuple<string, RowInfo>("2.2.2", new RowInfo("рассчитанный с применением методов, отличных от установленных Банком России (указать метод)", "3")),
                    new Tuple<string, RowInfo>("2.3", new RowInfo("рыночного риска всего, в том числе:", "1")),
                    new Tuple<string, RowInfo>("2.3.1", new RowInfo("рассчитанный с применением подхода, предусмотренного Банком России", "1")),
                    new Tuple<string, RowInfo>("2.3.2", new RowInfo("рассчитанный с применением методов, отличных от установленных Банком России (указать метод)", "3")),
                    new Tuple<string, RowInfo>("2.4", new RowInfo("операционного риска (за исключением киберриска) всего, в том числе:", "1")),
                    new Tuple<string, RowInfo>("2.4.1", new RowInfo("рассчитанный с применением подхода, предусмотренного Банком России", "1")),
                    new Tuple<string, RowInfo>("2.4.2", new RowInfo("рассчитанный с применением методов, отличных от установленных Банком России (указать метод)", "3")),
                    new Tuple<string, RowInfo>("2.5", new RowInfo("операционного риска в части киберриска (указать метод)", "5")),
                    new Tuple<string, RowInfo>("2.6", new RowInfo("процентного риска банковского портфеля (указать метод)", "6")),
                    new Tuple<string, RowInfo>("2.7", new RowInfo("риска ликвидности (указать метод)", "7")),
                    new Tuple<string, RowInfo>("2.8", new RowInfo("риска концентрации в кредитном риске (указать метод)", "8")),
                    new Tuple<string, RowInfo>("2.9", new RowInfo("иных значимых рисков, всего, в том числе:", "1")),
                    new Tuple<string, RowInfo>("2.9.", new RowInfo("иного значимого риска (указать какого)", "2", "КодРиска")),
                    new Tuple<string, RowInfo>("2.10", new RowInfo("потенциальных потерь в стрессовом сценарии (резерв капитала)", "1")),
                    new Tuple<string, RowInfo>("3", new RowInfo("Эффект диверсификации между рисками", "1"))
                }
            },// Part2.Данные контроля.Раздел_4
            {
                "R2_BG_5",
                new List<Tuple<string, RowInfo>>
                {
                    new Tuple<string, RowInfo>("1", new RowInfo("Определение показателя подверженности риску", "1")),
                    new Tuple<string, RowInfo>("2", new RowInfo("(тыс. руб.) Значение показателя подверженности риску", "2")),
                    new Tuple<string, RowInfo>("3", new RowInfo("Определение фактора риска", "1")),
                    new Tuple<string, RowInfo>("4", new RowInfo("(тыс. руб.) Изменение фактора риска", "2")),
                    new Tuple<string, RowInfo>("5", new RowInfo("(тыс. руб.) Изменение доступного капитала", "2")),
                    new Tuple<string, RowInfo>("6", new RowInfo("(процент) Норматив достаточности капитала банковской группы Н20.0", "2")),
                    new Tuple<string, RowInfo>("7", new RowInfo("(процент) Внутренняя оценка достаточности капитала банковской группы", "2"))
                }
            },// Part2.Данные контроля.Раздел_5
            {
                "R2_BG_5D",
                new List<Tuple<string, RowInfo>>
                {
                    new Tuple<string, RowInfo>("1", new RowInfo("Определение показателя подверженности риску", "3")),
                    new Tuple<string, RowInfo>("2", new RowInfo("(тыс. руб.) Значение показателя подверженности риску", "1")),
                    new Tuple<string, RowInfo>("3", new RowInfo("Определение фактора риска", "3")),
                    new Tuple<string, RowInfo>("4", new RowInfo("(тыс. руб.) Изменение фактора риска", "1")),
                    new Tuple<string, RowInfo>("5", new RowInfo("(тыс. руб.) Изменение доступного капитала", "1")),
                    new Tuple<string, RowInfo>("6", new RowInfo("(процент) Норматив достаточности капитала банковской группы Н20.0", "1")),
                    new Tuple<string, RowInfo>("7", new RowInfo("(процент) Внутренняя оценка достаточности капитала банковской группы", "1"))
                }
            }// Информация о стресс-тестах, проведенных в течение текущего года(Part2_Data)
        };
        #endregion

        #region subBlockInfo
        /// <summary>
        /// Two RowInfo templates keyed by the exact strings "Row" and "SubRow"; the indexer throws
        /// KeyNotFoundException for any other key, so callers needing other keys must use
        /// TryGetValue. Both are built with the two-argument RowInfo constructor, so unlike the
        /// dotted entries in rowsAndCodes they carry no field name. The "Row" entry repeats the
        /// caption and code of the "иной значимый риск" rows above ("2"). The "SubRow" entry reuses
        /// the caption "показатель (указать какой)" but with "21" instead of the "11" or "33" used
        /// in rowsAndCodes. Editing a caption in one table does not change the other.
        /// </summary>
        internal static Dictionary<string, RowInfo> subBlockInfo = new Dictionary<string, RowInfo>
        {
            { "Row", new RowInfo("иной значимый риск", "2") },
            { "SubRow", new RowInfo("показатель (указать какой)", "21") }
        };
        #endregion
    }
}
