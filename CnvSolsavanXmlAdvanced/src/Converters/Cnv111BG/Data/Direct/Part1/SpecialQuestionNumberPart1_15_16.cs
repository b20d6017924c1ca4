/*
 * Fixed groups of question-number strings, each group a separate static list that code elsewhere
 * can test a question number against. The fields are readonly references only, so any code that
 * adds to or removes from a list changes it for every later reader.
 */
using System.Collections.Generic;
namespace CnvSolsavanXmlAdvanced.Converters.Cnv111BG.Data.Direct.Part1
{
    internal static class SpecialQuestionNumberPart1_15_16
    {
        internal static readonly List<string> explainOcEff = new List<string>() { "ПУР 3.382" };
        internal static readonly List<string> explainFormPredOtch = new List<string>() { "ПУР 3.386", "ПУР 3.413", "ПУР 3.415", "ПУР 3.416", "ПУР 3.417" , "ПУР 3.388" , "ПУР 3.389" , "ПУР 3.390" };
        internal static readonly List<string> explainKorrMer = new List<string>() { "ПУР 3.384" , "ПУР 3.411" };
        internal static readonly List<string> explainDataDok = new List<string>() { "ПУР 3.371" , "ПУР 3.374" , "ПУР 3.380" , "ПУР 3.385" , "ПУР 3.405" , "ПУР 3.408" , "ПУР 3.410" , "ПУР 3.412" , "ПУР 3.372" , "ПУР 3.381" , "ПУР 3.406"  };
        internal static readonly List<string> explainStrPodr = new List<string>() { "ПУР 3.360" , "ПУР 3.396" };
        internal static readonly List<string> explainOrgUpr = new List<string>() { "ПУР 3.361" ,  "ПУР 3.397" };
    }
}
