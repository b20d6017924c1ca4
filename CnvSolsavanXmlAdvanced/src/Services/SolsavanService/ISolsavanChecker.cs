namespace CnvSolsavanXmlAdvanced.Services.SolsavanService
{
    /// <summary>
    /// Neither method takes input, so implementations check a line they already hold.
    /// </summary>
    internal interface ISolsavanChecker
    {
        /// <summary>
        /// Данное значение является строкой "Клико"
        /// </summary>
        bool IsSolsavanLine();
        /// <summary>
        /// Получаем код файла из строки "КЛИКО"
        /// </summary>
        /// <returns>Код файла</returns>
        string GetFormCodeFromLine();
    }
}
