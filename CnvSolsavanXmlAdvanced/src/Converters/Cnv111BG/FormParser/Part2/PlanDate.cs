/*
 * A date converter whose accounting period is the year in the ОтчДата attribute of the output
 * document root.
 */
using System;
using CnvSolsavanXmlAdvanced.CommonDirectConverter;

namespace CnvSolsavanXmlAdvanced.Converters.Cnv111BG.FormParser.Part2
{
    internal class PlanDate : DateBG
    {
        internal PlanDate()
        {
            AccountingPeriod = Convert.ToDateTime(ConverterDirect.XmlDocumentInfo.OutPutDocument.Root.Attribute("ОтчДата").Value).Year;
        }
    }
}
