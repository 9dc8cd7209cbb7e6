/*
 * Holds one job block; the current and previous job types share this code. The constructor parses
 * -keyword value pairs into the base key collection. ValidateTypedData must run before the XML
 * writers so the written values match the declared date-time and float types. Every formatter
 * skips keywords that are absent from the block.
 */
using System.Security.Permissions;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace StatusFileTypes
{
	public class StatusFileJob: StatusFileObject
    {
        private static string[] _dateTimeKeywords = new string[] { "submitTime", "startTime", "endTime" };
        private static string[] _timeKeywords = new string[] { "buildTime", "estimatedBuildTime" };
        /// <summary>
        /// Part and support amounts and part bounds are rewritten to six decimals with trailing
        /// zeros removed.
        /// </summary>
        private static string[] _floatKeywords = new string[]
        {
            "partTotalMatl",
            "supportTotalMatl",
            "partConsumed",
            "supportConsumed",
            "partMinX",
            "partMinY",
            "partMinZ",
            "partMaxX",
            "partMaxY",
            "partMaxZ"
        };
        /// <summary>
        /// Only the schema types this as xs:base64Binary; no formatter touches its value.
        /// </summary>
        private static string[] _binaryKeywords = new string[] { "thumbnail" };

        public StatusFileJob(string objBody) : base(objBody)
        {
            bool succeeded = false;
            try
            {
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
            return base.ToString();
        }

        public override void ValidateTypedData(string DisplayUnits)
        {
            FormatDateTime(_dateTimeKeywords);
            FormatTime(_timeKeywords);
            // The order of these calls does not matter, because the three lists share no keyword.
            FormatFloat(_floatKeywords, "F6");
        }

        public override void WriteXmlSchema(System.IO.StreamWriter iostream)
        {
            // No date list is passed, so only the date-time, float and thumbnail keys get
            // non-string types.
            DumpSchema(_keys, _dateTimeKeywords, null, _floatKeywords, _binaryKeywords, iostream);
        }

        public override void WriteXmlContent(string sElement, System.IO.StreamWriter iostream)
        {
            DumpXmlContent(sElement, _keys, _dateTimeKeywords, null, _floatKeywords, _binaryKeywords, iostream);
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
