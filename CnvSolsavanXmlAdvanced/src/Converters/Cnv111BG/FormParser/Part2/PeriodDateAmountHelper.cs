/*
 * Lazily yields one amount element for each period date whose column in the row is non-empty. The
 * first attribute holds the converted date and the second holds the column value. Columns are read
 * from SolsavanOffset onward, one per period date.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using CnvSolsavanXmlAdvanced.CommonData;
using CnvSolsavanXmlAdvanced.CommonDirectConverter;
using CnvSolsavanXmlAdvanced.Converters.Cnv111BG.Data.Direct.Part2;

namespace CnvSolsavanXmlAdvanced.Converters.Cnv111BG.FormParser.Part2
{
    internal class PeriodDateAmountHelper
    {
        private readonly CommonService _commonService;
	    private readonly List<string> _periodDates;
	    private readonly DateBG _dateBG;

	    internal PeriodDateAmountHelper(CommonService commonService, List<string> periodDates, DateBG dateBG)
	    {
		    _commonService = commonService;
		    _periodDates = periodDates;
		    _dateBG = dateBG;
	    }

		internal IEnumerable<XElement> CreateAmounts(AmountInfo amountInfo, List<string> solsavanData)
        {
            // This is an iterator, so nothing runs until it is enumerated. Each enumeration
            // rebuilds the elements and converts the dates again.
            for (int i = 0; i < _periodDates.Count; i++)
            {
                if (!string.IsNullOrEmpty(solsavanData[amountInfo.SolsavanOffset + i]))
                {
	                var amountElement = new XElement(ConverterDirect.Ns + amountInfo.ElementName);
	                amountElement.Add(_commonService.XmlCreator.CreateAttributeIfNeed(amountInfo.Attributes[0], _dateBG.GetDate(_periodDates[i])),
	                _commonService.XmlCreator.CreateAttributeIfNeed(amountInfo.Attributes[1], solsavanData[i + amountInfo.SolsavanOffset]));
						yield return amountElement;
                }
            }
        }
    }
}
