/*
 * Parses a string as XML and returns the document. On any parse failure it records the exception
 * in the supplied log and returns null instead of throwing.
 */
using System;
using System.Xml.Linq;
using CnvSolsavanXmlAdvanced.Services.LogService;

namespace CnvSolsavanXmlAdvanced.Services.XmlService
{
    internal sealed class StringXmlChecker : IXmlChecker
    {
        private readonly ILog _log;
        internal StringXmlChecker(ILog log) {
            _log = log;
        }
        public XDocument IsXml(string inputXmlString)
        {
            XDocument xDocSolsavan = new XDocument();
            try
            {
                xDocSolsavan = XDocument.Parse(inputXmlString);
            }
            catch (Exception e)
            {
                _log.AppendException(e);
                return null;
            }
            return xDocSolsavan;
        }
    }
}
