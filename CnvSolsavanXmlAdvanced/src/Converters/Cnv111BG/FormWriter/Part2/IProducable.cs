namespace CnvSolsavanXmlAdvanced.Converters.Cnv111BG.FormWriter.Part2
{
    internal interface IProducable
    {
        /// <summary>
        /// Создать имя
        /// </summary>
        /// <param name="code">Код</param>
        /// <returns>Имя</returns>
        string ProduceName(string code);
    }
}
