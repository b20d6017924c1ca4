using CnvSolsavanXmlAdvanced.Services.XmlService.XmlServiceData;
namespace CnvSolsavanXmlAdvanced.Services.XmlService
{
    public interface IXmlDirect
    {
        /// <summary>
        /// Создаём новый XML-документ и добавляем к нему PC-элемент и возвращаем данные `XmlDocumentInfo`
        /// </summary>
        /// <returns>Данные XML-документа</returns>
        XmlDocumentInfo CreateNewXmlDocumentAndInfPCElement();

        /// <summary>
        /// Изменить корневой элеменит согласно первой строки, где содержится код протокола
        /// </summary>
        /// <param name="xmlDocumentInfo">Данные XML-документа</param>
        XmlDocumentInfo AlterRootElementByFirstSolsavanRow(XmlDocumentInfo xmlDocumentInfo);
    }
}
