/*
 * Describes one attribute declaration read from an XSD complexType: its name, whether it is
 * required and its declared type, filled through the fluent builder from Build.
 */
using csdll.Services.Data.Builder;

namespace csdll.Services.Data
{
    public class AttributeInfo
    {
        /// <summary>
        /// Each access wraps a new, empty instance, so separate chains never share state.
        /// </summary>
        internal static AttributeInfoBuilder Build
        {
            get
            {
                return new AttributeInfoBuilder(new AttributeInfo());
            }
        }

        internal string Name
        {
            get;
            set;
        }

        internal bool Required
        {
            get;
            set;
        }

        internal string Type
        {
            get;
            set;
        }
    }
}
