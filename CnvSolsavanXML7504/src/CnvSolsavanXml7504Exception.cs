/*
 * A serializable exception that Cnv7504.Init throws when a report section cannot be read, with the
 * section name and the cause's message joined into its text; its constructors only forward to
 * Exception.
 */
using System;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace CnvSolsavanXML7504
{
    [Serializable]
    public class CnvSolsavanXml7504Exception : Exception
    {
        public CnvSolsavanXml7504Exception()
        {
        }

        public CnvSolsavanXml7504Exception(string message)
            : base(message)
        {
        }

        public CnvSolsavanXml7504Exception(string message, Exception inner)
            : base(message, inner)
        {
        }

        protected CnvSolsavanXml7504Exception(
            SerializationInfo info,
            StreamingContext context)
            : base(info, context)
        { }
    }
}
