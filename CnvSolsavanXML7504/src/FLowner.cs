/*
 * Builds an owner person's name, passport and birth data from fixed positions of one split input
 * row. ToXml writes the name and passport inside an ФЛВладелец element.
 */
using System.Xml;

namespace CnvSolsavanXML7504
{
    public class FLowner
    {
        public Fio Fio;

        public Passport Passport;

        public DateBirthFL DateBirthFL;

        public FLowner(string[] s)
        {
            // An index past the end of the row throws, and the exception is swallowed here.
            // Members built before the failing index keep their values, and later ones stay at
            // their defaults (null for Fio and Passport).
            try
            {
                Fio = new Fio
                {
                    Surname = s[3],
                    Name = s[4],
                    Patronymic = s[5]
                };

                //Паспорт
                Passport = new Passport
                {
                    Series = s[6],
                    Number = s[7],
                    Vydan = s[8],
                    DateVyd = s[9]
                };

                DateBirthFL = new DateBirthFL
                {
                    DateBirth = s[17],
                    CountryBirth = s[18],
                    Subject = s[19],
                    District = s[20],
                };
            }
            catch
            {
                // ignored
            }
        }

        public void ToXml(XmlWriter xmlWriter)
        {
            xmlWriter.WriteStartElement("ФЛВладелец");
            // Passing "ФЛВладелец" makes Fio write surname, name and patronymic as attributes on
            // the ФЛВладелец element opened above, not in a nested ФИО element. This call must
            // therefore come before Passport starts its child element, because XmlWriter accepts
            // attributes only before child content.
            Fio.ToXml(xmlWriter, "ФЛВладелец");
            Passport.ToXml(xmlWriter);
            xmlWriter.WriteEndElement();
        }
    }
}
