/*
 * Reads a protocol code, either as a number or as text, and a list of data values from one input
 * string.
 */
using System.Collections.Generic;

namespace CnvSolsavanXmlAdvanced.Services.SolsavanService
{
    public interface ISolsavanDirect
    {
        int GetProtocolCode(string currentSolsavanString);

        string GetProtocolCodeFromSolsavanString(string currentSolsavanString);

        List<string> GetSolsavanDataFromString(string currentSolsavanString);
    }
}
