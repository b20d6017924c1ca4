/*
 * Resolves a participant number to its name by searching the Участники children of Раздел2/ПР2.1
 * in the reverse data for a matching NппУч. An empty number gives "", while a missing section or
 * no match gives null, so callers see two different "no name" results.
 */
using System.Linq;
using System.Xml.Linq;
using CnvSolsavanXmlAdvanced.Extensions;

namespace CnvSolsavanXmlAdvanced.Converters.Cnv111BG.FormWriter.Part2
{
    internal sealed class ParticipantProducer : IProducable
    {
        #region Implementation of IProducible

        public string ProduceName( string participantNumber )
        {
            if ( participantNumber == "" ) return "";

            XElement participant = ConverterReverse.Data.Element( ConverterReverse.Ns + "Раздел2" )?.Element( ConverterReverse.Ns + "ПР2.1" )?.Elements()
              .FirstOrDefault( x => x.Name.LocalName == "Участники" && x.GetAttrValue( "NппУч" ) == participantNumber );
            if ( participant == null ) return null;

            return participant.GetAttrValue( "Наим" );
        }

        #endregion
    }
}
