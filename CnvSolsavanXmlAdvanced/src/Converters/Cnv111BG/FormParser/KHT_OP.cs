/*
 * Turns each form row into an ИнфФайл element under the Файлы node, splitting one combined value
 * on its first hyphen into the file's sequence number and its name. After all rows are read, the
 * shared InKodDokum element is appended to the root, but only when something has set it.
 */
using System;
using CnvSolsavanXmlAdvanced.CommonData;
using CnvSolsavanXmlAdvanced.CommonDirectConverter;
using CnvSolsavanXmlAdvanced.Converters.Cnv111BG.Data;

namespace CnvSolsavanXmlAdvanced.Converters.Cnv111BG.FormParser
{
    internal sealed class KHT_OP: FormParserBase
    {
        internal KHT_OP(CommonService commonService) : base(commonService)
        {
        }

        internal override void ProcessForm(string formName)
        {
            var fileAttribures = CommonService.XsdService.GetAttrsByName("ФVPODKBGДанныеVPODKBGФайлыИнфФайл");
            CommonService.AspectFormReader.ReadFormWithAction(solsavanData =>
            {
                var infFile = CommonService.XmlCreator.CreateXElement("ИнфФайл", solsavanData, fileAttribures, SolsavanAttributeInfo.Build.NumberSolsavanPos(1, 2,3, 1));
                // Both attributes must exist on infFile, because their Value is read and written
                // without a null check.
                infFile.Attribute(@"ПорНомерФайла").Value = GetPorNomFile(infFile.Attribute(@"ПорНомерФайла").Value);
                infFile.Attribute(@"ИмяФайла").Value = GetFileName(infFile.Attribute(@"ИмяФайла").Value);
                XmlNodes.GetInstance().GetNode("Файлы").AddNode(infFile);
            });
            if (CommonElements.InKodDokum != null)
            {
                XmlNodes.GetInstance().AddNode(CommonElements.InKodDokum);
            }
        }

        /// <summary>
        /// Keeps the text before the first hyphen, so "12-report" gives "12"; with no hyphen,
        /// IndexOf returns -1, Math.Max raises it to 0, and the result is empty.
        /// </summary>
        private string GetPorNomFile(string attributeValue)
        {
            return attributeValue.Substring(0, Math.Max(attributeValue.IndexOf('-'), 0));
        }

        /// <summary>
        /// Keeps the text after the first hyphen, so "12-report" gives "report"; with no hyphen, -1
        /// plus 1 is 0 and the whole value is returned.
        /// </summary>
        private string GetFileName(string attributeValue)
        {
            return attributeValue.Substring(attributeValue.IndexOf('-') + 1);
        }
    }
}
