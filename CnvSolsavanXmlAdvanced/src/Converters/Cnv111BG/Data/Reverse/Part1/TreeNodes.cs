/*
 * Describes how each part-1 explanation element maps to SOLSAVAN columns. Each NodeInfo gives an
 * element name and the attribute names for its block of columns, nested through child nodes. The
 * same node instances are shared between the trees used for forms 1–17 and 15–16.
 */
using System.Collections.Generic;

namespace CnvSolsavanXmlAdvanced.Converters.Cnv111BG.Data.Reverse.Part1
{
    /// <summary>
    /// Структура пояснений раздела 1 (порядок ключей и узлов - порядок блоков столбцов в строке вопроса)
    /// </summary>
    internal static class TreeNodes
    {
        /// <summary>
        /// These are space-separated attribute lists, which the NodeInfo constructor splits into
        /// column names.
        /// </summary>
        private const string docDate = "Дата NДок НаимДок";
        private const string division = "НаимПодр ФИО Должность";

        /// <summary>
        /// This node is shared as a child of ДатаФорм, Дата and ДатаУтв. Static fields initialise
        /// in text order, so it must stay above the fields that use it, or they would receive null.
        /// </summary>
        private static readonly NodeInfo orgUpr = new NodeInfo("ОргУпр", "КодОргУпр НаимОргУпр Коммент");
        private static readonly NodeInfo funct = new NodeInfo("Функц", "КодФункц НаимФункц");
        /// <summary>
        /// ОцЭфф has four attribute columns of its own, followed by the division columns of its
        /// Подр child.
        /// </summary>
        private static readonly List<NodeInfo> ocEff = new List<NodeInfo> { new NodeInfo("ОцЭфф", "ДатаОц РезОц NДок Коммент", new NodeInfo("Подр", division)) };
        private static readonly List<NodeInfo> dataForm = new List<NodeInfo> { new NodeInfo("ДатаФорм", docDate, orgUpr) };
        private static readonly List<NodeInfo> korrMer = new List<NodeInfo> { new NodeInfo("КоррМер", "НаимМер Дата Срок Коммент") };
        private static readonly List<NodeInfo> dataDok = new List<NodeInfo> { new NodeInfo("Дата", docDate, orgUpr) };
        /// <summary>
        /// The three division roles share one attribute list and the same funct child.
        /// </summary>
        private static readonly List<NodeInfo> strPodr = new List<NodeInfo>
        {
            new NodeInfo("ПодрПрин", division, funct), new NodeInfo("ПодрУпр", division, funct), new NodeInfo("ПодрКонтр", division, funct)
        };
        /// <summary>
        /// The full ОргУпр adds the function and document (Полож) children to the plain orgUpr
        /// columns.
        /// </summary>
        private static readonly List<NodeInfo> orgUprFull = new List<NodeInfo> { new NodeInfo("ОргУпр", "КодОргУпр НаимОргУпр Коммент", funct, new NodeInfo("Полож", "НаимДок Дата")) };

        /// <summary>
        /// Each of the 14 keys maps to the node trees that make up that explanation's column
        /// blocks, in dictionary order.
        /// </summary>
        internal static readonly Dictionary<string, List<NodeInfo>> treeNodes1_17 = new Dictionary<string, List<NodeInfo>>
        {
            { "ПояснРук", new List<NodeInfo> { new NodeInfo("Руководитель", "ФИО Должность НаимПодр ДатаНазн NДок ДатаДок ДатаСогл Коммент") } },
            { "ПояснСцен", new List<NodeInfo> { new NodeInfo("Сцен", "НаимСцен ОписСцен Коммент") } },
            { "ПоясОцЭфф", ocEff },
            { "ПоясМетСтрат", new List<NodeInfo> { new NodeInfo("ДатаУтв", docDate, orgUpr) } },
            { "ПоясФормПредОтч", dataForm },
            { "ПоясКоррМер", korrMer },
            { "ПоясДатаДок", dataDok },
            { "ПоясПланФин", new List<NodeInfo> { new NodeInfo("План", "НаимПлан Дата") } },
            { "ПоясДостСигнЗнач", new List<NodeInfo> { new NodeInfo("ПорДейств", "НаимДейств Дата NДок Коммент", new NodeInfo("ТипНесобл", "ТипНесобл")) } },
            { "ПоясДатаПериод", new List<NodeInfo> { new NodeInfo("ДатаПериод", docDate, new NodeInfo("Периодичность", "КодПериод НаимПериод")) } },
            { "ПоясСтрПодр", strPodr },
            { "ПоясСтрКом", new List<NodeInfo> { new NodeInfo("Комит", "НаимКомит ДатаСозд Коммент", funct, new NodeInfo("СостКомит", "ФИО Должность НаимПодр Роль Коммент"), new NodeInfo("ПериодЗасед", "КодПериод НаимПериод")) } },
            { "ПоясОргУпр", orgUprFull },
            { "ПоясНарПрев", new List<NodeInfo> { new NodeInfo("НарПрев", "Дата Описание Меры Коммент") } }
        };

        /// <summary>
        /// These six keys reuse the same list instances as treeNodes1_17, so their structure is
        /// identical for forms 15 and 16.
        /// </summary>
        internal static readonly Dictionary<string, List<NodeInfo>> treeNodes15_16 = new Dictionary<string, List<NodeInfo>>
        {
            { "ПоясОцЭфф", ocEff },
            { "ПоясФормПредОтч", dataForm },
            { "ПоясКоррМер", korrMer },
            { "ПоясДатаДок", dataDok },
            { "ПоясСтрПодр", strPodr },
            { "ПоясОргУпр", orgUprFull }
        };
    }
}
