/*
 * Reads a founder's share data from one split row (id, paid contribution, share type name and
 * count) and derives a numeric category from the type name. ToXml writes the category, type name
 * and count as attributes of an Акция element.
 */
using System;
using System.Globalization;
using System.Xml;

namespace CnvSolsavanXML7504
{
    public class SharesFounder
    {
        public int FounderId { get; set; }

        public decimal VznosOplShares { get; set; }

        public int CategoryShares { get; set; }

        public string NameTypeShares { get; set; }

        public string CountShares { get; set; }

        public SharesFounder(string[] s)
        {
            try
            {
                if (int.TryParse(s[0], out var i))
                {
                    FounderId = i;
                }

                // The paid contribution from field 36 is stored as parsed, without the division by
                // 1000 applied elsewhere to contributions.
                if (decimal.TryParse(s[36], NumberStyles.Number, CultureInfo.InvariantCulture, out var d))
                {
                    VznosOplShares = d;
                }

                NameTypeShares = s[33];

                //1 - Обыкновенная
                //2 - Привилегированная
                if (NameTypeShares.IndexOf("обыкновенная", StringComparison.CurrentCultureIgnoreCase) > -1)
                {
                    CategoryShares = 1;
                }
                else if (NameTypeShares.IndexOf("привилегированная", StringComparison.CurrentCultureIgnoreCase) > -1)
                {
                    CategoryShares = 2;
                }

                // If an earlier index is missing, the exception is swallowed and CountShares stays
                // null.
                CountShares = s[34];
            }
            catch
            {
                // ignored
            }
        }

        public void ToXml(XmlWriter xmlWriter)
        {
            xmlWriter.WriteStartElement("Акция");
            xmlWriter.WriteAttributeString("КатегорияАкций", CategoryShares.ToString());
            xmlWriter.WriteAttributeString("НаимТипаАкций", NameTypeShares);
            xmlWriter.WriteAttributeString("КолАкций", CountShares);
            xmlWriter.WriteEndElement();
        }
    }
}
