using System;
using System.Runtime.InteropServices;
using System.Text;

// The engine calls of PrinterOptions, in the form of raldeza/src/Module1.cs
internal partial class Module1
{
	/// <summary>
	/// Callers that ignore the reply pass null and 0 for wcResult and length.
	/// </summary>
	[DllImport("insight.dll", EntryPoint = "doInsightCmd", CallingConvention = CallingConvention.Cdecl)]
	public static extern void doInsightCmd([MarshalAs(UnmanagedType.LPWStr)] string wcCmd, [MarshalAs(UnmanagedType.LPWStr)] StringBuilder wcResult, int length);
}
