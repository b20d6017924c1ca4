/*
 * Fills derived cells of a function row in place and returns the same array, which needs at least
 * five cells.
 */
namespace CnvSolsavanXmlAdvanced.Converters.Cnv111.FormWriter.Common
{
    using CnvSolsavanXmlAdvanced.Extensions;
    using CnvSolsavanXmlAdvanced.Services.IOService;
    using System.Collections.Concurrent;

    internal sealed class FunctionPreparator
    {
        internal string[] Prepare(string[] function)
        {
            // A non-empty cell 4 wins: cell 0 is copied to cell 3 and no lookup happens. Otherwise
            // a non-empty cell 0 is looked up in Voc.functions, and the two values of its tuple
            // fill cells 1 and 2.
            if (IsOtherFunction(function[4]))
            {
                function[3] = function[0];
            }
            else if (CheckEmptyFunction(function[0]))
            {
                function[1] = Data.Voc.functions[function[0]].Item1;
                function[2] = Data.Voc.functions[function[0]].Item2;
            }

            return function;
        }

        private bool CheckEmptyFunction(string funcCode)
        {
            return !string.IsNullOrEmpty(funcCode);
        }

        private bool IsOtherFunction(string funcCode)
        {
            return !string.IsNullOrEmpty(funcCode);
        }
    }
}
