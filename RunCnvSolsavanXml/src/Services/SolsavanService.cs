namespace RunCnvSolsavanXml.Services
{
    /// <summary>
    /// Класс, описывающий Кляйко-формат.
    /// </summary>
    internal class SolsavanService
    {
        private string _firstFileRow;

        public SolsavanService(string firstFileRow)
        {
            _firstFileRow = firstFileRow;
        }

        /// <summary>
        /// Является ли формат входного документа Кляйко-форматом?
        /// </summary>
        /// <returns> Справедлив ли формат Кляйко? </returns>
        public bool IsSolsavanLine()
        {
            // These checks make the IndexOf and Substring calls in GetFormCode valid. Call this
            // first.
            return !string.IsNullOrEmpty(_firstFileRow) &&
                   _firstFileRow.Length > 13 &&
                   _firstFileRow.Substring(0, 12).ToUpper() == "BEGIN_REPORT" &&
                   !(_firstFileRow.IndexOf(" ", 14) < 0);
        }

        /// <summary>
        /// Получение кода отчета. 
        /// </summary>
        /// <returns> Код Отчета</returns>
        public string GetFormCode()
        {
            string rst;
            var p = _firstFileRow.IndexOf(" ", 14);
            // Requires IsSolsavanLine to be true, otherwise p is -1. Short codes are padded, for
            // example "AB" becomes "AB ".
            rst = _firstFileRow.Substring(13, p - 13);
            if (rst.Length < 3) rst = rst.PadRight(3, ' ');
            return rst;
        }
    }
}
