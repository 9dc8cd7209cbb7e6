using System.Runtime.InteropServices;
using System.Text;

internal partial class Module1
{
	// Index of the printer last selected in the printer combo box (restored when a change is refused)
	public static int u;

	// Count of the status calls received, for the trace
	public static int v;

	/// <summary>
	/// The three exports share one shape: a command string goes in, and the reply is written into
	/// the caller's StringBuilder, with length passed alongside. All three use the Cdecl calling
	/// convention.
	/// </summary>
	[DllImport("insight.dll", EntryPoint = "doInsightCmd", CallingConvention = CallingConvention.Cdecl)]
	public static extern void doInsightCmd([MarshalAs(UnmanagedType.LPWStr)] string wcCmd, [MarshalAs(UnmanagedType.LPWStr)] StringBuilder wcResult, int length);

	[DllImport("spdqdll.dll", EntryPoint = "doSpdqCmd", CallingConvention = CallingConvention.Cdecl)]
	public static extern void doSpdqCmd([MarshalAs(UnmanagedType.LPWStr)] string wcCmd, [MarshalAs(UnmanagedType.LPWStr)] StringBuilder wcResult, int length);

	[DllImport("admindll.dll", EntryPoint = "doAdminCmd", CallingConvention = CallingConvention.Cdecl)]
	public static extern void doAdminCmd([MarshalAs(UnmanagedType.LPWStr)] string wcCmd, [MarshalAs(UnmanagedType.LPWStr)] StringBuilder wcResult, int length);
}
