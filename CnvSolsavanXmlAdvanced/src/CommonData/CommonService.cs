/*
 * Bundles the form reader, the XML creator and the XSD service into one object that can be passed
 * around together. Their setters are private, so the constructor is the only place that sets them.
 */
using CnvSolsavanXmlAdvanced.CommonDirectConverter;
using CnvSolsavanXmlAdvanced.Services.XsdService;

namespace CnvSolsavanXmlAdvanced.CommonData
{
    internal sealed class CommonService
    {
        internal AspectFormReader AspectFormReader { get; private set; }
        internal XmlCreator XmlCreator { get; private set; }
        internal XsdService XsdService { get; private set; }

        public CommonService(AspectFormReader aspectFormReader, XmlCreator xmlCreatorHelper, XsdService xsd)
        {
            AspectFormReader = aspectFormReader;
            XmlCreator = xmlCreatorHelper;
            XsdService = xsd;
        }
    }
}
