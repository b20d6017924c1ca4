/*
 * Exception type carrying only a message and an optional inner exception; each constructor
 * forwards to the matching Exception constructor.
 */
using System;

namespace CnvSolsavanXmlAdvanced.Exceptions
{
    public class BackSolsavanReaderException : Exception
    {
        public BackSolsavanReaderException()
            : base()
        {
        }

        public BackSolsavanReaderException(string message)
            : base(message)
        {
        }

        public BackSolsavanReaderException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
