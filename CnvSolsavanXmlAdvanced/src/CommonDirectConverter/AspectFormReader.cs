/*
 * Passes each data row of the current form, split into fields, to a caller-supplied action until
 * the END_FORM line, keeping a shared row counter as it goes.
 */
using CnvSolsavanXmlAdvanced.Services.IOService;
using CnvSolsavanXmlAdvanced.Services.SolsavanService;
using System;
using System.Collections.Generic;

namespace CnvSolsavanXmlAdvanced.CommonDirectConverter
{
    internal sealed class AspectFormReader
    {
        private readonly ISolsavanDirect solsavanDirect;
        private readonly IForwardReader forwardReader;

        private string currentSolsavanString;

        internal AspectFormReader(IForwardReader forwardReader, ISolsavanDirect solsavanDirect)
        {
            this.forwardReader = forwardReader;
            this.solsavanDirect = solsavanDirect;
        }

        internal void ReadFormWithAction(Action<List<string>> action)
        {
            // The static counter restarts for every form, so during the action it holds the
            // zero-based index of the row being handled; the END_FORM line is read but not passed
            // on.
            Converter.RowProcessing = 0;
			while (!(currentSolsavanString = forwardReader.ReadLineFromSolsavanFile()).StartsWith("END_FORM"))
			{
                action.Invoke(solsavanDirect.GetSolsavanDataFromString(currentSolsavanString));
                Converter.RowProcessing++;
            }
        }
    }
}
