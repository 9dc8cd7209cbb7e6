/*
 * Declares insight.dll's isModelerPClassChar for managed callers, passing the modeler type as
 * UTF-16.
 */
using System.Runtime.InteropServices;

internal partial class Module1
{
	[DllImport("insight.dll", EntryPoint = "isModelerPClassChar", CallingConvention = CallingConvention.Cdecl)]
	public static extern int isModelerPClassChar([MarshalAs(UnmanagedType.LPWStr)] string wcModelerType);
}
