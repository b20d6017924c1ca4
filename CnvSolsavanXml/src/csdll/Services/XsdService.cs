/*
 * Reads attribute declarations of a named complexType from an XSD and creates elements in the
 * target document whose attributes take values from fields of a quoted, comma-separated source
 * line. LoadXsdSchema must run before GetAttributesList; when neither schema path exists nothing
 * is loaded, SelectSingleNode finds no type and the loop over its children throws. CreateXElement
 * pairs the attribute list with field positions from SolsavanAttributeInfo, or with consecutive
 * positions when none are given. Empty values are left out except for required attributes, and
 * values of type "Дата" are rewritten as yyyy-MM-dd.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.IO;
using System.Xml.XPath;
using csdll.Services.Data;

namespace csdll.Services
{
    class XsdService
    {
        private XmlDocument _xsd;
        private XmlDocument _xml;
        private string _schemaFolder;
        private string _schemaName;
        

        internal XsdService(string schemaName, string schemaFolder, XmlDocument xml)
        {
            _schemaFolder = schemaFolder;
            _schemaName = schemaName;
            _xml = xml;
            _xsd = new XmlDocument();
            // With no resolver, external references in the schema file are not fetched while
            // loading.
            _xsd.XmlResolver = null;
        }

        internal void LoadXsdSchema()
        {
            string schemaProcFolderPath = "";
            // The schema is looked for in the application base directory first and then in the
            // named subfolder under it.
            string schemaCurentFolderPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, _schemaName);

            //путь к схеме во вложенной папке схем
            if (!string.IsNullOrEmpty(_schemaFolder))
            {
                schemaProcFolderPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, _schemaFolder);
                schemaProcFolderPath = Path.Combine(schemaProcFolderPath, _schemaName);
            }

            // A file in the base directory wins when both exist; when neither exists no exception
            // is raised and _xsd stays empty.
            if (File.Exists(schemaCurentFolderPath))
            {
                _xsd.Load(schemaCurentFolderPath);
            }
            else if (File.Exists(schemaProcFolderPath))//если нет то во вложенной папке схем
            {
                _xsd.Load(schemaProcFolderPath);
            }
 
        }

        internal List<AttributeInfo> GetAttributesList(string fullTypeNodeName)
        {
            var attributesList = new List<AttributeInfo>();
            XmlNamespaceManager namespaceManager = new XmlNamespaceManager(_xsd.NameTable);
            namespaceManager.AddNamespace("xs", "http://www.w3.org/2001/XMLSchema");

            // The type name is placed inside single quotes in the XPath, and the match may sit
            // anywhere in the schema.
            XmlNode fullTypeNode = _xsd.SelectSingleNode("//xs:complexType[@name = '" + fullTypeNodeName + "']", namespaceManager);
            // Only direct children are examined, and any child carrying attributes is read as a
            // declaration that must have "name" and "type" attributes.
            foreach (XmlNode typeNode in fullTypeNode.ChildNodes)
            {
                if (typeNode.Attributes.Count != 0)
                {
                    // Name sets Required to true first; the Required call then keeps it only when
                    // use equals "required".
                    attributesList.Add(AttributeInfo.Build
                                                    .Name(typeNode.Attributes["name"].Value)
                                                    .Required(typeNode.Attributes["use"] != null && typeNode.Attributes["use"].Value == "required")
                                                    .Type(typeNode.Attributes["type"].Value)
                                       );
                }    
            }
            return attributesList;
        }

        internal XmlElement CreateXElement(string elementName, string currentSolsavanString, List<AttributeInfo> attributes)
        {
            // With no position info, attributes take fields in order starting at field 0.
            return CreateXElement(elementName, currentSolsavanString, attributes, null);
        }

        internal XmlElement CreateXElement(string elementName, string currentSolsavanString, List<AttributeInfo> attributes, SolsavanAttributeInfo solsavanAttributeInfo)
        {
            XmlElement xElement = _xml.CreateElement(elementName);

            // With 5 attributes and no info, positions become 0 to 4; with Offset 2 and
            // CountInsertingAttributes 3 they become 2, 3, 4.
            solsavanAttributeInfo = InitSolsavanAttributeInfoIfNeed(solsavanAttributeInfo, attributes.Count);

            string[] fields = GetSolsavanData(currentSolsavanString);
            // The position array sets the loop length and indexes both the attribute list and the
            // fields, so it must not be longer than the list and each position must be a valid
            // field index.
            for (int i = 0; i < solsavanAttributeInfo.NumberSolsavanPos.Length; i++)
            {
                XmlAttribute attr = CreateAttributeIfNeed(attributes[i], fields[solsavanAttributeInfo.NumberSolsavanPos[i]]);
                if (attr != null)
                {
                    xElement.Attributes.Append(attr);
                }
            }
            
            return xElement;
        }

        /// <summary>
        /// Creates the info when null and fills positions in place on a passed object whose array
        /// is unset.
        /// </summary>
        private SolsavanAttributeInfo InitSolsavanAttributeInfoIfNeed(SolsavanAttributeInfo solsavanIAttributeInfo, int attributesCount)
        {
            //если не указали сколько атрибутов 
            //и позиции сквозной нумерации атрибутов в кликовке - используем атрибуты по порядку
            //иначе возвращаем то что
            if (solsavanIAttributeInfo == null)
            {
                solsavanIAttributeInfo = new SolsavanAttributeInfo();
            }
            if (solsavanIAttributeInfo.NumberSolsavanPos == null)
            {
                // A CountInsertingAttributes of zero means every attribute in the list.
                solsavanIAttributeInfo.NumberSolsavanPos = new int[solsavanIAttributeInfo.CountInsertingAttributes == 0 ? attributesCount : solsavanIAttributeInfo.CountInsertingAttributes];
                for (int i = 0; i < solsavanIAttributeInfo.NumberSolsavanPos.Length; i++)
                {
                    solsavanIAttributeInfo.NumberSolsavanPos[i] = i + solsavanIAttributeInfo.Offset;
                }
            }
            return solsavanIAttributeInfo;
        }


        /// <summary>
        /// Uses only the name: no required rule and no date formatting, and an empty value yields
        /// null.
        /// </summary>
        internal XmlAttribute CreateAttributeIfNeed(string attrName, string valuefromSolsavan)
        {
            if (!string.IsNullOrEmpty(valuefromSolsavan))
            {
                XmlAttribute attr = _xml.CreateAttribute(attrName);
                attr.Value = valuefromSolsavan;
                return attr;
            }
            return null;
        }

        internal XmlAttribute CreateAttributeIfNeed(AttributeInfo attrInfo, string valuefromSolsavan)
        {
            // A required attribute is written even with an empty value; for a "Дата" type,
            // Convert.ToDateTime then throws a FormatException on an empty string.
            if (!string.IsNullOrEmpty(valuefromSolsavan) || attrInfo.Required)
            {
                XmlAttribute attr = _xml.CreateAttribute(attrInfo.Name);
                attr.Value = GetFormattedDateIfNeed(attrInfo, valuefromSolsavan);
                return attr;
            }
            return null;
        }

        private string GetFormattedDateIfNeed(AttributeInfo attrInfo, string valuefromSolsavan)
        {
            if (attrInfo.Type == "Дата")
            {
                // The value is parsed with the current thread culture, so the accepted input
                // format depends on it.
                return Convert.ToDateTime(valuefromSolsavan).ToString("yyyy-MM-dd");
            }
            return valuefromSolsavan;
        }

        private string[] GetSolsavanData(string currentSolsavanString)
        {
            // Same split as SolsavanService.SplitSolsavan, followed by unescaping each field.
            string[] fields = currentSolsavanString.Split(new string[] { "\",\"" }, StringSplitOptions.None);
            for (int i = 0; i < fields.Length; i++)
            {
                // Replacement order matters: "~~^" first becomes "~^" and then a double quote,
                // while a double backslash turns into a space.
                fields[i] = fields[i].Trim('"').Replace("\\\\", " ").Replace("~~", "~").Replace("~^", "\"");
            }
            return fields;
        }


    }
}
