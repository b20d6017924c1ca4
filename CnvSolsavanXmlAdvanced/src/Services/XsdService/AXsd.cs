using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;
using CnvSolsavanXmlAdvanced.CommonData;
using CnvSolsavanXmlAdvanced.Exceptions;

namespace CnvSolsavanXmlAdvanced.Services.XsdService
{
    /// <summary>
    /// InitXsdSchemes needs OutPutXml set first, since both the schema folder and the schema name
    /// come from its root.
    /// </summary>
    internal abstract class AXsd
    {
        protected XDocument xsdFile;    // xsd схема
        protected XNamespace prefixXsd; // получаем префикс схемы по имени "xs" //<xs:schema xmlns:xs="http://www.w3.org/2001/XMLSchema">
        protected string fullXsdSchemaFileName; // имя текущей схемы
        private string schemeFileName;  // Путь XSD-схемы

        internal XDocument OutPutXml { get; set; }    // данные из XML'ки

        internal abstract string GetCorrectCreatorHeaderName();
        internal abstract void CheckXmlByXsdScheme(string fileName);
        internal abstract List<AttributeInfo> GetAttrsByName(string fullTypeNodeName);
        internal abstract List<AttributeInfo> GetAttrsEndsWithName(string fullTypeNodeName);
        internal abstract IEnumerable<string> GetDataElementsNames();
        internal abstract IEnumerable<string> GetChildElementsNames(string parentElementName);

        // достаем XSD-схему и указываем её имя и префикс -->
        public void InitXsdSchemes()
        {
            // GetXsdPath returns an absolute path, so combining it with the base directory leaves
            // it unchanged.
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, GetXsdPath());
            string solsavan = OutPutXml.Root.Name.LocalName;
            // A root containing "0409" keeps only its last three characters, so "Ф0409710" gives
            // "Ф710_Schema.xsd". Any other root name is used whole.
            if (solsavan.IndexOf("0409") != -1)
                schemeFileName = "Ф" + solsavan.Substring(solsavan.Length - 3, 3) + "_Schema.xsd";
            else
                schemeFileName = solsavan + "_Schema.xsd";
            fullXsdSchemaFileName = Path.Combine(path, schemeFileName);    // полный путь к XSD-схеме
            // проверяем адрес нахождения XSD-схемы, относительно каталога с программой приоритет первый, если не находим относительно рабочего каталога
            if (ExistXsdScheme())
            {
                xsdFile = XDocument.Load(fullXsdSchemaFileName);
                // prefixXsd is null if the schema does not declare the "xs" prefix.
                prefixXsd = xsdFile.Root.GetNamespaceOfPrefix("xs");
            }
        }

        // Существует ли XSD схема
        private bool ExistXsdScheme()
        {
            if (File.Exists(fullXsdSchemaFileName))
                return true;
            // This overwrites fullXsdSchemaFileName, so after the fallback it holds the
            // program-directory path.
            fullXsdSchemaFileName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, schemeFileName);
            if (File.Exists(fullXsdSchemaFileName))
                return true;
            // Если XSD-схема не найдена считаем это критической ошибкой, т.к. не можем проверить правильность XML'ки
            throw new XsdValidationException("Не найдена XSD-схема " + schemeFileName + ". Дальнейшая работа конвертера невозможна.");
        }

        private string GetXsdPath()
        {
            // The namespace must split into exactly four ':' parts. The third and fourth parts
            // become subfolders, so "a:b:c:d" gives "<base>\c\d".
            string[] namespaceParameters = OutPutXml.Root.Name.Namespace.NamespaceName.Split(':');
            if (namespaceParameters.Length != 4)
                throw new XsdValidationException("В XML файле указано неправильное пространство имен.");
            // возвращаем путь к xsd-схеме  
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, namespaceParameters[2], namespaceParameters[3]);
        }
    }
}
