using System.Runtime.InteropServices;
using System.Text;

internal partial class Module1
{
	/// <summary>
	/// Create wcResult with a capacity of at least length, since the native code writes its result
	/// into that buffer.
	/// </summary>
	[DllImport("spdqdll.dll", EntryPoint = "doSpdqCmd", CallingConvention = CallingConvention.Cdecl)]
	public static extern void doSpdqCmd([MarshalAs(UnmanagedType.LPWStr)] string wcCmd, [MarshalAs(UnmanagedType.LPWStr)] StringBuilder wcResult, int length);

	// Writes the printer's status file (machineStatus blocks) to FileName; 0 when written.
	[DllImport("spdqdll.dll", EntryPoint = "ClientGetStatusFile", CallingConvention = CallingConvention.Cdecl)]
	public static extern int ClientGetStatusFile([MarshalAs(UnmanagedType.LPWStr)] string ModelerName, [MarshalAs(UnmanagedType.LPWStr)] string ModelerIP, int timeoutMS, [MarshalAs(UnmanagedType.LPWStr)] string FileName);

	// Writes the printer's raw job log to FileName; 0 when written.
	[DllImport("spdqdll.dll", EntryPoint = "ClientGetJobLogFile", CallingConvention = CallingConvention.Cdecl)]
	public static extern int ClientGetJobLogFile([MarshalAs(UnmanagedType.LPWStr)] string ModelerName, [MarshalAs(UnmanagedType.LPWStr)] string ModelerIP, int timeoutMS, [MarshalAs(UnmanagedType.LPWStr)] string FileName);
}
