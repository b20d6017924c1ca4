/*
 * Holds a person's name, address, phone and fax and writes them as attributes. They go either
 * straight onto the caller's open element or onto a new element whose name the caller supplies.
 */
using System.Xml;

namespace CnvSolsavanXML7504
{
    public class FioAdresFL
    {
        public string Surname { get; set; }

        public string Name { get; set; }

        public string Patronymic { get; set; }

        public string Adress { get; set; }

        public string Phone { get; set; }

        public string Fax { get; set; }

        /// <summary>
        /// A non-empty format becomes the wrapping element's name, e.g. "ФИОАдресФЛ" yields a
        /// ФИОАдресФЛ element carrying the attributes. Null or empty writes the attributes onto the
        /// element already open.
        /// </summary>
        public void ToXml(XmlWriter xmlWriter, string format)
        {
            if (!string.IsNullOrEmpty(format))
            {
                xmlWriter.WriteStartElement(format);
                ToXml(xmlWriter);
                xmlWriter.WriteEndElement();
            }
            else
            {
                ToXml(xmlWriter);
            }
        }

        public void ToXml(XmlWriter xmlWriter)
        {
            // Surname, name, patronymic and address always go through WriteAttributeString, while
            // phone and fax go through WriteOptAttr.
            xmlWriter.WriteAttributeString("Фамилия", Surname);
            xmlWriter.WriteAttributeString("Имя", Name);
            xmlWriter.WriteAttributeString("Отчество", Patronymic);
            xmlWriter.WriteAttributeString("Адрес", Adress);
            xmlWriter.WriteOptAttr("Телефон", Phone);
            xmlWriter.WriteOptAttr("Факс", Fax);
        }
    }
}
