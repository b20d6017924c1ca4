/*
 * Exception type without extra state; the parameterless, message and message-plus-inner
 * constructors all defer to Exception.
 */
using System;

namespace CnvSolsavanXmlAdvanced.Exceptions
{
    public class SolsavanFormsException : Exception
    {
        public SolsavanFormsException()
            : base()
        {
        }

        public SolsavanFormsException(string message)
            : base(message)
        {
        }

        public SolsavanFormsException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
