/*
 * Declares creating special form parsers and converting the input into an XML document.
 */
namespace CnvSolsavanXmlAdvanced
{
    public interface IConverterDirect
    {
        void CreateSpecialFormParsers();
        void ConvertFromKlicoToXmlDocument();
    }
}
