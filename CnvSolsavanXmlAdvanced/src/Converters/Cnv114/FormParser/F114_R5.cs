/*
 * Maps each line of the F114_R5 and F114_R6 forms to one Строка holding a НаНачало and a НаКонец
 * element. The three groups of columns are read back to back, in the order row, beginning, end.
 */
using CnvSolsavanXmlAdvanced.CommonData;

namespace CnvSolsavanXmlAdvanced.Converters.Cnv114.FormParser
{
    // Строка формы - элемент Строка с элементами НаНачало и НаКонец
    internal class F114_R5 : F114_FormParser
    {
        internal F114_R5(CommonService commonService) : base(commonService)
        {
        }

        protected override void ProcessRows(string typeName)
        {
            var rowAttributes = CommonService.XsdService.GetAttrsByName(typeName);
            var beginAttributes = CommonService.XsdService.GetAttrsByName(typeName + "НаНачало");
            var endAttributes = CommonService.XsdService.GetAttrsByName(typeName + "НаКонец");
            CommonService.AspectFormReader.ReadFormWithAction(solsavanData =>
            {
                var row = CommonService.XmlCreator.CreateXElement("Строка", solsavanData, rowAttributes);
                // Offsets are running sums of the attribute counts. With one row attribute and two
                // in each group, НаНачало reads columns 1-2 and НаКонец reads columns 3-4.
                row.Add(CommonService.XmlCreator.CreateXElement("НаНачало", solsavanData, beginAttributes,
                            SolsavanAttributeInfo.Build.Offset(rowAttributes.Count)),
                        CommonService.XmlCreator.CreateXElement("НаКонец", solsavanData, endAttributes,
                            SolsavanAttributeInfo.Build.Offset(rowAttributes.Count + beginAttributes.Count)));
                Node.AddNode(row);
            });
        }
    }

    /// <summary>
    /// Inherits ProcessRows unchanged, so F114_R6 lines use the same column layout.
    /// </summary>
    internal sealed class F114_R6 : F114_R5
    {
        internal F114_R6(CommonService commonService) : base(commonService)
        {
        }
    }
}
