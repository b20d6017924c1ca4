/*
 * Exception told apart by its type alone: it has no members beyond the three constructors, which
 * call the matching base constructors.
 */
using System;

namespace CnvSolsavanXmlAdvanced.Exceptions
{
    public class SODFormException : Exception
    {
        public SODFormException():base()
        {
        }

        public SODFormException(string message)
            : base(message)
        {
        }

        public SODFormException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
