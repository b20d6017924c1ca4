/*
 * Writes one line per child of UsedData, holding its НомСтроки, ОблНеСоотУк and СрокУстр attribute
 * values in that order.
 */
using System.Xml.Linq;
using CnvSolsavanXmlAdvanced.CommonReverseConverter;
using CnvSolsavanXmlAdvanced.Extensions;
using CnvSolsavanXmlAdvanced.Services.IOService;
using CnvSolsavanXmlAdvanced.Services.XsdService;

namespace CnvSolsavanXmlAdvanced.Converters.Cnv111BG.FormWriter
{
  internal sealed class R4_BG : FormWriterBase
  {

    #region Constructor

    internal R4_BG( XElement usingData, Writer writer, AXsd xsdService )
      : base( usingData, writer, xsdService )
    {
    }

    #endregion

    #region Internal methods

    internal override void WriteForm( string formName )
    {
      Writer.WriteForm( UsedData, formName, () =>
      {
        foreach ( XElement structure in UsedData.Elements() )
        {
          Writer.WriteLineData( structure.GetAttrValues( "НомСтроки", "ОблНеСоотУк", "СрокУстр" ) );
        }
      } );
    }

    #endregion
  }
}
