using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace CnvSolsavanXmlAdvanced.Converters.Cnv111BG.Data
{
    /// <summary>
    /// Элементы, которые собираются несколькими формами и вставляются в ДанныеVPODKBG позже
    /// </summary>
    internal static class CommonElements
    {
        /// <summary>
        /// Set by one form parser and added to the document later. Null means the current document
        /// has no such element. Reset in Cnv111BG_Direct.CreateSpecialFormParsers.
        /// </summary>
        internal static XElement IdentPrikrDok { get; set; }

        internal static XElement InKodDokum { get; set; }

        // ключи - пояснения в порядке вывода, значения - элементы NВопроса
        internal static Dictionary<string, List<XElement>> SubPart15_16Elements { get; } =
            SpecialQuestionNumberPart1.specialQuestions15_16.Keys.ToDictionary(x => x, x => new List<XElement>());

        /// <summary>
        /// The keys mirror SpecialQuestionNumberPart1.specialQuestions1_17, so adding a key there
        /// also adds a list here.
        /// </summary>
        internal static Dictionary<string, List<XElement>> SubPart1_17Elements { get; } =
            SpecialQuestionNumberPart1.specialQuestions1_17.Keys.ToDictionary(x => x, x => new List<XElement>());
    }
}
