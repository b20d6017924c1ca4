/*
 * A serializable exception with no members of its own; its four constructors only pass a message,
 * an inner exception or serialization data on to Exception.
 */
using System;

namespace CnvSolsavanXML7504
{
    using System.Runtime.Serialization;

    [Serializable]
    public class CmdLineArgsException : Exception
    {
        public CmdLineArgsException() { }

        public CmdLineArgsException(string message) : base(message) { }

        public CmdLineArgsException(string message, Exception inner) : base(message, inner) { }

        protected CmdLineArgsException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
