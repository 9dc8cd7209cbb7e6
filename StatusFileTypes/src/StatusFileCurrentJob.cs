/*
 * Parses and formats the current job exactly like the base job type and only adds a header line to
 * the text dump.
 */
using System.Text;
using System.Security.Permissions;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace StatusFileTypes
{
	public class StatusFileCurrentJob: StatusFileJob
    {
        public StatusFileCurrentJob(string objBody) : base(objBody)
        {
        }

        public override string ToString()
        {
            var builder = new StringBuilder();
            // The base listing ends with its own newline, and AppendLine adds another, so a blank
            // line follows the keys.
            builder.AppendLine("machineStatus(currentJob)");
            builder.AppendLine(base.ToString());
            return builder.ToString();
        }

        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool t)
        {
            if (t)
            {
                try
                {
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                base.Dispose(false);
            }
        }
    }
}
