/*
 * Loads an XML file and returns the document, or null when the file cannot be read or parsed for
 * any reason.
 */
using System.Xml.Linq;

namespace CnvSolsavanXmlAdvanced.Services.XmlService
{
    internal sealed class FileXmlChecker : IXmlChecker
    {
        public XDocument IsXml(string inputFileName)
        {
            XDocument xDocSolsavan = new XDocument();
            try
            {
                xDocSolsavan = XDocument.Load(inputFileName);
            }
            catch
            {
                return null; 
            }

            return xDocSolsavan;
        }
    }
}
