/*
 * Gives the question numbers for each part-1 form, from R1_BG_1 to R1_BG_17, in the order they are
 * written. The keys match the form names registered in Cnv111BG_Direct.
 */
using System.Collections.Generic;

namespace CnvSolsavanXmlAdvanced.Converters.Cnv111BG.Data.Reverse.Part1
{
    /// <summary>
    /// Номера вопросов каждой формы раздела 1 в порядке вывода
    /// </summary>
    internal static class QuestionsForms
    {
        /// <summary>
        /// Forms 1–13 list no questions. R1_BG_14 and R1_BG_17 list one each, R1_BG_15 lists 14 and
        /// R1_BG_16 lists 12.
        /// </summary>
        internal static readonly Dictionary<string, List<string>> questionsNumbers = new Dictionary<string, List<string>>
        {
            { "R1_BG_1", new List<string>() },
            { "R1_BG_2", new List<string>() },
            { "R1_BG_3", new List<string>() },
            { "R1_BG_4", new List<string>() },
            { "R1_BG_5", new List<string>() },
            { "R1_BG_6", new List<string>() },
            { "R1_BG_7", new List<string>() },
            { "R1_BG_8", new List<string>() },
            { "R1_BG_9", new List<string>() },
            { "R1_BG_10", new List<string>() },
            { "R1_BG_11", new List<string>() },
            { "R1_BG_12", new List<string>() },
            { "R1_BG_13", new List<string>() },
            { "R1_BG_14", new List<string> { "ПУР 3.292" } },
            { "R1_BG_15", new List<string> { "ПУР 3.360", "ПУР 3.361", "ПУР 3.371", "ПУР 3.372", "ПУР 3.374", "ПУР 3.380", "ПУР 3.381", "ПУР 3.382", "ПУР 3.384", "ПУР 3.385", "ПУР 3.386", "ПУР 3.388", "ПУР 3.389", "ПУР 3.390" } },
            { "R1_BG_16", new List<string> { "ПУР 3.396", "ПУР 3.397", "ПУР 3.405", "ПУР 3.406", "ПУР 3.408", "ПУР 3.410", "ПУР 3.411", "ПУР 3.412", "ПУР 3.413", "ПУР 3.415", "ПУР 3.416", "ПУР 3.417" } },
            { "R1_BG_17", new List<string> { "ПР 4.6" } }
        };
    }
}
