/*
 * Fills an AttributeInfo through chained calls. The implicit conversion returns that same
 * instance, so a finished chain can be assigned straight to an AttributeInfo variable.
 */
namespace CnvSolsavanXmlAdvanced.CommonData.Builder
{
    internal sealed class AttributeInfoBuilder
    {
        private readonly AttributeInfo attributeInfo;

        internal AttributeInfoBuilder(AttributeInfo attributeInfo)
        {
            this.attributeInfo = attributeInfo;
        }

        /// <summary>
        /// Also resets Required to true and Type to an empty string. Name must therefore come
        /// before Required or Type in a chain, or it overwrites them.
        /// </summary>
        internal AttributeInfoBuilder Name(string name)
        {
            attributeInfo.Name = name;
            attributeInfo.Required = true;
            attributeInfo.Type = "";

            return this;
        }

        internal AttributeInfoBuilder Required(bool required)
        {
            attributeInfo.Required = required;

            return this;
        }

        internal AttributeInfoBuilder Type(string type)
        {
            attributeInfo.Type = type;

            return this;
        }

        public static implicit operator AttributeInfo(AttributeInfoBuilder attributeInfoBuilder) 
            => attributeInfoBuilder.attributeInfo;
    }
}
