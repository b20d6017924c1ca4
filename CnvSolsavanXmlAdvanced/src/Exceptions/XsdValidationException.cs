/*
 * Exception that can also carry a file name, set only through the message-and-file-name
 * constructor; the other constructors leave FileName null.
 */
using System;

namespace CnvSolsavanXmlAdvanced.Exceptions
{
    public class XsdValidationException : Exception
    {
		public string FileName { get; private set; }

        public XsdValidationException()
            : base()
        {
        }

        public XsdValidationException(string message)
            : base(message)
        {
        }

        public XsdValidationException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// Chains to the message-only constructor, so no inner exception is kept.
        /// </summary>
        public XsdValidationException(string message, string fileName)
            : this(message)
        {
            FileName = fileName;
        }
    }
}
