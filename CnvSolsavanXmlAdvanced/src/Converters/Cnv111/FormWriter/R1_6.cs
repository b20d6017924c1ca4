/*
 * Writes the rows of questions 139 to 221 by handing UsedData to a CommonPart1Writer inside one
 * Writer.WriteForm call. The writer is configured in the constructor with the id bounds and two
 * lists of question numbers. At write time it also receives voInfo, which picks a
 * SolsavanAttributeInfo for a question number.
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
    /// Выходной документ ключевые показатели эффективности деятельности ВА
    /// </summary>
    internal sealed class R1_6 : FormWriterBase
    {
        private readonly CommonPart1Writer commonPart1Writer;
        /// <summary>
        /// Checks run in order and the first match wins: "165" returns NumberSolsavanPos(0xd, 0x6),
        /// "169" returns NumberSolsavanPos(0x6), and any of the eight numbers in the third check
        /// returns NumberSolsavanPos(0x0, 0x1, 0x3, 0x5, 0x4).
        /// </summary>
        private readonly Func<string, SolsavanAttributeInfo> voInfo = (qNumber) =>
        {
            if (qNumber == "165")
            {
                return SolsavanAttributeInfo.Build.NumberSolsavanPos(0xd, 0x6);
            }

            if (qNumber == "169")
            {
                return SolsavanAttributeInfo.Build.NumberSolsavanPos(0x6);
            }

            if (qNumber.In("143", "148", "156", "162", "176", "181", "195", "201"))
            {
                return SolsavanAttributeInfo.Build.NumberSolsavanPos(0x0, 0x1, 0x3, 0x5, 0x4);
            }

            if (qNumber.In("167", "189"))
            {
                return SolsavanAttributeInfo.Build.NumberSolsavanPos(0x6, 0xe);
            }

            if (qNumber == "190")
            {
                return SolsavanAttributeInfo.Build.NumberSolsavanPos(0x0, 0xe);
            }

            // A question number matched by no check gets null.
            return null;
        };

        /// <summary>
        /// Конструктор класса, выполняющий преобразование
        /// </summary>
        internal R1_6(XElement usingData, Writer writer, AXsd xsdService)
            : base(usingData, writer, xsdService)
        {
            // 139 and 221 are the bounds of the id range; qVoNSFrom and doNSFrom each hold eight
            // question numbers.
            this.commonPart1Writer = new CommonPart1Writer(
                idRange: new Tuple<int, int>(139, 221),
                xsdService: xsdService,
                writer: writer,
                qVoNSFrom: new[] { "149", "157", "170", "177", "184", "196", "202", "209" },
                doNSFrom: new[] { "151", "159", "172", "179", "186", "198", "204", "211" });
        }

        /// <summary>
        ///  Заполнение частей 1 и 2 выходной формы для выбранного вопроса
        /// </summary>
        internal override void WriteForm(string formName)
        {
            this.Writer.WriteForm(this.UsedData, formName, () =>
            {
                // All row writing for this form happens in the common writer; this class adds only
                // the range, the two lists and voInfo.
                this.commonPart1Writer.Write(this.UsedData, voInfo, false);
            });
        }
    }
}
