/*
 * Writes the REKW form as key/value lines. The constructor caches the Составитель element, and
 * WriteForm gives Writer.WriteForm a callback that emits lines in a fixed order. Most values are
 * attributes of Составитель or of its child elements, and the private helpers read them. The
 * program version pair comes from ИнфПК. Each helper writes through the shared Writer, so the
 * order of calls inside the callback is the order of lines in the output.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using CnvSolsavanXmlAdvanced.CommonReverseConverter;
using CnvSolsavanXmlAdvanced.Extensions;
using CnvSolsavanXmlAdvanced.Services.IOService;
using CnvSolsavanXmlAdvanced.Services.XsdService;
using CnvSolsavanXmlAdvanced.Converters.BaseFormsReverse.Data;

namespace CnvSolsavanXmlAdvanced.Converters.BaseFormsReverse
{
	sealed class REKW : FormWriterBase
	{
		internal REKW(XElement usingData, Writer writer, AXsd xsdService) : base(usingData, writer, xsdService)
		{
			// Every helper reads from this cached element, so it is looked up once here rather
			// than in each write.
			author = UsedData.Element(ConverterReverse.Ns + "Составитель");
		}
		readonly XElement author;
		
		internal override void WriteForm(string formName)
		{
			Writer.WriteForm(UsedData, formName, () =>
			             	{
			             
			             		Writer.WriteLineData(new []{"BNK_MNSNUM", author.GetAttrValue("ОГРН")});//(ОГРН)
			             
			             		WriteOrganizationAndBranchCode();
			             
			             		WriteBik();//(БИК)
			             
			             		// Same СокрНаимен as BNK_SNAME below, but upper-cased with the
			             		// current culture, e.g. "ab" becomes "AB".
			             		Writer.WriteLineData(new []{"BNK_NAME", author.GetAttrValue("СокрНаимен").ToUpper()});
			             
			             		Writer.WriteLineData(new []{"BNK_SNAME", author.GetAttrValue("СокрНаимен")});//(СокрНаимен)
			             		// BNK_ADRJ and BNK_ADRF both receive the single Адрес value.
			             		Writer.WriteLineData(new []{"BNK_ADRJ", author.GetAttrValue("Адрес")});//(Адрес)
			             		Writer.WriteLineData(new []{"BNK_ADRF", author.GetAttrValue("Адрес")});//(Адрес)
			             		Writer.WriteLineData(new []{"BNK_OKPO", author.GetAttrValue("ОКПО")});//(ОКПО)
			             		Writer.WriteLineData(new []{"BNK_SOATO", author.GetAttrValue("ОКАТО")});//(ОКАТО)
			             		Writer.WriteLineData(new []{"BNK_KOD_KP", author.GetAttrValue("КодТУ")});//(КодТУ)
			             		// These two keys are written with empty values, so they still
			             		// appear in the output.
			             		Writer.WriteLineData(new []{"BNK_TYPE", ""});
			             		Writer.WriteLineData(new []{"BNK_STATE", ""});
			             		
			             		WriteLeader();
			             		
			             		WriteAccountant();
			             		
			             		WriteExecutor();
			             		
			             		WriteRukSlUprRisk();	             		
			             				
			             		// Dictionary indexer: a ВидОрг outside the four keys in KOInfo
			             		// throws KeyNotFoundException; for example "ТУ" writes "2".
			             		Writer.WriteLineData(new []{"BNK_VID_ORG", KOInfo.KOkeyValue[author.GetAttrValue("ВидОрг")]});//(ВидОрг)
			             		
			             		WriteInfoPC();
			             
			             		Writer.WriteLineData(new []{"BNK_TASK", "ОДНООКНО"});
			             	});
		}
		private void WriteOrganizationAndBranchCode()
		{
			// OrgAndBranchCode turns КодОрг into a pair; Item1 goes to BNK_REGN and Item2 to
			// BNK_FILN, in that order.
			var orgAndBranch = new OrgAndBranchCode(author.GetAttrValue("КодОрг")).OrganizationAndBranchCode;
			Writer.WriteLineData(new []{"BNK_REGN", orgAndBranch.Item1});
			Writer.WriteLineData(new []{"BNK_FILN", orgAndBranch.Item2});
		}
		private void WriteBik()
		{
			string bikValue = author.GetAttrValue("БИК");
			// Unlike most fields, an empty or missing БИК leaves out the BNK_BIK line entirely
			// instead of writing an empty value.
			if (!string.IsNullOrEmpty(bikValue))
			{
				Writer.WriteLineData(new[] {"BNK_BIK", bikValue});
			}
		}
		private void WriteLeader()
		{
			// Takes the first child that exists, checked in this order, so a Руководитель wins
			// over all the later alternatives.
			XElement leader = author.Element(ConverterReverse.Ns + "Руководитель")
			                  ?? author.Element(ConverterReverse.Ns + "Уполномоченное_лицо")
			                  ?? author.Element(ConverterReverse.Ns + "ДолжнЛицоУполнПодпОтчет")
			                  ?? author.Element(ConverterReverse.Ns + "Рук");
			
			Writer.WriteLineData(new []{"BNK_RUKDLG", leader.GetAttrValue("Должность")});//(Руководитель -> Должность)
			Writer.WriteLineData(new []{"BNK_RUK_FIO", leader.GetAttrValue("ФИО")});//(Руководитель -> ФИО)	
		}
		private void WriteAccountant()
		{
			// ГлавБух is optional: when it is absent, the null-conditional calls pass null as both
			// values.
			XElement accountant = author.Element(ConverterReverse.Ns + "ГлавБух");
			
			Writer.WriteLineData(new []{"BNK_BUHDLG", accountant?.GetAttrValue("Должность")});//(ГлавБух -> Должность)
			Writer.WriteLineData(new []{"BNK_BUH_FIO", accountant?.GetAttrValue("ФИО")});//(ГлавБух -> ФИО)
		}
		private void WriteExecutor()
		{
			XElement executor = author.Element(ConverterReverse.Ns + "Исполнитель");
			
			Writer.WriteLineData(new []{"REP_OI_DOLG", executor.GetAttrValue("Должность")});//(Исполнитель -> Должность)
			Writer.WriteLineData(new []{"REP_OI_FIO", executor.GetAttrValue("ФИО")});//(Исполнитель -> ФИО)
			// The phone attribute is matched by local name, ignoring case and namespace, so
			// Телефон or ТЕЛЕФОН both match, and a missing attribute gives an empty string.
			// Attributes() is an instance call, so Исполнитель must exist here.
			Writer.WriteLineData(new []{"REP_OI_PHONE",
			             		executor.Attributes().FirstOrDefault(x=> x.Name.LocalName.Equals("Телефон", StringComparison.OrdinalIgnoreCase))?.Value ?? ""});//(Исполнитель -> Телефон)
		}
		private void WriteRukSlUprRisk()
		{
			XElement rukSlUprRisk = author.Element(ConverterReverse.Ns + "РукСлУпрРиск");
			// Both РукСлУпрРиск lines, plus an empty BNK_RUKSVK, are written only when that
			// element is present.
			if (rukSlUprRisk != null)
			{
				Writer.WriteLineData(new []{"BNK_RUKSVK", ""});
				
				Writer.WriteLineData(new []{"BNK_RUKSUR_FIO", rukSlUprRisk.GetAttrValue("ФИО")});//(РукСлУпрРиск -> ФИО)
				Writer.WriteLineData(new []{"BNK_RUKSUR ", rukSlUprRisk.GetAttrValue("Должность")});//(РукСлУпрРиск -> Должность)
			}
		}
		private void WriteInfoPC()
		{
			// ИнфПК is read from the form data itself, not from Составитель. The date goes through
			// GetAttrDateValue, while the version number is written as is.
			XElement infoPc = UsedData.Element(ConverterReverse.Ns + "ИнфПК");
			Writer.WriteLineData(new []{"EXE_DATE", infoPc.GetAttrDateValue("ДатаВерсииПК")});//(ИнфПК -> ДатаВерсииПК)
			Writer.WriteLineData(new []{"EXE_VERS", infoPc.GetAttrValue("НомерВерсииПК")});//(ИнфПК -> НомерВерсииПК)
		}
	}
}
