/*
 * Reads an individual entrepreneur's identifiers, name and address, passport and birth data from
 * fixed positions of one split row. ToXml writes them as attributes and child elements into an
 * element the caller has already opened and will close. The constructor has no exception handling,
 * so every index up to 55 must exist.
 */
using System;
using System.Xml;

namespace CnvSolsavanXML7504
{
    public class IPresident
    {
        public string OKPO;
        public string OGRN;
        public string Poyasnit { get; set; }

        public FioAdresFL FioAdresIP;

        public Passport Passport;

        public DateBirthFL DateBirthIP;

        public IPresident(string[] s)
        {
            OKPO = s[6];
            OGRN = s[43];
            // The explanation text from field 49 is kept only when the registration number equals
            // exactly thirteen zeros under ordinal comparison. For any other value Poyasnit is
            // empty.
            Poyasnit = string.Compare(OGRN, "0000000000000", StringComparison.Ordinal) == 0 ? s[49] : string.Empty;

            this.FioAdresIP = new FioAdresFL
            {
                Surname = s[10],
                Name = s[11],
                Patronymic = s[12],
                Adress = s[13] + s[14],
                Phone = s[15],
                Fax = s[16]
            };
            //Паспорт
            this.Passport = new Passport
            {
                Series = s[17],
                Number = s[18],
                Vydan = s[19],
                DateVyd = s[20]
            };

            //Дата,место рождения ИП
            this.DateBirthIP = new DateBirthFL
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
            // These three attributes must come before the child elements written below, because
            // XmlWriter rejects attributes once an element has content.
            xmlWriter.WriteOptAttr("ОКПО_ИП", OKPO);
            xmlWriter.WriteAttributeString("ОГРНИП", OGRN);
            xmlWriter.WriteOptAttr("ПояснитИнфОГРН_ИП", Poyasnit);
            this.FioAdresIP.ToXml(xmlWriter, "ФИОАдресИП");
            Passport.ToXml(xmlWriter);
            this.DateBirthIP.ToXml(xmlWriter);
        }
    }
}
