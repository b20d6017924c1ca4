using System;
namespace CnvSolsavanXmlAdvanced.Services.LogService
{
    /// <summary>
    /// Appended text can be read back through Data. Nothing reaches FileName until WriteLog is
    /// called.
    /// </summary>
    internal interface ILog
    {
        /// <summary>
        /// Добавить к логу информацию
        /// </summary>
        /// <param name="logText">Текст</param>
        void AppendInfoToLog(string logText);
        /// <summary>
        /// Добавить к логу ошибку
        /// </summary>
        /// <param name="logText">Текст</param>
        void AppendErrorToLog(string logText);
        /// <summary>
        /// Добавить к логу текст эксэпшна
        /// </summary>
        /// <param name="exception">Эксэпшн</param>
        void AppendException(Exception exception);
        /// <summary>
        /// Добавить просто текст
        /// </summary>
        /// <param name="logText">Текст</param>
        void AppendText(string logText);
        /// <summary>
        /// Записанные данные в лог
        /// </summary>
        string Data { get; }
        /// <summary>
        /// Файлы данных из файла с полным именем файла
        /// </summary>
        string FileName { get; }
        /// <summary>
        /// Записать лог в существующий или создать новый
        /// </summary>
        void WriteLog();
    }
}
