/*
 * Maps one split input row onto a resident person's name and address, passport and birth data, and
 * writes them in that order inside a ФЛРезидент element. The constructor has no exception
 * handling, so a row with fewer than 56 fields throws out of it.
 */
using System.Xml;

namespace CnvSolsavanXML7504
{
    public class FLresident
    {
        public FioAdresFL FioAdresFL;

        public Passport Passport;

        public DateBirthFL DateBirthFL;

        public FLresident(string[] s)
        {
            // The address is fields 13 and 14 joined with no separator, e.g. "abc" + "12" gives
            // "abc12".
            FioAdresFL = new FioAdresFL
            {
                Surname = s[10],
                Name = s[11],
                Patronymic = s[12],
                Adress = s[13] + s[14],
                Phone = s[15],
                Fax = s[16]
            };
            //Паспорт
            Passport = new Passport
            {
                Series = s[17],
                Number = s[18],
                Vydan = s[19],
                DateVyd = s[20]
            };
            //Дата,место рождения ФЛ
            DateBirthFL = new DateBirthFL
            {
                DateBirth = s[50],
                CountryBirth = s[51],
                Subject = s[52],
                District = s[53],
                TypeNP = s[54],
                NasPunct = s[55],
            };
        }

        public void ToXml(XmlWriter xmlWriter)
        {
            xmlWriter.WriteStartElement("ФЛРезидент");
            FioAdresFL.ToXml(xmlWriter, "ФИОАдресФЛ");
            Passport.ToXml(xmlWriter);
            // The birth data is written last. When field 50 is empty, DateBirthFL.ToXml writes
            // nothing, and the element holds only the name block and the passport.
            DateBirthFL.ToXml(xmlWriter);
            xmlWriter.WriteEndElement();
        }
    }
}
