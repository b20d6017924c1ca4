/*
 * Writes one block per risk: a header row for the risk, then one sub-row per child element of its
 * Риск. Risks listed in Voc.risks come first, in that dictionary's order, and a listed risk with
 * no matching Риск element still gets an empty header row. Риск elements with unlisted numbers
 * follow. Each sub-row places the limit types into fixed cells built by GetInfLimit. The trailing
 * code cells depend on whether the row number is at most 7.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using CnvSolsavanXmlAdvanced.CommonData;
using CnvSolsavanXmlAdvanced.CommonReverseConverter;
using CnvSolsavanXmlAdvanced.Converters.Cnv111.Data;
using CnvSolsavanXmlAdvanced.Extensions;
using CnvSolsavanXmlAdvanced.Services.IOService;
using CnvSolsavanXmlAdvanced.Services.SolsavanService;
using CnvSolsavanXmlAdvanced.Services.XsdService;

namespace CnvSolsavanXmlAdvanced.Converters.Cnv111.FormWriter
{
    sealed class R2_10 : FormWriterBase
    {
        // Разделы инф-о лимитах
        readonly List<AttributeInfo> infLimitAttrs;
        // Дата в общем блоке пишется только в первой строчке
        bool fisrtSubRow = true;

        internal R2_10(XElement usingData, Writer writer, AXsd xsdService) : base(usingData, writer, xsdService)
        {
            infLimitAttrs = xsdService.GetAttrsByName("Ф0409111Данные111Раздел2Подраздел2_10РискИнфОЛимитах")
                .Skip(7).Where(x => x.Name != "Комментарий").ToList();
        }

        internal override void WriteForm(string formName)
        {
            Writer.WriteForm(UsedData, formName, () =>
            {
                foreach (var riskVoc in Voc.risks)
                {
                    var exist = UsedData.Elements().FirstOrDefault(
                        x => x.Name.LocalName == "Риск" && x.GetAttrValue("НомСтроки") == riskVoc.Key);
                    if (exist != null)
                    {
                        ProcessExistingRisk(exist);
                        continue;
                    }

                    // Placeholder header: 2 name cells, 36 empty cells and 4 code cells make 42
                    // cells, the same width as the 3 + 35 + 4 header written by
                    // ProcessExistingRisk.
                    Writer.WriteLineData(new[] {new[] {riskVoc.Value, riskVoc.Key}, new string[36],
                        GetSolsavanCodes(riskVoc.Key, false)});
                }

                // Runs after the dictionary pass, so risks with unlisted numbers are written after
                // all listed ones.
                foreach (var risk in UsedData.Elements().Where(
                    x => x.Name.LocalName == "Риск" && !Voc.risks.Keys.Contains(x.GetAttrValue("НомСтроки"))))
                {
                    ProcessExistingRisk(risk);
                }
            });
        }

        void ProcessExistingRisk(XElement risk)
        {
            var riskNumber = risk.GetAttrValue("НомСтроки");
            Writer.WriteLineData(new[]
            {
                new[]
                {
                    Voc.risks[riskNumber], riskNumber,
                    Cnv111_Reverse.otherRisk.GetValue(risk.GetAttrValue("КодИнРиска"))
                },
                new string[35],
                GetSolsavanCodes(riskNumber, false)
            });
            foreach (var infLimit in risk.Elements())
            {
                var comment = infLimit.GetAttrValue("Комментарий");
                Writer.WriteLineData(new[]
                {
                    new[] {"", riskNumber + "." + infLimit.GetAttrValue("ПорНом"), ""}, GetInfLimit(infLimit),
                    new[] {fisrtSubRow ? UsedData.GetAttrDateValue("ПрДата") : ""},
                    infLimit.GetAttrValues(infLimitAttrs, 0),
                    new[] {StringCutter.Cut(ref comment), StringCutter.Cut(ref comment)}, 
                    GetSolsavanCodes(riskNumber, true)
                });
                fisrtSubRow = false;
            }
        }

        /// <summary>
        /// Returns 22 cells: the limit type A code and its name, then one 4-cell group per entry of
        /// Voc.limits, starting at index 2. In each group, the first pair holds the code and its
        /// dictionary name. When a matching ТипЛимИной element exists in UsedData, the second pair
        /// holds its code and name instead and the first pair stays empty. For the second entry
        /// (shift 4), standard values go to cells 6 and 7 and the other type to cells 8 and 9. The
        /// array has room for five groups.
        /// </summary>
        string[] GetInfLimit(XElement infLimit)
        {
            var koFormatted = new string[22];
            koFormatted[0] = infLimit.GetAttrValue("ТипЛимA");
            koFormatted[1] = Voc.limitA[koFormatted[0]];
            int koIterator = 2, shift = 0;
            foreach (var limitDict in Voc.limits)
            {
                // The attribute name uses a Cyrillic С where the dictionary key is a Latin C,
                // while the element name below uses the key unchanged.
                var limitAttr = infLimit.GetAttrValue("ТипЛим" + CirilC(limitDict.Key));
                var exist = UsedData.Elements().FirstOrDefault(
                    x => x.Name.LocalName == "ТипЛимИной" + limitDict.Key &&
                         x.GetAttrValue("ТипЛимИной") == limitAttr);
                if (exist != null)
                {
                    koFormatted[koIterator + 2 + shift] = exist.GetAttrValue("ТипЛимИной");
                    koFormatted[koIterator + 3 + shift] = exist.GetAttrValue("НаимЛимИной");
                }
                else
                {
                    koFormatted[koIterator + shift] = limitAttr;
                    koFormatted[koIterator + 1 + shift] = limitDict.Value.GetValue(limitAttr);
                }
                shift += 4;
            }

            return koFormatted;
        }

        string CirilC(string c)
        {
            if (c == "C") return "С";
            return c;
        }

        /// <summary>
        /// Numbers up to 7 keep their own code: header rows get О 1 and the number, sub-rows get Д
        /// 1 0 and the number. Higher numbers collapse into group 2 with 1, so row 3 gives О 1 3
        /// while row 9 gives О 2 1.
        /// </summary>
        string[] GetSolsavanCodes(string strNumber, bool isSubRow)
        {
            if (isSubRow)
            {
                if (Convert.ToInt32(strNumber) <= 7)
                {
                    return new[] { "Д", "1", "0", strNumber };
                }

                return new[] { "Д", "2", "0", "1" };
            }

            if (Convert.ToInt32(strNumber) <= 7)
            {
                return new[] { "О", "1", strNumber, "" };
            }

            return new[] { "О", "2", "1", "" };
        }
    }
}
