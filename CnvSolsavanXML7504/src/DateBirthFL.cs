/*
 * Holds a person's birth date and place of birth as raw strings and writes them as one РождениеФЛ
 * element with attributes. When the birth date is empty or null, the whole element is left out, so
 * callers can call ToXml without checking first.
 */
using System.Xml;

namespace CnvSolsavanXML7504
{
    public struct DateBirthFL
    {
        public string DateBirth { get; set; }

        public string CountryBirth { get; set; }

        public string Subject { get; set; }

        public string District { get; set; }

        public string TypeNP { get; set; }

        public string NasPunct { get; set; }

        public void ToXml(XmlWriter xmlWriter)
        {
            // With no birth date nothing is written, not even an empty element, whatever the place
            // fields hold.
            if (string.IsNullOrEmpty(DateBirth)) return;

            xmlWriter.WriteStartElement("РождениеФЛ");
            xmlWriter.WriteAttributeString("ДатаРождения", Common.CnvStrDateToDisDate(DateBirth));
            xmlWriter.WriteAttributeString("СтранаРождФЛ", CountryBirth);
            xmlWriter.WriteOptAttr("Субъект", Subject);
            xmlWriter.WriteOptAttr("Район", District);
            xmlWriter.WriteAttributeString("ТипНП", TypeNP);
            xmlWriter.WriteAttributeString("НаселенныйПункт", NasPunct);
            xmlWriter.WriteEndElement();
        }
    }
}
