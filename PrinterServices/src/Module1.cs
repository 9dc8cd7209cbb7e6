/*
 * Declares static P/Invoke entry points into three native libraries, all using the cdecl calling
 * convention. Three functions send a command string and write a reply into a caller-supplied
 * buffer. The rest classify a modeler-type string and return a boolean.
 */
namespace PrinterServices {
    using System.Runtime.InteropServices;

    internal class Module1 {
        /// <summary>
        /// By default the bool return is marshaled as a 4-byte Win32 BOOL, so the native side
        /// returns a 32-bit value, with nonzero meaning true.
        /// </summary>
        [DllImport("insight.dll", CallingConvention=CallingConvention.Cdecl, CharSet=CharSet.Unicode)]
        public static extern bool isModelerVT2ClassChar([MarshalAs(UnmanagedType.LPWStr)] string wcModelerType);
        
        /// <summary>
        /// Before the call, wcResult's capacity should be at least length characters. The marshaler
        /// passes a UTF-16 buffer of that capacity and copies the native output back into the
        /// StringBuilder on return.
        /// </summary>
        [DllImport("admindll.dll", CallingConvention=CallingConvention.Cdecl)]
        public static extern void doAdminCmd([MarshalAs(UnmanagedType.LPWStr)] string wcCmd, [MarshalAs(UnmanagedType.LPWStr)] System.Text.StringBuilder wcResult, [MarshalAs(UnmanagedType.U4)] int length);
        
        /// <summary>
        /// Follows the same buffer contract as doAdminCmd, but targets a different native library.
        /// </summary>
        [DllImport("spdqdll.dll", CallingConvention=CallingConvention.Cdecl)]
        public static extern void doSpdqCmd([MarshalAs(UnmanagedType.LPWStr)] string wcCmd, [MarshalAs(UnmanagedType.LPWStr)] System.Text.StringBuilder wcResult, [MarshalAs(UnmanagedType.U4)] int length);
        
        /// <summary>
        /// Uses the same buffer contract; the command goes to the library that also exports the
        /// classification predicates.
        /// </summary>
        [DllImport("insight.dll", CallingConvention=CallingConvention.Cdecl)]
        public static extern void doInsightCmd([MarshalAs(UnmanagedType.LPWStr)] string wcCmd, [MarshalAs(UnmanagedType.LPWStr)] System.Text.StringBuilder wcResult, [MarshalAs(UnmanagedType.U4)] int length);
        
        [DllImport("insight.dll", CallingConvention=CallingConvention.Cdecl, CharSet=CharSet.Unicode)]
        public static extern bool isModelerTClassChar([MarshalAs(UnmanagedType.LPWStr)] string wcModelerType);
        
        [DllImport("insight.dll", CallingConvention=CallingConvention.Cdecl, CharSet=CharSet.Unicode)]
        public static extern bool isModelerPClassChar([MarshalAs(UnmanagedType.LPWStr)] string wcModelerType);
        
        [DllImport("insight.dll", CallingConvention=CallingConvention.Cdecl, CharSet=CharSet.Unicode)]
        public static extern bool isModelerUPrintClassChar([MarshalAs(UnmanagedType.LPWStr)] string modelerType);
        
        [DllImport("insight.dll", CallingConvention=CallingConvention.Cdecl, CharSet=CharSet.Unicode)]
        public static extern bool isModelerQMClassChar([MarshalAs(UnmanagedType.LPWStr)] string wcModelerType);
        
        [DllImport("insight.dll", CallingConvention=CallingConvention.Cdecl, CharSet=CharSet.Unicode)]
        public static extern bool isModelerHClassChar([MarshalAs(UnmanagedType.LPWStr)] string wcModelerType);
        
        [DllImport("insight.dll", CallingConvention=CallingConvention.Cdecl, CharSet=CharSet.Unicode)]
        public static extern bool isModelerSClassChar([MarshalAs(UnmanagedType.LPWStr)] string wcModelerType);
    }
}
