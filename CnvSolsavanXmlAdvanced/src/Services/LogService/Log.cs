/*
 * Collects log entries in memory and writes them to a text file in a Logs folder beside the
 * application. Each entry is a tab-separated line of timestamp, level and text. Nothing reaches
 * disk until WriteLog, which overwrites the file with everything gathered so far, so it can be
 * called repeatedly.
 */
using System;
using System.IO;
using System.Text;

namespace CnvSolsavanXmlAdvanced.Services.LogService
{
    internal sealed class Log : ILog
    {
        private readonly StringBuilder logData = new StringBuilder();
        private readonly string logDirectory;   // папка с Log

        // выгрузка данных из лога
        public string Data
        {
            get { return logData.ToString(); }
        }

        public string FileName { get; }

        internal Log()
        {
        }

        internal Log(string inputFileName, string prefixLogFileName)
        {
            logDirectory = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Logs");
            // Example: prefix "CheckXsdLog" and input "report.txt" give
            // Logs\CheckXsdLog_report.txt under the application folder.
            FileName = Path.Combine(logDirectory, prefixLogFileName + "_" + Path.GetFileNameWithoutExtension(inputFileName) + ".txt");
            DeleteOldLog();
        }

        // Удаляем предыдущий лог (если он есть)
        private void DeleteOldLog()
        {
            // FileName is already a full path, so Path.Combine returns it unchanged.
            string fullFileName = Path.Combine(logDirectory, FileName);
            if (File.Exists(fullFileName))
                File.Delete(fullFileName);
        }

        public void AppendInfoToLog(string logText)
        {
            WriteToLog("Info", logText);
        }

        public void AppendErrorToLog(string logText)
        {
            WriteToLog("Error", logText);
        }

        public void AppendException(Exception ex)
        {
            AppendErrorToLog("Возникла ошибка типа " + ex.GetType());
            AppendErrorToLog("Текст ошибки: " + ex.Message);
            AppendErrorToLog("Трассировка стека: " + ex.StackTrace);
            if (ex.InnerException != null)
            {
                AppendErrorToLog("Внутреннее исключение, текст ошибки: " + ex.InnerException.Message);
                AppendErrorToLog("Внутреннее исключение, трассировка стека: " + ex.InnerException.StackTrace);
            }
        }

        public void AppendText(string logText)
        {
            // Unlike the other append methods, the text is stored as is, with no timestamp or
            // level.
            logData.AppendLine(logText);
        }

        // Записываем логи с определённой структорой
        private void WriteToLog(string typeLogMess, string logText)
        {
            logData.AppendLine(DateTime.Now + "\t" + typeLogMess + "\t" + logText);
        }

        // созданный лог записываем в файл
        public void WriteLog()
        {
            // The folder must exist before StreamWriter can create the file in it.
            CreateLogDirectoryIfNeed();
            // With append set to false the file is replaced on each call, and it uses
            // StreamWriter's default UTF-8 encoding.
            using (var oSw = new StreamWriter(FileName, false))
                oSw.Write(Data);
        }

        private void CreateLogDirectoryIfNeed()
        {
            if (!Directory.Exists(logDirectory))
                Directory.CreateDirectory(logDirectory);
        }
    }
}
