using System.Collections.Generic;

namespace CnvSolsavanXmlAdvanced.Converters.Cnv111BG.Data.Reverse
{
    /// <summary>
    /// Row numbers of form R1_BG, kept as strings in form order.
    /// </summary>
    internal static class Criterion
    {
        // строки формы R1_BG; третья строка - заголовок без ответа
        internal static readonly List<string> critNumbers = new List<string> { "1", "2", "3", "4", "5" };
    }
}
