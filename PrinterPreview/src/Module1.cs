using System;
using System.Runtime.InteropServices;
using System.Text;

// The engine calls of PrinterPreview, in the form of raldeza/src/Module1.cs
internal partial class Module1
{
	/// <summary>
	/// Sends one engine command as a wide string; callers wanting a reply pass a StringBuilder and
	/// its Capacity, the others pass null and 0.
	/// </summary>
	[DllImport("insight.dll", EntryPoint = "doInsightCmd", CallingConvention = CallingConvention.Cdecl)]
	public static extern void doInsightCmd([MarshalAs(UnmanagedType.LPWStr)] string wcCmd, [MarshalAs(UnmanagedType.LPWStr)] StringBuilder wcResult, int length);

	// Binds the engine's GL context to the window it draws the model into
	[DllImport("insight.dll", EntryPoint = "makeGLWindow", CallingConvention = CallingConvention.Cdecl)]
	public static extern int makeGLWindow(int processHandle, int hwnd);

	// Resizes that window and its viewport
	[DllImport("insight.dll", EntryPoint = "resizeGLWindow", CallingConvention = CallingConvention.Cdecl)]
	public static extern int resizeGLWindow(int width, int height);
}
