/*
 * Writes the section for questions 118 through 136 from the child elements of UsedData, one loop
 * pass per question. Each pass resets explanation, comment and question number, and rebuilds the
 * vo attribute list when a vo entry exists. Questions 133 and 135 go to VoService's Vo19 and Vo23
 * layouts. All others get a generic main row followed by substrings. Leftover comment and
 * explanation text is flushed before rowNumber advances.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using CnvSolsavanXmlAdvanced.CommonData;
using CnvSolsavanXmlAdvanced.CommonReverseConverter;
using CnvSolsavanXmlAdvanced.Converters.Cnv111.Data;
using CnvSolsavanXmlAdvanced.Converters.Cnv111.FormWriter.Part1;
using CnvSolsavanXmlAdvanced.Extensions;
using CnvSolsavanXmlAdvanced.Services.IOService;
using CnvSolsavanXmlAdvanced.Services.SolsavanService;
using CnvSolsavanXmlAdvanced.Services.XsdService;

namespace CnvSolsavanXmlAdvanced.Converters.Cnv111.FormWriter
{
    internal sealed class R1_4 : FormWriterBase
    {
        private readonly List<AttributeInfo> docAttrs;

        private string explaination;

        private string comment;
        private int rowNumber = 1;
        private string qNumber;
        /// <summary>
        /// Kept from the previous question when the current one has no vo entry.
        /// </summary>
        private List<AttributeInfo> voAttrs;
        private readonly PartService partService;

        private readonly VoService voService;

        /// <summary>
        /// Recomputed from qNumber on each read. For example, 128 selects positions 0, 1, 3, 13 and
        /// 130 selects only 6; other numbers outside the list give null.
        /// </summary>
        private SolsavanAttributeInfo VoInfo =>
            this.qNumber == "128"
                ? (SolsavanAttributeInfo)SolsavanAttributeInfo.Build.NumberSolsavanPos(0, 1, 3, 13)
                : this.qNumber.In(new[] { "120", "131" })
                    ? (SolsavanAttributeInfo)SolsavanAttributeInfo.Build.NumberSolsavanPos(0, 1, 3, 5, 4)
                    : this.qNumber == "130" ? 
                    (SolsavanAttributeInfo)SolsavanAttributeInfo.Build.NumberSolsavanPos(6) 
                    : null;


    internal R1_4(XElement usingData, Writer writer, AXsd xsdService)
        : base(usingData, writer, xsdService)
    {
        this.docAttrs = this.XsdService.GetAttrsEndsWithName("Документ").Where(x => x.Name != "ПорНом").ToList();
        this.partService = new PartService(writer);
            this.voService = new VoService(this.partService, this.XsdService, this.docAttrs);
    }

        internal override void WriteForm(string formName)
        {
            this.Writer.WriteForm(this.UsedData, formName, this.WriteForm);
        }

        private void WriteForm()
        {
            // Both bounds are inclusive; a non-numeric NВопроса makes Convert.ToInt32 throw.
            var qElements = this.UsedData.Elements().Where(x => Convert.ToInt32(x.GetAttrValue("NВопроса")) >= 118 && Convert.ToInt32(x.GetAttrValue("NВопроса")) <= 136);
            foreach (var el in qElements)
            {
                // Missing elements become empty strings, and the by-reference helpers below
                // shorten these fields.
                this.explaination = el.Element(ConverterReverse.Ns + "Пояснение")?.GetAttrValue("Пояснение") ?? "";
                this.comment = el.Element(ConverterReverse.Ns + "ДопКоммент")?.GetAttrValue("ПояснКОтвету") ?? "";
                this.qNumber = el.GetAttrValue("NВопроса");
                var firstDoc = el.Elements().Where(x => x.Name.LocalName == "Документ").FirstOrDefault();
                // First child of the first element whose local name starts with во; null when
                // there is none.
                var voFirstDate = el.Elements().Where(x => x.Name.LocalName.StartsWith("во")).FirstOrDefault()?.Elements().FirstOrDefault();
                if (voFirstDate != null)
                    this.voAttrs = this.XsdService.GetAttrsEndsWithName(voFirstDate.Parent.Name.LocalName + voFirstDate.Name.LocalName)
                        .Where(x => x.Name != "ПорНом").ToList();

                if (this.qNumber == "133")
                {
                    this.voService.WriteVo19(el, firstDoc, voFirstDate, ref this.comment, new InsertingBlockInfo(this.qNumber, this.rowNumber, 6, 3));
                }
                else if (this.qNumber == "135")
                {
                    this.voService.WriteVo23(el, firstDoc, voFirstDate, ref this.comment, ref this.explaination, new InsertingBlockInfo(this.qNumber, this.rowNumber, 6, 2));
                }
                else
                {
                // The generic row is 4 question columns, 14 vo columns, 1 comment piece, 6
                // document and 4 marker columns, 29 in all. Both vo and document values are read
                // with GetAttrValuesLeft.
                this.Writer.WriteLineData(
                    new[] {qNumber, el.GetAttrValue("Ответ"), Voc.answers[el.GetAttrValue("Ответ")],
                           el.GetAttrValueLeft("КомментДругое", 254)},
                    this.partService.InsertExplain(
                        ref this.explaination, this.partService.InsertOrgDesc(
                            voFirstDate.GetAttrValuesLeft(this.voAttrs, 14, this.VoInfo))),
                    new[] { StringCutter.Cut(ref this.comment) },
                    firstDoc.GetAttrValuesLeft(this.docAttrs, 6), new[] { "О", "1", this.rowNumber.ToString(), "" });

                    // Continues the question's vo data at the same 14-column width and with the
                    // current rowNumber.
                    this.voService.WriteSubstrings(el, this.voAttrs, this.VoInfo, ref this.comment, ref this.explaination, new InsertingBlockInfo(this.qNumber, this.rowNumber, 14, 0));
                }

                // Runs after every branch so any text still left in comment or explanation is
                // written for this question.
                this.partService.WriteCuttedSubstringsIfNeed(ref this.explaination, ref this.comment, new InsertingBlockInfo(this.qNumber, this.rowNumber, 15, 1));
                this.rowNumber++;
            }
        }
    }
}
