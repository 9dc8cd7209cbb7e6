/*
 * Base class for every status block. It keeps the raw block text, parses -keyword value pairs into
 * a NameValueCollection, and reads them back as strings or numbers. It rewrites chosen keys in
 * place into display formats and writes the keys as XML Schema attributes or as attributes of one
 * XML element. Subclasses call ParseKeywordValues in their constructor and may call the Format
 * helpers from ValidateTypedData; the Dump helpers then read the rewritten values. All these steps
 * read and modify the key collection in place.
 */
using System;
using System.Collections.Specialized;
using System.Globalization;
using System.Text;
using System.Security.Permissions;
using System.Text.RegularExpressions;
using System.IO;
using System.Runtime.InteropServices;

namespace StatusFileTypes
{
    public abstract class StatusFileObject : IDisposable
    {
        /// <summary>
        /// Raw block text that ParseKeywordValues scans; it is null when the parameterless
        /// constructor is used.
        /// </summary>
        protected string _objectBody;
        protected MatchCollection _matches;
        /// <summary>
        /// Maps keywords to values in parse order; ToString and the Dump helpers list keys in this
        /// order.
        /// </summary>
        protected NameValueCollection _keys;

        public abstract void ValidateTypedData(string DisplayUnits);

        public abstract void WriteXmlSchema(StreamWriter iostream);

        public abstract void WriteXmlContent(string sElement, StreamWriter iostream);

        public StatusFileObject(string objBody)
        {
            _objectBody = objBody;
            _keys = new NameValueCollection();
        }

        public StatusFileObject()
        {
            _keys = new NameValueCollection();
        }

        #region IDisposable

        private void InitMembers()
        {
            _keys = new NameValueCollection();
        }

        /// <summary>
        /// Releases the match and key collections through IDisposable where either implements it.
        /// With false, nothing happens at this level.
        /// </summary>
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool t)
        {
            if (t)
            {
                IDisposable disposable;
                IDisposable disposable2;
                MatchCollection matches = _matches;
                if (matches != null)
                {
                    disposable2 = matches as IDisposable;
                    if (disposable2 != null)
                    {
                        disposable2.Dispose();
                    }
                }

                NameValueCollection collection = _keys;
                if (collection != null)
                {
                    disposable = collection as IDisposable;
                    if (disposable != null)
                    {
                        disposable.Dispose();
                    }
                }
            }
        }

        /// <summary>
        /// This is the public entry of the dispose pattern; each subclass override chains down to
        /// the protected overload through base.Dispose.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion

        /// <summary>
        /// A missing key reads as an empty string, never null, so callers such as
        /// TallyActiveMaterials can call string methods on the result directly.
        /// </summary>
        public string ValueByName(string key)
        {
            string str = _keys.Get(key);
            if (str == null)
            {
                str = "";
            }
            return str;
        }

        /// <summary>
        /// Missing, empty or unparseable values give 0. Numeric text is parsed as a double in
        /// invariant culture and truncated toward zero, so "12.9" gives 12 and "-3.7" gives -3.
        /// </summary>
        public int IntValueByName(string key)
        {
            double value;
            string s = _keys.Get(key);
            if (s == null)
            {
                s = "";
            }
            int result = 0;
            string input = s;
            if ((s == null) || s.Equals(""))
            {
                input = "0";
            }
            if (double.TryParse(input, NumberStyles.Any, CultureInfo.InvariantCulture, out value))
            {
                result = (int)value;
            }
            return result;
        }

        /// <summary>
        /// Follows the same rules as IntValueByName but without truncation; missing, empty or
        /// unparseable values give 0.0.
        /// </summary>
        public double DoubleValueByName(string key)
        {
            double value;
            string str = _keys.Get(key);
            if (str == null)
            {
                str = "";
            }
            double result = 0.0;
            string input = str;
            if ((str == null) || str.Equals(""))
            {
                input = "0.0";
            }
            if (double.TryParse(input, NumberStyles.Any, CultureInfo.InvariantCulture, out value))
            {
                result = value;
            }
            return result;
        }

        /// <summary>
        /// Writes one tab-separated key and value per line, and returns an empty string when there
        /// are no keys.
        /// </summary>
        public override string ToString()
        {
            int index;
            StringBuilder builder = new StringBuilder();
            if ((_keys != null) && (_keys.Count != 0))
            {
                for (index = 0; index < _keys.Count; index++)
                {
                    builder.AppendLine(string.Format("\t{0} \t{1}", _keys.GetKey(index), _keys.Get(index)));
                }
                return builder.ToString();
            }
            return "";
        }

