/*
 * Converts forms R1, R2 and SPR of report 0409114 row by row. Each SOLSAVAN row becomes a Строка
 * element whose attributes come from the XSD type. The subclasses differ only by name, which
 * decides the section path in F114_FormParser.
 */
using CnvSolsavanXmlAdvanced.CommonData;

namespace CnvSolsavanXmlAdvanced.Converters.Cnv114.FormParser
{
    // Строка формы - элемент Строка с атрибутами
    internal class F114_R1 : F114_FormParser
    {
        internal F114_R1(CommonService commonService) : base(commonService)
        {
        }

        protected override void ProcessRows(string typeName)
        {
            // The attribute names are read once, before the loop. For F114_R1 the type is
            // "Ф0409114Данные114Р1Строка".
            var attributes = CommonService.XsdService.GetAttrsByName(typeName);
            CommonService.AspectFormReader.ReadFormWithAction(solsavanData =>
            {
                // The Node property walks the path from the root again each time a row is added.
                Node.AddNode(CommonService.XmlCreator.CreateXElement("Строка", solsavanData, attributes));
            });
        }
    }

    internal sealed class F114_R2 : F114_R1
    {
        internal F114_R2(CommonService commonService) : base(commonService)
        {
        }
    }

    internal sealed class F114_SPR : F114_R1
    {
        internal F114_SPR(CommonService commonService) : base(commonService)
        {
        }
    }
}
