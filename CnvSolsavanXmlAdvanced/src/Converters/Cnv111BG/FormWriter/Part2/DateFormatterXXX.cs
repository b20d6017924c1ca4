/*
 * Keeps the first eight characters and appends "XX", plus "+1" when the value begins with "01.01".
 * Inputs shorter than eight characters make Substring throw.
 */
namespace CnvSolsavanXmlAdvanced.Converters.Cnv111BG.FormWriter.Part2
{
    internal sealed class DateFormatterXXX 
    {
        #region Internal methods

        internal string GetDateXXX( string date )
        {
            string toChange = date.Substring( 0, 8 ) + "XX";
            if ( toChange.StartsWith( "01.01" ) )
                toChange += "+1";
            return toChange;
        }

        #endregion 
    }
}
