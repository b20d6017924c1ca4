/*
 * Declares the single step that converts from an XML document.
 */
namespace CnvSolsavanXmlAdvanced
{
    public interface IConverterReverse
    {
        void ConvertFromXmlDocumentToSolsavan();
    }
}
