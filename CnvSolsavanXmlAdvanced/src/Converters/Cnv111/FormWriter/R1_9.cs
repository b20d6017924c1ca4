/*
 * Writes one form row for each question numbered 374 to 425, in document order, followed by extra
 * rows for the parts of each question that do not fit in that row. For each question, FormBody
 * first refreshes shared fields: explanation, comment, question number and the organisation
 * attribute list. It then either hands the question to VoService for two special question groups,
 * or writes the main row itself and then its substrings. PartService is shared with VoService, and
 * after each question it flushes any explanation or comment text still left. rowNumber counts the
 * processed questions and is passed into every block written for a question.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using CnvSolsavanXmlAdvanced.Converters.Cnv111.Data;
using CnvSolsavanXmlAdvanced.Converters.Cnv111.FormWriter.Part1;
using CnvSolsavanXmlAdvanced.CommonData;
using CnvSolsavanXmlAdvanced.CommonReverseConverter;
using CnvSolsavanXmlAdvanced.Extensions;
using CnvSolsavanXmlAdvanced.Services.IOService;
using CnvSolsavanXmlAdvanced.Services.SolsavanService;
using CnvSolsavanXmlAdvanced.Services.XsdService;

namespace CnvSolsavanXmlAdvanced.Converters.Cnv111.FormWriter
{
    sealed class R1_9 : FormWriterBase
    {
        /// <summary>
        /// Attribute list for the Документ element without ПорНом, built once and also handed to
        /// VoService so both writers fill document cells from the same list.
        /// </summary>
        readonly List<AttributeInfo> docAttrs;
        string explaination;
        string comment;
        string qNumber;
        /// <summary>
        /// Not readonly: it is reassigned only when a question has an organisation element, so a
        /// question without one keeps the list from the previous question.
        /// </summary>
        List<AttributeInfo> voAttrs;
        readonly PartService partService;
        readonly VoService voService;
        /// <summary>
        /// Starts at 1 and grows by one per processed question, including questions routed to
        /// VoService, so it numbers questions in the order they are written.
        /// </summary>
        int rowNumber = 1;

        internal R1_9(XElement usingData, Writer writer, AXsd xsdService) : base(usingData, writer, xsdService)
        {
            // Список таких атрибутов, как "ВидДока", "НомДок", "ДатаДок", "НаимДок" 
            docAttrs = XsdService.GetAttrsEndsWithName("Документ").Where(x => x.Name != "ПорНом").ToList();

            // VoService receives this same PartService instance, so both write explanation and
            // comment parts through one helper over the same Writer.
            partService = new PartService(writer);
            voService = new VoService(partService, xsdService, docAttrs);
        }

        internal override void WriteForm(string formName)
        {
            Writer.WriteForm(UsedData, formName, FormBody);
        }

        /// <summary>
        /// Chooses, from the current qNumber field, the position set passed to the organisation
        /// attribute writers, so it must be read after FormBody sets qNumber. Numbers not listed
        /// here give null, and five questions (376, 383, 390, 396, 408) share one set.
        /// </summary>
        SolsavanAttributeInfo VoInfo
        {
            get
            {
                // вопрос 399: [14,6]
                if (qNumber == "399")
                {
                    return (SolsavanAttributeInfo)SolsavanAttributeInfo.Build.NumberSolsavanPos(14, 6);
                }
                if (qNumber.In("376", "383", "390", "396", "408"))
                {
                    return (SolsavanAttributeInfo)SolsavanAttributeInfo.Build.NumberSolsavanPos(0, 1, 3, 5, 4);
                }
                if (qNumber == "401")
                {
                    return (SolsavanAttributeInfo)SolsavanAttributeInfo.Build.NumberSolsavanPos(6, 15);
                }
                if (qNumber == "403")
                {
                    return (SolsavanAttributeInfo)SolsavanAttributeInfo.Build.NumberSolsavanPos(6);
                }
                if (qNumber == "419")
                {
                    return (SolsavanAttributeInfo)SolsavanAttributeInfo.Build.NumberSolsavanPos(6, 8);
                }

                return null;
            }
        }

        void FormBody()
        {
            // The bounds are inclusive: questions numbered 374 and 425 are written, while 373 and
            // 426 are skipped.
            foreach (var question in UsedData.Elements()
                .Where(x => Convert.ToInt32(x.GetAttrValue("NВопроса")) >= 374 && Convert.ToInt32(x.GetAttrValue("NВопроса")) <= 425))
            {
                // A missing child element falls back to an empty string, so the later cutting and
                // inserting steps always receive a string.
                explaination = question.Element(ConverterReverse.Ns + "Пояснение")?.GetAttrValue("Пояснение") ?? "";
                comment = question.Element(ConverterReverse.Ns + "ДопКоммент")?.GetAttrValue("ПояснКОтвету") ?? "";

                qNumber = question.GetAttrValue("NВопроса");

                var document = question.Elements().Where(x => x.Name.LocalName == "Документ").FirstOrDefault();
                // Takes the first child of the first element whose name starts with во.
                // voElement.Parent is that element, and the two names joined form the XSD suffix
                // used to look up voAttrs.
                var voElement = question.Elements().Where(x => x.Name.LocalName.StartsWith("во"))
                    ?.FirstOrDefault()?.Elements().FirstOrDefault();
                if (voElement != null)
                {
                    voAttrs = XsdService.GetAttrsEndsWithName(voElement.Parent.Name.LocalName + voElement.Name.LocalName)
                        .Where(x => x.Name != "ПорНом").ToList();
                }

                // These two question groups have their own layouts, written by VoService. They get
                // the current rowNumber and take the shared comment (and, for the second group,
                // the explanation) by ref, so any leftovers reach WriteCuttedSubstringsIfNeed
                // below.
                if (qNumber.In("385", "391", "404", "422"))
                {
                    voService.WriteVo19(question, document, voElement, ref comment, 
                        new InsertingBlockInfo(qNumber, rowNumber, 6, 4), 1);
                }
                else if (qNumber.In("387", "393", "406", "424"))
                {
                    voService.WriteVo23(question, document, voElement, ref comment, ref explaination, 
                        new InsertingBlockInfo(qNumber, rowNumber, 6, 3), 1);
                }
                else
                {
                    // Main row: question number, answer code and text and the other comment; then
                    // the organisation attributes with the explanation inserted, one cut of the
                    // comment, the document attributes, and the О/1/rowNumber code cells.
                    Writer.WriteLineData(new[]
                        {
                            new[]
                            {
                                qNumber, question.GetAttrValue("Ответ"),
                                Voc.answers[question.GetAttrValue("Ответ")],
                                question.GetAttrValueLeft("КомментДругое", 254)
                            },
                            partService.InsertExplain(ref explaination,
                                partService.InsertOrgDesc(voElement.GetAttrValuesLeft(
                                    voAttrs, 16, VoInfo, 254))),
                            new[] { StringCutter.Cut(ref comment) },
                            document.GetAttrValuesLeft(docAttrs, 6, null,
                                254),
                            new[] { "О", "1", rowNumber.ToString(), "" }
                        });
                    // Writes further rows for the organisation attributes and keeps consuming
                    // comment and explanation through the ref parameters.
                    voService.WriteSubstrings(question, voAttrs, VoInfo, ref comment, ref explaination, 
                        new InsertingBlockInfo(qNumber, rowNumber, 16, 0), 1);
                }
                // Runs for every question, whichever branch wrote it, to flush any text still left
                // in explanation or comment.
                partService.WriteCuttedSubstringsIfNeed(ref explaination, ref comment,
                    new InsertingBlockInfo(qNumber, rowNumber, 16, 2));
                rowNumber++;
            }
        }
    }
}
