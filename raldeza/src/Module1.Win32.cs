using System;
using System.IO;
using System.Runtime.InteropServices;
using commonnet;

// Win32 handle and structure types named by Module1's imports; only pointers to them are passed.
internal struct HWND__
{
}

internal struct HINSTANCE__
{
}

internal struct _SECURITY_ATTRIBUTES
{
}

internal struct tagWINDOWPLACEMENT
{
}

// Callbacks the native engines call while they work.
[UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
public delegate void RaldezaProgressHandler(int percentage, [MarshalAs(UnmanagedType.LPWStr)] string msg);

/// <summary>
/// Cdecl must match the convention the Set...Callback imports declare for the native side.
/// </summary>
[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
public delegate int RaldezaInterruptedHandler();

[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
public delegate void RaldezaStlSizeChangeHandler(float x, float y, float z);

internal partial class Module1
{
	// Name of the file that carries a command line to the running instance (the file mapping's part).
	internal const string CommandLineFileName = "CommandLine.txt";

	// Hands the command line (an STL path) to the instance already running. The Win32 file mapping and
	// window message have no twin under Mono: the line goes into a file in the user's data folder,
	// which the running Form1 picks up (Form1.tmrCommandLine_Tick).
	internal unsafe static void SendCommandLine(HWND__* hwnd, char* cmdLine)
	{
		// Quotes are trimmed and the path is made absolute against this start's current folder,
		// because the running instance has a different one.
		string path = Path.GetFullPath(new string(cmdLine).Trim('"'));
		// This overwrites any command line not yet picked up, so of two quick starts only the last
		// is kept.
		File.WriteAllText(Path.Combine(RaldezaUtil.GetUserAppDataPath(false), CommandLineFileName), path);
	}
}
