/*
 * Sets up a reverse converter for form 111BG by filling the base class's formWriters collection
 * with writer objects, each keyed by one or more string codes. Each writer receives the part of
 * the input XML it reads, the shared Writer and the XsdService. That part is either a child
 * reached from Data under the namespace Ns, or the whole document root. Section 2 reuses a few
 * writer classes across many subsections, and several codes read the same element. The two
 * overridden string properties give this form's fixed literal and code.
 */
using CnvSolsavanXmlAdvanced.CommonReverseConverter;
using CnvSolsavanXmlAdvanced.Extensions;
using CnvSolsavanXmlAdvanced.Services;
using CnvSolsavanXmlAdvanced.Services.IOService;
using CnvSolsavanXmlAdvanced.Services.LogService;
using System.Xml.Linq;

namespace CnvSolsavanXmlAdvanced.Converters.Cnv111BG
{
    /// <summary>
    /// Carries no state of its own; everything it uses (Data, Ns, InputXml, Writer, XsdService,
    /// formWriters) comes from ConverterReverse.
    /// </summary>
    internal sealed class Cnv111BG_Reverse : ConverterReverse
    {
        /// <summary>
        /// Passes all arguments straight to the base constructor; the writers are only built later,
        /// in CreateSpecialSolsavanFormWriters.
        /// </summary>
        public Cnv111BG_Reverse(Writer writer, XDocument inputXml, ILog log) : base(writer, inputXml, log){ }

