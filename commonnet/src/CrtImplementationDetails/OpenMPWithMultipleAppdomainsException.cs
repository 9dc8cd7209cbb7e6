/*
 * Exception type with no members of its own: one constructor rebuilds it from serialized data, and
 * the other uses the base Exception defaults.
 */
using System;
using System.Runtime.ConstrainedExecution;
using System.Runtime.CompilerServices;
using Microsoft.Win32;

namespace CrtImplementationDetails
{
    [Serializable]
    internal class OpenMPWithMultipleAppdomainsException : Exception
    {
        protected OpenMPWithMultipleAppdomainsException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context){}

        public OpenMPWithMultipleAppdomainsException()
        {
        }
    }
}
