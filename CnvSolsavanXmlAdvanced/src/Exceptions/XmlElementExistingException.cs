/*
 * Exception type with no added data, told apart only by its type; its constructors mirror and
 * forward to the standard Exception ones.
 */
using System;

namespace CnvSolsavanXmlAdvanced.Exceptions
{
    public class XmlElementExistingException : Exception
    {
        public XmlElementExistingException() :base()
        {
        }

        public XmlElementExistingException(string message)
            : base(message)
        {
        }

        public XmlElementExistingException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
