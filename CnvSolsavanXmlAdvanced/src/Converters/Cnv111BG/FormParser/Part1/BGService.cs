/*
 * Keeps a shared map from parent element name to that parent's list of question elements. It
 * appends a new NВопроса element to a list when the list is empty or its last element has a
 * different NВопроса value. Consecutive rows with the same question number therefore share one
 * element, but the sequence 1, 2, 1 produces three elements.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using CnvSolsavanXmlAdvanced.CommonDirectConverter;

namespace CnvSolsavanXmlAdvanced.Converters.Cnv111BG.FormParser.Part1
{
    internal sealed class BGService
    {
        public BGService(Dictionary<string, List<XElement>> subPartElements)
        {
            SubPartElements = subPartElements;
        }
        internal Dictionary<string, List<XElement>> SubPartElements { get; private set; }

        internal void UpdateQuestionNumberIfNeed(string parentElementName, string questionNumberFromSolsavan)
        {
            // The empty check must come first: it short-circuits the OR, so NeedAddNextQuestion
            // never indexes Count - 1 = -1. A parent name missing from the map throws
            // KeyNotFoundException.
            if (IsEmptyQuestions(parentElementName) || NeedAddNextQuestion(parentElementName, questionNumberFromSolsavan))
            {
                XElement nVopr = new XElement(ConverterDirect.Ns + "NВопроса", new XAttribute("NВопроса", questionNumberFromSolsavan));
                SubPartElements[parentElementName].Add(nVopr);
            }
        }

        private bool IsEmptyQuestions(string parentElementName)
        {
            return SubPartElements[parentElementName].Count == 0;
        }

        private bool NeedAddNextQuestion(string parentElementName, string questionNumberFromSolsavan)
        {
            int lastElementNumber = SubPartElements[parentElementName].Count - 1;
            return SubPartElements[parentElementName][lastElementNumber].Attribute("NВопроса").Value != questionNumberFromSolsavan;
        }
    }
}
