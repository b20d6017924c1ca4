/*
 * Resolves a risk code to its НаимИнЗнРиска by searching the children of Раздел2/ПР2.2 for a
 * matching КодРиска. Used by BlocksCreator for the risk block. An empty code gives "", and a
 * missing section or no match gives null.
 */
using System.Linq;
using System.Xml.Linq;
using CnvSolsavanXmlAdvanced.Extensions;

namespace CnvSolsavanXmlAdvanced.Converters.Cnv111BG.FormWriter.Part2
{
    internal sealed class RiskProducer : IProducable
    {
        #region Implementation of IProducable

        public string ProduceName( string riskCode )
        {
            if ( riskCode == "" ) return "";

            XElement risk = ConverterReverse.Data.Element( ConverterReverse.Ns + "Раздел2" )?.Element( ConverterReverse.Ns + "ПР2.2" )?.Elements()
              .FirstOrDefault( x => x.GetAttrValue( "КодРиска" ) == riskCode );
            if ( risk == null ) return null;

            return risk.GetAttrValue( "НаимИнЗнРиска" );
        }

        #endregion 
    }
}
