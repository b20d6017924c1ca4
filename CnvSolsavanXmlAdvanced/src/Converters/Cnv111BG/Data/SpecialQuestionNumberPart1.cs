/*
 * Maps each part-1 explanation element to the question numbers that need it. CommonElements builds
 * its collectors from these keys, so the key order here is the order the explanations are output.
 */
using System.Collections.Generic;
using CnvSolsavanXmlAdvanced.Converters.Cnv111BG.Data.Direct.Part1;

namespace CnvSolsavanXmlAdvanced.Converters.Cnv111BG.Data
{
    /// <summary>
    /// Номера вопросов раздела 1, для которых заполняется пояснение (ключ - элемент пояснения, в порядке вывода)
    /// </summary>
    internal static class SpecialQuestionNumberPart1
    {
        /// <summary>
        /// Of the 15 keys, only ПояснРиск lists a question: ПУР 3.292, which is also the only
        /// question of form R1_BG_14.
        /// </summary>
        internal static readonly Dictionary<string, List<string>> specialQuestions1_17 = new Dictionary<string, List<string>>
        {
            { "ПояснРиск", new List<string> { "ПУР 3.292" } },
            { "ПояснРук", new List<string>() },
            { "ПояснСцен", new List<string>() },
            { "ПоясОцЭфф", new List<string>() },
            { "ПоясМетСтрат", new List<string>() },
            { "ПоясФормПредОтч", new List<string>() },
            { "ПоясКоррМер", new List<string>() },
            { "ПоясДатаДок", new List<string>() },
            { "ПоясПланФин", new List<string>() },
            { "ПоясДостСигнЗнач", new List<string>() },
            { "ПоясДатаПериод", new List<string>() },
            { "ПоясСтрПодр", new List<string>() },
            { "ПоясСтрКом", new List<string>() },
            { "ПоясОргУпр", new List<string>() },
            { "ПоясНарПрев", new List<string>() }
        };

        /// <summary>
        /// The six keys are the same as in TreeNodes.treeNodes15_16. The values are the lists held
        /// by SpecialQuestionNumberPart1_15_16.
        /// </summary>
        internal static readonly Dictionary<string, List<string>> specialQuestions15_16 = new Dictionary<string, List<string>>
        {
            { "ПоясОцЭфф", SpecialQuestionNumberPart1_15_16.explainOcEff },
            { "ПоясФормПредОтч", SpecialQuestionNumberPart1_15_16.explainFormPredOtch },
            { "ПоясКоррМер", SpecialQuestionNumberPart1_15_16.explainKorrMer },
            { "ПоясДатаДок", SpecialQuestionNumberPart1_15_16.explainDataDok },
            { "ПоясСтрПодр", SpecialQuestionNumberPart1_15_16.explainStrPodr },
            { "ПоясОргУпр", SpecialQuestionNumberPart1_15_16.explainOrgUpr }
        };
    }
}
