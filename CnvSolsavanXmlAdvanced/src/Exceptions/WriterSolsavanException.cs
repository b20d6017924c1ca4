/*
 * Exception type that adds nothing to Exception; each of its three constructors calls the
 * corresponding base constructor.
 */
using System;

namespace CnvSolsavanXmlAdvanced.Exceptions
{
    public class WriterSolsavanException : Exception
    {
        public WriterSolsavanException()
            : base()
        {
        }

        public WriterSolsavanException(string message)
            : base(message)
        {
        }

        public WriterSolsavanException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
