/*
 * Writes the one-line BEGIN_REPORT header, separated by spaces: short code, report date, current
 * local time, a version date, zero-padded organization/branch codes and the escaped short name.
 */
using System;
using System.Xml.Linq;
using CnvSolsavanXmlAdvanced.CommonReverseConverter;
using CnvSolsavanXmlAdvanced.Extensions;
using CnvSolsavanXmlAdvanced.Services.IOService;
using CnvSolsavanXmlAdvanced.Services.XsdService;

namespace CnvSolsavanXmlAdvanced.Converters.BaseFormsReverse
{
	sealed class Report : FormWriterBase
	{
		internal Report(XElement usingData, Writer writer, AXsd xsdService) : base(usingData, writer, xsdService)
		{
		}
		
		internal override void WriteForm(string shortLiteralCode)
		{
			Tuple<string, string> orgAndBranch = new OrgAndBranchCode(UsedData.Element(ConverterReverse.Ns + "Составитель").GetAttrValue("КодОрг")).OrganizationAndBranchCode;
			
			// Each code is left-padded to four digits, e.g. "12" becomes "0012", and longer codes
			// are kept whole. Tildes are doubled before quotes become "~^", so the tilde in a
			// quote's marker is not doubled again.
			Writer.WriteLine("BEGIN_REPORT " + shortLiteralCode + " " + Convert.ToDateTime(UsedData.GetAttrValue("ОтчДата")).ToString("dd.MM.yyyy") + " " + DateTime.Now.ToString("dd.MM.yyyy HH:mm") +
			                 " " + GetDateVersionPO() + " " + orgAndBranch.Item1.PadLeft(4, '0') + "/" + orgAndBranch.Item2.PadLeft(4, '0') + " " +
			                 UsedData.Element(ConverterReverse.Ns + "Составитель").GetAttrValue("СокрНаимен").Replace("~", "~~").Replace("\"", "~^"));
		}
		
		//Если ИмяПК="SOLSAVAN", то ИнфПК.ДатаВерсииМета, иначе - 31.12.2099
		private string GetDateVersionPO()
		{
			XElement infoPcElement = UsedData.Element(ConverterReverse.Ns + "ИнфПК");
			// The comparison is ordinal and case-sensitive, so only an exact SOLSAVAN reads
			// ДатаВерсииМета.
			if (infoPcElement.GetAttrValue("ИмяПК") != "SOLSAVAN")
			{
				return new DateTime(2099, 12, 31).ToString("dd.MM.yyyy");
			}
			
			return Convert.ToDateTime(infoPcElement.Attribute("ДатаВерсииМета")?.Value ?? "1,1,1").ToString("dd.MM.yyyy");
		}
	}
}
