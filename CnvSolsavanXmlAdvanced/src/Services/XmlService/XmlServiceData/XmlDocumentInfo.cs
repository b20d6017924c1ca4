using System.Xml.Linq;

namespace CnvSolsavanXmlAdvanced.Services.XmlService.XmlServiceData
{
    /// <summary>
    /// Carries the document being built between XmlDirect steps. Each property stays null until its
    /// step runs.
    /// </summary>
    public class XmlDocumentInfo
    {
        public XDocument OutPutDocument { get; set; }       // выходной xml файл
        public XElement InfoPC { get; set; }                // элемент ИнфПК, который попадает ко всем отчетам
        public string SignatureDate { get; set; } //дата подписи, используется для ИнфПК: SignatureDate в XML InfPC
    }
}
