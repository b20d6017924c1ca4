/*
 * Declares a single parameterless Add step for element-adding objects.
 */
namespace CnvSolsavanXmlAdvanced.CommonDirectConverter
{
    internal interface IAddElement
    {
        void Add();
    }
}
