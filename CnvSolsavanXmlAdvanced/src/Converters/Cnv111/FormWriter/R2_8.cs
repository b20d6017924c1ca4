/*
 * Writes capital-distribution rows. Each РаспредКапитал row number is split on dots into a risk
 * part, a direction part and a subdivision part. Each part is expanded into a code and a name. The
 * element's children are passed to HeadAndTail with two callbacks. The first writes the full О
 * line with the risk columns, two dates, the two capital values and limits. The second writes a Д
 * line whose first 12 cells are blank, followed by the limits.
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
    internal sealed class R2_8 : FormWriterBase
    {
        private readonly string reportDate;
        private readonly List<AttributeInfo> limitAttrs;
        internal R2_8(XElement usingData, Writer writer, AXsd xsdService) : base(usingData, writer, xsdService)
        {
            // The report date comes from the root of the input document, while the earlier date is
            // read from the section element on each line.
            this.reportDate = ConverterReverse.InputXml.Root.GetAttrDateValue("ОтчДата");
            // Skip(1) drops the first schema attribute, so it never appears in the limit columns.
            this.limitAttrs = XsdService.GetAttrsEndsWithName("Ф0409111Данные111Раздел2Подраздел2_8РаспредКапиталЛимит").Skip(1).ToList();
        }
        internal override void WriteForm(string formName)
        {
            Writer.WriteForm(UsedData, formName, () =>
            {
                foreach (var capital in UsedData.Elements().Where(x => x.Name.LocalName == "РаспредКапитал"))
                {
                    // For example, "8.2.3" splits into "8", "2" and "3"; GetCapitalInfo reads
                    // indexes 0 to 2, so the number must have at least three parts.
                    var splittedStrNumber = capital.GetAttrValue("НомСтроки").Split('.');
                    capital.Elements().HeadAndTail(x =>
                        { 
                            Writer.WriteLineData(GetCapitalInfo(splittedStrNumber), 
                                                 new[]
                                                 {
                                                     UsedData.GetAttrDateValue("ПрДата"),
                                                     capital.GetAttrValue("КапиталПрДата"),
                                                     reportDate,
                                                     capital.GetAttrValue("КапиталОтчДата")
                                                 },
                                                 x.GetAttrValues(limitAttrs),
                                                 new[] {"О", "1", "1", ""});
                        },
                        x =>
                        {
                            // The 12 blanks match the 8 info cells plus 4 date and value cells of
                            // the О line, so limit columns line up.
                            Writer.WriteLineData(new string[12],
                                                 x.GetAttrValues(this.limitAttrs),
                                                 new[] { "Д", "1", "0", "1" });
                        });
                }                
            });
        }

        /// <summary>
        /// Fills eight cells as code/name pairs. With "8.2.3", the first part is above 7, so cells
        /// 2 and 3 get "8" and the otherRisk name, and cells 0 and 1 stay null. Cells 4 and 5 get
        /// "2" and the НаимНаправ of the Направление whose ПорНом is 2. Cells 6 and 7 get "3" and
        /// the matching Подразделение's НаимПодр.
        /// </summary>
        private string[] GetCapitalInfo(string[] splittedStrNumber)
        {
            var info = new string[8];

            if (Convert.ToInt32(splittedStrNumber[0]) > 7)
            {
                info[2] = splittedStrNumber[0];
                info[3] = Cnv111_Reverse.otherRisk.GetValue(splittedStrNumber[0]);
            }
            else
            {
                // Parts of 7 or below use the standard risk dictionary; Voc.risks must contain the
                // key.
                info[0] = splittedStrNumber[0];
                info[1] = Voc.risks[info[0]];
            }
            
            info[4] = splittedStrNumber[1];
            info[5] = UsedData.Elements().Where(y => y.Name.LocalName == "Направление").FirstOrDefault(x => x.GetAttrValue("ПорНом") == splittedStrNumber[1]).GetAttrValue("НаимНаправ");
            info[6] = splittedStrNumber[2];
            info[7] = UsedData.Elements().Where(y => y.Name.LocalName == "Подразделение").FirstOrDefault(x => x.GetAttrValue("ПорНом") == splittedStrNumber[2]).GetAttrValue("НаимПодр");            
            return info;
        }
    }
}
