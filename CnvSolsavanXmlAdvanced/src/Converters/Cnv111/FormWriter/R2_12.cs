/*
 * Writes one row per result element: the risk name, row number and КодИнРиска, then the result
 * attributes, then three code cells chosen by row number.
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
using CnvSolsavanXmlAdvanced.Services.XsdService;

namespace CnvSolsavanXmlAdvanced.Converters.Cnv111.FormWriter
{
    sealed class R2_12 : FormWriterBase
    {
        readonly List<AttributeInfo> resultStAttrs;

        internal R2_12(XElement usingData, Writer writer, AXsd xsdService) : base(usingData, writer, xsdService)
        {
            // Drops the first two XSD attributes of the type; the rest fill the cells after the
            // three leading ones.
            resultStAttrs = xsdService.GetAttrsByName("Ф0409111Данные111Раздел2Подраздел2_12РезультатСТ")
                .Skip(2).ToList();
        }

        internal override void WriteForm(string formName)
        {
            Writer.WriteForm(UsedData, formName, () =>
            {
                foreach (var resultST in UsedData.Elements())
                {
                    var number = resultST.GetAttrValue("НомСтроки");
                    Writer.WriteLineData(new[]
                    {
                        new[]{GetRiskName(number), number,  resultST.GetAttrValue("КодИнРиска")},
                        resultST.GetAttrValues(resultStAttrs, 0),
                        GetSolsavanCodes(number)
                    });
                }
            });
        }

        /// <summary>
        /// Row numbers are offset by one from the Voc.risks keys, so row 3 reads the name stored
        /// under key 2, and row 1 returns a fixed name instead of a lookup.
        /// </summary>
        string GetRiskName(string code)
        {
            if (code == "1") return "Капитал"; // Какой-то особенный случай
            return Voc.risks[(Convert.ToInt32(code) - 1).ToString()];
        }

        // Требования для этой формы смотри в файле klikofileformat.doc
        string[] GetSolsavanCodes(string rowNumber)
        {
            if (Convert.ToInt32(rowNumber) <= 8) // Значит в этой строке нечего вводить, нужен только текст ответа
            {
                return new[] {"1", rowNumber, ""};
            }

            return new[] {"1", "0", "8"};
        }
    }
}
