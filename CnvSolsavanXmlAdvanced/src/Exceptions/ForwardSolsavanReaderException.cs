/*
 * Plain exception type with no extra data; its three constructors pass the message and inner
 * exception straight to the base Exception.
 */
using System;

namespace CnvSolsavanXmlAdvanced.Exceptions
{
    public class ForwardSolsavanReaderException : Exception
    {
        public ForwardSolsavanReaderException()
            : base()
        {
        }

        public ForwardSolsavanReaderException(string message)
            : base(message)
        {
        }

        public ForwardSolsavanReaderException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
