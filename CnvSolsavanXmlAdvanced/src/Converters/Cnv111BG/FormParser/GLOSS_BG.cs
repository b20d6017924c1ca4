/*
 * Reads the form's rows one at a time and builds a fresh ИдентДок element in
 * CommonElements.IdentPrikrDok. Column 14 of each row decides what the row does. A "1" adds a new
 * ОписаниеДок child, while a "2" attaches a КодДок to the most recently added ОписаниеДок. Rows
 * with any other value are ignored. A "2" row therefore needs a "1" row before it, because Last()
 * on an element with no children throws.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using CnvSolsavanXmlAdvanced.CommonData;
using CnvSolsavanXmlAdvanced.CommonDirectConverter;
using CnvSolsavanXmlAdvanced.Converters.Cnv111BG.Data;

namespace CnvSolsavanXmlAdvanced.Converters.Cnv111BG.FormParser
{
    internal sealed class GLOSS_BG : FormParserBase
    {
        #region Constructor
        internal GLOSS_BG( CommonService commonService )
          : base( commonService )
        {
        }

        #endregion

        #region FormParserBase members
        internal override void ProcessForm( string formName )
        {
            // A new element is assigned on every call, so anything built by an earlier ProcessForm
            // is discarded.
            CommonElements.IdentPrikrDok = new XElement( ConverterDirect.Ns + "ИдентДок" );

            // The attribute descriptions are looked up once, before reading starts, and are reused
            // for every "1" row.
            var identDokAttributes = CommonService.XsdService.GetAttrsByName( "ФVPODKBGДанныеVPODKBGИдентДокОписаниеДок" );
            CommonService.AspectFormReader.ReadFormWithAction( solsavanData =>
            {
                // The row is stored in SolsavanData because the private helpers below read the
                // current row from it rather than taking a parameter.
                SolsavanData = solsavanData;
                if ( IsNextDescrDoc() )
                {
                    // Only columns 0–6, 9, 12 and 13 feed the attributes, and column 10 is handled
                    // separately below.
                    var opiskaDok = CommonService.XmlCreator.CreateXElement( "ОписаниеДок", solsavanData, identDokAttributes, SolsavanAttributeInfo.Build.NumberSolsavanPos( 0, 1, 2, 3, 4, 5, 6, 9, 12, 13 ) );
                    // A non-empty column 10 is appended to the file name with an underscore. For
                    // example, ИмяФайлаДок "doc" and column 10 "2" give "doc_2". This assumes
                    // CreateXElement produced an ИмяФайлаДок attribute.
                    if ( !string.IsNullOrEmpty( SolsavanData[ 10 ] ) )
                    {
                        XAttribute att = opiskaDok.Attribute( "ИмяФайлаДок" );
                        att.Value = att.Value + "_" + SolsavanData[ 10 ];
                    }

                    CommonElements.IdentPrikrDok.Add( opiskaDok );
                }
                else if ( IsCodeDoc() )
                {
                    // The code belongs to the document described by the nearest preceding "1" row.
                    CommonElements.IdentPrikrDok.Elements().Last().Add( new XElement( ConverterDirect.Ns + "КодДок", new XAttribute( "КодДок", GetCodeDoc() ) ) );
                }
            } );
        }
        #endregion

        #region Private methods

        private bool IsNextDescrDoc()
        {
            return SolsavanData[ 14 ] == "1";
        }

        private bool IsCodeDoc()
        {
            return SolsavanData[ 14 ] == "2";
        } 

        private string GetCodeDoc()
        {
            // Column 8 wins when it has a value, and column 7 is the fallback, so a row with both
            // filled reports column 8.
            return String.IsNullOrEmpty( SolsavanData[ 8 ] ) ? SolsavanData[ 7 ] : SolsavanData[ 8 ];
        } 
        #endregion
    }
}
