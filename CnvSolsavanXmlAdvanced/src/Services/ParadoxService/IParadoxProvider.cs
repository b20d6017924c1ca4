using System;
using System.Data;

namespace CnvSolsavanXmlAdvanced.Services.ParadoxService
{
    /// <summary>
    /// Disposable, so callers should dispose the provider once GetData has returned.
    /// </summary>
    internal interface IParadoxProvider : IDisposable
    {
        /// <summary>
        /// Получить данные из источника
        /// </summary>
        /// <returns>DataTable</returns>
        DataTable GetData();
    }
}
