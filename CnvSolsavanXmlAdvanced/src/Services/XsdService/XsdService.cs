/*
 * Answers lookups against the XSD schema matched to the output XML and validates finished XML
 * files against it. The constructor taking an XDocument loads the schema through InitXsdSchemes
 * but creates no log, and the one taking a file name creates only the log. CheckXmlByXsdScheme
 * needs both the log and the schema path. An instance built from a file name therefore needs
 * OutPutXml set and InitXsdSchemes called before validating. The lookup methods search the schema
 * root's top-level children by their name attribute.
 */
using System;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Schema;
using System.Collections.Generic;
using CnvSolsavanXmlAdvanced.CommonData;
using CnvSolsavanXmlAdvanced.Exceptions;
using CnvSolsavanXmlAdvanced.Services.LogService;

namespace CnvSolsavanXmlAdvanced.Services.XsdService
{
    internal sealed class XsdService : AXsd
    {
        private readonly ILog log;
        /// <summary>
        /// Set by TryGetCreatorElement and read by ReadCorrectCreatorHeaderName, so they must run
        /// in that order.
        /// </summary>
        private XElement complexTypeCreator;

        internal XsdService(XDocument inputXml)
        {
            OutPutXml = inputXml;
            InitXsdSchemes();   // получаем наименование и папку соответствующей XSD-схемы
        }

        internal XsdService(string inputKlicoFileName)
        {
            log = new Log(inputKlicoFileName, "CheckXsdLog"); // Инициализация log вывода валидации xsd схемы
        }

        // получаем значения имени узла(тэга) Хэдэра составителя
        internal override string GetCorrectCreatorHeaderName()
        {
            string dolElem = "";
            if (TryGetCreatorElement(xsdFile))
                dolElem = ReadCorrectCreatorHeaderName();
            return dolElem;
        }

        // получаем корректную запись узла составителя
        private bool TryGetCreatorElement(XDocument xsdFile)
        {
            try
            {
                // Single throws when no descendant or more than one carries the name, and both
                // cases become XsdValidationException; the method therefore never returns false.
                complexTypeCreator = xsdFile.Root.Descendants()
                                    .Single(x => x.Attribute("name")?.Value == OutPutXml.Root.Name.LocalName + "Составитель");
            }
            catch (Exception e)
            {
                throw new XsdValidationException("Не удалось получить элемент " + OutPutXml.Root.Name.LocalName + "Составитель", e);
            }
            return true;
        }

        private string ReadCorrectCreatorHeaderName()
        {
            // Names are tried in priority order: ДолжнЛицоУполнПодпОтчет, then
            // Уполномоченное_лицо. Руководитель is the fallback when neither is declared in the
            // sequence.
            var dolPeople = complexTypeCreator.Element(prefixXsd + "sequence")?.Elements(prefixXsd + "element")?
                                .FirstOrDefault(x => x.Attribute("name")?.Value == "ДолжнЛицоУполнПодпОтчет");
            if (dolPeople != null)
                return "ДолжнЛицоУполнПодпОтчет";

            var authPeople = complexTypeCreator.Element(prefixXsd + "sequence")?.Elements(prefixXsd + "element")?
                                .FirstOrDefault(x => x.Attribute("name")?.Value == "Уполномоченное_лицо");
            if (authPeople != null)
                return "Уполномоченное_лицо";

            return "Руководитель";
        }

