/*
 * Base for status blocks that are lists of brace-delimited entries. The constructor cuts the body
 * into one string per top-level {...} group and leaves the strings in _sElementArray for a
 * subclass to wrap. It does not parse keyword pairs itself, so its own key collection stays empty.
 */
using System;
using System.Text.RegularExpressions;
using System.Security.Permissions;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace StatusFileTypes
{
	public abstract class StatusFileListObject: StatusFileObject
    {
        protected string[] _sElementArray;

        /// <summary>
        /// Leaves _sElementArray null.
        /// </summary>
        public StatusFileListObject()
        {
        }

        public StatusFileListObject(string objBody)
            : base(objBody)
        {
            bool succeeded = false;
            try
            {
                // Balancing groups push on each nested { and pop on each }, and (?(Open)(?!))
                // rejects a match with an unclosed brace. Each match is therefore one whole
                // top-level group, so "{ -a 1 } { -b {x} }" gives two matches.
                const string pattern = @"(?# leading white)\s*" + @"(?# open brace   )\{" + @"(?# not braces   )[^\{\}]*" + @"(?# nested open  )" + @"( ( (?<Open>\{)[^\{\}]*)+" + @"(?# nested close )  ( (?<Close-Open>\})[^\{\}]*)+ )*" + @"(?# check balance)(?(Open)(?!))" + @"(?# closing brace)\}";
                MatchCollection matchs = new Regex(pattern, RegexOptions.IgnorePatternWhitespace | RegexOptions.Multiline | RegexOptions.CultureInvariant).Matches(objBody);
                string input = null;
                int count = matchs.Count;
                _sElementArray = new string[count];
                var chArray2 = new char[] { '{' };
                char[] chArray = new char[] { '}' };
                for (int index = 0; index < count; index++)
                {
                    input = matchs[index].Captures[0].Value;
                    // Strips outer whitespace and braces, so the second group above becomes " -b
                    // {x} " with its inner braces kept.
                    input = input.Trim().TrimStart(chArray2).TrimEnd(chArray);
                    _sElementArray[index] = input;
                }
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

        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool t)
        {
            if (t)
            {
                try
                {
                    _sElementArray = null;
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
