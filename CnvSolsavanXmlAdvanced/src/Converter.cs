/*
 * Detects the kind of input and runs the matching form converter. Convert first checks whether the
 * input file is a Solsavan report and takes its form code to pick a _Direct type; otherwise it
 * parses the file as XML and takes the root's local name to pick a _Reverse type. Both lookups go
 * through a code hashtable and reflection, and the work is handed to AspectConverter. The string
 * overload converts XML text in memory and returns a result report with a status code.
 * RowProcessing and CurrentFormName are static progress values set during direct conversion.
 */
using CnvSolsavanXmlAdvanced.Converters.BaseFormsDirect;
using CnvSolsavanXmlAdvanced.Converters.BaseFormsReverse;
using CnvSolsavanXmlAdvanced.Services;
using CnvSolsavanXmlAdvanced.Services.CorrespoindenceService;
using CnvSolsavanXmlAdvanced.Services.IOService;
using CnvSolsavanXmlAdvanced.Services.SolsavanService;
using CnvSolsavanXmlAdvanced.Services.LogService;
using CnvSolsavanXmlAdvanced.Services.XmlService;
using CnvSolsavanXmlAdvanced.Services.XsdService;
using System;
using System.Collections;
using System.Linq;
using System.Xml.Linq;

namespace CnvSolsavanXmlAdvanced
{
    public sealed class Converter
    {
        private readonly ILog log;
        private readonly string _inputFileName;
        private readonly string _outPutFileName;

        /// <summary>
        /// Maps a form code or XML root local name to the name used both as the namespace segment
        /// and as the type-name prefix of its converter; it is rebuilt on each conversion.
        /// </summary>
        private Hashtable htFormCode;
        private ISolsavanChecker solsavanChecker;
        
        /// <summary>
        /// Shared by all instances: the row index within the current form, reset and advanced by
        /// AspectFormReader.
        /// </summary>
        internal static int RowProcessing { get; set; }
        /// <summary>
        /// The name of the form being parsed, after the SubstituteCommonFormNames mapping;
        /// ConverterDirect sets it for every line of the report loop.
        /// </summary>
        internal static string CurrentFormName { get; set; }

        /// <summary>
        /// Uses the default Log and leaves both file names null; the string overload of
        /// ReverseConverter does not use them.
        /// </summary>
        public Converter()
        {
            log = new Log();
        }

        public Converter(string inputFileName, string outPutFileName)
        {
            _inputFileName = inputFileName;
            _outPutFileName = outPutFileName;
            log = new Log(inputFileName, "CnvLog");
        }

        public void Convert()
        {
            htFormCode = new HashCorrespondence().GetHashTable();
            solsavanChecker = new SolsavanChecker(_inputFileName);

            XDocument xmlInput;

            // Solsavan detection is tried first, and XML parsing only when the file is not a
            // Solsavan report; if both fail, the error is logged and the log is written.
            if (solsavanChecker.IsSolsavanLine())
            {
                var solsavanFormCode = solsavanChecker.GetFormCodeFromLine();
                DirectConverter(solsavanFormCode);
            }
            else
            {
                if ((xmlInput = new FileXmlChecker().IsXml(_inputFileName)) != null)
                {
                    ReverseConverter(xmlInput);
                }
                else
                {
                    log.AppendErrorToLog("Неверный формат XML или SOLSAVAN файла ");
                    log.WriteLog();
                }
            }
        }

        private void DirectConverter(string solsavanFormCode)
        {
            // A code missing from the hashtable yields null, which is interpolated as empty text,
            // so the type name cannot resolve, Type.GetType returns null and the else branch logs
            // the error. E.g. a value X gives CnvSolsavanXmlAdvanced.Converters.X.X_Direct.
            var сonvType = Type.GetType($"CnvSolsavanXmlAdvanced.Converters.{htFormCode[solsavanFormCode]}.{htFormCode[solsavanFormCode]}_Direct");
            if (сonvType != null)
            {
                // The converter is constructed inside the delegate handed to AspectConverter, not
                // before the call; the arguments must fit the derived type's constructor in the
                // order output file, input file, log.
                new AspectConverter(log).Convert(solsavanFormCode,
                                                  () => ((ConverterDirect)Activator.CreateInstance(сonvType,
                                                                                 _outPutFileName,
                                                                                 _inputFileName,
                                                                                 log))
                                                                 .ConvertFromKlicoToXmlDocument());
            }
            else
            {
                log.AppendErrorToLog("Прямого конвертера для формы с кодом " + solsavanFormCode + " не существует");
            }
        }