        //Переопределяемые элементы базового класса
        protected override string LiteralKlicoFormCode { get { return "KHT"; } }
        /// <summary>
        /// The same "111BG" value appears in the namespace and class name, tying this converter to
        /// one form code.
        /// </summary>
        protected override string FTX4_code { get { return "111BG"; } }
        /// <summary>
        /// Every lookup chain uses ?. so a missing Data or a missing section yields null. The
        /// writer is still constructed and registered with that null element rather than skipped.
        /// </summary>
        protected override void CreateSpecialSolsavanFormWriters() 
        {
            //В старных проектах используется ИнКодДокум
            formWriters.Add("GLOSS_BG_INKOD", new FormWriter.GLOSS_BG_INKOD(Data?.Element(Ns + "ИнКодДокум"), Writer, XsdService));

            //В старых проектах используется ИдентДок
            formWriters.Add("GLOSS_BG", new FormWriter.GLOSS_BG(Data?.Element(Ns + "ИдентДок"), Writer, XsdService));

            // This writer, like the SimpleSquare writers and KHT_OP1, gets InputXml.Root rather
            // than a subsection, so it can see the whole document.
            formWriters.Add("R1_BG", new FormWriter.R1_BG(InputXml.Root, Writer, XsdService));  //Корень - раздел 1
            // Kept in a local so the same instance can be registered under R1_BG_17 below. Codes
            // 1–14 get a second, separate instance built from the same Подразд element.
            FormWriter.R1_BG_1_17 solsavanWriter = new FormWriter.R1_BG_1_17(Data?.Element(Ns + "Раздел1")?.Element(Ns + "Подразд"), Writer, XsdService);
            formWriters.Add(new string[] { "R1_BG_1", "R1_BG_2", "R1_BG_3", "R1_BG_4", "R1_BG_5", "R1_BG_6", "R1_BG_7", "R1_BG_8",
                "R1_BG_9", "R1_BG_10", "R1_BG_11", "R1_BG_12", "R1_BG_13", "R1_BG_14"}, new FormWriter.R1_BG_1_17(Data?.Element(Ns + "Раздел1")?.Element(Ns + "Подразд"), Writer, XsdService));
            // Codes 15 and 16 use a different class and read the element named Подразд1.15_1.16
            // instead of Подразд.
            formWriters.Add(new string[] { "R1_BG_15", "R1_BG_16" }, new FormWriter.R1_BG_15_16(Data?.Element(Ns + "Раздел1")?.Element(Ns + "Подразд1.15_1.16"), Writer, XsdService));
            formWriters.Add("R1_BG_17", solsavanWriter);

            //Инициализация написателей, котоые пишут строки в разделе 2
            formWriters.Add("R2_BG_1KL", new FormWriter.R2_BG_1KL(Data?.Element(Ns + "Раздел2")?.Element(Ns + "ПР2.1"), Writer, XsdService));
            // Together with the entries just above and below, three different writer classes (1KL,
            // 1KA, 1) are built over the same ПР2.1 element.
            formWriters.Add("R2_BG_1KA", new FormWriter.R2_BG_1KA(Data?.Element(Ns + "Раздел2")?.Element(Ns + "ПР2.1"), Writer, XsdService));
            formWriters.Add("R2_BG_1", new FormWriter.R2_BG_1(Data?.Element(Ns + "Раздел2")?.Element(Ns + "ПР2.1"), Writer, XsdService));
            // The 2R and 2 writers share ПР2.2, just as 33P and 33 share ПР2.3.3 and 5 and 5D
            // share ПР2.5.
            formWriters.Add("R2_BG_2R", new FormWriter.R2_BG_2R(Data?.Element(Ns + "Раздел2")?.Element(Ns + "ПР2.2"), Writer, XsdService));
            formWriters.Add("R2_BG_2", new FormWriter.R2_BG_2(Data?.Element(Ns + "Раздел2")?.Element(Ns + "ПР2.2"), Writer, XsdService));
            formWriters.Add("R2_BG_31", new FormWriter.R2_BG_31(Data?.Element(Ns + "Раздел2")?.Element(Ns + "ПР2.3.1"), Writer, XsdService));
            formWriters.Add("R2_BG_32", new FormWriter.R2_BG_32(Data?.Element(Ns + "Раздел2")?.Element(Ns + "ПР2.3.2"), Writer, XsdService));
            formWriters.Add("R2_BG_33P", new FormWriter.R2_BG_33P(Data?.Element(Ns + "Раздел2")?.Element(Ns + "ПР2.3.3"), Writer, XsdService));
            formWriters.Add("R2_BG_33", new FormWriter.R2_BG_33(Data?.Element(Ns + "Раздел2")?.Element(Ns + "ПР2.3.3"), Writer, XsdService));
            formWriters.Add("R2_BG_34", new FormWriter.R2_BG_34(Data?.Element(Ns + "Раздел2")?.Element(Ns + "ПР2.3.4"), Writer, XsdService));
            formWriters.Add("R2_BG_35", new FormWriter.R2_BG_35(Data?.Element(Ns + "Раздел2")?.Element(Ns + "ПР2.3.5"), Writer, XsdService));
            // Code R2_BG_4 uses the Prognoz class, the same class registered for 65, 76, 85 and
            // 96, each with its own subsection.
            formWriters.Add("R2_BG_4", new FormWriter.R2_BG_Prognoz(Data?.Element(Ns + "Раздел2")?.Element(Ns + "ПР2.4"), Writer, XsdService));
            formWriters.Add("R2_BG_5", new FormWriter.R2_BG_5(Data?.Element(Ns + "Раздел2")?.Element(Ns + "ПР2.5"), Writer, XsdService));
            formWriters.Add("R2_BG_5D", new FormWriter.R2_BG_5D(Data?.Element(Ns + "Раздел2")?.Element(Ns + "ПР2.5"), Writer, XsdService));
            // Each SimpleSquare registration (61, 62, 71, 72, 81, 82, 91, 92) creates its own
            // instance, all given the document root.
            formWriters.Add("R2_BG_61", new FormWriter.R2_BG_SimpleSquare(InputXml.Root, Writer, XsdService));
            formWriters.Add("R2_BG_62", new FormWriter.R2_BG_SimpleSquare(InputXml.Root, Writer, XsdService));
            // Subsections 2.6–2.9 share a layout: after the two SimpleSquare codes come
            // SubRowsRisk, SubRowsCorrect and Prognoz writers. For example, 63 is risk, 64 is
            // correct and 65 is prognoz.
            formWriters.Add("R2_BG_63", new FormWriter.R2_BG_SubRowsRisk(Data?.Element(Ns + "Раздел2")?.Element(Ns + "ПР2.6.3"), Writer, XsdService));
            formWriters.Add("R2_BG_64", new FormWriter.R2_BG_SubRowsCorrect(Data?.Element(Ns + "Раздел2")?.Element(Ns + "ПР2.6.4"), Writer, XsdService));
            formWriters.Add("R2_BG_65", new FormWriter.R2_BG_Prognoz(Data?.Element(Ns + "Раздел2")?.Element(Ns + "ПР2.6.5"), Writer, XsdService));
            formWriters.Add("R2_BG_66", new FormWriter.R2_BG_66_79(Data?.Element(Ns + "Раздел2")?.Element(Ns + "ПР2.6.6"), Writer, XsdService));
            formWriters.Add("R2_BG_71", new FormWriter.R2_BG_SimpleSquare(InputXml.Root, Writer, XsdService));
            formWriters.Add("R2_BG_72", new FormWriter.R2_BG_SimpleSquare(InputXml.Root, Writer, XsdService));
            // In 2.7 and 2.9 a second SubRowsRisk subsection (74, 94) shifts the following codes
            // by one. That is why Correct is at 75 and 95 rather than 74 and 94.
            formWriters.Add("R2_BG_73", new FormWriter.R2_BG_SubRowsRisk(Data?.Element(Ns + "Раздел2")?.Element(Ns + "ПР2.7.3"), Writer, XsdService));
            formWriters.Add("R2_BG_74", new FormWriter.R2_BG_SubRowsRisk(Data?.Element(Ns + "Раздел2")?.Element(Ns + "ПР2.7.4"), Writer, XsdService));
            formWriters.Add("R2_BG_75", new FormWriter.R2_BG_SubRowsCorrect(Data?.Element(Ns + "Раздел2")?.Element(Ns + "ПР2.7.5"), Writer, XsdService));
            formWriters.Add("R2_BG_76", new FormWriter.R2_BG_Prognoz(Data?.Element(Ns + "Раздел2")?.Element(Ns + "ПР2.7.6"), Writer, XsdService));
            // R2_BG_77_97 and R2_BG_78_98 serve both 2.7 and 2.9, each fed its own subsection
            // element.
            formWriters.Add("R2_BG_77", new FormWriter.R2_BG_77_97(Data?.Element(Ns + "Раздел2")?.Element(Ns + "ПР2.7.7"), Writer, XsdService));
            formWriters.Add("R2_BG_78", new FormWriter.R2_BG_78_98(Data?.Element(Ns + "Раздел2")?.Element(Ns + "ПР2.7.8"), Writer, XsdService));
            // The class used for 2.6.6 is reused here for 2.7.9.
            formWriters.Add("R2_BG_79", new FormWriter.R2_BG_66_79(Data?.Element(Ns + "Раздел2")?.Element(Ns + "ПР2.7.9"), Writer, XsdService));
            formWriters.Add("R2_BG_81", new FormWriter.R2_BG_SimpleSquare(InputXml.Root, Writer, XsdService));
            formWriters.Add("R2_BG_82", new FormWriter.R2_BG_SimpleSquare(InputXml.Root, Writer, XsdService));
            formWriters.Add("R2_BG_83", new FormWriter.R2_BG_SubRowsRisk(Data?.Element(Ns + "Раздел2")?.Element(Ns + "ПР2.8.3"), Writer, XsdService));
            formWriters.Add("R2_BG_84", new FormWriter.R2_BG_SubRowsCorrect(Data?.Element(Ns + "Раздел2")?.Element(Ns + "ПР2.8.4"), Writer, XsdService));
            formWriters.Add("R2_BG_85", new FormWriter.R2_BG_Prognoz(Data?.Element(Ns + "Раздел2")?.Element(Ns + "ПР2.8.5"), Writer, XsdService));
            formWriters.Add("R2_BG_91", new FormWriter.R2_BG_SimpleSquare(InputXml.Root, Writer, XsdService));
            formWriters.Add("R2_BG_92", new FormWriter.R2_BG_SimpleSquare(InputXml.Root, Writer, XsdService));
            formWriters.Add("R2_BG_93", new FormWriter.R2_BG_SubRowsRisk(Data?.Element(Ns + "Раздел2")?.Element(Ns + "ПР2.9.3"), Writer, XsdService));
            formWriters.Add("R2_BG_94", new FormWriter.R2_BG_SubRowsRisk(Data?.Element(Ns + "Раздел2")?.Element(Ns + "ПР2.9.4"), Writer, XsdService));
            formWriters.Add("R2_BG_95", new FormWriter.R2_BG_SubRowsCorrect(Data?.Element(Ns + "Раздел2")?.Element(Ns + "ПР2.9.5"), Writer, XsdService));
            formWriters.Add("R2_BG_96", new FormWriter.R2_BG_Prognoz(Data?.Element(Ns + "Раздел2")?.Element(Ns + "ПР2.9.6"), Writer, XsdService));
            formWriters.Add("R2_BG_97", new FormWriter.R2_BG_77_97(Data?.Element(Ns + "Раздел2")?.Element(Ns + "ПР2.9.7"), Writer, XsdService));
            formWriters.Add("R2_BG_98", new FormWriter.R2_BG_78_98(Data?.Element(Ns + "Раздел2")?.Element(Ns + "ПР2.9.8"), Writer, XsdService));

            //Инициализация написателей, котоые пишут строки в разделе 3,4
            formWriters.Add("R3_BG", new FormWriter.R3_BG(Data?.Element(Ns + "Раздел3"), Writer, XsdService));
            // Sections 3 and 4 each get a single writer over the whole section element, not a
            // subsection.
            formWriters.Add("R4_BG", new FormWriter.R4_BG(Data?.Element(Ns + "Раздел4"), Writer, XsdService));

            //Инициализация написателей, котоые пишут файл операций
            formWriters.Add("KHT_OP", new FormWriter.KHT_OP(Data?.Element(Ns + "Файлы"), Writer, XsdService));
            // Both operation-file keys carry the same KHT prefix as LiteralKlicoFormCode. KHT_OP
            // reads the Файлы element, while KHT_OP1 receives the document root.
            formWriters.Add("KHT_OP1", new FormWriter.KHT_OP1(InputXml.Root, Writer, XsdService));
        }
    }
}
