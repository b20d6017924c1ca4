/*
 * Static lookup from source field codes such as BNK_BIK to output names such as БИК.
 */
using System.Collections.Generic;

namespace CnvSolsavanXmlAdvanced.SolsavanData
{
	internal static class RekvFormDictionary
	{
		/// <summary>
		/// Some values hold two names joined by a slash, e.g. ГлавБух/ФИО. The dictionary is a
		/// static field that is neither readonly nor immutable, so any change to it is seen by
		/// every user.
		/// </summary>
		internal static Dictionary<string, string> RekvFormDic = new Dictionary<string, string>
			{
				{ "BNK_REGN", "КодОрг" }, 
				{ "BNK_BIK", "БИК" }, 
                { "BNK_SNAME", "СокрНаимен" },
                { "BNK_MNSNUM", "ОГРН" }, 
				{ "BNK_ADRF", "Адрес" }, 
				{ "BNK_OKPO", "ОКПО" }, 
				{ "BNK_SOATO", "ОКАТО" }, 
				{ "BNK_KOD_KP", "КодТУ" }, 
				{ "BNK_RUKDLG", "Руководитель/Должность" }, 
				{ "BNK_RUK_FIO", "Руководитель/ФИО" }, 
				{ "BNK_BUHDLG", "ГлавБух/Должность" }, 
				{ "BNK_BUH_FIO", "ГлавБух/ФИО" },
				{ "BNK_RUKSUR_FIO", "РукСлУпрРиск/ФИО" }, 
				{ "BNK_RUKSUR", "РукСлУпрРиск/Должность" }, 
				{ "REP_OI_DOLG", "Исполнитель/Должность" }, 
				{ "REP_OI_FIO", "Исполнитель/ФИО" }, 
				{ "REP_OI_PHONE", "Исполнитель/Телефон" }
			};
	}
}
