/*
 * Writes one form as a header line per country group followed by one line per parameter in that
 * group. The first group gets the "Данные по России" label and codes 1,1,1, and every later group
 * gets the other-countries label and codes 3,2,1. Parameter lines carry up to six Знач values
 * padded to six columns, and their row codes depend on whether the line is the first in its group.
 * firstCountry is an instance field that WriteForm never resets, so only the first group this
 * instance ever writes is treated as Russia.
 */
using System.Linq;
using System.Xml.Linq;
using CnvSolsavanXmlAdvanced.CommonReverseConverter;
using CnvSolsavanXmlAdvanced.Extensions;
using CnvSolsavanXmlAdvanced.Services.IOService;
using CnvSolsavanXmlAdvanced.Services.XsdService;

namespace CnvSolsavanXmlAdvanced.Converters.Cnv111BG.FormWriter
{
    internal sealed class R2_BG_66_79 : FormWriterBase
    {
        #region Fields

        private bool firstSubRow = true;
        private bool firstCountry = true;

        #endregion

        #region Constructor

        internal R2_BG_66_79( XElement usingData, Writer writer, AXsd xsdService )
          : base( usingData, writer, xsdService )
        {
        }

        #endregion

        #region Internal methods

        internal override void WriteForm( string formName )
        {
            Writer.WriteForm( UsedData, formName, () =>
            {
                foreach ( XElement ustanovkaVuplat in UsedData.Elements() )
                {
                    // Reset per group so that the first parameter line of each group gets the "2"
                    // marker in its third code.
                    firstSubRow = true;
                    Writer.WriteLineData(
                      ustanovkaVuplat.GetAttrValues( "НомСтроки", "КодСтраны" ),
                      firstCountry ? new[] { "", "Данные по России" } : new[] { "", "Данные по прочим странам" },
                      new string[11],
                      GetCountryCodes()
                    );

                    foreach ( XElement informationStructure in ustanovkaVuplat.Elements() )
                    {
                        Writer.WriteLineData(
                          new[] { informationStructure.GetAttrValue( "НомСтроки" ) },
                          new string[3],
                          informationStructure.GetAttrValues( "НаимПарам", "ЕдИзм", "КодВал", "НаимДрЕдИзм" ),
                          informationStructure.Elements().Select( x => x.GetAttrValue( "Знач" ) ).ToList().Pad( 6, null ),
                          new[] { informationStructure.GetAttrValue( "Коммент" ) },
                          GetSubRowCodes()
                        );
                    }
                    // Cleared only after the group's parameter lines, so those lines still use the
                    // first-group code "1".
                    firstCountry = false;
                }
            } );
        }

        #endregion

        #region Private methods

        private string[] GetCountryCodes()
        {
            if ( !firstCountry )
                return new[] { "3", "2", "1", "" };
            return new[] { "1", "1", "1", "" };
        }

        private string[] GetSubRowCodes()
        {
            if ( firstSubRow )
            {
                firstSubRow = false;
                // The second code is "1" in the first group and "2" in later groups. The first
                // line of a group ends with "2", "" and later lines with "0", "2".
                return new[] { "2", firstCountry ? "1" : "2", "2", "" };
            }
            return new[] { "2", firstCountry ? "1" : "2", "0", "2" };
        }

        #endregion
    }
}
