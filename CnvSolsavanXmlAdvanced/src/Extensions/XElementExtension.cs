/*
 * Reads attribute values from XML elements for writing form lines, turning missing elements or
 * attributes into empty strings and ISO dates yyyy-MM-dd into dd.MM.yyyy. The list-based overloads
 * place the value of the i-th attribute at the output index given by NumberSolsavanPos[i], so the
 * output order can differ from the attribute order.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using CnvSolsavanXmlAdvanced.CommonData;
using CnvSolsavanXmlAdvanced.Common;

namespace CnvSolsavanXmlAdvanced.Extensions
{
    internal static class XElementExtension
    {
        internal static string GetAttrValue(this XElement source, string attributeName)
        {
            string value = source?.Attribute(attributeName)?.Value ?? "";
            if (IsDate(value))
            {
                return FormatDate(value);
            }
            return value;
        }
        internal static string GetAttrValueLeft(this XElement source, string attributeName, int length = 254)
        {
            return source.GetAttrValue(attributeName).Left(length);
        }
        internal static string[] GetAttrValues(this XElement source, params string[] attributeNames)
        {
            string[] result = new string[attributeNames.Length];
            for (int i = 0; i < attributeNames.Length; i++)
            {
                result[i] = source.GetAttrValue(attributeNames[i]);
            }
            return result;
        }
        /// <summary>
        /// The result has attrCountIfEmpty slots when that is non-zero, otherwise one per
        /// attribute; for a null element every slot stays null rather than empty.
        /// </summary>
        internal static string[] GetAttrValuesLeft(this XElement xElement, List<AttributeInfo> attributes, int attrCountIfEmpty = 0, SolsavanAttributeInfo solsavanAttributeInfo = null, int length = 254)
        {
            string[] solsavanData = new string[attrCountIfEmpty == 0 ? attributes.Count : attrCountIfEmpty];
            if (xElement != null)
            {
                // When no position map is passed, one for attributes.Count entries is obtained
                // from XmlBaseHelper. The loop follows that map's length, so every position it
                // holds must be below the array size.
                solsavanAttributeInfo = XmlBaseHelper.InitSolsavanAttributeInfoIfNeed(solsavanAttributeInfo, attributes.Count);
                for (int i = 0; i < solsavanAttributeInfo.NumberSolsavanPos.Length; i++)
                {
                    solsavanData[solsavanAttributeInfo.NumberSolsavanPos[i]] = xElement.GetAttrValue(attributes[i].Name);
                    // Each value is cut to its first 254 characters.
                    if (solsavanData[solsavanAttributeInfo.NumberSolsavanPos[i]].Length > 254)
                    {
                        solsavanData[solsavanAttributeInfo.NumberSolsavanPos[i]] = solsavanData[solsavanAttributeInfo.NumberSolsavanPos[i]].Substring(0, 254);
                    }
                }
            }
            return solsavanData;
        }
        internal static string[] GetAttrValues(this XElement xElement, List<AttributeInfo> attributes, int attrCountIfEmpty = 0, SolsavanAttributeInfo solsavanAttributeInfo = null)
        {
            string[] solsavanData = new string[attrCountIfEmpty == 0 ? attributes.Count : attrCountIfEmpty];
            if (xElement != null)
            {
                solsavanAttributeInfo = XmlBaseHelper.InitSolsavanAttributeInfoIfNeed(solsavanAttributeInfo, attributes.Count);
                for (int i = 0; i < solsavanAttributeInfo.NumberSolsavanPos.Length; i++)
                {
                    solsavanData[solsavanAttributeInfo.NumberSolsavanPos[i]] = xElement.GetAttrValue(attributes[i].Name);
                }
            }
            return solsavanData;
        }
        private static bool IsDate(string attrValue)
        {
            // Only exactly four, two and two digits joined by dashes count as a date; a time part
            // or any other text leaves the value unchanged.
            return Regex.IsMatch(attrValue, @"^\d{4}-\d{2}-\d{2}$");
        }

        /// <summary>
        /// Unlike GetAttrValue, this always reformats, so a non-empty value must have at least
        /// three dash-separated parts.
        /// </summary>
        internal static string GetAttrDateValue(this XElement source, string attributeName)
        {
            string value = source?.Attribute(attributeName)?.Value ?? "";
            return FormatDate(value);
        }
        private static string FormatDate(string dateValue)
        {
            // Blank input gives ""; otherwise the parts are reversed, so yyyy-MM-dd becomes
            // dd.MM.yyyy.
            if (!string.IsNullOrWhiteSpace(dateValue))
            {
                string[] dataParts = dateValue.Split('-');
                return $"{dataParts[2]}.{dataParts[1]}.{dataParts[0]}";
            }
            return "";
        }
    }
}
