/*
 * Builds Раздел3 from form rows according to column 8. A 1 adds a Документы element whose КодДок
 * is column 1, or column 0 when column 1 is empty. A 2 adds an NТехнДок element holding column 2
 * to the last element under Раздел3. Any other value is ignored.
 */
using System.Linq;
using System.Xml.Linq;
using CnvSolsavanXmlAdvanced.CommonData;
using CnvSolsavanXmlAdvanced.CommonDirectConverter;

namespace CnvSolsavanXmlAdvanced.Converters.Cnv111BG.FormParser
{
    internal sealed class R3_BG : FormParserBase
    {
        internal R3_BG(CommonService commonService) : base(commonService)
        {
        }

        internal override void ProcessForm(string formName)
        {
            CommonService.AspectFormReader.ReadFormWithAction(solsavanData =>
            {
                // The row is stored in the inherited SolsavanData field so the helper methods can
                // read it; they must be called inside this callback.
                SolsavanData = solsavanData;
                if (SolsavanData[8] == "1")
                {
                    XmlNodes.GetInstance().GetNode("Раздел3").AddNode(CreateDocument());
                    return;
                }
                if (SolsavanData[8] == "2")
                {
                    CreateNTehDoc();
                }
            });
        }

        private XElement CreateDocument()
        {
            XElement documents = new XElement(ConverterDirect.Ns + "Документы");
            if (!string.IsNullOrEmpty(SolsavanData[1]))
            {
                documents.Add(new XAttribute("КодДок", SolsavanData[1]));
            }
            else if (string.IsNullOrEmpty(SolsavanData[1]))
            {
                documents.Add(new XAttribute("КодДок", SolsavanData[0]));
            }
            return documents;
        }

        private void CreateNTehDoc()
        {
            // If Раздел3 has no child element yet, for example when a 2 row comes first, Last()
            // throws InvalidOperationException.
            XmlNodes.GetInstance().GetNode("Раздел3").Elements().Last().Add(new XElement(ConverterDirect.Ns + "NТехнДок", new XAttribute("NТехнДок", SolsavanData[2])));
        }
    }
}
