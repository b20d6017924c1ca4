namespace CnvSolsavanXmlAdvanced.Services.IOService
{
    /// <summary>
    /// Public, unlike IBackReader, so it can be implemented outside this assembly.
    /// </summary>
    public interface IForwardReader
    {
        /// <summary>
        /// Инициалищируем чтение файла
        /// </summary>
        void InitSolsavanReader();
        /// <summary>
        /// Закрываем чтение
        /// </summary>
        void CloseSolsavanReader();
        /// <summary>
        /// Читаем строку из файла, пока можем, и возвращаем её
        /// </summary>
        /// <returns>Строка из файла</returns>
        string ReadLineFromSolsavanFile();
    }
}
