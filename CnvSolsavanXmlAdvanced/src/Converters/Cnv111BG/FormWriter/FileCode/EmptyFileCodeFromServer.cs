/*
 * Supplies the IFileCode answer used when no lookup is wanted: two empty strings for any file
 * name.
 */
namespace CnvSolsavanXmlAdvanced.Converters.Cnv111BG.FormWriter.FileCode
{
    internal sealed class EmptyFileCodeFromServer : IFileCode
    {
        #region Implementation of IFileCode

        public string[] GetFileCode( string fileName )
        {
            return new[] { "", "" };
        }

        #endregion
    }
}
