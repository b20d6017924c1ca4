/*
 * Writes the form as a single data line of fifteen positional fields, taken from the root
 * element's attributes, its default namespace and the optional ИнфПК child.
 */
using System;
using System.Xml.Linq;
using CnvSolsavanXmlAdvanced.CommonReverseConverter;
using CnvSolsavanXmlAdvanced.Extensions;
using CnvSolsavanXmlAdvanced.Services.IOService;
using CnvSolsavanXmlAdvanced.Services.XsdService;

namespace CnvSolsavanXmlAdvanced.Converters.BaseFormsReverse
{
	sealed class SOD : FormWriterBase
	{
		internal SOD(XElement usingData, Writer writer, AXsd xsdService) : base(usingData, writer, xsdService)
		{
		}
		
		internal override void WriteForm(string formName)
		{
			Writer.WriteForm(UsedData, formName, () =>
			                {
			                	// Positions in this array define the line's layout. КодФормы is
			                	// read through Attribute().Value, so that attribute must exist. A
			                	// missing ИнфПК instead yields null for all five of its fields.
			                	// ДатаВерсииМета is formatted through GetAttrDateValue, whereas
			                	// ДатаВерсииПК is copied raw.
			                	Writer.WriteLineData(new[]
			                	{
			                		UsedData.Attribute("КодФормы").Value,
			                		UsedData.GetAttrValue("ОКУД"),
			                		UsedData.GetDefaultNamespace().NamespaceName,
			                		UsedData.GetAttrValue("ВидОЭС"),
			                		UsedData.GetAttrValue("ВидОтчета"),
			                		UsedData.GetAttrValue("Периодичность"),
			                		UsedData.Element(ConverterReverse.Ns + "ИнфПК")?.GetAttrValue("ИмяПК"),
			                		UsedData.Element(ConverterReverse.Ns + "ИнфПК")?.GetAttrValue("НомерВерсииМета"),
			                		UsedData.Element(ConverterReverse.Ns + "ИнфПК")?.GetAttrDateValue("ДатаВерсииМета"),
			                		UsedData.Element(ConverterReverse.Ns + "ИнфПК")?.GetAttrValue("НомерВерсииПК"),
			                		UsedData.Element(ConverterReverse.Ns + "ИнфПК")?.GetAttrValue("ДатаВерсииПК"),
			                		"",
			                		UsedData.GetAttrValue("УникИдОЭС"),
			                		"N",
			                		""
			                	});
			                });
		}
	}
}
