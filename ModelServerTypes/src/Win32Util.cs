/*
 * Creates a uniquely named empty temporary file and returns its path. It uses the Windows
 * GetTempFileName API and falls back to a managed retry loop when that API cannot be bound.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Permissions;
using System.Text;

namespace ModelServerTypes
{
    public class Win32Util
    {
        [DllImport("Kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern UInt32
            GetTempFileName(string lpPathName, string lpPrefixString,
                            UInt32 uUnique, [Out] StringBuilder lpTempFileName);

        public static String GetTempFileName(String basePath, String prefix)
        {
            String rval;

            // 260 characters is the MAX_PATH buffer size the API expects for its output.
            StringBuilder sbRval = new StringBuilder(260);

            UInt32 result;
            try
            {
                // With uUnique set to 0, the API chooses the number and creates the file, so the
                // returned name already exists on disk.
                result = GetTempFileName(basePath, prefix, 0, sbRval);
            }
            catch (EntryPointNotFoundException)
            {
                return CreateTempFile(basePath, prefix);
            }
            catch (DllNotFoundException)
            {
                return CreateTempFile(basePath, prefix);
            }
            // Zero means failure; the message carries the Win32 error code, which is captured
            // because SetLastError is true.
            if (result == 0)
            {
                throw new Exception("Win32 Error: " + Marshal.GetLastWin32Error());
            }

            rval = sbRval.ToString();

            return rval;
        }

        private static Random _random = new Random();

        // GetTempFileName where kernel32 is missing (Mono): a new empty file <prefix, 3 chars><hex>.tmp in basePath.
        private static String CreateTempFile(String basePath, String prefix)
        {
            for (int attempt = 1; ; attempt++)
            {
                int unique;
                lock (_random)
                {
                    // Random is not thread-safe, hence the lock. For prefix "model" and 42, the
                    // name is "mod002A.tmp".
                    unique = _random.Next(1, 0x10000);
                }
                string name = System.IO.Path.Combine(basePath, string.Format("{0}{1:X4}.tmp", prefix.Length > 3 ? prefix.Substring(0, 3) : prefix, unique));
                try
                {
                    using (new System.IO.FileStream(name, System.IO.FileMode.CreateNew))
                    {
                    }
                    return name;
                }
                catch (System.IO.IOException)
                {
                    // CreateNew fails when the name exists, which leads to another try. The error
                    // is rethrown when the folder is missing, when the failure was not a name
                    // clash, or after 65535 attempts.
                    if (!System.IO.Directory.Exists(basePath) || !System.IO.File.Exists(name) || attempt >= 0xFFFF)
                    {
                        throw;
                    }
                }
            }
        }


    }
}
