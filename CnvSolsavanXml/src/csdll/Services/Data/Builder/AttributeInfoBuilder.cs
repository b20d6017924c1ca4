/*
 * Fluent setters over a wrapped AttributeInfo that return the builder for chaining. Name also
 * resets Required to true and Type to empty, so it must come first in a chain, or earlier Required
 * and Type values are lost. The implicit conversion hands back the wrapped object itself, so later
 * calls on the same builder still change it.
 */
using System;

namespace csdll.Services.Data.Builder
{
    class AttributeInfoBuilder
    {
        AttributeInfo _attributeInfo;
        internal AttributeInfoBuilder(AttributeInfo attributeInfo)
        {
            _attributeInfo = attributeInfo;
        }

        internal AttributeInfoBuilder Name(string name)
        {
            _attributeInfo.Name = name;
            _attributeInfo.Required = true;
            _attributeInfo.Type = "";

            return this;
        }

        internal AttributeInfoBuilder Required(bool required)
        {
            _attributeInfo.Required = required;

            return this;
        }

        internal AttributeInfoBuilder Type(string type)
        {
            _attributeInfo.Type = type;

            return this;
        }

        public static implicit operator AttributeInfo(AttributeInfoBuilder attributeInfoBuilder)
        {
            return attributeInfoBuilder._attributeInfo;
        }
    }
}
