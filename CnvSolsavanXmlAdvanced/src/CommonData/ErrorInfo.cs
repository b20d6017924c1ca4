/*
 * Pairs an error message with a code left-padded with zeros to six characters; for example, "12"
 * becomes "000012".
 */
namespace CnvSolsavanXmlAdvanced.CommonData
{
    internal sealed class ErrorInfo
    {
        internal ErrorInfo(string code, string message)
        {
            Message = message;
            Code = code.PadLeft(6, '0');
        }

        internal string Message { get; set; }
        internal string Code { get; private set; }
    }
}
