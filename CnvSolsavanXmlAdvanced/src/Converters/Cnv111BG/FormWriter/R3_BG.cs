/*
 * Writes one header line per document-type element, then one line per technical document inside
 * it. Both kinds of line begin with the code pair from DocCodes. Each document's name, approval
 * date, authority and file name come from the ИдентДок entry in the input XML that has the same
 * NТехнДок, and the trailing "1" or "2" marks header and detail lines.
 */
using System.Linq;
using System.Xml.Linq;
using CnvSolsavanXmlAdvanced.CommonReverseConverter;
using CnvSolsavanXmlAdvanced.Converters.Cnv111BG.FormWriter.FileCode;
using CnvSolsavanXmlAdvanced.Extensions;
using CnvSolsavanXmlAdvanced.Services.IOService;
using CnvSolsavanXmlAdvanced.Services.XsdService;

namespace CnvSolsavanXmlAdvanced.Converters.Cnv111BG.FormWriter
{
    internal sealed class R3_BG : FormWriterBase
    {
        #region Fields

        private readonly DocCodes docCodes;

        #endregion

        #region Constructor

        internal R3_BG( XElement usingData, Writer writer, AXsd xsdService )
          : base( usingData, writer, xsdService )
        {
            docCodes = new DocCodes();
        }


        #endregion

        #region Internal methods

        internal override void WriteForm( string formName )
        {
            Writer.WriteForm( UsedData, formName, () =>
            {
                foreach ( XElement sprVidDoc in UsedData.Elements() )
                {
                    var codes = docCodes.GetInCodeDoc( sprVidDoc );
                    // Six empty columns stand in for the number and the five document attributes
                    // written on detail lines.
                    Writer.WriteLineData( codes, new string[6], new[] { "1" } );

                    foreach ( var ntehDoc in sprVidDoc.Elements() )
                    {
                        // The input XML must contain ДанныеVPODKBG/ИдентДок, since a missing level
                        // makes the chained Element call throw. The first entry with a matching
                        // number is used.
                        var identDok = ConverterReverse.InputXml.Root.Element( ConverterReverse.Ns + "ДанныеVPODKBG" ).Element( ConverterReverse.Ns + "ИдентДок" ).Elements()
                          .FirstOrDefault( x => x.GetAttrValue( "NТехнДок" ) == ntehDoc.GetAttrValue( "NТехнДок" ) );
                        Writer.WriteLineData( codes, new[] { ntehDoc.GetAttrValue( "NТехнДок" ) }, identDok.GetAttrValues( "НаимДок", "ДатаУтвДок", "КодОргана", "НаимИнОргана", "ИмяФайлаДок" ), new[] { "2" } );
                    }
                }
            } );
        }

        #endregion
    }
}
