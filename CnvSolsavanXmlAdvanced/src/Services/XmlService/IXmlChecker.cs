using System.Xml.Linq;

namespace CnvSolsavanXmlAdvanced.Services.XmlService
{
    internal interface IXmlChecker
    {
        /// <summary>
        /// Проверяем, является ли данная строка XML-строкой или открываем файл как XML-документ
        /// </summary>
        /// <param name="xmlFileNameOrString">XML-строка или полное имя файла, содержащий XML-данные</param>
        /// <returns>XDocument если удачно, иначе null</returns>
        XDocument IsXml(string xmlFileNameOrString);
    }
}
