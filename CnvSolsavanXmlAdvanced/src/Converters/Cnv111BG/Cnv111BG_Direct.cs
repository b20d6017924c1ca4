/*
 * Sets up direct conversion for form 0409111 of the BG variant. Each SOLSAVAN form name is mapped
 * to the parser that turns it into XML. The collectors in CommonElements are static and shared
 * across conversions, so they are reset before the parsers are registered. After conversion, the
 * XML file and the SOLSAVAN input file are zipped together.
 */
using CnvSolsavanXmlAdvanced.Converters.Cnv111BG.Data;
using CnvSolsavanXmlAdvanced.Converters.Cnv111BG.FormParser;
using CnvSolsavanXmlAdvanced.Extensions;
using CnvSolsavanXmlAdvanced.Services.LogService;
using CnvSolsavanXmlAdvanced.Services.ZipService;

namespace CnvSolsavanXmlAdvanced.Converters.Cnv111BG
{
    internal sealed class Cnv111BG_Direct : ConverterDirect
    {
        /// <summary>
        /// The handler is only subscribed here. It runs when the base class raises AfterConverting,
        /// using the file names passed to the base constructor.
        /// </summary>
        public Cnv111BG_Direct(string outPutXmlFileName, string inputPutSolsavanFileName, ILog log)
        : base(outPutXmlFileName, inputPutSolsavanFileName, log)
        {
            // xml упаковывается в архив вместе с приложенными документами
            AfterConverting += () => new ZipCreator().Create(XmlOutPutFileName, InputSolsavanFileName);
        }

        public override void CreateSpecialFormParsers()
        {
            // элементы, собранные предыдущим преобразованием, не переносятся в новый документ
            CommonElements.InKodDokum = null;
            CommonElements.IdentPrikrDok = null;
            // The lists are cleared rather than replaced. This keeps every key, and the key order
            // that sets output order, as built from SpecialQuestionNumberPart1.
            foreach (var questions in CommonElements.SubPart1_17Elements.Values)
            {
                questions.Clear();
            }
            foreach (var questions in CommonElements.SubPart15_16Elements.Values)
            {
                questions.Clear();
            }
            // Every parser receives the same CommonService instance, so they share its services
            // and state.
            FormParsers.Add("GLOSS_BG_INKOD", new GLOSS_BG_INKOD(CommonService));
            FormParsers.Add("GLOSS_BG", new GLOSS_BG(CommonService));
            FormParsers.Add("R1_BG", new R1_BG(CommonService));
            // A single R1_BG_1_17 instance serves 15 form names. R1_BG_15 and R1_BG_16 are left
            // out of this list and go to R1_BG_15_16 instead.
            FormParsers.Add(new[] { "R1_BG_1", "R1_BG_2", "R1_BG_3", "R1_BG_4", "R1_BG_5", "R1_BG_6", "R1_BG_7", "R1_BG_8", "R1_BG_9",
                "R1_BG_10", "R1_BG_11", "R1_BG_12", "R1_BG_13", "R1_BG_14", "R1_BG_17" }, new R1_BG_1_17(CommonService));
            FormParsers.Add(new[] { "R1_BG_15", "R1_BG_16" }, new R1_BG_15_16(CommonService));
            FormParsers.Add("R2_BG_1KL", new R2_BG_1KL(CommonService));
            FormParsers.Add("R2_BG_1KA", new R2_BG_1KA(CommonService));
            FormParsers.Add("R2_BG_1", new R2_BG_1(CommonService));
            FormParsers.Add("R2_BG_2", new R2_BG_2(CommonService));
            FormParsers.Add("R2_BG_31", new R2_BG_31(CommonService));
            FormParsers.Add("R2_BG_32", new R2_BG_32(CommonService));
            // R2_BG_33P and R2_BG_33 are separate keys and have separate parsers.
            FormParsers.Add("R2_BG_33P", new R2_BG_33P(CommonService));
            FormParsers.Add("R2_BG_33", new R2_BG_33(CommonService));
            FormParsers.Add("R2_BG_34", new R2_BG_34(CommonService));
            FormParsers.Add("R2_BG_35", new R2_BG_35(CommonService));
            FormParsers.Add("R2_BG_4", new R2_BG_4(CommonService));
            FormParsers.Add("R2_BG_5", new R2_BG_5(CommonService));
            FormParsers.Add("R2_BG_5D", new R2_BG_5D(CommonService));
            // A single R2_BG_StringData instance serves these 22 names. Form 66 and forms 77–79
            // and 97–98 are registered to their own parsers below.
            FormParsers.Add(new[] { "R2_BG_61", "R2_BG_62", "R2_BG_63", "R2_BG_64", "R2_BG_65", "R2_BG_71", "R2_BG_72", "R2_BG_73", "R2_BG_74",
                "R2_BG_75", "R2_BG_76", "R2_BG_81", "R2_BG_82", "R2_BG_83", "R2_BG_84", "R2_BG_85", "R2_BG_91", "R2_BG_92", "R2_BG_93",
                "R2_BG_94", "R2_BG_95", "R2_BG_96" }, new R2_BG_StringData(CommonService));
            FormParsers.Add(new[] { "R2_BG_66", "R2_BG_79" }, new R2_BG_66_79(CommonService));
            FormParsers.Add(new[] { "R2_BG_77", "R2_BG_97" }, new R2_BG_77_97(CommonService));
            FormParsers.Add(new[] { "R2_BG_78", "R2_BG_98" }, new R2_BG_78_98(CommonService));
            FormParsers.Add("R3_BG", new R3_BG(CommonService));
            FormParsers.Add("R4_BG", new R4_BG(CommonService));
            FormParsers.Add("KHT_OP", new KHT_OP(CommonService));
        }
    }
}
