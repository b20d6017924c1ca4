using System.Linq;
using CnvSolsavanXmlAdvanced.CommonData;
using CnvSolsavanXmlAdvanced.CommonDirectConverter;

namespace CnvSolsavanXmlAdvanced.Converters.Cnv114.FormParser
{
    // Общее для форм раздела: путь к разделу (подразделу) по имени формы, например F114_R21 -> Р2/ПР2.1, F114_SPR -> РСправ
    internal abstract class F114_FormParser : FormParserBase
    {
        private string[] path;

        protected F114_FormParser(CommonService commonService) : base(commonService)
        {
        }

        internal override void ProcessForm(string formName)
        {
            // Assumes a five-character "F114_" prefix. "F114_R21" gives "R21" and path Р2/ПР2.1,
            // "F114_R4" gives Р4, and "SPR" gives РСправ.
            var code = formName.Substring(5);
            path = code == "SPR"
                ? new[] { "РСправ" }
                : code.Length == 2 ? new[] { "Р" + code[1] } : new[] { "Р" + code[1], "ПР" + code[1] + "." + code.Substring(2) };
            // Parts are joined without separators, for example "Ф0409114Данные114Р2ПР2.1Строка".
            ProcessRows("Ф0409114Данные114" + string.Concat(path) + "Строка");
        }

        // typeName - имя типа строки в XSD-схеме
        protected abstract void ProcessRows(string typeName);

        /// <summary>
        /// Recomputed on every access by walking path from the root instance.
        /// </summary>
        protected XmlNodes Node => path.Aggregate(XmlNodes.GetInstance(), (node, name) => node.GetNode(name));
    }
}
