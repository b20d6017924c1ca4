/*
 * Base for converters from XML back to a Solsavan report. The constructor stores the input, its
 * default namespace and its data element in static properties. ConvertFromXmlDocumentToSolsavan
 * then builds an ordered list of form writers (the header forms, the subclass forms from
 * CreateSpecialSolsavanFormWriters, then the footer forms) and runs them in that order, giving
 * each writer its form code.
 */
using CnvSolsavanXmlAdvanced.Converters.BaseFormsReverse;
using CnvSolsavanXmlAdvanced.Extensions;
using CnvSolsavanXmlAdvanced.Services.IOService;
using CnvSolsavanXmlAdvanced.Services.LogService;
using CnvSolsavanXmlAdvanced.Services.XsdService;
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using CnvSolsavanXmlAdvanced.CommonReverseConverter;

namespace CnvSolsavanXmlAdvanced
{
    internal abstract class ConverterReverse : IConverterReverse
    {
        /// <summary>
        /// Pairs of form code and writer; the list order is the output order.
        /// </summary>
        protected List<Tuple<string, FormWriterBase>> formWriters;
        protected abstract string LiteralKlicoFormCode { get; }
        protected abstract void CreateSpecialSolsavanFormWriters();
        /// <summary>
        /// Codes of up to two characters are used whole; longer ones give characters 1 and 2,
        /// trimmed, e.g. "A7 " gives 7.
        /// </summary>
        private string ShortLiteralCode => LiteralKlicoFormCode.Length <= 2
                                               ? LiteralKlicoFormCode
                                               : LiteralKlicoFormCode.Substring(1, 2).Trim();


		/// <summary>
		/// Set in the constructor to the root name after its first five characters, e.g. Ф0409101
		/// gives 101; a shorter name leaves it null, so the FTX4 code becomes F_FTX4.
		/// </summary>
		protected virtual string FTX4_code { get; }

		internal ConverterReverse(Writer writer, XDocument inputXml, ILog log)
        {
            InputXml = inputXml;
            Log = log;
            Writer = writer;
            XsdService = new XsdService(inputXml);
            // Ns must be set before LoadDataElement, which uses it.
            Ns = InputXml.Root.GetDefaultNamespace();
            LoadDataElement();
            formWriters = new List<Tuple<string, FormWriterBase>>();
            if (InputXml.Root.Name.LocalName.Length > 5)
            {
                FTX4_code = InputXml.Root.Name.LocalName.Substring(5);
            }
        }

        protected AXsd  XsdService { get; private set; }

        protected Writer Writer { get; private set; }

        internal static XDocument InputXml { get; private set; }

        protected internal static XElement Data { get; protected set; }

        protected ILog Log { get; private set; }

        internal static XNamespace Ns { get; private set; }

        /// <summary>
        /// Uses the same naming rule as ConverterDirect.CreateDataElement; Data is null when the
        /// input has no such element.
        /// </summary>
        private void LoadDataElement()
        {
            var localName = InputXml.Root.Name.LocalName; // наименование просканированного кода формы
            if (localName.StartsWith("Ф0409", StringComparison.InvariantCulture))
            {
                Data = InputXml.Root.Element(Ns + "Данные" + localName.Substring(5));
            }
            else
            {
                Data = InputXml.Root.Element(Ns + "Данные" + localName.Substring(1));
            }
        }

        public void ConvertFromXmlDocumentToSolsavan()
        {
            CreateHeaderSolsavanFormWriter();
            CreateSpecialSolsavanFormWriters();
            CreateFooterFormsWriters();
            WriteSolsavanForms();
        }

        private void CreateHeaderSolsavanFormWriter()
        {
            formWriters.Add(new Tuple<string, FormWriterBase>(LiteralKlicoFormCode, new Report(InputXml.Root, Writer, XsdService)));
            formWriters.Add(new Tuple<string, FormWriterBase>("REKW", new REKW(InputXml.Root, Writer, XsdService)));
        }

		private void CreateFooterFormsWriters()
        {
			// The footer writers come after the special ones; the FTX4 and PROT writers get the
			// НетДанных and ПротоколКонтроля children, which are null when absent, and the last
			// writer has an empty code.
			formWriters.Add("F" + FTX4_code + "_FTX4", new FTX4(InputXml.Root.Element(Ns + "НетДанных"), Writer, XsdService));
			formWriters.Add("OED_" + ShortLiteralCode, new OED(InputXml.Root, Writer, XsdService));
			formWriters.Add("SOD_" + ShortLiteralCode, new SOD(InputXml.Root, Writer, XsdService));
			formWriters.Add(LiteralKlicoFormCode + "_PROT", new PROT(InputXml.Root.Element(Ns + "ПротоколКонтроля"), Writer, XsdService));
			formWriters.Add("FTX", new FTX(InputXml.Root, Writer, XsdService));
			formWriters.Add("", new EndReport(InputXml.Root, Writer, XsdService));
        }

        private void WriteSolsavanForms()
        {
            foreach (var item in formWriters)
            {
                item.Item2.WriteForm(item.Item1);
            }
        }
    }
}
