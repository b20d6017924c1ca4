/*
 * Writes one output line for each child of the form data that has an "НаимИнЗнРиска" attribute.
 * Each line joins four risk columns from GetRiskInfo with three trailing codes from
 * GetLast3Symbols. The trailing codes mark the first risk whose code starts with "10" or with
 * "11". Two flags track this across calls, so the document order of the risk elements decides
 * which line gets the first-in-group codes.
 */
using System;
using System.Linq;
using CnvSolsavanXmlAdvanced.CommonReverseConverter;
using CnvSolsavanXmlAdvanced.Services.IOService;
using System.Xml.Linq;
using CnvSolsavanXmlAdvanced.Services.XsdService;
using CnvSolsavanXmlAdvanced.Extensions;

namespace CnvSolsavanXmlAdvanced.Converters.Cnv111BG.FormWriter
{
	internal sealed class R2_BG_2R : FormWriterBase
	{
		/// <summary>
		/// Set once the first "10" risk has been written. WriteForm never clears it, so it holds
		/// for the life of the instance.
		/// </summary>
		private bool wasFirst10Risk = false;
		private bool wasFirst11Risk = false;

		internal R2_BG_2R(XElement usingData, Writer writer, AXsd xsdService) : base(usingData, writer, xsdService)
		{
		}

		internal override void WriteForm(string formName)
		{
			Writer.WriteForm(UsedData, formName, () =>
			{
				foreach (var risk in UsedData.Elements().Where(x => x.Attribute("НаимИнЗнРиска") != null))
				{
					Writer.WriteLineData(
						GetRiskInfo(risk),
						GetLast3Symbols(risk));
				}
			});
		}

		private string[] GetRiskInfo(XElement risk)
		{
			var resultArr = new string[4];
			var kodRiskArr = risk.GetAttrValue("КодРиска").Split('.');
			// A code such as "10.3" fills the first two columns with "10" and "3". A code with no
			// dot or more than one dot leaves both null.
			if (kodRiskArr.Length == 2)
			{
				resultArr[0] = kodRiskArr[0];
				resultArr[1] = kodRiskArr[1];
			}
			resultArr[2] = risk.GetAttrValue("НаимИнЗнРиска");
			resultArr[3] = risk.GetAttrValue("КодРиска");
			return resultArr;
		}

		private string[] GetLast3Symbols(XElement risk)
		{
			var kodRiskStr = risk.GetAttrValue("КодРиска");

			if (kodRiskStr.StartsWith("10") && !wasFirst10Risk)
			{
				wasFirst10Risk = true;
				return new string[] { "1", "1", "" };
			}
			else if (kodRiskStr.StartsWith("10"))
			{
				return new string[] { "1", "0", "1" };
			}
			else if (kodRiskStr.StartsWith("11") && !wasFirst11Risk)
			{
				wasFirst11Risk = true;
				return new string[] { "2", "1", "" };
			}
			return new string[] { "2", "0", "1" };
		}
	}
}
