/*
 * Converts each row of a Раздел2 sub-part form into a СтрокаДанные element. Its attributes come
 * from the row positions in numberSolsavanPos, and its Данные children come from plan-year period
 * columns starting at dataOffset. The element is then added under the sub-part's node. XSD type
 * names are built from the sub-part name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using CnvSolsavanXmlAdvanced.CommonData;
using CnvSolsavanXmlAdvanced.CommonDirectConverter;
using CnvSolsavanXmlAdvanced.Converters.Cnv111BG.Data.Direct.Part2;

namespace CnvSolsavanXmlAdvanced.Converters.Cnv111BG.FormParser.Part2
{
    internal class StringDataCreator
    {
        private readonly string _subPartName;
        private readonly int[] _numberSolsavanPos;
        private readonly CommonService _commonService;
        private readonly PeriodDateAmountHelper _periodDateAmountHelper;
        private readonly int _dataOffset;
        public StringDataCreator(string subPartName, int[] numberSolsavanPos, CommonService commonService, int dataOffset = 1)
        {
            _subPartName = subPartName;
            _numberSolsavanPos = numberSolsavanPos;
            _commonService = commonService;
            _periodDateAmountHelper = new PeriodDateAmountHelper(commonService, PeriodDate.DatesTreePlanYear, new PlanDate());
			_dataOffset = dataOffset;
        }

        internal void ProcessForm()
        {
            List<AttributeInfo> stringDataAttributes = _commonService.XsdService.GetAttrsByName("ФVPODKBGДанныеVPODKBGРаздел2ПР" + _subPartName + "СтрокаДанные");
            List<AttributeInfo> dataAttributes = _commonService.XsdService.GetAttrsByName("ФVPODKBGДанныеVPODKBGРаздел2ПР" + _subPartName + "СтрокаДанныеДанные");

            _commonService.AspectFormReader.ReadFormWithAction(solsavanData =>
            {
                // A row is skipped when its first column is empty or when every column after the
                // first is empty.
                if (!string.IsNullOrEmpty(solsavanData[0]) && !SkipUnusedRow(solsavanData))
                {

                    IEnumerable<XElement> dataAmounts = _periodDateAmountHelper.CreateAmounts(new AmountInfo("Данные", _dataOffset, dataAttributes), solsavanData);
                    XElement stringData = _commonService.XmlCreator.CreateXElement("СтрокаДанные", solsavanData, stringDataAttributes, SolsavanAttributeInfo.Build.NumberSolsavanPos(_numberSolsavanPos));

					// dataAmounts is lazy, so Count() and the foreach each enumerate it and build
					// separate element sets; only the second set is added. A row with no amounts
					// and at most one non-empty attribute is dropped.
					if (dataAmounts.Count() > 0 || stringData.Attributes().Count(a => a.Value.Length > 0) > 1)
					{
						foreach (XElement number in dataAmounts)
						{
							stringData.Add(number);
						}

						XmlNodes.GetInstance().GetNode("Раздел2").GetNode("ПР" + _subPartName).AddNode(stringData);
					}
				}
            });
        }

        private bool SkipUnusedRow(List<string> solsavanData)
        {
            return solsavanData.Skip(1).All(x => string.IsNullOrEmpty(x));
        }
    }
}
