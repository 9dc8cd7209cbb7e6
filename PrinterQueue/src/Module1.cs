/*
 * Declares the spdq command call and two insight tests on a modeler type string that PrinterQueue
 * uses.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

// The engine calls of PrinterQueue, in the form PrinterQueue calls them (raldeza/src/Module1.cs declares the others)
internal partial class Module1
{
	[DllImport("spdqdll.dll", EntryPoint = "doSpdqCmd", CallingConvention = CallingConvention.Cdecl)]
	public static extern void doSpdqCmd([MarshalAs(UnmanagedType.LPWStr)] string wcCmd, [MarshalAs(UnmanagedType.LPWStr)] StringBuilder wcResult, int length);

	/// <summary>
	/// These two set no CharSet, but the LPWStr attribute still passes the type as a UTF-16
	/// pointer; the bool result is read as a four-byte BOOL.
	/// </summary>
	[DllImport("insight.dll", EntryPoint = "isModelerPClassChar", CallingConvention = CallingConvention.Cdecl)]
	public static extern bool isModelerPClassChar([MarshalAs(UnmanagedType.LPWStr)] string wcModelerType);

	[DllImport("insight.dll", EntryPoint = "isModelerUPrintClassChar", CallingConvention = CallingConvention.Cdecl)]
	public static extern bool isModelerUPrintClassChar([MarshalAs(UnmanagedType.LPWStr)] string wcModelerType);
}
