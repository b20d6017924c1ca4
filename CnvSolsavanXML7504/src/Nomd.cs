/*
 * Parses one row describing whose interests a founder represents: owner type, country, address,
 * share and contribution, plus an owner object chosen by type. Type 1 builds a person owner, type
 * 2 a legal-entity owner, and any other type builds neither. ToXml writes ПредставляетИнтересы
 * with those values as attributes and nests the matching owner element.
 */
using System.Globalization;
using System.Xml;

namespace CnvSolsavanXML7504
{
    public class Nomd
    {
        public int FounderId { get; set; }
        public int TypeOwner { get; set; }
        public string CountryOwner { get; set; }
        public string AdressOwner { get; set; }
        public string ShareOwner { get; set; }
        public decimal VznosOwner { get; set; }
        public FLowner FLowner { get; set; }
        public ULowner ULowner { get; set; }

        public Nomd(string[] s)
        {
            try
            {
                if (int.TryParse(s[1], out var i))
                {
                    FounderId = i;
                }

                if (int.TryParse(s[2], out var j))
                {
                    TypeOwner = j;
                }

                CountryOwner = s[13];
                AdressOwner = s[14];
                ShareOwner = s[15];
                // The contribution is divided by 1000, e.g. "1500" becomes 1.5, which is later
                // written as "1.500000000000".
                if (decimal.TryParse(s[16], NumberStyles.Number, CultureInfo.InvariantCulture, out var d))
                {
                    VznosOwner = d / 1000;
                }

                // The owner object is built only after all scalar fields are read. An exception
                // earlier in the try therefore leaves both owners null.
                switch (TypeOwner)
                {
                    case 1:
                        FLowner = new FLowner(s);
                        break;
                    case 2:
                        ULowner = new ULowner(s);
                        break;
                }
            }
            catch
            {
                // ignored
            }
        }

        public void ToXml(XmlWriter xmlWriter)
        {
            xmlWriter.WriteStartElement("ПредставляетИнтересы");
            //учредители
            xmlWriter.WriteAttributeString("ТипВладельца", TypeOwner.ToString());
            xmlWriter.WriteAttributeString("СтранаВладельца", CountryOwner);
            xmlWriter.WriteAttributeString("АдресВладельца", AdressOwner);
            xmlWriter.WriteAttributeString("ДоляВладельца", ShareOwner);
            // The format "#0.000000000000" with the invariant culture gives a point separator, at
            // least one integer digit and exactly twelve decimals, e.g. 0.25 becomes
            // "0.250000000000".
            xmlWriter.WriteAttributeString("ВзносВладельца",
                VznosOwner.ToString("#0.000000000000", CultureInfo.InvariantCulture));
            // This switch mirrors the constructor's: for types other than 1 and 2, no owner
            // element is written.
            switch (TypeOwner)
            {
                case 1:
                    FLowner.ToXml(xmlWriter);
                    break;
                case 2:
                    ULowner.ToXml(xmlWriter);
                    break;
            }

            xmlWriter.WriteEndElement();
        }
    }
}
