/*
 * Handles the general machine status block. The constructor parses its -keyword value pairs, and
 * ValidateTypedData turns epoch seconds into local date-times and second counts into
 * hours:minutes. The XML writers type the two date-time keys as xs:dateTime and every other key as
 * xs:string.
 */
using System.Text;
using System.Security.Permissions;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace StatusFileTypes
{
	public class StatusFileGeneral: StatusFileObject
    {
        /// <summary>
        /// These keys hold seconds since the Unix epoch; after validation they hold local sortable
        /// date-times.
        /// </summary>
        private static string[] _dateTimeKeywords = new string[] { "startTime", "serverTime" };
        private static string[] _timeKeywords = new string[] { "elapsedBuildTime", "serverTimeZoneOffset" };

        public StatusFileGeneral(string objBody) : base(objBody)
        {
            bool succeeded = false;
            try
            {
                // If parsing throws, succeeded stays false, and the finally block disposes the
                // base state before the exception escapes.
                ParseKeywordValues();
                succeeded = true;
            }
            finally
            {
                if (!succeeded)
                {
                    base.Dispose(true);
                }
            }
        }

        public override string ToString()
        {
            var builder = new StringBuilder();
            builder.AppendLine("machineStatus(general)");
            builder.AppendLine(base.ToString());
            return builder.ToString();
        }

        public override void ValidateTypedData(string DisplayUnits)
        {
            FormatDateTime(_dateTimeKeywords);
            FormatTime(_timeKeywords);
        }

        public override void WriteXmlSchema(System.IO.StreamWriter iostream)
        {
            // The time keys are not passed, so their h:mm text is typed as xs:string.
            DumpSchema(_keys, _dateTimeKeywords, null, null, null, iostream);
        }

        public override void WriteXmlContent(string sElement, System.IO.StreamWriter iostream)
        {
            DumpXmlContent(sElement, _keys, _dateTimeKeywords, null, null, null, iostream);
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
