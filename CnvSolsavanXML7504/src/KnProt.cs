/*
 * Parses one protocol line into a status, a code and a message, and writes them as a Сообщение
 * element whose text content is the message.
 */
using System;
using System.Xml;

namespace CnvSolsavanXML7504
{
    public class KnProt
    {
        public string Status;
        public string Cod;
        public string Message;

        //E:ST14 Код 14 Таблицы 'Территориальные банки данных' не может быть пустым
        public KnProt(string str)
        {
            // A count of 2 keeps everything after the first colon together, so colons inside the
            // message survive. A line with no colon leaves a single element, and reading ms[1]
            // then throws.
            var ms = str.Split(new[] { ':' }, 2, StringSplitOptions.RemoveEmptyEntries);
            var stmp = ms[1];
            ms = stmp.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            // The first character of the first word is the severity: "W" maps to "1", "E" to "2",
            // and any other character is kept. For example, "X:W105 text" gives Status "1" and Cod
            // "105".
            Status = ms[0].Substring(0, 1);
            if (Status.Equals("W"))
            {
                Status = "1";
            }
            else if (Status.Equals("E"))
            {
                Status = "2";
            }

            Cod = ms[0].Substring(1);
            // The message is the whole text after the colon, so it still starts with the
            // severity-and-code word.
            Message = stmp.TrimStart();
        }
        public void ToXml(XmlWriter writer)
        {
            writer.WriteStartElement("Сообщение");
            writer.WriteAttributeString("Код", Cod);
            writer.WriteAttributeString("Статус", Status);
            writer.WriteString(Message);
            writer.WriteEndElement();
        }
    }
}
