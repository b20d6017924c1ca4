/*
 * Holds two fixed lists of date templates that keep the literal "XX" year placeholder and "+N"
 * suffixes, plus AmountInfo, which pairs an element name and offset with a list of attribute
 * descriptions.
 */
using System.Collections.Generic;

namespace CnvSolsavanXmlAdvanced.Converters.Cnv111BG.Data.Direct.Part2
{
    internal static class PeriodDate
    {
        internal static readonly List<string> DatesOnePlanYear = new List<string>() { "01.04.20XX" , "01.07.20XX" , "01.10.20XX" , "01.01.20XX+1"  };
        /// <summary>
        /// Repeats the four entries of DatesOnePlanYear and appends two more, six in all.
        /// </summary>
        internal static readonly List<string> DatesTreePlanYear = new List<string>() { "01.04.20XX" , "01.07.20XX" , "01.10.20XX" , "01.01.20XX+1" , "01.01.20XX+2", "01.01.20XX+3" };
    }
    internal class AmountInfo
    {
        public AmountInfo(string elementName, int solsavanOffset, List<CommonData.AttributeInfo> attributes)
        {
            ElementName = elementName;
            SolsavanOffset = solsavanOffset;
            Attributes = attributes;
        }

        internal string ElementName { get; private set; }
        internal int SolsavanOffset { get; private set; }
        internal List<CommonData.AttributeInfo> Attributes { get; private set; }
    }
}
