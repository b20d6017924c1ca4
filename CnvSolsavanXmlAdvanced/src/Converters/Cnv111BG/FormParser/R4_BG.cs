/*
 * Copies each form row into a СтрокаДанные element under Раздел4, using the section-4 XSD
 * attributes. After all rows are read, it adds the common IdentPrikrDok node to the top-level
 * XmlNodes instance.
 */
using System.Collections.Generic;
using CnvSolsavanXmlAdvanced.CommonData;
using CnvSolsavanXmlAdvanced.CommonDirectConverter;
using CnvSolsavanXmlAdvanced.Converters.Cnv111BG.Data;

namespace CnvSolsavanXmlAdvanced.Converters.Cnv111BG.FormParser
{
    internal sealed class R4_BG : FormParserBase
    {
        internal R4_BG(CommonService commonService) : base(commonService)
        {
        }

        internal override void ProcessForm(string formName)
        {
	        List<AttributeInfo> stringDataAttribures = CommonService.XsdService.GetAttrsByName("ФVPODKBGДанныеVPODKBGРаздел4СтрокаДанные");

            CommonService.AspectFormReader.ReadFormWithAction(solsavanData =>
            {
                // Unlike the other parsers, there is no empty-first-column check, so each row read
                // produces an element.
                XmlNodes.GetInstance().GetNode("Раздел4").AddNode(CommonService.XmlCreator.CreateXElement("СтрокаДанные", solsavanData, stringDataAttribures));
            });
            XmlNodes.GetInstance().AddNode(CommonElements.IdentPrikrDok);
        }
    }
}
