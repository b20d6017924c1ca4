/*
 * Writes the report compiler block: a Составитель element with the organisation's identifiers,
 * name, address and signing date as attributes. Nested Руководитель and Исполнитель elements
 * follow, each with position and full name, and the second also with a phone. All values are set
 * by the caller, and only the signing date is converted, through Common.CnvStrDateToDisDate.
 */
using System.Xml;

namespace CnvSolsavanXML7504
{
    public class Sost
    {
        public string BnkRegn { get; set; }

        public string KodTU { get; set; }

        public string BikKo { get; set; }

        public string Okato { get; set; }

        public string Okpo { get; set; }

        public string BnkMNSNUM { get; set; }

        public string BnkSname { get; set; }

        public string BnkAdrj { get; set; }

        public string DtPrinSpis { get; set; }

        public string BnkRukDlg { get; set; }

        public string BnkRukFio { get; set; }

        public string RepOiDolg { get; set; }

        public string RepOiFio { get; set; }

        public string RepOiPhone { get; set; }

        public void ToXml(XmlWriter xmlWriter)
        {
            xmlWriter.WriteStartElement("Составитель");
            // ВидОрг is always the literal "КО" and КодОрг is always written. The identifiers,
            // name and address that follow go through WriteOptAttr.
            xmlWriter.WriteAttributeString("ВидОрг", "КО");
            xmlWriter.WriteAttributeString("КодОрг", BnkRegn);
            xmlWriter.WriteOptAttr("КодТУ", KodTU);
            xmlWriter.WriteOptAttr("БИК", BikKo);
            xmlWriter.WriteOptAttr("ОКАТО", Okato);
            xmlWriter.WriteOptAttr("ОКПО", Okpo);
            xmlWriter.WriteOptAttr("ОГРН", BnkMNSNUM);
            xmlWriter.WriteOptAttr("СокрНаимен", BnkSname);
            xmlWriter.WriteOptAttr("Адрес", BnkAdrj);
            // Every attribute of Составитель, including this date, must be written before
            // Руководитель starts, because XmlWriter accepts no attributes after child content.
            xmlWriter.WriteAttributeString("ДатаПодписания", Common.CnvStrDateToDisDate(DtPrinSpis));
            xmlWriter.WriteStartElement("Руководитель");
            xmlWriter.WriteAttributeString("Должность", BnkRukDlg);
            xmlWriter.WriteAttributeString("ФИО", BnkRukFio);
            xmlWriter.WriteEndElement();
            xmlWriter.WriteStartElement("Исполнитель");
            xmlWriter.WriteAttributeString("Должность", RepOiDolg);
            xmlWriter.WriteAttributeString("ФИО", RepOiFio);
            xmlWriter.WriteAttributeString("Телефон", RepOiPhone);
            xmlWriter.WriteEndElement();
            // Closes Составитель only after both child elements have been closed.
            xmlWriter.WriteEndElement();
        }
    }
}