        /// <summary>
        /// Fills _keys from _objectBody. Each match is a dash-prefixed keyword, then whitespace,
        /// then a value. The value is a word, a negative or exponential number, a braced block, or
        /// a quoted string on one or several lines. CleanupValue strips each value before it is
        /// stored.
        /// </summary>
        protected void ParseKeywordValues()
        {
            int i;
            Match match;
            string keyWord;
            Regex regex = new Regex("(?# whitespace -keyword       )\\s*-(?<KeyWord>(\\w+))(?# space, named group value  )\\s+(?<KeyValue>(?# single word               )(\\b\\S+\\b)+?|(?# negative num, exponential )-\\d+[\\.]?\\d*([eE]?[+-]?\\d+)?|(?# { single/multi line }     )\\{[.\\S\\n\\s-[\\}]]*?\\}|(?# single line inside quotes )\"[^\\n]*\"|(?# multi line inside quotes  )(\"[.\\S\\n\\s-[\"]]*?\"))", RegexOptions.Multiline | RegexOptions.IgnorePatternWhitespace);
            // The matches are kept in _matches so that Dispose can release them.
            _matches = regex.Matches(_objectBody);
            for (i = 0; i < _matches.Count; i++)
            {
                match = _matches[i];
                if (match.Length > 0)
                {
                    string cleanedup = CleanupValue(match.Groups["KeyValue"].Value);
                    keyWord = match.Groups["KeyWord"].Value;
                    // A keyword starting with a digit gets an underscore prefix, so "1stUsageDate"
                    // is stored as "_1stUsageDate". This keeps it usable as an XML attribute name,
                    // which cannot start with a digit.
                    if (keyWord.IndexOfAny(new[] { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9' }) == 0)
                        keyWord = "_" + keyWord;
                    // Add keeps earlier values for a repeated keyword, and NameValueCollection
                    // joins them with commas when they are read.
                    _keys.Add(keyWord, cleanedup);
                }
            }
        }

        /// <summary>
        /// Repeats trimming and removal of one enclosing pair of quotes or braces until the string
        /// stops changing. For example, "{abc}" with surrounding spaces becomes abc after two
        /// passes.
        /// </summary>
        protected string CleanupValue(string sOrig)
        {
            string s = sOrig;
            string previous;
            do
            {
                previous = s;
                s = s.Trim();
                if ((s.IndexOf('"') == 0) && (s.LastIndexOf('"') == (s.Length - 1)))
                {
                    s = s.Substring(1, s.Length - 2);
                }
                if (((s.IndexOf('{') == 0) && (s.LastIndexOf('}') == (s.Length - 1))))
                {
                    s = s.Substring(1, s.Length - 2);
                }
            }
            while (!string.Equals(s, previous));
            return s;
        }

        /// <summary>
        /// Reads each listed key's value as seconds since the Unix epoch and replaces it with the
        /// local time in sortable "s" form. The epoch DateTime has unspecified kind, which
        /// ToLocalTime treats as UTC.
        /// </summary>
        protected void FormatDateTime(string[] dateTimeKeywords)
        {
            int index;
            int seconds;
            string text;
            string key;
            DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0, 0);
            DateTime localTime = epoch;
            DateTime epochLocal = default(DateTime);
            if ((dateTimeKeywords != null) && (dateTimeKeywords.Length > 0))
            {
                index = 0;
                while (index < dateTimeKeywords.Length)
                {
                    key = dateTimeKeywords[index];
                    text = _keys.Get(key);
                    if (!(text == null))
                    {
                        // An empty value becomes the epoch itself, shown in local time.
                        if (text.Equals(""))
                        {
                            epochLocal = epoch.ToLocalTime();
                            _keys[key] = epochLocal.ToString("s", CultureInfo.InvariantCulture);
                        }
                        else
                        {
                            try
                            {
                                double value;
                                if (double.TryParse(text, NumberStyles.Any, CultureInfo.InvariantCulture, out value))
                                {
                                    // Fractional seconds are dropped, so "3600" becomes one hour
                                    // past the epoch in local time. Non-numeric text leaves the
                                    // value unchanged.
                                    seconds = (int)value;
                                    localTime = epoch.AddSeconds(seconds);
                                    localTime = localTime.ToLocalTime();
                                    _keys[key] = localTime.ToString("s", CultureInfo.InvariantCulture);
                                }
                            }
                            catch (Exception exception)
                            {
                                // Any exception here is only written to debug output, and the key
                                // keeps its original text.
                                System.Diagnostics.Debug.WriteLine(string.Format("MSNEW: Exc in StatusFileObject.FormatDateTime: [{0}]", exception.ToString()));
                            }
                        }
                    }
                    index++;
                }
            }
        }

        /// <summary>
        /// Rewrites each listed key to yyyy-MM-dd, accepting either MMddyyyy or a "ddd MMM d
        /// HH:mm:ss yyyy" timestamp. Empty, "0" or unparseable values become today's local date,
        /// and missing keys are skipped.
        /// </summary>
        protected void FormatDate(string[] dateKeywords)
        {
            int index;
            string key;
            DateTime now = DateTime.Now;
            DateTime date = default(DateTime);
            if ((dateKeywords != null) && (dateKeywords.Length > 0))
            {
                index = 0;
                while (index < dateKeywords.Length)
                {
                    key = dateKeywords[index];
                    try
                    {
                        string s = _keys.Get(key);
                        if (!(s == null))
                        {
                            if (!s.Equals("") && !s.Equals("0"))
                            {
                                if (!DateTime.TryParseExact(s, "MMddyyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
                                {
                                    // Text already in yyyy-MM-dd form matches neither pattern, so
                                    // a second pass over the same keys sets them to today's date.
                                    if (!DateTime.TryParseExact(s, "ddd MMM d HH:mm:ss yyyy", CultureInfo.InvariantCulture, DateTimeStyles.AllowWhiteSpaces, out date))
                                        date = now;
                                }
                            }
                            else
                            {
                                date = now;
                            }
                            _keys[key] = date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
                        }
                    }
                    catch (Exception exception)
                    {
                        System.Diagnostics.Debug.WriteLine(string.Format("MSNEW: Exc in StatusFileObject.FormatDate: [{0}]", exception.ToString()));
                    }
                    index++;
                }
            }
        }

        /// <summary>
        /// Turns second counts into hours:minutes with two-digit minutes, dropping leftover
        /// seconds. So 5430 gives 1:30, and 90000 gives 25:00 because hours are not wrapped.
        /// </summary>
        protected void FormatTime(string[] timeKeywords)
        {
            if (timeKeywords != null)
            {
                string key;
                int index;
                double seconds;
                string text;
                int hours;
                int length = timeKeywords.Length;
                if (length > 0)
                {
                    index = 0;
                    while (index < length)
                    {
                        key = timeKeywords[index];
                        text = _keys.Get(key);
                        if (!(text == null))
                        {
                            // "0", non-numeric and non-positive values all become empty. The h:mm
                            // text from an earlier pass is non-numeric, so a second pass empties
                            // it.
                            if (text.Equals("0"))
                            {
                                _keys[key] = "";
                            }
                            else if (double.TryParse(text, NumberStyles.Any, CultureInfo.InvariantCulture, out seconds) && (seconds > 0.0))
                            {
                                hours = (int)(seconds / 3600.0);
                                int minutes = (((int)seconds) - (hours * 3600)) / 60;
                                _keys[key] = string.Format("{0}:{1:d2}", hours, minutes);
                            }
                            else
                            {
                                _keys[key] = "";
                            }
                        }
                        index++;
                    }
                }
            }
        }

        /// <summary>
        /// Rewrites numeric values in the given format and trims trailing zeros while keeping one
        /// digit after the point. With "F6", "12.5" gives "12.5", "3" gives "3.0" and an empty
        /// value gives "0.0". A value of exactly "0" and non-numeric text are left as they are.
        /// </summary>
        protected void FormatFloat(string[] floatKeywords, string formatString)
        {
            if (floatKeywords != null)
            {
                string key;
                double value;
                string s;
                int index;
                int length = floatKeywords.Length;
                if (length > 0)
                {
                    index = 0;
                    while (index < length)
                    {
                        key = floatKeywords[index];
                        s = _keys.Get(key);
                        if (!(s == null))
                        {
                            if (s.Equals(""))
                            {
                                s = "0.0";
                            }
                            if (!s.Equals("0") && double.TryParse(s, NumberStyles.Any, CultureInfo.InvariantCulture, out value))
                            {
                                // Values beyond the int range are clamped before formatting, so
                                // 3e12 becomes 2147483647.0.
                                if (value > int.MaxValue)
                                {
                                    value = int.MaxValue;
                                }
                                else if (value < int.MinValue)
                                {
                                    value = int.MinValue;
                                }
                                string text = value.ToString(formatString, CultureInfo.InvariantCulture).TrimEnd(new[] { '0' });
                                if (text.EndsWith("."))
                                {
                                    text = text + "0";
                                }
                                _keys[key] = text;
                            }
                        }
                        index++;
                    }
                }
            }
        }

        /// <summary>
        /// Multiplies by 25.4, the number of millimetres in an inch, only when displayUnits is
        /// exactly "mm"; any other unit string returns the input.
        /// </summary>
        protected double ConvertLength(double inval, string displayUnits)
        {
            double num = inval;
            if (displayUnits.Equals("mm"))
            {
                num = inval * 25.4;
            }
            return num;
        }

        /// <summary>
        /// For "mm", multiplies by 16.387064, the number of cubic centimetres in a cubic inch; any
        /// other unit string returns the input.
        /// </summary>
        protected double ConvertVolume(double inval, string displayUnits)
        {
            double num = inval;
            if (displayUnits.Equals("mm"))
            {
                num = inval * 16.387064;
            }
            return num;
        }

        /// <summary>
        /// Writes one xs:attribute line per key. The type comes from the first list that names the
        /// key, checked in the order date-time, date, float, binary. Keys in none of the lists stay
        /// xs:string, and null lists are skipped.
        /// </summary>
        protected void DumpSchema(NameValueCollection allKeys, string[] dateTimeKeys, string[] dateKeys, string[] floatKeys, string[] binaryKeys, StreamWriter iostream)
        {
            if ((allKeys != null) && (allKeys.Count != 0))
            {
                int dateTimeIndex;
                int dateIndex;
                int floatIndex;
                int binaryIndex;
                int index = 0;
                while (index < allKeys.Count)
                {
                    string key = allKeys.GetKey(index);
                    string xsType = "xs:string";
                    if (dateTimeKeys != null)
                    {
                        dateTimeIndex = 0;
                        while (dateTimeIndex < dateTimeKeys.Length)
                        {
                            if (key.Equals(dateTimeKeys[dateTimeIndex]))
                            {
                                xsType = "xs:dateTime";
                                break;
                            }
                            dateTimeIndex++;
                        }
                    }
                    // The xs:string check stops later lists from overriding a type that has
                    // already been found.
                    if ((dateKeys != null) && xsType.Equals("xs:string"))
                    {
                        dateIndex = 0;
                        while (dateIndex < dateKeys.Length)
                        {
                            if (key.Equals(dateKeys[dateIndex]))
                            {
                                xsType = "xs:date";
                                break;
                            }
                            dateIndex++;
                        }
                    }
                    if ((floatKeys != null) && xsType.Equals("xs:string"))
                    {
                        floatIndex = 0;
                        while (floatIndex < floatKeys.Length)
                        {
                            if (key.Equals(floatKeys[floatIndex]))
                            {
                                xsType = "xs:float";
                                break;
                            }
                            floatIndex++;
                        }
                    }
                    if ((binaryKeys != null) && xsType.Equals("xs:string"))
                    {
                        binaryIndex = 0;
                        while (binaryIndex < binaryKeys.Length)
                        {
                            if (key.Equals(binaryKeys[binaryIndex]))
                            {
                                xsType = "xs:base64Binary";
                                break;
                            }
                            binaryIndex++;
                        }
                    }
                    iostream.WriteLine(string.Format("<xs:attribute name=\"{0}\" type=\"{1}\" />", key, xsType));
                    index++;
                }
            }
        }

        /// <summary>
        /// Writes all keys, in key order, as attributes of one self-closing element named sElement.
        /// Values are escaped but keys are written as they are, and nothing is written when there
        /// are no keys.
        /// </summary>
        protected void DumpXmlContent(string sElement, NameValueCollection allKeys, string[] dateTimeKeys, string[] dateKeys, string[] floatKeys, string[] binaryKeys, StreamWriter iostream)
        {
            if ((allKeys != null) && (allKeys.Count != 0))
            {
                int index;
                string invalidCharsPattern = "[\\x00-\\x08\\x0b\\x0c\\x0e-\\x1f]";
                iostream.Write(string.Format("<{0} ", sElement));
                index = 0;
                while (index < allKeys.Count)
                {
                    string s = allKeys.Get(index);
                    // & is replaced first so the entities added by later replacements are not
                    // escaped again. So "a<b" becomes "a&lt;b", not "a&amp;lt;b".
                    s = s.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;").Replace("\"", "&quot;").Replace("'", "&apos;");
                    // Removes the control characters that XML 1.0 does not allow, keeping tab,
                    // line feed and carriage return.
                    s = Regex.Replace(s, invalidCharsPattern, "");
                    iostream.Write(string.Format("{0}=\"{1}\" ", allKeys.GetKey(index), s));
                    index++;
                }
                iostream.WriteLine("/>");
            }
        }
    }
}
