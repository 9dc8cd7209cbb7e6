/*
 * Defines the server's exception type and a subtype for an unknown device UDN. The subtype builds
 * its message from the UDN, so callers pass only the identifier.
 */
using System;

namespace ModelServerTypes
{
    public class ModelServerException : System.ApplicationException
    {
        public ModelServerException(string message)
            : base(message)
        {
        }

        public ModelServerException(string message, System.Exception innerException)
            : base(message, innerException)
        {
        }
    }

    public class ModelServerInvalidUDNException : ModelServerException
    {
        public ModelServerInvalidUDNException(string sUDN)
            : base(UDNExceptionMessage(sUDN))
        {
        }

        public ModelServerInvalidUDNException(string sUDN, System.Exception innerException)
            : base(UDNExceptionMessage(sUDN), innerException)
        {
        }

        private static string UDNExceptionMessage(string sUDN)
        {
            // For example, "abc" gives "UDN [abc] is not present in the current list of devices",
            // and a null UDN leaves the brackets empty.
            return "UDN [" + sUDN + "] is not present in the current list of devices";
        }
    }
}
