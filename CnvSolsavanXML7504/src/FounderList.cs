/*
 * Writes the header of a founders list as a СписокУчУчр element carrying direction, composition
 * and participant counts. A nested Удостоверено element names who certified the list and when. All
 * values are set by the caller through the properties.
 */
using System.Xml;

namespace CnvSolsavanXML7504
{
    public class FounderList
    {
        public string Naprav { get; set; }

        public string SostavSpis { get; set; }

        public int CountUch { get; set; }

        public int CountUchD1 { get; set; }
        public string BnkRukFam { get; set; }
        public string BnkRukIm { get; set; }
        public string BnkRukOt { get; set; }

        public string DtPrinSpis { get; set; }

        public void ToXml(XmlWriter xmlWriter)
        {
            xmlWriter.WriteStartElement("СписокУчУчр");
            xmlWriter.WriteAttributeString("КодНаправленияСписка", Naprav);
            xmlWriter.WriteAttributeString("СОСТАВСПИСКА", SostavSpis);
            xmlWriter.WriteAttributeString("ВсегоУчастников", CountUch.ToString());
            xmlWriter.WriteAttributeString("КолУчастниковД1", CountUchD1.ToString());
            // Удостоверено is opened after all four list attributes, because attributes cannot be
            // added to СписокУчУчр once it has a child. Only its date is converted through
            // Common.CnvStrDateToDisDate; the name parts are written as stored.
            xmlWriter.WriteStartElement("Удостоверено");
            xmlWriter.WriteAttributeString("ФамилияУдосСогл", BnkRukFam);
            xmlWriter.WriteAttributeString("ИмяУдосСогл", BnkRukIm);
            xmlWriter.WriteAttributeString("ОтчествоУдосСогл", BnkRukOt);
            xmlWriter.WriteAttributeString("ДатаУдосСогл", Common.CnvStrDateToDisDate(DtPrinSpis));
            xmlWriter.WriteEndElement();
            xmlWriter.WriteEndElement();
        }
    }
}
