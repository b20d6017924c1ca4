/*
 * Writes the rows of questions 292 to 373 through a CommonPart1Writer inside one Writer.WriteForm
 * call. The writer gets the id bounds and two lists of question numbers at construction. At write
 * time it gets voInfo, which picks a SolsavanAttributeInfo per question number.
 */
namespace CnvSolsavanXmlAdvanced.Converters.Cnv111.FormWriter
{
    using CnvSolsavanXmlAdvanced.CommonData;
    using CnvSolsavanXmlAdvanced.CommonReverseConverter;
    using CnvSolsavanXmlAdvanced.Converters.Cnv111.FormWriter.Part1;
    using CnvSolsavanXmlAdvanced.Extensions;
    using CnvSolsavanXmlAdvanced.Services.IOService;
    using CnvSolsavanXmlAdvanced.Services.XsdService;
    using System;
    using System.Xml.Linq;

    /// <summary>
    /// Выходной документ положение о службе внутреннего аудита
    /// </summary>
    internal sealed class R1_8 : FormWriterBase
    {
        private readonly CommonPart1Writer commonPart1Writer;
        /// <summary>
        /// The first matching check decides: "326" gives NumberSolsavanPos(0xd, 0x6), any of the
        /// nine numbers in the second check gives NumberSolsavanPos(0x0, 0x1, 0x3, 0x5, 0x4), and
        /// "330" gives NumberSolsavanPos(0x6).
        /// </summary>
        private readonly Func<string, SolsavanAttributeInfo> voInfo = (qNumber) =>
        {
            if (qNumber == "326")
            {
                return SolsavanAttributeInfo.Build.NumberSolsavanPos(0xd, 0x6);
            }

            if (qNumber.In("296", "300", "308", "314", "323", "337", "342", "354", "360"))
            {
                return SolsavanAttributeInfo.Build.NumberSolsavanPos(0x0, 0x1, 0x3, 0x5, 0x4);
            }

            if (qNumber.In("328", "350"))
            {
                return SolsavanAttributeInfo.Build.NumberSolsavanPos(0x6, 0xe);
            }

            if (qNumber == "330")
            {
                return SolsavanAttributeInfo.Build.NumberSolsavanPos(0x6);
            }

            if (qNumber == "351")
            {
                return SolsavanAttributeInfo.Build.NumberSolsavanPos(0x0, 0xe);
            }

            // A question number matched by no check gets null.
            return null;
        };

        /// <summary>
        /// Конструктор класса, выполняющий преобразование
        /// </summary>
        internal R1_8(XElement usingData, Writer writer, AXsd xsdService)
            : base(usingData, writer, xsdService)
        {
            // 292 and 373 are the bounds of the question ids; qVoNSFrom and doNSFrom are passed as
            // separate lists of question numbers.
            this.commonPart1Writer = new CommonPart1Writer(
                idRange: new Tuple<int, int>(292, 373),
                xsdService: xsdService,
                writer: writer,
                qVoNSFrom: new[] { "302", "309", "315", "321", "331", "338", "345", "355", "361", "369" },
                doNSFrom: new[] { "304", "311", "317", "333", "340", "347", "357", "363", "371" });
        }

        /// <summary>
        ///  Заполнение частей 1 и 2 выходной формы для выбранного вопроса
        /// </summary>
        internal override void WriteForm(string formName)
        {
            this.Writer.WriteForm(this.UsedData, formName, () =>
            {
                // The whole form body comes from the common writer; this class contributes only
                // the range, the lists and voInfo.
                this.commonPart1Writer.Write(this.UsedData, voInfo, false);
            });
        }
    }
}
