/*
 * Declares the native calls that PrinterPacking makes: text commands to the insight and spdq
 * engines, insight tests that each classify a modeler type string, and three user32 window
 * functions. The engine strings are passed as UTF-16 pointers, and the bool results use the
 * default four-byte Win32 BOOL.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

// Module1 of PrinterPacking: the engine and Win32 functions this part calls, in the form it calls them.
internal partial class Module1
{
	// Size (inches) of the CMB last shown by the CMB info dialog: X and Y
	internal static double u;
	internal static double v;

	/// <summary>
	/// Both command calls take the command, a reply buffer and a length for that buffer; a caller
	/// that reads no reply can pass null and 0.
	/// </summary>
	[DllImport("insight.dll", EntryPoint = "doInsightCmd", CallingConvention = CallingConvention.Cdecl)]
	public static extern void doInsightCmd([MarshalAs(UnmanagedType.LPWStr)] string wcCmd, [MarshalAs(UnmanagedType.LPWStr)] StringBuilder wcResult, int length);

	[DllImport("spdqdll.dll", EntryPoint = "doSpdqCmd", CallingConvention = CallingConvention.Cdecl)]
	public static extern void doSpdqCmd([MarshalAs(UnmanagedType.LPWStr)] string wcCmd, [MarshalAs(UnmanagedType.LPWStr)] StringBuilder wcResult, int length);

	/// <summary>
	/// Each of these five takes one modeler type string and answers yes or no.
	/// </summary>
	[DllImport("insight.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
	public static extern bool isModelerHClassChar([MarshalAs(UnmanagedType.LPWStr)] string wcModelerType);

	[DllImport("insight.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
	public static extern bool isModelerPNotHClassChar([MarshalAs(UnmanagedType.LPWStr)] string wcModelerType);

	[DllImport("insight.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
	public static extern bool isModelerTClassChar([MarshalAs(UnmanagedType.LPWStr)] string wcModelerType);

	[DllImport("insight.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
	public static extern bool isModelerQMClassChar([MarshalAs(UnmanagedType.LPWStr)] string wcModelerType);

	[DllImport("insight.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
	public static extern bool isModelerSClassChar([MarshalAs(UnmanagedType.LPWStr)] string wcModelerType);

	/// <summary>
	/// Returns the handle of the window the user is working in, or zero when there is none.
	/// </summary>
	[DllImport("user32.dll", EntryPoint = "GetForegroundWindow")]
	internal static extern IntPtr GetForegroundWindow();

	/// <summary>
	/// SetLastError lets Marshal.GetLastWin32Error report why a call failed when it returns zero;
	/// on success the result is the previously active window.
	/// </summary>
	[DllImport("user32.dll", EntryPoint = "SetActiveWindow", SetLastError = true)]
	internal static extern IntPtr SetActiveWindow(IntPtr hWnd);

	/// <summary>
	/// Brings the given window to the front; passing true for fAltTab makes it act as an Alt+Tab
	/// switch.
	/// </summary>
	[DllImport("user32.dll", EntryPoint = "SwitchToThisWindow")]
	internal static extern void SwitchToThisWindow(IntPtr hWnd, bool fAltTab);
}
