/*
 * Holds passport series, number, issuer and issue date as strings and writes them as attributes of
 * one Паспорт element. The issue date is converted through Common.CnvStrDateToDisDate and written
 * with WriteOptAttr; the other three use WriteAttributeString.
 */
using System.Xml;

namespace CnvSolsavanXML7504
{
    /// <summary>
    /// Паспортные данные
    /// </summary>
    public class Passport
    {
        public string Series { get; set; }
        public string Number { get; set; }

        public string Vydan { get; set; }

        public string DateVyd { get; set; }

        public void ToXml(XmlWriter xmlWriter)
        {
            xmlWriter.WriteStartElement("Паспорт");
            xmlWriter.WriteAttributeString("СерияП", Series);
            xmlWriter.WriteAttributeString("НомерП", Number);
            xmlWriter.WriteAttributeString("ВыданП", Vydan);
            xmlWriter.WriteOptAttr("ДатаВыдачиП", Common.CnvStrDateToDisDate(DateVyd));
            xmlWriter.WriteEndElement();
        }
    }
}
