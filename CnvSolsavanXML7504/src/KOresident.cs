/*
 * Describes a credit-institution participant from one split row: registration number, BIK, legal
 * form, OKPO, OGRN, relationship status, a person's name and address, birth data and an account
 * object. ToXml writes the identifiers and status as attributes on the caller's open element. It
 * then adds a ФИОАдресКО child and the birth element. The constructor has no exception handling,
 * so the row must reach index 55.
 */
using System.Xml;

namespace CnvSolsavanXML7504
{
    public class KOresident
    {
        public string RegnKoUch;
        public string BikUch;
        public string OpfKO;
        public string OkpoKO;
        public string OGRN;

        public string UrOrgUpr;

        public string KodStatOtn;
        public string DateIzmStatOtn;
        public string DocStatOtn;
        public string NameKoNoResident;
        public FioAdresFL FioAdresKO;

        //Дата,место рождения КО
        public DateBirthFL DateBirthKO;

        //Счет учредителя
        public SchetUch SchetUch;

        public KOresident(string[] s)
        {
            RegnKoUch = s[8];
            BikUch = s[9];
            OpfKO = s[5];
            OkpoKO = s[6];
            OGRN = s[43];
            // An empty status code in field 28 becomes "0", so the КодСтатусаОтношений attribute
            // is never empty when the field is merely blank.
            KodStatOtn = s[28] != string.Empty ? s[28] : "0";

            DateIzmStatOtn = s[29];
            DocStatOtn = s[27];
            NameKoNoResident = s[4];

            FioAdresKO = new FioAdresFL
            {
                Surname = s[10],
                Name = s[11],
                Patronymic = s[12],
                Adress = s[13] + s[14],
                Phone = s[15],
                Fax = s[16]
            };

            //Дата,место рождения КО
            DateBirthKO = new DateBirthFL
            {
                DateBirth = s[50],
                CountryBirth = s[51],
                Subject = s[52],
                District = s[53],
                TypeNP = s[54],
                NasPunct = s[55],
            };

            // SchetUch receives the whole row and reads its own indices from it.
            SchetUch = new SchetUch(s);
        }

        public void ToXml(XmlWriter xmlWriter)
        {
            // All attributes, through ДокСтатусаОтношений, must be written before FioAdresKO opens
            // its child element below.
            xmlWriter.WriteAttributeString("РегНомКОУчУчр", RegnKoUch);
            xmlWriter.WriteAttributeString("БИКУчУчр", BikUch);
            xmlWriter.WriteAttributeString("ОПФ_КО", OpfKO);
            xmlWriter.WriteAttributeString("ОКПО_КО", OkpoKO);
            xmlWriter.WriteAttributeString("ОГРН", OGRN);
            xmlWriter.WriteAttributeString("КодСтатусаОтношений", KodStatOtn);

            //при атрибуте не должно быть значения null
            xmlWriter.WriteOptAttr("ДатаИзмененияСтатусаОтношений", Common.CnvStrDateToDisDate(DateIzmStatOtn));
            xmlWriter.WriteOptAttr("ДокСтатусаОтношений", DocStatOtn);

            this.FioAdresKO.ToXml(xmlWriter, "ФИОАдресКО");
            this.DateBirthKO.ToXml(xmlWriter);
        }
    }
}
