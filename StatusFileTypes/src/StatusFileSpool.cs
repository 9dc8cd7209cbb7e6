/*
 * Holds one spool entry from a cassette list, and its constructor parses the entry's -keyword
 * value pairs. ValidateTypedData rewrites the two material amounts as trimmed six-decimal numbers
 * and the two date keys as yyyy-MM-dd. It also drops the fractional part of a numeric serial
 * number.
 */
using System;
using System.Text;
using System.Security.Permissions;
using System.Globalization;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace StatusFileTypes
{
	public class StatusFileSpool: StatusFileObject
    {
        private static string[] _floatKeywords = new string[] { "remainingMatl", "initialMatl" };
        /// <summary>
        /// "_1stUsageDate" carries the underscore that ParseKeywordValues adds to keywords starting
        /// with a digit.
        /// </summary>
        private static string[] _dateKeywords = new string[] { "mfgDate", "_1stUsageDate" };

        public StatusFileSpool(string objBody) : base(objBody)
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
            var builder = new StringBuilder();
            builder.AppendLine("  spool");
            builder.AppendLine(base.ToString());
            return builder.ToString();
        }

        public override void ValidateTypedData(string DisplayUnits)
        {
            FormatFloat(_floatKeywords, "F6");
            FormatDate(_dateKeywords);
            int index;
            string str;
            double dVal;
            // A missing serial number reads as null and fails the parse, so it stays absent. Only
            // numeric text is trimmed, so "12345.0" becomes "12345", while ".5" is kept because
            // its point is at index 0.
            if (double.TryParse(_keys["serialNumber"], NumberStyles.Any, CultureInfo.InvariantCulture, out dVal))
            {
                str = _keys["serialNumber"];
                index = str.IndexOf('.');
                if (index > 0)
                {
                    _keys.Set("serialNumber", str.Substring(0, index));
                }
            }
        }

        public override void WriteXmlSchema(System.IO.StreamWriter iostream)
        {
            // Spools carry no date-time or binary keys, so only the date and float lists affect
            // the types.
            DumpSchema(_keys, null, _dateKeywords, _floatKeywords, null, iostream);
        }

        public override void WriteXmlContent(string sElement, System.IO.StreamWriter iostream)
        {
            DumpXmlContent(sElement, _keys, null, _dateKeywords, _floatKeywords, null, iostream);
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
