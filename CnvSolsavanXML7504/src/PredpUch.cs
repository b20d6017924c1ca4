/*
 * Reads an instruction's id, letter date and letter number from one split row. ToXml writes the
 * date and number as attributes of a ПредписаниеУчУчр element.
 */
using System.Xml;

namespace CnvSolsavanXML7504
{
    public class PredpUch
    {
        public int PredpId { get; set; }
        public string LetterDate { get; set; }
        public string LetterNumber { get; set; }

        public PredpUch(string[] s)
        {
            try
            {
                // A non-integer field 1 leaves PredpId at 0. A row shorter than four fields stops
                // at the missing index and leaves the later strings null.
                if (int.TryParse(s[1], out var i))
                {
                    PredpId = i;
                }
                LetterDate = s[2];
                LetterNumber = s[3];
            }
            catch
            {
                // ignored
            }
        }

        public void ToXml(XmlWriter xmlWriter)
        {
            xmlWriter.WriteStartElement("ПредписаниеУчУчр");
            // The letter date is converted through Common.CnvStrDateToDisDate; the number is
            // written as read.
            xmlWriter.WriteAttributeString("ДатаПисьма", Common.CnvStrDateToDisDate(LetterDate));
            xmlWriter.WriteAttributeString("НомерПисьма", LetterNumber);
            xmlWriter.WriteEndElement();
        }
    }
}
