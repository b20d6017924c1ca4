namespace CnvSolsavanXmlAdvanced.Services.IOService
{
    /// <summary>
    /// Its close method has the same name as the one in IForwardReader, so a class can implement
    /// both with a single method.
    /// </summary>
    internal interface IBackReader
    {
        /// <summary>
        /// Инициалищируем чтение файла
        /// </summary>
        void InitKlicoReader();
        /// <summary>
        /// Закрываем чтение
        /// </summary>
        void CloseSolsavanReader();
        /// <summary>
        /// Получить данные, вначале получить форму
        /// </summary>
        string GetSODFormData();
    }
}
