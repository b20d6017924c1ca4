/*
 * Reads the first two lines of the input as Windows-1251 text and returns its form code. The
 * header is used when SolsavanService recognizes a BEGIN_REPORT line, the second line when
 * XmlService sees an XML declaration, and otherwise an empty string is returned.
 */
using System;
using System.IO;
using System.Text;

namespace RunCnvSolsavanXml.Services
{
    /// <summary>
    /// Класс, определяющий, в какой формат преобразовать входной документ.
    /// </summary>
    internal class RouteService : IDisposable
    {
        private SolsavanService _solsavanService;
        private XmlService _xmlService;

        public string LoadFormCode(string fileName)
        {
            string firstLine, secondLine;
            using (var sr = new StreamReader(fileName, Encoding.GetEncoding(1251)))
            {
                firstLine = sr.ReadLine();
                secondLine = sr.ReadLine();
            }

            _solsavanService = new SolsavanService(firstLine);
            _xmlService = new XmlService(firstLine);
            if (_solsavanService.IsSolsavanLine()) return _solsavanService.GetFormCode();

            return _xmlService.IsXmlLine() ? _xmlService.GetFormCode(secondLine) : string.Empty;
        }

        /// <summary>
        /// Does nothing; it only lets callers wrap the service in using.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
