/*
 * Splits a document code into a two-slot pair. The code goes in the second slot when it also
 * appears as an ИнКодДок under ИнКодДокум in the reverse data, and in the first slot otherwise.
 * The other slot is always "".
 */
using System.Linq;
using System.Xml.Linq;
using CnvSolsavanXmlAdvanced.Extensions;

namespace CnvSolsavanXmlAdvanced.Converters.Cnv111BG.FormWriter.FileCode
{
    internal class DocCodes
    {
        #region Internal methods

        internal string[] GetInCodeDoc( XElement codeDoc )
        {
            //если в sprVidDoc есть код в ИнКодДокумен то ставим этот код в НашКод
            XElement inKodDok = ConverterReverse.Data.Element( ConverterReverse.Ns + "ИнКодДокум" );
            // With no ИнКодДокум section, the code always lands in the first slot.
            if ( inKodDok != null && inKodDok.Elements().Any( x => x.GetAttrValue( "ИнКодДок" ) == codeDoc.GetAttrValue( "КодДок" ) ) )
                    return new[] { "", codeDoc.GetAttrValue( "КодДок" ) };

            return new[] { codeDoc.GetAttrValue( "КодДок" ), "" };
        }
        #endregion 
    }
}
