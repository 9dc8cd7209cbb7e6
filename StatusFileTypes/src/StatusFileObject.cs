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
        protected string _objectBody;
        protected MatchCollection _matches;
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

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion

        public string ValueByName(string key)
        {
            string str = _keys.Get(key);
            if (str == null)
            {
                str = "";
            }
            return str;
        }

        public int IntValueByName(string key)
        {
            double num;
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
            if (double.TryParse(input, NumberStyles.Any, CultureInfo.InvariantCulture, out num))
            {
                result = (int)num;
            }
            return result;
        }

        public double DoubleValueByName(string key)
        {
            double num;
            string str = _keys.Get(key);
            if (str == null)
            {
                str = "";
            }
            double num2 = 0.0;
            string input = str;
            if ((str == null) || str.Equals(""))
            {
                input = "0.0";
            }
            if (double.TryParse(input, NumberStyles.Any, CultureInfo.InvariantCulture, out num))
            {
                num2 = num;
            }
            return num2;
        }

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

        protected void ParseKeywordValues()
        {
            int i;
            Match match;
            string keyWord;
            Regex regex = new Regex("(?# whitespace -keyword       )\\s*-(?<KeyWord>(\\w+))(?# space, named group value  )\\s+(?<KeyValue>(?# single word               )(\\b\\S+\\b)+?|(?# negative num, exponential )-\\d+[\\.]?\\d*([eE]?[+-]?\\d+)?|(?# { single/multi line }     )\\{[.\\S\\n\\s-[\\}]]*?\\}|(?# single line inside quotes )\"[^\\n]*\"|(?# multi line inside quotes  )(\"[.\\S\\n\\s-[\"]]*?\"))", RegexOptions.Multiline | RegexOptions.IgnorePatternWhitespace);
            _matches = regex.Matches(_objectBody);
            for (i = 0; i < _matches.Count; i++)
            {
                match = _matches[i];
                if (match.Length > 0)
                {
                    string cleanedup = CleanupValue(match.Groups["KeyValue"].Value);
                    keyWord = match.Groups["KeyWord"].Value;
                    if (keyWord.IndexOfAny(new[] { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9' }) == 0)
                        keyWord = "_" + keyWord;
                    _keys.Add(keyWord, cleanedup);
                }
            }
        }

        protected string CleanupValue(string sOrig)
        {
            string s = sOrig;
            string str2;
            do
            {
                str2 = s;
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
            while (!string.Equals(s, str2));
            return s;
        }

        protected void FormatDateTime(string[] dateTimeKeywords)
        {
            int num;
            int num3;
            string str;
            string key;
            string[] strArray;
            DateTime time = new DateTime(1970, 1, 1, 0, 0, 0, 0);
            DateTime time2 = time;
            DateTime time3 = default(DateTime);
            DateTime time4 = time;
            if ((dateTimeKeywords != null) && (dateTimeKeywords.Length > 0))
            {
                strArray = dateTimeKeywords;
                num = 0;
                while (num < strArray.Length)
                {
                    key = strArray[num];
                    str = _keys.Get(key);
                    if (!(str == null))
                    {
                        if (str.Equals(""))
                        {
                            time3 = time4.ToLocalTime();
                            _keys[key] = time3.ToString("s", CultureInfo.InvariantCulture);
                        }
                        else
                        {
                            try
                            {
                                double num2;
                                if (double.TryParse(str, NumberStyles.Any, CultureInfo.InvariantCulture, out num2))
                                {
                                    num3 = (int)num2;
                                    time2 = time4.AddSeconds((double)num3);
                                    time2 = time2.ToLocalTime();
                                    _keys[key] = time2.ToString("s", CultureInfo.InvariantCulture);
                                }
                            }
                            catch (Exception exception)
                            {
                                System.Diagnostics.Debug.WriteLine(string.Format("MSNEW: Exc in StatusFileObject.FormatDateTime: [{0}]", exception.ToString()));
                            }
                        }
                    }
                    num++;
                }
            }
        }

        protected void FormatDate(string[] dateKeywords)
        {
            int num;
            string key;
            string[] strArray;
            DateTime time = DateTime.Now;
            DateTime time2 = default(DateTime);
            if ((dateKeywords != null) && (dateKeywords.Length > 0))
            {
                strArray = dateKeywords;
                num = 0;
                while (num < strArray.Length)
                {
                    key = strArray[num];
                    try
                    {
                        string s = _keys.Get(key);
                        if (!(s == null))
                        {
                            if (!s.Equals("") && !s.Equals("0"))
                            {
                                if (!DateTime.TryParseExact(s, "MMddyyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out time2))
                                {
                                    if (!DateTime.TryParseExact(s, "ddd MMM d HH:mm:ss yyyy", CultureInfo.InvariantCulture, DateTimeStyles.AllowWhiteSpaces, out time2))
                                        time2 = time;
                                }
                            }
                            else
                            {
                                time2 = time;
                            }
                            _keys[key] = time2.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
                        }
                    }
                    catch (Exception exception)
                    {
                        System.Diagnostics.Debug.WriteLine(string.Format("MSNEW: Exc in StatusFileObject.FormatDate: [{0}]", exception.ToString()));
                    }
                    num++;
                }
            }
        }

        protected void FormatTime(string[] timeKeywords)
        {
            if (timeKeywords != null)
            {
                string key;
                int num;
                double num2;
                string str3;
                int num4;
                int length = timeKeywords.Length;
                if (length > 0)
                {
                    num = 0;
                    while (num < length)
                    {
                        key = timeKeywords[num];
                        str3 = _keys.Get(key);
                        if (!(str3 == null))
                        {
                            if (str3.Equals("0"))
                            {
                                _keys[key] = "";
                            }
                            else if (double.TryParse(str3, NumberStyles.Any, CultureInfo.InvariantCulture, out num2) && (num2 > 0.0))
                            {
                                num4 = (int)(num2 / 3600.0);
                                int num5 = (((int)num2) - (num4 * 3600)) / 60;
                                _keys[key] = string.Format("{0}:{1:d2}", num4, num5);
                            }
                            else
                            {
                                _keys[key] = "";
                            }
                        }
                        num++;
                    }
                }
            }
        }

        protected void FormatFloat(string[] floatKeywords, string formatString)
        {
            if (floatKeywords != null)
            {
                string key;
                double num;
                string s;
                int num3;
                int length = floatKeywords.Length;
                if (length > 0)
                {
                    num3 = 0;
                    while (num3 < length)
                    {
                        key = floatKeywords[num3];
                        s = _keys.Get(key);
                        if (!(s == null))
                        {
                            if (s.Equals(""))
                            {
                                s = "0.0";
                            }
                            if (!s.Equals("0") && double.TryParse(s, NumberStyles.Any, CultureInfo.InvariantCulture, out num))
                            {
                                if (num > 2147483647.0)
                                {
                                    num = 2147483647.0;
                                }
                                else if (num < -2147483648.0)
                                {
                                    num = -2147483648.0;
                                }
                                string str2 = num.ToString(formatString, CultureInfo.InvariantCulture).TrimEnd(new[] { '0' });
                                if (str2.EndsWith("."))
                                {
                                    str2 = str2 + "0";
                                }
                                _keys[key] = str2;
                            }
                        }
                        num3++;
                    }
                }
            }
        }

        protected double ConvertLength(double inval, string displayUnits)
        {
            double num = inval;
            if (displayUnits.Equals("mm"))
            {
                num = inval * 25.4;
            }
            return num;
        }

        protected double ConvertVolume(double inval, string displayUnits)
        {
            double num = inval;
            if (displayUnits.Equals("mm"))
            {
                num = inval * 16.387064;
            }
            return num;
        }

        protected void DumpSchema(NameValueCollection allKeys, string[] dateTimeKeys, string[] dateKeys, string[] floatKeys, string[] binaryKeys, StreamWriter iostream)
        {
            if ((allKeys != null) && (allKeys.Count != 0))
            {
                int num;
                int num2;
                int num3;
                int num4;
                int index = 0;
                while (index < allKeys.Count)
                {
                    string key = allKeys.GetKey(index);
                    string str2 = "xs:string";
                    if (dateTimeKeys != null)
                    {
                        num = 0;
                        while (num < dateTimeKeys.Length)
                        {
                            if (key.Equals(dateTimeKeys[num]))
                            {
                                str2 = "xs:dateTime";
                                break;
                            }
                            num++;
                        }
                    }
                    if ((dateKeys != null) && str2.Equals("xs:string"))
                    {
                        num2 = 0;
                        while (num2 < dateKeys.Length)
                        {
                            if (key.Equals(dateKeys[num2]))
                            {
                                str2 = "xs:date";
                                break;
                            }
                            num2++;
                        }
                    }
                    if ((floatKeys != null) && str2.Equals("xs:string"))
                    {
                        num3 = 0;
                        while (num3 < floatKeys.Length)
                        {
                            if (key.Equals(floatKeys[num3]))
                            {
                                str2 = "xs:float";
                                break;
                            }
                            num3++;
                        }
                    }
                    if ((binaryKeys != null) && str2.Equals("xs:string"))
                    {
                        num4 = 0;
                        while (num4 < binaryKeys.Length)
                        {
                            if (key.Equals(binaryKeys[num4]))
                            {
                                str2 = "xs:base64Binary";
                                break;
                            }
                            num4++;
                        }
                    }
                    iostream.WriteLine(string.Format("<xs:attribute name=\"{0}\" type=\"{1}\" />", key, str2));
                    index++;
                }
            }
        }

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
                    s = s.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;").Replace("\"", "&quot;").Replace("'", "&apos;");
                    s = Regex.Replace(s, invalidCharsPattern, "");
                    iostream.Write(string.Format("{0}=\"{1}\" ", allKeys.GetKey(index), s));
                    index++;
                }
                iostream.WriteLine("/>");
            }
        }
    }
}
