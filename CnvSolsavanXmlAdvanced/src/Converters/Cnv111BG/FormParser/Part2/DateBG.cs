/*
 * Turns a date template that holds an XX year placeholder into a yyyy-MM-dd string, using the
 * AccountingPeriod that a subclass sets.
 */
using System;
using CnvSolsavanXmlAdvanced.CommonDirectConverter;

namespace CnvSolsavanXmlAdvanced.Converters.Cnv111BG.FormParser.Part2
{
    internal class DateBG
    {
        protected int AccountingPeriod { private get; set; }

        internal string GetDate(string dateXX)
        {
            string date;

            // When characters 3-4 read 01, the template ends in '+N' and the year becomes
            // AccountingPeriod + N. Replacing XX with two digits keeps the length, so the '+'
            // index still marks where to cut. Example: 31.01.XX+1 with period 2023 gives 31.01.24.
            if (dateXX.Substring(3, 2) == "01")
            {
                int beginIndexOfPlus = dateXX.IndexOf('+');
                int planSetDate = Convert.ToInt32(dateXX.Substring(beginIndexOfPlus + 1));
                date = dateXX.Replace("XX", (AccountingPeriod + planSetDate).ToString().Substring(2));
                date = date.Substring(0, beginIndexOfPlus);
            }
            else
            {
                date = dateXX.Replace("XX", AccountingPeriod.ToString().Substring(2));
            }

            return Convert.ToDateTime(date).ToString("yyyy-MM-dd");
        }
    }
}
