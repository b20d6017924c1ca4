/*
 * Base for converters from a Solsavan text report to XML. The constructor prepares the output
 * document, its namespace, the XSD schemes and a data element with empty children, then
 * initialises the reader. ConvertFromKlicoToXmlDocument reads the report form by form and hands
 * each BEGIN_FORM section to a parser chosen by name, then saves the document, validates it
 * against XSD and raises AfterConverting. XmlDocumentInfo, DataForm and Ns are static, so parsers
 * and XmlNodes reach them without references, and every new instance replaces them.
 */
using CnvSolsavanXmlAdvanced.CommonData;
using CnvSolsavanXmlAdvanced.CommonDirectConverter;
using CnvSolsavanXmlAdvanced.Converters.BaseFormsDirect;
using CnvSolsavanXmlAdvanced.Services.IOService;
using CnvSolsavanXmlAdvanced.Services.SolsavanService;
using CnvSolsavanXmlAdvanced.Services.LogService;
using CnvSolsavanXmlAdvanced.Services.XmlService;
using CnvSolsavanXmlAdvanced.Services.XmlService.XmlServiceData;
using CnvSolsavanXmlAdvanced.Services.XsdService;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace CnvSolsavanXmlAdvanced
{
	internal abstract class ConverterDirect : IConverterDirect
	{
		private readonly ISolsavanDirect solsavanDirect;
		private readonly IXmlDirect xmlDirectService;
		private readonly IForwardReader forwardReader;

		// ReSharper disable once InconsistentNaming
		protected event AfterConvertingHandler AfterConverting;

		protected delegate void AfterConvertingHandler();

		protected string XmlOutPutFileName { get; private set; }

		protected string InputSolsavanFileName { get; private set; }

		/// <summary>
		/// Parsers are keyed by form name after SubstituteCommonFormNames; the common ones come
		/// from InitCommonFormParsers and subclasses add theirs in CreateSpecialFormParsers.
		/// Dictionary.Add throws on a duplicate key.
		/// </summary>
		protected Dictionary<string, FormParserBase> FormParsers { get; private set; }

		protected CommonService CommonService { get; private set; }
		
		protected ILog Log { get; private set; }

		internal static XmlDocumentInfo XmlDocumentInfo { get; private set; }

		internal static XElement DataForm { get; set; }

		internal static XNamespace Ns { get; private set; }

		/// <summary>
		/// Called at the start of ConvertFromKlicoToXmlDocument rather than in the constructor, so
		/// the subclass constructor has already run.
		/// </summary>
		public abstract void CreateSpecialFormParsers();

		internal ConverterDirect(string outPutxmlFileName, string inputSolsavanFileName, ILog log)
		{
			FormParsers = new Dictionary<string, FormParserBase>();
			Log = log;
			XmlOutPutFileName = outPutxmlFileName;
			InputSolsavanFileName = inputSolsavanFileName;
			solsavanDirect = new SolsavanDirect();
			forwardReader = new ForwardReader(InputSolsavanFileName);
			xmlDirectService = new XmlDirect(InputSolsavanFileName, forwardReader, solsavanDirect);
            // CommonService must exist before InitXml, which sets up and initialises its
            // XsdService.
            CommonService = new CommonService(new AspectFormReader(forwardReader, solsavanDirect),
                                              new XmlCreator(log),
                                              new XsdService(InputSolsavanFileName));
            InitXml();
            InitCommonFormParsers();
        }

		/// <summary>
		/// Order matters: Ns comes from the new root, the XSD service needs the document before it
		/// loads schemes, CreateDataElement needs both Ns and the scheme's element names, and the
		/// root is changed from the first report row only after the reader is initialised.
		/// </summary>
		private void InitXml()
		{
			XmlDocumentInfo = xmlDirectService.CreateNewXmlDocumentAndInfPCElement();
			Ns = XmlDocumentInfo.OutPutDocument.Root.Name.Namespace;
			CommonService.XsdService.OutPutXml = XmlDocumentInfo.OutPutDocument;
			CommonService.XsdService.InitXsdSchemes();
            CreateDataElement();
			forwardReader.InitSolsavanReader();
			XmlDocumentInfo = xmlDirectService.AlterRootElementByFirstSolsavanRow(XmlDocumentInfo);
		}

		private void InitCommonFormParsers()
		{
            FormParsers.Add("FTX", new FTX(CommonService));
            FormParsers.Add("REKW", new REKW(CommonService));
            FormParsers.Add("OED", new OED(CommonService));
            FormParsers.Add("FTX4", new FTX4(CommonService));
            FormParsers.Add("PROT", new PROT(CommonService));
            FormParsers.Add("EMPTY", new Empty(CommonService));

        }

		public void ConvertFromKlicoToXmlDocument()
		{
			CreateSpecialFormParsers();
            
			ConvertAllSolsavanForms();

			// The reader is closed before saving; InfoPC is appended last, so it follows the data
			// and the trailing form elements in the root.
			forwardReader.CloseSolsavanReader();
			XmlDocumentInfo.OutPutDocument.Root.Add(XmlDocumentInfo.InfoPC);
			XmlDocumentInfo.OutPutDocument.Save(XmlOutPutFileName);
			CheckXmlByXsdScheme();
            // AfterConverting is raised last, after the save and after CheckXmlByXsdScheme
            // returns.
            AfterConverting?.Invoke();
        }

		private void ConvertAllSolsavanForms()
		{
			// Captures the first token after BEGIN_FORM, ignoring case; e.g. "BEGIN_FORM OED_AB x"
			// gives OED_AB, which SubstituteCommonFormNames maps to OED.
			var formNameMatcher = new Regex(@"^BEGIN_FORM\s([^\s]*).*$", RegexOptions.IgnoreCase);
			string currentLine;
			// Reads until a line starting with END_REPORT, which is consumed.
			while (!(currentLine = forwardReader.ReadLineFromSolsavanFile()).StartsWith("END_REPORT"))
			{
				var match = formNameMatcher.Match(currentLine);
                Converter.CurrentFormName = SubstituteCommonFormNames(match.Groups[1].Value);
				// For a line that does not match, the group is empty and so is the name, and the
				// line goes to the EMPTY parser, as do forms that have no registered parser.
				if (match.Success && FormParsers.ContainsKey(Converter.CurrentFormName))
				{
                    FormParsers[Converter.CurrentFormName].ProcessForm(Converter.CurrentFormName);
				}
				else
				{
                    FormParsers["EMPTY"].ProcessForm("");
				}
			}
			// After all forms come the subclass hook, the removal of empty children, and
			// DataForm's attachment only if anything remains. The FTX4, FTX and PROT output
			// follows, added only by parsers that implement IAddElement.
			CompleteDataElement();
			ClearUnusedElements();
			if (DataForm.HasElements)
			{
				XmlDocumentInfo.OutPutDocument.Root.Add(DataForm);
			}
            (FormParsers["FTX4"] as IAddElement)?.Add();
            (FormParsers["FTX"] as IAddElement)?.Add();
            (FormParsers["PROT"] as IAddElement)?.Add();
		}

        /// <summary>
        /// Hook for subclasses to finish DataForm before empty children are pruned; by default it
        /// does nothing.
        /// </summary>
        internal virtual void CompleteDataElement()
        {
            
        }

		private string SubstituteCommonFormNames(string formName)
			{
				// The rules are checked in this order, so a name that fits two of them, e.g.
				// OED_X_FTX4, becomes FTX4.
				if (formName.EndsWith("FTX4")) return "FTX4";
				if (formName.EndsWith("_PROT")) return "PROT";
				if (formName.StartsWith("OED_")) return "OED";

				return formName;
		}

        private void CreateDataElement()
        {
            var localName = XmlDocumentInfo.OutPutDocument.Root.Name.LocalName; // наименование просканированного кода формы
            // Root names beginning with Ф0409 drop those five characters and get Ид=1, e.g.
            // Ф0409101 gives Данные101; other names drop only their first character.
            if (localName.StartsWith("Ф0409", StringComparison.InvariantCulture))
            {
                DataForm = new XElement(Ns + "Данные" + localName.Substring(5), new XAttribute("Ид", 1));
            }
            else
            {
                DataForm = new XElement(Ns + "Данные" + localName.Substring(1));
            }
            // The children named by the XSD service are pre-created in that order, so parsers that
            // fill them later keep the order; any left empty are removed by ClearUnusedElements.
            foreach (var elName in CommonService.XsdService.GetDataElementsNames())
            {
                DataForm.Add(new XElement(Ns + elName));
            }
        }

        private void CheckXmlByXsdScheme()
		{
			CommonService.XsdService.CheckXmlByXsdScheme(XmlOutPutFileName);
			// Logged only if the check returns without throwing.
			Log.AppendInfoToLog("В ходе проверки на соответствии XSD ошибок не выявлено."); 
		}

		private void ClearUnusedElements()
		{
			// ToArray copies the matches first, so removing them does not change the sequence
			// being enumerated; only direct children with no attributes and no child elements are
			// removed, even if they hold text.
			foreach (var elementForDelete in DataForm.Elements()
				.Where(x => !x.HasAttributes && !x.HasElements)
				.ToArray())
			{
				elementForDelete.Remove();
			}
		}
	}
}
