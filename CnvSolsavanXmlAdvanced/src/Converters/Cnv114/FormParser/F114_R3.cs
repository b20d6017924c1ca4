/*
 * Turns rows of the F114_R3 and F114_R4 forms into XML. A row whose marker column holds S opens a
 * new Строка, and that row and each following P row add a Показатель to the latest Строка. Column
 * positions come from the XSD attribute counts, so the layout shifts with the schema.
 */
using System.Linq;
using CnvSolsavanXmlAdvanced.CommonData;

namespace CnvSolsavanXmlAdvanced.Converters.Cnv114.FormParser
{
    // Строка формы (признак "S") - элемент Строка с первым Показатель, следующие строки (признак "P") - его Показатель
    internal class F114_R3 : F114_FormParser
    {
        internal F114_R3(CommonService commonService) : base(commonService)
        {
        }

        protected override void ProcessRows(string typeName)
        {
            var rowAttributes = CommonService.XsdService.GetAttrsByName(typeName);
            var valueAttributes = CommonService.XsdService.GetAttrsByName(typeName + "Показатель");
            var count = rowAttributes.Count - 1; // последний атрибут - РасчБаза
            CommonService.AspectFormReader.ReadFormWithAction(solsavanData =>
            {
                // With two row attributes, count is 1. The marker then sits in column 3, Строка
                // takes columns 0 and 2, and Показатель reads from column 1 on.
                if (solsavanData[count + 2] == "S")
                {
                    Node.AddNode(CommonService.XmlCreator.CreateXElement("Строка", solsavanData, rowAttributes,
                        SolsavanAttributeInfo.Build.NumberSolsavanPos(Enumerable.Range(0, count).Concat(new[] { count + 1 }).ToArray())));
                }
                // A P row relies on an earlier S row having added the Строка it is attached to.
                Node.Elements().Last().Add(CommonService.XmlCreator.CreateXElement("Показатель", solsavanData, valueAttributes,
                    SolsavanAttributeInfo.Build.Offset(count)));
            });
        }
    }

    /// <summary>
    /// Inherits ProcessRows unchanged, so F114_R4 rows use the same S/P layout.
    /// </summary>
    internal sealed class F114_R4 : F114_R3
    {
        internal F114_R4(CommonService commonService) : base(commonService)
        {
        }
    }
}
