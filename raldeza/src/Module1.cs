/*
 * Declares the entry points of three native helper libraries and several Win32 functions, and
 * holds the startup path of the program. RaldezaMain calls the C runtime startup routine, which by
 * the usual C runtime convention calls wWinMain with the raw command line. wWinMain hooks
 * exception handlers and sets product flags in RaldezaUtil from the assembly's own name. It then
 * loads resources and asks Form1.ManageRaldezaProcess whether another instance is running. If one
 * is, it hands the command line to that instance's window and exits; otherwise it shows a splash
 * screen and runs Form1 until it closes.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using commonnet;
using raldeza;

internal partial class Module1
{
	/// <summary>
	/// Each of the three native libraries has a main taking argc/argv, an exit function, a command
	/// call and a progress-callback setter; two of them also have an interrupted-callback setter.
	/// </summary>
	[DllImport("spdqdll.dll", EntryPoint = "spdqExit", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
	public static extern void spdqExit();

	[DllImport("spdqdll.dll", EntryPoint = "spdqMain", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
	public static extern int spdqMain(int argc, string[] argv);

	/// <summary>
	/// The reply is written into wcResult, so the caller must give the StringBuilder a capacity of
	/// at least length characters before the call.
	/// </summary>
	[DllImport("admindll.dll", EntryPoint = "doAdminCmd", CallingConvention = CallingConvention.Cdecl)]
	public static extern void doAdminCmd([MarshalAs(UnmanagedType.LPWStr)] string wcCmd, [MarshalAs(UnmanagedType.LPWStr)] StringBuilder wcResult, int length);

	[DllImport("spdqdll.dll", EntryPoint = "doSpdqCmd", CallingConvention = CallingConvention.Cdecl)]
	public static extern void doSpdqCmd([MarshalAs(UnmanagedType.LPWStr)] string wcCmd, [MarshalAs(UnmanagedType.LPWStr)] StringBuilder wcResult, int length);

	[DllImport("insight.dll", EntryPoint = "doInsightCmd", CallingConvention = CallingConvention.Cdecl)]
	public static extern void doInsightCmd([MarshalAs(UnmanagedType.LPWStr)] string wcCmd, [MarshalAs(UnmanagedType.LPWStr)] StringBuilder wcResult, int length);

	[DllImport("insight.dll", EntryPoint = "getInsightString", CallingConvention = CallingConvention.Cdecl)]
	public static extern void getInsightString([MarshalAs(UnmanagedType.LPWStr)] string wcInputName, [MarshalAs(UnmanagedType.LPWStr)] StringBuilder wcOutputString, int length);

	/// <summary>
	/// Returns the characters written; if the buffer is too small it returns the size needed
	/// including the terminator, and on failure 0 with the error readable through
	/// Marshal.GetLastWin32Error.
	/// </summary>
	[DllImport("kernel32.dll", EntryPoint = "GetShortPathNameW", CharSet = CharSet.Unicode, SetLastError = true)]
	public static extern int GetShortPathNameW(string longPath, StringBuilder shortPath, int shortPathLength);

	[DllImport("admindll.dll", EntryPoint = "adminExit", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
	public static extern void adminExit();

	[DllImport("insight.dll", EntryPoint = "insightMain", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
	public static extern int insightMain(int argc, string[] argv);

	/// <summary>
	/// Marshalling does not keep the delegate alive, so the caller must hold a reference for as
	/// long as native code may call it, or the garbage collector can collect it.
	/// </summary>
	[DllImport("admindll.dll", EntryPoint = "SetAdminInterruptedCallback", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
	public static extern void SetAdminInterruptedCallback([MarshalAs(UnmanagedType.FunctionPtr)] RaldezaInterruptedHandler fptr);

	[DllImport("admindll.dll", EntryPoint = "adminMain", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
	public static extern int adminMain(int argc, string[] argv);

	[DllImport("spdqdll.dll", EntryPoint = "SetSpdqProgressCallback", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
	public static extern void SetSpdqProgressCallback([MarshalAs(UnmanagedType.FunctionPtr)] RaldezaProgressHandler fptr);

	[DllImport("insight.dll", EntryPoint = "SetInsightProgressCallback", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
	public static extern void SetInsightProgressCallback([MarshalAs(UnmanagedType.FunctionPtr)] RaldezaProgressHandler fptr);

	[DllImport("insight.dll", EntryPoint = "SetStlSizeCallback", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
	public static extern void SetStlSizeCallback([MarshalAs(UnmanagedType.FunctionPtr)] RaldezaStlSizeChangeHandler fptr);

	[DllImport("spdqdll.dll", EntryPoint = "SetSpdqInterruptedCallback", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
	public static extern void SetSpdqInterruptedCallback([MarshalAs(UnmanagedType.FunctionPtr)] RaldezaInterruptedHandler fptr);

	[DllImport("insight.dll", EntryPoint = "insightExit", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
	public static extern void insightExit();

	[DllImport("admindll.dll", EntryPoint = "SetAdminProgressCallback", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
	public static extern void SetAdminProgressCallback([MarshalAs(UnmanagedType.FunctionPtr)] RaldezaProgressHandler fptr);

	/// <summary>
	/// The native side fills the struct passed by reference, so the caller supplies the storage.
	/// </summary>
	[DllImport("insight.dll", EntryPoint = "getStlReportInfo", CallingConvention = CallingConvention.Cdecl)]
	public static extern void getStlReportInfo(ref StlReportInfo info);

	/// <summary>
	/// These Win32 imports take raw pointers to native structs such as HWND__, so callers need an
	/// unsafe context.
	/// </summary>
	[DllImport("kernel32.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "CloseHandle", SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int CloseHandle(void* p0);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[DllImport("user32.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "SetActiveWindow", SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern HWND__* SetActiveWindow(HWND__* p0);

	/// <summary>
	/// Sets a variable in the C runtime's environment of this process; 0 means success.
	/// </summary>
	[DllImport("msvcrt.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "_wputenv_s", SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal unsafe static extern int _wputenv_s(char* p0, char* p1);

	/// <summary>
	/// A view from MapViewOfFile must be released with UnmapViewOfFile before the mapping handle is
	/// passed to CloseHandle.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("kernel32.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "CreateFileMappingW", SetLastError = true)]
	internal unsafe static extern void* CreateFileMappingW(void* p0, _SECURITY_ATTRIBUTES* p1, uint p2, uint p3, uint p4, char* p5);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[DllImport("user32.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "GetWindowPlacement", SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int GetWindowPlacement(HWND__* p0, tagWINDOWPLACEMENT* p1);

	[DllImport("kernel32.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "Sleep", SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void Sleep(uint p0);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	internal static extern int wWinMainCRTStartup();

	[DllImport("user32.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "SwitchToThisWindow", SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal unsafe static extern void SwitchToThisWindow(HWND__* p0, int p1);

	/// <summary>
	/// Blocks until the target window's procedure has handled the message.
	/// </summary>
	[DllImport("user32.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "SendMessageW", SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern long SendMessageW(HWND__* p0, uint p1, ulong p2, long p3);

	[DllImport("kernel32.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "UnmapViewOfFile", SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int UnmapViewOfFile(void* p0);

	[SuppressUnmanagedCodeSecurity]
	[DllImport("kernel32.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "MapViewOfFile", SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal unsafe static extern void* MapViewOfFile(void* p0, uint p1, uint p2, uint p3, ulong p4);

	/// <summary>
	/// Forwards all four arguments unchanged and returns the window procedure's result.
	/// </summary>
	internal unsafe static long SendMessage(HWND__* hWnd, uint Msg, ulong wParam, long lParam)
	{
		return Module1.SendMessageW(hWnd, Msg, wParam, lParam);
	}

	/// <summary>
	/// Windows Forms needs a single-threaded apartment for dialogs, clipboard and drag-and-drop.
	/// The startup routine's result is discarded, so this always returns 0.
	/// </summary>
	[STAThread]
	internal static int RaldezaMain()
	{
		Module1.wWinMainCRTStartup();
		return 0;
	}

	/// <summary>
	/// Only lpCmdLine is read; the instance handles and nCmdShow are ignored, and 0 is returned on
	/// every path.
	/// </summary>
	internal unsafe static int wWinMain(HINSTANCE__* hInstance, HINSTANCE__* hPrevInstance, char* lpCmdLine, int nCmdShow)
	{
		Form1 form = null;
		HWND__* hWnd = null;
		Process[] processes = null;
		try
		{
			// Hooked before any other startup step, so failures in resource loading or process
			// checks are also reported; ThreadException covers the UI message loop, the AppDomain
			// event the rest.
			AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(Module1.OnUnhandledException);
			Application.ThreadException += new ThreadExceptionEventHandler(Module1.OnGuiUnhandledException);
			string assemblyName = Assembly.GetExecutingAssembly().GetName().Name;
			// Reads up to the null terminator; an empty command line gives length 0, which selects
			// the no-argument branches below.
			string commandLine = new string(lpCmdLine);
			// The else-if chain sets at most one product flag, and none when the name matches no
			// branch.
			if (assemblyName.Equals("CatalystEX"))
			{
				RaldezaUtil.SetCatalystEXFlag(true);
			}
			else if (assemblyName.Equals("Designjet3D"))
			{
				RaldezaUtil.SetDesignjet3DFlag(true);
			}
			else if (assemblyName.Equals("FDMControlCenter"))
			{
				RaldezaUtil.SetControlCenterFlag(true);
			}
			else if (assemblyName.Equals("FDMTeam"))
			{
				RaldezaUtil.SetTeamBuilderFlag(true);
			}
			Version version = Assembly.GetExecutingAssembly().GetName().Version;
			RaldezaUtil.AppVersion = string.Format("{0}.{1}", version.Major, version.Minor);
			// Set before any resource string is fetched, since resource lookups use the thread's
			// current UI culture at the time of the call.
			if (RaldezaUtil.UseUICultureOverride)
			{
				Thread.CurrentThread.CurrentUICulture = RaldezaUtil.UICultureOverride;
			}
			Form1.rmApp = RaldezaUtil.GetApplicationResources();
			Form1.rmStr = RaldezaUtil.GetStringResources();
			Form1.rmPucApp = RaldezaUtil.GetPucApplicationResources();
			// Sets the running flag that is read on the next line.
			Form1.ManageRaldezaProcess();
			if (Form1._raldezaRunning)
			{
				// A second start with no arguments has nothing to pass on, so it only warns and
				// exits.
				if (commandLine.Length == 0)
				{
					if (RaldezaUtil.IsDesignjet3D())
					{
						MessageBox.Show(Form1.rmApp.GetString("Form1.RunOneInstanceTextDesignjet"), Form1.rmApp.GetString("Form1.RunOneInstanceTitleDesignjet"), MessageBoxButtons.OK, MessageBoxIcon.Hand);
					}
					else
					{
						MessageBox.Show(Form1.rmApp.GetString("Form1.RunOneInstanceText"), Form1.rmApp.GetString("Form1.RunOneInstanceTitle"), MessageBoxButtons.OK, MessageBoxIcon.Hand);
					}
					// No message loop runs yet, so Application.Exit here only marks shutdown; the
					// return below ends the process start.
					Form1._exitingAppl = true;
					Application.Exit();
				}
				else
				{
					// The list includes this process, so the first of the two leading entries with
					// another Id is taken. For example, with [this, other] the first check fails
					// and processes[1] is used. With only this process, hWnd stays null.
					processes = Process.GetProcessesByName(assemblyName);
					Process currentProcess = Process.GetCurrentProcess();
					if (processes.Length > 1)
					{
						if (currentProcess.Id != processes[0].Id)
						{
							hWnd = (HWND__*)processes[0].MainWindowHandle.ToPointer();
						}
						else if (currentProcess.Id != processes[1].Id)
						{
							hWnd = (HWND__*)processes[1].MainWindowHandle.ToPointer();
						}
					}
					Module1.SendCommandLine(hWnd, lpCmdLine);
					Form1._exitingAppl = true;
					Application.Exit();
				}
				return 0;
			}
			// Not already running, but with arguments: these go to a single running process of the
			// fixed name checked here, if it is not this one.
			if (commandLine.Length != 0)
			{
				processes = Process.GetProcessesByName("FDMTeam");
				if (processes.Length == 1 && processes[0].Id != Process.GetCurrentProcess().Id)
				{
					hWnd = (HWND__*)processes[0].MainWindowHandle.ToPointer();
					Module1.SendCommandLine(hWnd, lpCmdLine);
					Form1._exitingAppl = true;
					Application.Exit();
					form = new Form1("");
					return 0;
				}
			}
			// Visual styles must be enabled before any control is created, so this comes before
			// the splash.
			Application.EnableVisualStyles();
			Application.DoEvents();
			Form1._splash = new RaldezaSplash();
			Form1._splash.Show();
			// No message loop runs until Application.Run, so Update forces the splash to paint
			// now.
			Form1._splash.Update();
			if (commandLine.Length != 0)
			{
				// The command line is passed to the main form; without one, an empty string is
				// used.
				form = new Form1(commandLine);
			}
			else
			{
				form = new Form1("");
			}
			// Published as a shared static so other code can reach the main form.
			RaldezaFormPtr.form1 = form;
			// The title comes from the application ID; IDs other than the two checked get the
			// default product name.
			if (RaldezaUtil.GetApplicationID() == ApplicationID.TeamBuilder)
			{
				form.Text = Form1.rmApp.GetString("ProductNameTeamText");
			}
			else if (RaldezaUtil.GetApplicationID() == ApplicationID.Designjet3D)
			{
				form.Text = Form1.rmApp.GetString("ProductNameTextDesignjet");
			}
			else
			{
				form.Text = Form1.rmApp.GetString("ProductNameText");
			}
			// Blocks until the main form closes.
			Application.Run(form);
		}
		catch (Exception ex)
		{
			// Exceptions thrown during startup go to the same handler as the hooked events.
			Form1.HandleUnhandledException(ex);
		}
		return 0;
	}

	internal static void OnUnhandledException(object sender, UnhandledExceptionEventArgs e)
	{
		// ExceptionObject is typed as object, so it is passed to the shared handler without a
		// cast.
		Form1.HandleUnhandledException(e.ExceptionObject);
	}

	internal static void OnGuiUnhandledException(object sender, ThreadExceptionEventArgs e)
	{
		// Reached for exceptions escaping event handlers on the UI thread; the shared handler
		// decides what follows.
		Form1.HandleUnhandledException(e.Exception);
	}
}
