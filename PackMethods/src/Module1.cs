/*
 * Declares the native entry points that PackMethods calls. These are a text command channel into
 * spdqdll.dll, an overlap query that covers many pack models in one call, and insight.dll tests
 * that each take a modeler type string. Strings are passed as UTF-16 pointers, and the bool
 * results use the default four-byte Win32 BOOL marshaling.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

// The engine calls of PackMethods, in the form of raldeza/src/Module1.cs and PrinterServices' NativeMethods.cs
internal partial class Module1
{
	/// <summary>
	/// Sends one text command together with a reply buffer and a length for it; a caller that reads
	/// no reply can pass null and 0, as placeCmb does.
	/// </summary>
	[DllImport("spdqdll.dll", EntryPoint = "doSpdqCmd", CallingConvention = CallingConvention.Cdecl)]
	public static extern void doSpdqCmd([MarshalAs(UnmanagedType.LPWStr)] string wcCmd, [MarshalAs(UnmanagedType.LPWStr)] StringBuilder wcResult, int length);

	// overlapOut[i] non-zero when the pack model modelNumbers[i] overlaps another
	[DllImport("spdqdll.dll", EntryPoint = "PackCmbOverlapAll", CallingConvention = CallingConvention.Cdecl)]
	public static extern int PackCmbOverlapAll(int count, int[] modelNumbers, [Out] int[] overlapOut);

	/// <summary>
	/// Each of these five takes a modeler type string and answers yes or no; CharSet.Unicode and
	/// the LPWStr attribute agree, so the text goes as UTF-16.
	/// </summary>
	[DllImport("insight.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
	public static extern bool isModelerTNotVT2ClassChar([MarshalAs(UnmanagedType.LPWStr)] string wcModelerType);

	[DllImport("insight.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
	public static extern bool isModelerTClassChar([MarshalAs(UnmanagedType.LPWStr)] string wcModelerType);

	[DllImport("insight.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
	public static extern bool isModelerVT2ClassChar([MarshalAs(UnmanagedType.LPWStr)] string wcModelerType);

	[DllImport("insight.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
	public static extern bool isCompatibleVT2ModelerChar([MarshalAs(UnmanagedType.LPWStr)] string wcModelerType, [MarshalAs(UnmanagedType.LPWStr)] string wcCmbModelerType);

	[DllImport("insight.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
	public static extern bool modelerCanAcceptBuildModeChar([MarshalAs(UnmanagedType.LPWStr)] string wcModelerType);
}
