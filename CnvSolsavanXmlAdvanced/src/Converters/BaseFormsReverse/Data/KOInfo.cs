/*
 * Maps each ВидОрг attribute value to the numeric code REKW writes under BNK_VID_ORG.
 */
using System.Collections.Generic;

namespace CnvSolsavanXmlAdvanced.Converters.BaseFormsReverse.Data
{
	static class KOInfo
	{
		internal static Dictionary<string, string> KOkeyValue = new Dictionary<string, string>
		{
			{"КО", "1"},
			{"ТУ", "2"},
			{"УБР", "3"},
			{"СПС", "4"},
		};
	}
}
