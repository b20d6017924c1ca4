/*
 * Builds output XML elements and attributes from the fields of one source row. CreateXElement maps
 * each attribute description to a field position supplied by XmlBaseHelper, then calls the
 * AttributeInfo overload, which drops empty optional values and rewrites date-typed values as
 * yyyy-MM-dd.
 */
using CnvSolsavanXmlAdvanced.CommonData;
using CnvSolsavanXmlAdvanced.Common;
using CnvSolsavanXmlAdvanced.Services.LogService;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace CnvSolsavanXmlAdvanced.CommonDirectConverter
{
    internal sealed class XmlCreator
    {
        private readonly ILog log;

        internal XmlCreator(ILog log)
        {
            this.log = log;
        }

        internal XElement CreateXElement(string elementName,
                                                     List<string> solsavanData,
                                                     List<AttributeInfo> attributes,
                                                     SolsavanAttributeInfo solsavanAttributeInfo = null)
        {
            solsavanAttributeInfo = XmlBaseHelper.InitSolsavanAttributeInfoIfNeed(solsavanAttributeInfo, attributes.Count);

            var element = new XElement(ConverterDirect.Ns + elementName);

            // Every mapped position must exist in the row: e.g. positions {1, 2, 3} need at least
            // 4 fields; otherwise the error is logged and the element is returned with no
            // attributes.
            if (solsavanData.Count > solsavanAttributeInfo.NumberSolsavanPos.Max())
            {
                for (var i = 0; i < solsavanAttributeInfo.NumberSolsavanPos.Length; i++)
                {
                    // attributes is indexed by i, so it needs at least as many entries as there
                    // are positions; a null from CreateAttributeIfNeed is ignored by XElement.Add.
                    element.Add(CreateAttributeIfNeed(attributes[i], solsavanData[solsavanAttributeInfo.NumberSolsavanPos[i]]));
                }
            }
            else
            {
                log.AppendErrorToLog("Неверно количество столбцов с клико строке.\r\n" + 
									"Невозможно заполнить аттрибутами элемент "+elementName);
            }
            return element;
        }

        internal XAttribute CreateAttributeIfNeed(string attrName, string valuefromSolsavan)
        {
            if (string.IsNullOrEmpty(valuefromSolsavan))
            {
                return null;
            }
            return new XAttribute(attrName, valuefromSolsavan);
        }

        internal XAttribute CreateAttributeIfNeed(AttributeInfo attrInfo, string valuefromSolsavan)
        {
            // Required attributes are kept even when the source value is empty.
            if (string.IsNullOrEmpty(valuefromSolsavan) && !attrInfo.Required)
            {
                return null;
            }

            return new XAttribute(attrInfo.Name, GetFormattedDateIfNeed(attrInfo, valuefromSolsavan));
        }

        private string GetFormattedDateIfNeed(AttributeInfo attrInfo, string valuefromSolsavan)
        {
            // Types equal to Дата or starting with ДатаОграниченияТип are parsed with Russian
            // culture and written as yyyy-MM-dd, dropping any time part; text that does not parse
            // is returned unchanged.
            if (attrInfo.Type == "Дата" || attrInfo.Type.StartsWith("ДатаОграниченияТип"))
            {
                DateTime dateIfNeed;
                if (DateTime.TryParse(valuefromSolsavan,
                            new CultureInfo("ru-Ru"),
                            DateTimeStyles.None,
                            out dateIfNeed))
                {
                    return dateIfNeed.ToString("yyyy-MM-dd");
                }
            }
            return valuefromSolsavan;
        }
    }
}
