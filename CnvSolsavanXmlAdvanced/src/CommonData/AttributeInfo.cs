/*
 * Holds an attribute's name, required flag and type. Build starts a chained AttributeInfoBuilder
 * around a new instance.
 */
using CnvSolsavanXmlAdvanced.CommonData.Builder;
namespace CnvSolsavanXmlAdvanced.CommonData
{
    public class AttributeInfo
    {
        internal string Name { get; set; }
        internal bool Required { get; set; }
        internal string Type { get; set; }

        internal static AttributeInfoBuilder Build => new AttributeInfoBuilder(new AttributeInfo());
    }
}