        private void ReverseConverter(XDocument xmlInput)
        {
            var ConvType = Type.GetType(
                $"CnvSolsavanXmlAdvanced.Converters.{htFormCode[xmlInput.Root.Name.LocalName]}.{htFormCode[xmlInput.Root.Name.LocalName]}_Reverse");
            if (ConvType != null)
            {
                new AspectConverter(log).Convert(xmlInput.Root.Name.LocalName,
                                                 () =>
                                                 {
                                                     // The writer lives only for this conversion: it is
                                                     // opened before the converter is built and closed
                                                     // after ConvertFromXmlDocumentToSolsavan returns.
                                                     var writer = new FileWriter(_outPutFileName);
                                                     ((ConverterReverse)Activator.CreateInstance(ConvType, writer, xmlInput, log))
                                                              .ConvertFromXmlDocumentToSolsavan();
                                                     writer.CloseWriteStream();
                                                 });
            }
            else
            {
                log.AppendErrorToLog("Обратного конвертера для формы с кодом " + xmlInput.Root.Name.LocalName +
                                     " не существует");
            }
        }


        /// <summary>
        /// Converts XML given as text and returns the Solsavan report, or empty text on failure,
        /// while retXml receives the result report. The status codes are 0 for success, -1 when no
        /// converter exists for the root name or the conversion throws, and -2 when the text is not
        /// valid XML.
        /// </summary>
        public string ReverseConverter(string xmlStringInput, out string retXml)
        {
            var errCo = "0";
            XDocument xml;
            var str = "";
            if ((xml = new StringXmlChecker(log).IsXml(xmlStringInput)) != null)
            {
                htFormCode = new HashCorrespondence().GetHashTable();


                // An in-memory writer, given the XML text's length; its SolsavanReport is read
                // after the conversion.
                var writer = new StringWriter(xml.ToString().Length);

                var ConvType = Type.GetType(
                    $"CnvSolsavanXmlAdvanced.Converters.{htFormCode[xml.Root.Name.LocalName]}.{htFormCode[xml.Root.Name.LocalName]}_Reverse");
                if (ConvType != null)
                {
                    // Exceptions are caught here rather than passed on, so a failed conversion
                    // gives code -1, the log text as the message and an empty return value.
                    try
                    {
                        ((ConverterReverse)Activator.CreateInstance(ConvType, writer, xml, log))
                                 .ConvertFromXmlDocumentToSolsavan();
                        str = writer.SolsavanReport.ToString();
                    }
                    catch (Exception ex)
                    {
                        errCo = "-1";
                        log.AppendErrorToLog("В процессе работы конвертера были ошибки");
                        log.AppendException(ex);
                    }
                }
                else
                {
                    errCo = "-1";
                    log.AppendErrorToLog("Обратного конвертера для формы с кодом " + xml.Root.Name.LocalName +
                                         " не существует");
                }
            }
            else
            {
                errCo = "-2";
            }
            // xml is null when the code is -2; CreateResultReportXml copes with that through
            // null-conditional access.
            retXml = CreateResultReportXml(errCo, xml);
            return str;
        }

        /// <summary>
        /// Builds Result with Code, Message, Response and a RepHeader that repeats the input root's
        /// attributes. The root's xmlns declaration becomes RepHeader's namespace instead of being
        /// copied as an attribute; with no input root, both are empty.
        /// </summary>
        private string CreateResultReportXml(string errorCode, XDocument xmlInput)
        {
            var rootAttributes = xmlInput?.Root?.Attributes() ?? Enumerable.Empty<XAttribute>();
            var ns = (XNamespace)(rootAttributes.FirstOrDefault(x => x.Name == "xmlns")?.Value ?? string.Empty);
            var resultReportXml = new XDocument(
                                           new XDeclaration("1.0", "WINDOWS-1251", null),
                                           new XElement(
                                                        "Result",
                                                        new XElement("Code", errorCode),
                                                        new XElement("Message", GetErrorMessage(errorCode)),
                                                        new XElement("Response", GetTypeError(errorCode)),
                                                        new XElement(ns + "RepHeader",rootAttributes.Where(x => x.Name != "xmlns"))))
                                                        .ToString();
            return resultReportXml;
        }

        private string GetErrorMessage(string errorCode)
        {
            return errorCode == "0" 
                   ? "Обработано файлов: 1 Результат ОК" 
                   : log.Data;
        }

        private string GetTypeError(string errorCode)
        {
            // Only -2, unparsable input, is reported as External; every other code, 0 included,
            // gives Internal.
            return errorCode == "-2"? "External" : "Internal";
        }
    }
}
