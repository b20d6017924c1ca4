/*
 * Sets up the reverse conversion for form 114 by binding each form code to a writer and to the XML
 * part that writer reads. Sections Р2, Р3 and Р5 are split into subsections such as ПР2.1 and
 * ПР3.1, each with its own code, while Р1, Р4, Р6 and РСправ map to one code each. Three writer
 * classes cover the sections: F114_R1_2_6SPR for Р1, Р2 and РСправ, F114_R3_4 for Р3 and Р4, and
 * F114_R5_6 for Р5 and Р6.
 */
using System.Xml.Linq;
using CnvSolsavanXmlAdvanced.Converters.Cnv114.FormWriter;
using CnvSolsavanXmlAdvanced.Extensions;
using CnvSolsavanXmlAdvanced.Services.IOService;
using CnvSolsavanXmlAdvanced.Services.LogService;

namespace CnvSolsavanXmlAdvanced.Converters.Cnv114
{
    internal sealed class Cnv114_Reverse : ConverterReverse
    {
        public Cnv114_Reverse(Writer writer, XDocument inputXml, ILog log) : base(writer, inputXml, log)
        {
        }
        protected override string LiteralKlicoFormCode => "KLT";
        protected override void CreateSpecialSolsavanFormWriters()
        {
            // The null-conditional chain means a missing section or subsection gives the writer a
            // null element rather than throwing here. Data is read when the writers are created,
            // so it must be set before this method runs.
            formWriters.Add("F114_R1", new F114_R1_2_6SPR(ConverterReverse.Data?.Element(ConverterReverse.Ns + "Р1"), Writer, XsdService));
            formWriters.Add("F114_R21", new F114_R1_2_6SPR(ConverterReverse.Data?.Element(ConverterReverse.Ns + "Р2")?.Element(ConverterReverse.Ns + "ПР2.1"), Writer, XsdService));
            formWriters.Add("F114_R22", new F114_R1_2_6SPR(ConverterReverse.Data?.Element(ConverterReverse.Ns + "Р2")?.Element(ConverterReverse.Ns + "ПР2.2"), Writer, XsdService));

            formWriters.Add("F114_R31", new F114_R3_4(ConverterReverse.Data?.Element(ConverterReverse.Ns + "Р3")?.Element(ConverterReverse.Ns + "ПР3.1"), Writer, XsdService));
            formWriters.Add("F114_R32", new F114_R3_4(ConverterReverse.Data?.Element(ConverterReverse.Ns + "Р3")?.Element(ConverterReverse.Ns + "ПР3.2"), Writer, XsdService));
            formWriters.Add("F114_R33", new F114_R3_4(ConverterReverse.Data?.Element(ConverterReverse.Ns + "Р3")?.Element(ConverterReverse.Ns + "ПР3.3"), Writer, XsdService));

            formWriters.Add("F114_R4", new F114_R3_4(ConverterReverse.Data?.Element(ConverterReverse.Ns + "Р4"), Writer, XsdService));

            formWriters.Add("F114_R51", new F114_R5_6(ConverterReverse.Data?.Element(ConverterReverse.Ns + "Р5")?.Element(ConverterReverse.Ns + "ПР5.1"), Writer, XsdService));
            formWriters.Add("F114_R52", new F114_R5_6(ConverterReverse.Data?.Element(ConverterReverse.Ns + "Р5")?.Element(ConverterReverse.Ns + "ПР5.2"), Writer, XsdService));
            formWriters.Add("F114_R6", new F114_R5_6(ConverterReverse.Data?.Element(ConverterReverse.Ns + "Р6"), Writer, XsdService));

            formWriters.Add("F114_SPR", new F114_R1_2_6SPR(ConverterReverse.Data?.Element(ConverterReverse.Ns + "РСправ"), Writer, XsdService));
        }
    }
}
