/*
 * Holds an output "НетДанных" element together with the code and the explanation text read for it,
 * so that both can be written to the output later.
 */
using System.Xml.Linq;

namespace CnvSolsavanXmlAdvanced.Converters.BaseFormsDirect.Data
{
    internal sealed class NoDataInfo
    {
        internal NoDataInfo(XElement noData)
        {
            this.NoData = noData;
        }
        internal XElement NoData { get; private set; }
        internal string ExplanationText { get; set; }
        internal string CodeNoData { get; set; }
    }
}
