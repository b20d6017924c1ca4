/*
 * Collects every row of the form as an ИнойКод child, built from columns 2 and 3, under
 * CommonElements.InKodDokum. The container is created only when it is still null. Repeated calls
 * therefore append to the same element instead of replacing it, and a form with no rows leaves
 * InKodDokum untouched.
 */
using System.Xml.Linq;
using CnvSolsavanXmlAdvanced.CommonData;
using CnvSolsavanXmlAdvanced.CommonDirectConverter;
using CnvSolsavanXmlAdvanced.Converters.Cnv111BG.Data;

namespace CnvSolsavanXmlAdvanced.Converters.Cnv111BG.FormParser
{
    internal sealed class GLOSS_BG_INKOD : FormParserBase
    {
        #region Constructor

        internal GLOSS_BG_INKOD( CommonService commonService )
          : base( commonService )
        {
        }
        #endregion

        #region FormParserBase members

        internal override void ProcessForm( string formName )
        {
            var inKodDokumAttributes = CommonService.XsdService.GetAttrsByName( "ФVPODKBGДанныеVPODKBGИнКодДокумИнойКод" );
            CommonService.AspectFormReader.ReadFormWithAction( solsavanData =>
            {
                if ( CommonElements.InKodDokum == null )
                  CommonElements.InKodDokum = new XElement( ConverterDirect.Ns + "ИнКодДокум" );
                CommonElements.InKodDokum.Add( CommonService.XmlCreator.CreateXElement( "ИнойКод", solsavanData, inKodDokumAttributes, SolsavanAttributeInfo.Build.NumberSolsavanPos( 2, 3 ) ) );
            } );
        }
        #endregion
    }
}
