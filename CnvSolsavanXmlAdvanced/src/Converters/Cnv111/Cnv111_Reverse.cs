/*
 * Builds the reverse converter for the KUR form by registering one form writer per output form.
 * Each writer is keyed by its form name and handed the part of the input XML it reads. The
 * registration method fills the inherited formWriters collection. The Data element, the Ns
 * namespace, Writer and XsdService all come from the ConverterReverse base. Every lookup uses
 * null-conditional access, so when a section or subsection is missing from the input, the writer
 * is constructed with null and the lookup itself does not fail.
 */
using System.Collections.Generic;
using CnvSolsavanXmlAdvanced.CommonReverseConverter;
using CnvSolsavanXmlAdvanced.Converters.Cnv111.FormWriter;
using CnvSolsavanXmlAdvanced.Extensions;
using CnvSolsavanXmlAdvanced.Services.IOService;
using CnvSolsavanXmlAdvanced.Services.LogService;

namespace CnvSolsavanXmlAdvanced.Converters.Cnv111
{
    // ReSharper disable once UnusedMember.Global
    // ReSharper disable once ClassNeverInstantiated.Global
    internal sealed class Cnv111_Reverse : ConverterReverse
    {
        /// <summary>
        /// Adds nothing of its own; the writer, the parsed input document and the log all go
        /// straight to the base converter.
        /// </summary>
        public Cnv111_Reverse(Writer writer, System.Xml.Linq.XDocument inputXml, ILog log) : base(writer, inputXml, log) { }

        /// <summary>
        /// Overrides the base code literal with KUR, the same letters that start the KUR_OP key
        /// registered at the end of the method.
        /// </summary>
        protected override string LiteralKlicoFormCode => "KUR";
        
