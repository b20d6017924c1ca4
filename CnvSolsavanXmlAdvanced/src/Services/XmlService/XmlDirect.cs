/*
 * Builds the skeleton of the output XML document from two parts of the input file.
 * CreateNewXmlDocumentAndInfPCElement reads the SOD line from the end of the file, splits it into
 * fields and creates the root and ИнфПК elements. AlterRootElementByFirstSolsavanRow then reads
 * the first line through the forward reader, which must already be initialized, and adds the
 * report date to the root. currentNamespace is shared: the root sets it and ИнфПК reuses it.
 */
using System;
using System.Xml.Linq;

using CnvSolsavanXmlAdvanced.CommonData;
using CnvSolsavanXmlAdvanced.Exceptions;
using CnvSolsavanXmlAdvanced.Services.IOService;
using CnvSolsavanXmlAdvanced.Services.SolsavanService;
using CnvSolsavanXmlAdvanced.Services.XmlService.XmlServiceData;

namespace CnvSolsavanXmlAdvanced.Services.XmlService
{
    internal sealed class XmlDirect : IXmlDirect
    {
        private readonly IForwardReader forwardReader;
        private readonly IBackReader backReader;
        private readonly ISolsavanDirect _solsavanDirect;
        private XNamespace currentNamespace;

        public XmlDirect(string inputKlicoFileName, IForwardReader forwardReader, ISolsavanDirect solsavanDirect)
        {
            this.forwardReader = forwardReader;
            // The back reader is created here from the input file name, not passed in.
            backReader = new BackReader(inputKlicoFileName);
            _solsavanDirect = solsavanDirect;
        }

        // создаем новый XML документ
        // добавляем в ИнфПК данные из бэкридера (форма SOD_)
        public XmlDocumentInfo CreateNewXmlDocumentAndInfPCElement()
        {
            backReader.InitKlicoReader();
            var solsavanDataFromSodForm = backReader.GetSODFormData();
            var xmlDocumentInfo = new XmlDocumentInfo();
            if (solsavanDataFromSodForm != null)
            {
                var solsavanRowFromSodForm = _solsavanDirect.GetSolsavanDataFromString(solsavanDataFromSodForm);
                // Fields are used by position up to index 12, and the line must split into exactly
                // 15 values or the run stops.
                if (solsavanRowFromSodForm.Count != 15)
                    throw new SolsavanFormsException("Неверное количество записей в форме SOD. Дальнейшая работа невозможна.");
                // This call must come before CreateInfPCElement, because it sets the
                // currentNamespace that the ИнфПК element uses.
                xmlDocumentInfo.OutPutDocument = CreateNewXmlFile(solsavanRowFromSodForm);
                xmlDocumentInfo.InfoPC = CreateInfPCElement(solsavanRowFromSodForm);
            }
            else
                throw new SolsavanFormsException("Не удалось считать форму SOD. Дальнейшая работа невозможна.");
            backReader.CloseSolsavanReader();
            return xmlDocumentInfo;
        }

        private XDocument CreateNewXmlFile(System.Collections.Generic.List<string> solsavanRowFromSODForm)
        {
            // Field 2 is the namespace and field 0 the form code; with code "0409710" the root is
            // named "Ф0409710" in that namespace.
            currentNamespace = (XNamespace)solsavanRowFromSODForm[2]; // сразу записываем пространство имен в текущее, чтобы выставить в корневом элементе
            return new XDocument(new XDeclaration("1.0", "WINDOWS-1251", null),
                        new XElement(currentNamespace + "Ф" + solsavanRowFromSODForm[0],
                            new XAttribute("ДатаВремяФормирования", DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss")),
                            new XAttribute("КодФормы", solsavanRowFromSODForm[0]),
                            new XAttribute("ВидОЭС", solsavanRowFromSODForm[3]),
                            new XAttribute("ВидОтчета", solsavanRowFromSODForm[4]),
                            new XAttribute("Периодичность", solsavanRowFromSODForm[5]),
                            new XAttribute("УникИдОЭС", solsavanRowFromSODForm[12])
                            ));
        }

        // создает элемент ИнфПК в конструкторе (Ф0409710, Ф0409203)
        private XElement CreateInfPCElement(System.Collections.Generic.List<string> solsavanRowFromSODForm)
        {
            return new XElement(currentNamespace + "ИнфПК",
                        new XAttribute("ДатаВерсииПК", Convert.ToDateTime(solsavanRowFromSODForm[10]).ToString("yyyy-MM-dd")),
                        new XAttribute("НомерВерсииПК", solsavanRowFromSODForm[9]),
                        new XAttribute("ДатаВерсииМета", Convert.ToDateTime(solsavanRowFromSODForm[8]).ToString("yyyy-MM-dd")),
                        new XAttribute("НомерВерсииМета", solsavanRowFromSODForm[7]),
                        new XAttribute("ИмяПК", solsavanRowFromSODForm[6]));
        }

        /* добавляет реквизиты, найденные на первой строке файла в корневой элемент:  
         * отчетная дата: <xs:attribute name="ОтчДата" type="xs:date" use="required">
         */
        public XmlDocumentInfo AlterRootElementByFirstSolsavanRow(XmlDocumentInfo xmlDocumentInfo)
        {
            var firstReportRow = forwardReader.ReadLineFromSolsavanFile();
            if (firstReportRow != null)
            {                
                var reportDate = GetReportDate(firstReportRow);
                xmlDocumentInfo.OutPutDocument.Root.Add(new XAttribute("ОтчДата", reportDate));
                // The fourth space-separated token is the signing date. It is parsed outside
                // GetReportDate's try, so a malformed token surfaces as the framework's own
                // exception, not SolsavanFormsException.
                xmlDocumentInfo.SignatureDate = Convert.ToDateTime(firstReportRow.Split(' ')[3]).ToString("yyyy-MM-dd"); // дата подписания нужна для InfPc.xml
            }
            else
                // В файле Solsavan нет начала отчета: первой строки в файле
                throw new SolsavanFormsException("Отсутствует начало отчета");
            return xmlDocumentInfo;
        }

        private string GetReportDate(string firstSolsavanRow)
        {
            string reportDate = "";
            try
            {
                // The third space-separated token is the report date. A line with too few tokens
                // and a bad date both end up as SolsavanFormsException.
                reportDate = Convert.ToDateTime(firstSolsavanRow.Split(' ')[2]).ToString("yyyy-MM-dd");
            }
            catch
            {
                throw new SolsavanFormsException("Неверный формат первой строки клико файла. Не удалось получить отчетную дату");
            }
            return reportDate;
        }
    }
}
