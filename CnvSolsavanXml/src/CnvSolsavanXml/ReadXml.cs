namespace CnvSolsavanXml {
    using System.Xml;
    using System.IO;

    public class ReadXml {
        public static XmlReader GetXmlReader(string xmlstr) {

            XmlReaderSettings settings = new XmlReaderSettings();

            settings.IgnoreWhitespace = true;

            XmlReader xmlReader;

            if (xmlstr.StartsWith("file://", System.StringComparison.InvariantCultureIgnoreCase)) {
                xmlReader = System.Xml.XmlReader.Create(File.OpenRead(xmlstr.Remove(0,7)), settings);
            }
            else {
                // The settings object is not passed here, so inline XML keeps its whitespace
                // nodes.
                xmlReader = System.Xml.XmlReader.Create(new StringReader(xmlstr));
            }

            return xmlReader;
        }
    }
}
