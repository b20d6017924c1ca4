/*
 * Builds the "ПротоколКонтроля" element from protocol rows. Rows starting with "**" are skipped, a
 * row whose first word contains a colon opens a new "Сообщение", and any other row is appended to
 * the text of the last message. Each new message gets a code and a status, and the highest status
 * seen selects a closing summary message, which ProcessForm adds after all rows. Add must run
 * after ProcessForm, since it only appends the element that ProcessForm built.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using CnvSolsavanXmlAdvanced.CommonData;
using CnvSolsavanXmlAdvanced.CommonDirectConverter;
using CnvSolsavanXmlAdvanced.Services.SolsavanService;

namespace CnvSolsavanXmlAdvanced.Converters.BaseFormsDirect
{
    //protocol
    internal sealed class PROT : FormParserBase, IAddElement
    {
        private XElement controlProtocol;
        /// <summary>
        /// Highest status met so far: 0 none, 1 warning, 2 error. Within this instance it is only
        /// ever raised, never lowered.
        /// </summary>
        private int maxErrorState;
        private readonly SolsavanDirect _solsavanDirect;
        internal PROT(CommonService commonService) : base(commonService)
        {
            _solsavanDirect = new SolsavanDirect();
        }

        internal override void ProcessForm(string formName)
        {
            controlProtocol = new XElement(ConverterDirect.Ns + "ПротоколКонтроля");
            CommonService.AspectFormReader.ReadFormWithAction((solsavanData) =>
            {
                SolsavanData = solsavanData;
                if (!InformationMessageInProtocol())//информационные сообщения не подключаем
                {
                    if (IsNewError())
                    {

                        XElement message = CreateMessageElementAndMaxErrorState(SolsavanData[0]);
                        message.Value = SolsavanData[0];
                        controlProtocol.Add(message);
                    }
                    else
                    {
                        // Continuation text is joined directly onto the last message with no
                        // separator, and it is dropped when no message exists yet.
                        if (controlProtocol.Elements().Count() > 0)
                        {
                            controlProtocol.Elements().Last().Value += SolsavanData[0];
                        }

                    }
                }
            });
            controlProtocol.Add(CreateErrorInfoElement());
        }
        private bool InformationMessageInProtocol()
        {
            return SolsavanData[0].Length >= 2 && SolsavanData[0].Substring(0, 2) == "**";
        }
        /// <summary>
        /// A new message is recognised by a colon anywhere in its first space-separated word.
        /// </summary>
        private bool IsNewError()
        {
            string[] words = SolsavanData[0].Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            return words.Length > 0 && words[0].IndexOf(':') != -1;
        }
        private XElement CreateMessageElementAndMaxErrorState(string solsavanData)
        {
            XElement message = new XElement(ConverterDirect.Ns + "Сообщение");
            // A message starting with "E1" is always an error with the fixed code 100000.
            if (solsavanData.Substring(0, 2) == "E1")
            {
                message.Add(new XAttribute("Код", "100000"), new XAttribute("Статус", "2"));
                maxErrorState = 2;
            }
            else
            {
                // Otherwise the second word decides: for "X: W123 text" the status is 1 and the
                // code is "123".
                int errorState = _solsavanDirect.GetProtocolCode(solsavanData);
                message.Add(new XAttribute("Код", _solsavanDirect.GetProtocolCodeFromSolsavanString(solsavanData)), new XAttribute("Статус", errorState.ToString()));
                maxErrorState = Math.Max(maxErrorState, errorState);
            }
            return message;
        }
        private XElement CreateErrorInfoElement()
        {
            XElement protocolInfo = new XElement(ConverterDirect.Ns + "Сообщение");
            // Status 2 gives summary code 000001 "Были ошибки", 1 gives 000002, and anything else
            // gives 000003 "Ошибок нет"; the summary itself always has status 0.
            switch (maxErrorState)
            {
                case 1:
                    protocolInfo = SetCodeAnErrorMessageText(protocolInfo, new ErrorInfo("000002", "Были предупреждения"));
                    break;
                case 2:
                    protocolInfo = SetCodeAnErrorMessageText(protocolInfo, new ErrorInfo("000001", "Были ошибки"));
                    break;
                default:
                    protocolInfo = SetCodeAnErrorMessageText(protocolInfo, new ErrorInfo("000003", "Ошибок нет"));
                    break;
            }
            protocolInfo.Add(new XAttribute("Статус", "0"));
            return protocolInfo;
        }
        private XElement SetCodeAnErrorMessageText(XElement errorInfoElement, ErrorInfo errorInfo)
        {
            errorInfoElement.Add(new XAttribute("Код", errorInfo.Code));
            errorInfoElement.Value = errorInfo.Message;
            return errorInfoElement;
        }
        public void Add()
        {
            ConverterDirect.XmlDocumentInfo.OutPutDocument.Root.Add(controlProtocol);
        }
    }
}
