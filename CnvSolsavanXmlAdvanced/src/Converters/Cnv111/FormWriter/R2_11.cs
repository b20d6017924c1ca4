/*
 * Writes each scenario element of UsedData as one row marked "О", then one row marked "Д" for
 * every parameter child. Each parameter row holds the scenario and parameter numbers, seven
 * attribute values listed by the XSD and the first piece of Описание. WriteLongDescr writes the
 * rest of Описание as further "Д" rows tagged "*". The descr field hands the remaining text from
 * WriteForm to WriteLongDescr.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using CnvSolsavanXmlAdvanced.CommonData;
using CnvSolsavanXmlAdvanced.CommonReverseConverter;
using CnvSolsavanXmlAdvanced.Extensions;
using CnvSolsavanXmlAdvanced.Services.IOService;
using CnvSolsavanXmlAdvanced.Services.SolsavanService;
using CnvSolsavanXmlAdvanced.Services.XsdService;

namespace CnvSolsavanXmlAdvanced.Converters.Cnv111.FormWriter
{
    internal sealed class R2_11 : FormWriterBase
    {
        /// <summary>
        /// Seven attributes of the parameter type, in schema order after skipping the first; the
        /// parameter row writes their values in this order.
        /// </summary>
        private readonly List<AttributeInfo> paramAttrs;
        /// <summary>
        /// The part of the current Описание not yet written. Cut shortens it, so WriteLongDescr
        /// must run right after the parameter row that took the first piece.
        /// </summary>
        private string descr;

        internal R2_11(XElement usingData, Writer writer, AXsd xsdService)
            : base(usingData, writer, xsdService)
        {
            paramAttrs = xsdService.GetAttrsByName("Ф0409111Данные111Раздел2Подраздел2_11СценарийПараметр").Skip(1).Take(7).ToList();
        }

        internal override void WriteForm(string formName)
        {
            Writer.WriteForm(UsedData, formName, () =>
            {
                foreach (XElement elem in UsedData.Elements())
                {
                    string sn = elem.GetAttrValue("НомСцен");
                    Writer.WriteLineData(
                        new[] {sn, "", elem.GetAttrValue("НаимСцен")},
                        new string[9],
                        new[] {"О", "1", "1", ""}
                    );

                    foreach (XElement param in elem.Elements())
                    {
                        descr = param.GetAttrValue("Описание");
                        string pn = param.GetAttrValue("НомПарам");

                        Writer.WriteLineData(
                            new[] {sn, pn, ""},
                            param.GetAttrValues(paramAttrs, 0, null),
                            new[] {StringCutter.Cut(ref descr), ""},
                            new[] {"Д", "1", "0", "1"}
                        );

                        WriteLongDescr(sn, pn);
                    }
                }
            });
        }

        private void WriteLongDescr(string scenarioNumber, string paramNumber)
        {
            // Ends only when Cut has used up the whole text through the ref argument; an Описание
            // that fits in the first piece adds no rows.
            while (descr.Length > 0)
            {
                Writer.WriteLineData(
                    new[] {scenarioNumber, paramNumber},
                    new string[8],
                    new[] {StringCutter.Cut(ref descr), "*"},
                    new[] {"Д", "1", "0", "1"}
                );
            }
        }
    }
}
