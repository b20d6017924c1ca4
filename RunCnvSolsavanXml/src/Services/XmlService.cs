using System;

namespace RunCnvSolsavanXml.Services
{
    /// <summary>
    /// Класс, обрабатывающий формат входного документа в XML.
    /// </summary>
    internal class XmlService
    {
        private string _fisrtLine;

        public XmlService(string fisrtLine)
        {
            _fisrtLine = fisrtLine;
        }

        /// <summary>
        /// Является ли формат входного документа XML-форматом?
        /// </summary>
        /// <returns> Справедлив ли формат XML? </returns>
        public bool IsXmlLine()
        {
            // Only the case-sensitive "<?xml" start and a final '>' are checked.
            return !string.IsNullOrWhiteSpace(_fisrtLine)
                   && _fisrtLine.StartsWith("<?xml")
                   && _fisrtLine[_fisrtLine.Length - 1] == '>';
        }

        /// <summary>
        /// Получение кода отчета.
        /// </summary>
        /// <returns> Код отчета.</returns>
        public string GetFormCode(string secondLine)
        {
            if (string.IsNullOrWhiteSpace(secondLine)) return string.Empty;
            var splittedLine = secondLine.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            // A line like "<Form a=1>" gives "Form". A tag with no attributes, such as "<Form>",
            // gives an empty string.
            return splittedLine.Length > 1 ? splittedLine[0].TrimStart('<') : string.Empty;
        }
    }
}
