/*
 * Runs one conversion action while timing it and recording the outcome in the shared log. Whatever
 * happens, the finally block logs completion and elapsed seconds and then writes the log to disk.
 * General failures also get context lines and exception details before being rethrown. XSD
 * validation failures pass through without those lines.
 */
using System;
using System.Diagnostics;
using CnvSolsavanXmlAdvanced.Exceptions;
using CnvSolsavanXmlAdvanced.Services.LogService;

namespace CnvSolsavanXmlAdvanced.Services
{
    internal class AspectConverter
    {
        private readonly Stopwatch stopWatch;
        private readonly ILog log;

        internal AspectConverter(ILog log)
        {
            stopWatch = new Stopwatch();
            this.log = log;
        }

        internal void Convert(string formName, Action conv)
        {
            // Start is called without Reset, so reusing one instance makes the reported time add
            // up across calls.
            stopWatch.Start();
            try
            {
                conv.Invoke();
            }
            catch (XsdValidationException e)
            {
                throw e;
            }
            catch (Exception e)
            {
                log.AppendErrorToLog("В процессе работы конвертера были ошибки");
                log.AppendErrorToLog($"Ошибка в Solsavan строке под номером {Converter.RowProcessing} в форме {Converter.CurrentFormName}");
                log.AppendException(e);
                throw e;
            }
            finally
            {
                stopWatch.Stop();
                log.AppendInfoToLog("Работа конвертера для формы " + formName + " завершена");
                log.AppendInfoToLog($"Время конвертации составило {stopWatch.Elapsed.TotalSeconds} секунд");
                log.WriteLog();
            }
        }
    }
}
