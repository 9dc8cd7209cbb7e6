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

            StringBuilder sbRval = new StringBuilder(260);

            UInt32 result = GetTempFileName(basePath, prefix, 0, sbRval);
            if (result == 0)
            {
                throw new Exception("Win32 Error: " + Marshal.GetLastWin32Error());
            }

            rval = sbRval.ToString();

            return rval;
        }


    }
}