        protected override void CreateSpecialSolsavanFormWriters()
        {
            // R1_13_2 reads the ЗначИнРиски element directly under Data, not anything inside
            // Раздел1.
            formWriters.Add("R1_13_2",  new R1_13_2(Data?.Element(Ns + "ЗначИнРиски"), Writer, XsdService));
            // Подраздел 1.12 - формат R1 (Приложение 1)
            formWriters.Add("R1_1",     new R1_1(Data?.Element(Ns + "Раздел1")?.Element(Ns + "Подраздел_1_12"), Writer, XsdService));
            // R1_1 through R1_12 all receive the same Подраздел_1_12 element, so they share one
            // subtree and each writer decides which parts of it to use.
            formWriters.Add("R1_2",     new R1_2(Data?.Element(Ns + "Раздел1")?.Element(Ns + "Подраздел_1_12"), Writer, XsdService));
            formWriters.Add("R1_3",     new R1_3(Data?.Element(Ns + "Раздел1")?.Element(Ns + "Подраздел_1_12"), Writer, XsdService));
            formWriters.Add("R1_4",     new R1_4(Data?.Element(Ns + "Раздел1")?.Element(Ns + "Подраздел_1_12"), Writer, XsdService));
            formWriters.Add("R1_5",     new R1_5(Data?.Element(Ns + "Раздел1")?.Element(Ns + "Подраздел_1_12"), Writer, XsdService));
            formWriters.Add("R1_6",     new R1_6(Data?.Element(Ns + "Раздел1")?.Element(Ns + "Подраздел_1_12"), Writer, XsdService));
            formWriters.Add("R1_7",     new R1_7(Data?.Element(Ns + "Раздел1")?.Element(Ns + "Подраздел_1_12"), Writer, XsdService));
            formWriters.Add("R1_8",     new R1_8(Data?.Element(Ns + "Раздел1")?.Element(Ns + "Подраздел_1_12"), Writer, XsdService));
            formWriters.Add("R1_9",     new R1_9(Data?.Element(Ns + "Раздел1")?.Element(Ns + "Подраздел_1_12"), Writer, XsdService));
            formWriters.Add("R1_10",    new R1_10(Data?.Element(Ns + "Раздел1")?.Element(Ns + "Подраздел_1_12"), Writer, XsdService));
            formWriters.Add("R1_11",    new R1_11(Data?.Element(Ns + "Раздел1")?.Element(Ns + "Подраздел_1_12"), Writer, XsdService));
            formWriters.Add("R1_12",    new R1_12(Data?.Element(Ns + "Раздел1")?.Element(Ns + "Подраздел_1_12"), Writer, XsdService));
            // R1_13 looks up Подраздел_13, whose name lacks the section prefix seen in
            // Подраздел_1_12 and the Подраздел2_N elements; if the input names it any other way,
            // the writer gets null.
            formWriters.Add("R1_13",    new R1_13(Data?.Element(Ns + "Раздел1")?.Element(Ns + "Подраздел_13"), Writer, XsdService));
            // Таблица соответствия кодов документов - формат GLOSS_COD_DOC
            formWriters.Add("GLOSS_COD_DOC",    new GLOSS_COD_DOC(Data?.Element(Ns + "ИдентДок"), Writer, XsdService));
            // Таблица описания документа - формат GLOSS
            formWriters.Add("GLOSS",    new GLOSS(Data?.Element(Ns + "ИдентДок"), Writer, XsdService));
            // Подраздел 2.1 - формат R2 (Приложение 2)
            formWriters.Add("R2_1",     new R2_1(Data?.Element(Ns + "Раздел2")?.Element(Ns + "Подраздел2_1"), Writer, XsdService));
            // From R2_2 on, each R2_N writer gets its own Подраздел2_N element, with N matching
            // the key suffix; for example, R2_7 reads Подраздел2_7.
            formWriters.Add("R2_2",     new R2_2(Data?.Element(Ns + "Раздел2")?.Element(Ns + "Подраздел2_2"), Writer, XsdService));
            formWriters.Add("R2_3",     new R2_3(Data?.Element(Ns + "Раздел2")?.Element(Ns + "Подраздел2_3"), Writer, XsdService));
            formWriters.Add("R2_4",     new R2_4(Data?.Element(Ns + "Раздел2")?.Element(Ns + "Подраздел2_4"), Writer, XsdService));
            formWriters.Add("R2_5",     new R2_5(Data?.Element(Ns + "Раздел2")?.Element(Ns + "Подраздел2_5"), Writer, XsdService));
            formWriters.Add("R2_6",     new R2_6(Data?.Element(Ns + "Раздел2")?.Element(Ns + "Подраздел2_6"), Writer, XsdService));
            formWriters.Add("R2_7",     new R2_7(Data?.Element(Ns + "Раздел2")?.Element(Ns + "Подраздел2_7"), Writer, XsdService));
            formWriters.Add("R2_8",     new R2_8(Data?.Element(Ns + "Раздел2")?.Element(Ns + "Подраздел2_8"), Writer, XsdService));
            formWriters.Add("R2_9",     new R2_9(Data?.Element(Ns + "Раздел2")?.Element(Ns + "Подраздел2_9"), Writer, XsdService));
            formWriters.Add("R2_10",    new R2_10(Data?.Element(Ns + "Раздел2")?.Element(Ns + "Подраздел2_10"), Writer, XsdService));
            formWriters.Add("R2_11",    new R2_11(Data?.Element(Ns + "Раздел2")?.Element(Ns + "Подраздел2_11"), Writer, XsdService));
            formWriters.Add("R2_12",    new R2_12(Data?.Element(Ns + "Раздел2")?.Element(Ns + "Подраздел2_12"), Writer, XsdService));
            formWriters.Add("R2_13",    new R2_13(Data?.Element(Ns + "Раздел2")?.Element(Ns + "Подраздел2_13"), Writer, XsdService));
            formWriters.Add("R2_14",    new R2_14(Data?.Element(Ns + "Раздел2")?.Element(Ns + "Подраздел2_14"), Writer, XsdService));
            formWriters.Add("R2_15",    new R2_15(Data?.Element(Ns + "Раздел2")?.Element(Ns + "Подраздел2_15"), Writer, XsdService));
            // Раздел 3 - формат F111_R3
            formWriters.Add("F111_R3",  new F111_R3(Data?.Element(Ns + "Раздел3"), Writer, XsdService));
            // Раздел 4 - формат F111_R4
            formWriters.Add("F111_R4",  new F111_R4(Data?.Element(Ns + "Раздел4"), Writer, XsdService));
            // KUR_OP receives the Файлы element, whose children describe files, one output row per
            // child.
            formWriters.Add("KUR_OP",   new KUR_OP(Data?.Element(Ns + "Файлы"), Writer, XsdService));

        }

        /// <summary>
        /// Static and initialized once, so any entries put here are visible to every Cnv111_Reverse
        /// instance and remain until something removes them.
        /// </summary>
        internal static Dictionary<string, string> otherRisk = new Dictionary<string, string>();
    }
}
