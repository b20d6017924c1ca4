/*
 * Writes a person's surname, name and patronymic in one of two shapes: as three attributes on
 * whatever element the caller has open, or wrapped in their own ФИО element.
 */
using System.Xml;

namespace CnvSolsavanXML7504
{
    public class Fio
    {
        public string Surname { get; set; }
        public string Name { get; set; }
        public string Patronymic { get; set; }

        public void ToXml(XmlWriter xmlWriter)
        {
            ToXml(xmlWriter, string.Empty);
        }

        /// <summary>
        /// Only the exact value "ФЛВладелец" selects the attribute-only form. Any other value,
        /// including the one the single-argument overload passes, produces a ФИО child element. In
        /// the attribute-only form the caller's element must have no child content yet.
        /// </summary>
        public void ToXml(XmlWriter xmlWriter, string format)
        {
            if (string.Compare(format, "ФЛВладелец") == 0)
            {
                xmlWriter.WriteAttributeString("Фамилия", Surname);
                xmlWriter.WriteAttributeString("Имя", Name);
                xmlWriter.WriteAttributeString("Отчество", Patronymic);
            }
            else
            {
                xmlWriter.WriteStartElement("ФИО");
                xmlWriter.WriteAttributeString("Фамилия", Surname);
                xmlWriter.WriteAttributeString("Имя", Name);
                xmlWriter.WriteAttributeString("Отчество", Patronymic);
                xmlWriter.WriteEndElement();
            }
        }
    }
}
