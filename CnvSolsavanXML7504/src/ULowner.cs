/*
 * Reads a legal-entity owner's name, OGRN and INN from fields 10 to 12 of one split row and writes
 * them as attributes of a ЮЛВладелец element.
 */
using System.Xml;

namespace CnvSolsavanXML7504
{
    public class ULowner
    {
        public string NameUL { get; set; }

        public string OGRNUL { get; set; }

        public string INNUL { get; set; }

        public ULowner(string[] s)
        {
            try
            {
                NameUL = s[10];
                OGRNUL = s[11];

                // OGRNUL becomes "0" when it is empty or when field 13 is anything but exactly
                // "RUS" (ordinal, case-sensitive), so "rus" also yields "0". If field 13 is
                // missing, the swallowed exception leaves INNUL null.
                if (string.IsNullOrEmpty(OGRNUL)
                    || !s[13].Equals("RUS"))
                {
                    OGRNUL = "0";
                }

                INNUL = s[12];

            }
            catch
            {
            }
        }

        public void ToXml(XmlWriter xmlWriter)
        {
            xmlWriter.WriteStartElement("ЮЛВладелец");
            xmlWriter.WriteAttributeString("НаимЮЛ", NameUL);
            xmlWriter.WriteAttributeString("ОГРНЮЛ", OGRNUL);
            xmlWriter.WriteAttributeString("ИННЮЛ", INNUL);
            xmlWriter.WriteEndElement();
        }
    }
}
