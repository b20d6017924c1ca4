using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using CnvSolsavanXmlAdvanced.CommonData;
using CnvSolsavanXmlAdvanced.CommonReverseConverter;
using CnvSolsavanXmlAdvanced.Converters.Cnv111.Data;
using CnvSolsavanXmlAdvanced.Extensions;
using CnvSolsavanXmlAdvanced.Services.IOService;
using CnvSolsavanXmlAdvanced.Services.XsdService;
using System;
using System.Globalization;

namespace CnvSolsavanXmlAdvanced.Converters.Cnv111.FormWriter
{
    internal sealed class R2_9 : FormWriterBase
    {
        private readonly string reportDate;
        private string beforeDate, nextDate, strNumber;
        private readonly List<AttributeInfo> tendencyAttrs;
        internal R2_9(XElement usingData, Writer writer, AXsd xsdService) : base(usingData, writer, xsdService)
        {
            this.reportDate = ConverterReverse.InputXml.Root.GetAttrDateValue("ОтчДата");
            // Skip(3) drops the first three schema attributes, leaving the 9 value attributes
            // placed by GetTendencyInfo.
            tendencyAttrs = XsdService.GetAttrsByName("Ф0409111Данные111Раздел2Подраздел2_9СтрокаСклонКРиску").Skip(3).ToList();
        }
        internal override void WriteForm(string formName)
        {
            Writer.WriteForm(UsedData, formName, () =>
            {
                beforeDate = UsedData.GetAttrDateValue("ПрДата");
                nextDate = UsedData.GetAttrDateValue("СлДата");
                // Counters go into the trailers: form1Number is the group and form2Number the line
                // within it.
                var form1Number = 1;
                var form2Number = 1;
                foreach (var risk in Voc.riskInfo)
                {
                    var el = UsedData.Elements().FirstOrDefault(x => x.GetAttrValue("НомСтроки") == risk.Key);
                    // The row number is read back from the matched element, so strNumber reflects
                    // the data for the detail lines.
                    strNumber = el.GetAttrValue("НомСтроки");

                    if (risk.Key == "2.1")
                    {
                        // At "2.1" both counters become 2, and the header line uses О, 2, 1. The
                        // "2.1" title then uses О, 2, 2, and form2Number becomes 3 for the next
                        // risk.
                        form2Number = form1Number = 2;
                        Writer.WriteLineData(new[] { "Показатели, характеризующие отдельные виды значимых рисков, в том числе:", "2" },
                                             new string[17],
                                             new[] { "О", "2", "1", "" });
                    }

                    // Width: 2 + 17 + 4 = 23 cells, the same as a detail line's 2 + 4 + 13 + 4.
                    Writer.WriteLineData(new[] { risk.Value, risk.Key },
                                         new string[17],
                                         new[] { "О", form1Number.ToString(), form2Number.ToString(), "" });

                    // A risk with no matching element still gets its title line, but no detail
                    // lines.
                    if (el != null)                    
                        foreach (var child in el.Elements())
                            Writer.WriteLineData(new[] { new[] { Voc.riskIndicators.Keys.Contains(child.GetAttrValue("КодПоказ")) ? Voc.riskIndicators[child.GetAttrValue("КодПоказ")] : "", strNumber + "." + child.GetAttrValue("ПорНом") },
                                                         GetIndicators(child),
                                                         GetTendencyInfo(child),
                                                         new[] { "Д", form1Number.ToString(), "0", form2Number.ToString() } });
                    
                    form2Number++;
                }

                form1Number = 3;
                form2Number = 1;
                // For example, "2.7" ends in 7 and is written here, while "2.6" is not.
                foreach (var el in UsedData.Elements().Where(x => int.Parse(x.GetAttrValue("НомСтроки").Split('.').Last(), CultureInfo.InvariantCulture) > 6))
                {
                    strNumber = el.GetAttrValue("НомСтроки");
                    // Width: 2 + 3 + 1 + 13 + 4 = 23 cells, matching the first-pass lines.
                    Writer.WriteLineData(new[] { new[] { "иной значимый риск:", strNumber }, 
                        new string[3], 
                        GetOtherRiskName(el.GetAttrValue("КодИнРиска")), 
                        new string[13], 
                        new[] { "О", form1Number.ToString(), form2Number.ToString(), "" } });                    

                    foreach (var child in el.Elements())
                        Writer.WriteLineData(new[] { new[] { "", strNumber + "." + child.GetAttrValue("ПорНом") },
                                                     GetIndicators(child),
                                                     GetTendencyInfo(child),
                                                     new[] { "Д", form1Number.ToString(), "0", form2Number.ToString() } });
                }
            });
        }

        private string[] GetOtherRiskName(string riskCode)
        {
            // Code "2" maps to fixed text; every other code is looked up in otherRisk.
            if (riskCode == "2")            
                return new[] { "Кредитный риск контрагента" };            
            else
                return new[] { Cnv111_Reverse.otherRisk.GetValue(riskCode) };
        }

        /// <summary>
        /// Fills cells 0 to 2 of four and leaves cell 3 empty. For rows not keyed in Voc.riskInfo,
        /// the code goes only to cell 1. For keyed rows, the code goes to cell 0, and also to cell
        /// 1 when the code is unknown or maps to "иной показатель".
        /// </summary>
        private string[] GetIndicators(XElement tendency)
        {
            var indicators = new string[4];
            var code = tendency.GetAttrValue("КодПоказ");
            
            if (!Voc.riskInfo.ContainsKey(strNumber))
                indicators[1] = code;
            else
            {
                if (!Voc.riskIndicators.Keys.Contains(code) || Voc.riskIndicators[code].Equals("иной показатель"))
                    indicators[1] = code;
                indicators[0] = code;
            }
            
            // The name of an other indicator is copied on every path.
            indicators[2] = tendency.GetAttrValue("НаимИнПоказ");            

            return indicators;
        }

        private string[] GetTendencyInfo(XElement tendency)
        {
            var values = new string[13];
            // The nine attribute values fill positions 0, 2, 3, 5, 6, 8, 9, 11 and 12. The
            // remaining cells get dates: 1 is the previous date, 4 and 7 the report date, and 10
            // the next date.
            values = tendency.GetAttrValues(tendencyAttrs, 13, SolsavanAttributeInfo.Build.NumberSolsavanPos(0, 2, 3, 5, 6, 8, 9, 11, 12));
            values[1] = beforeDate;
            values[4] = values[7] = reportDate;
            values[10] = nextDate;
            return values;
        }
    }
}