        // проверка XML'ки по XSD схеме
        // генерирует исключение
        internal override void CheckXmlByXsdScheme(string fileName)
        {
            bool isErrors = false;
            var xmlReaderSettings = new XmlReaderSettings { ValidationType = ValidationType.Schema };
            xmlReaderSettings.Schemas.Add(null, fullXsdSchemaFileName);
            xmlReaderSettings.Schemas.Compile();   // функция Compile проверяет правильность XSD схемы компилятором
            // Validation problems do not throw: the handler flags them and logs each one as
            // line:position:message, so every error in the file is collected.
            xmlReaderSettings.ValidationEventHandler += delegate (object o, ValidationEventArgs e)
            {
                isErrors = true;
                log.AppendText(e.Exception.LineNumber + ":" + e.Exception.LinePosition + ":" + e.Message);
                return;
            };
            using (var validator = XmlReader.Create(fileName, xmlReaderSettings))   // для того чтобы можно было потоково считывать данные XML
            {
                XmlDocument xmlDocument = new XmlDocument();
                // Load consumes the whole validating reader, which runs all validation; the Read
                // loop after it finds nothing left.
                xmlDocument.Load(validator);
                while (validator.Read()) ;
            }
            if (isErrors)
            {
                log.WriteLog();
                // The log is written before throwing so the exception can point to its file.
                throw new XsdValidationException("Ошибки валидации", log.FileName);
            }
        }

        // ищем элемент по полному имени
        internal override List<AttributeInfo> GetAttrsByName(string fullTypeNodeName)
        {
            // Only direct children of the matching top-level declaration that carry attributes are
            // converted.
            var attributesElements = xsdFile.Root.Elements().FirstOrDefault(x => x.Attribute("name")?.Value == fullTypeNodeName).Elements().Where(x => x.HasAttributes); //ищем все атрибуты, потому что они не упорядочиваются по заполнению
            return GetAttributes(attributesElements);
        }

        // ищем по имени элемента, по его заканчиванию
        internal override List<AttributeInfo> GetAttrsEndsWithName(string nodeNameEnding)
        {
            // Matches the first top-level declaration whose name ends with the given text,
            // compared ordinally; an ending "Составитель" would match "Ф0409710Составитель".
            var attributesElements = xsdFile.Root.Elements().FirstOrDefault(x => (x.Attribute("name") != null) && x.Attribute("name").Value.EndsWith(nodeNameEnding, StringComparison.Ordinal)).Elements().Where(x => x.HasAttributes);
            return GetAttributes(attributesElements);
        }

        private List<AttributeInfo> GetAttributes(IEnumerable<XElement> attributesElements)
        {
            var attributes = new List<AttributeInfo>();
            foreach (var t in attributesElements)
            {
                // Required is true only when use is exactly "required", and a missing type becomes
                // an empty string.
                attributes.Add(AttributeInfo.Build
                    .Name(t.Attribute("name").Value)
                    .Required(t.Attribute("use")?.Value == "required")
                    .Type(t.Attribute("type")?.Value ?? ""));   // не для всех атрибутов указан тип
            }
            return attributes;
        }

        internal override IEnumerable<string> GetDataElementsNames()
        {
            // The searched name is the root's local name joined with the local name of
            // ConverterDirect.DataForm, as in Ф0409108Данные; the result lists the names of the
            // elements in its sequence.
            var rootName = ConverterDirect.XmlDocumentInfo.OutPutDocument.Root.Name.LocalName;
            // ищем элменет, имя которого совпадает с именем корневого узла ФXXXX"Данные". Например, Ф0409108Данные
            return xsdFile.Root.Elements().FirstOrDefault(x => x.Attribute("name")?.Value.Equals(rootName + ConverterDirect.DataForm.Name.LocalName, StringComparison.InvariantCulture) == true).Element(prefixXsd + "sequence").Elements().Select(y => y.Attribute("name").Value);
        }

        internal override IEnumerable<string> GetChildElementsNames(string parentElementName)
        {
            var attributesElement = xsdFile.Root.Elements().FirstOrDefault(x => x.Attribute("name")?.Value.EndsWith(parentElementName, StringComparison.Ordinal) == true);
            // A null return, not an exception, signals that no declaration ends with the given
            // name.
            if (attributesElement == null)
                return null;
            return attributesElement.Element(prefixXsd + "sequence").Elements().Select(x => x.Attribute("name").Value);
        }
    }
}
