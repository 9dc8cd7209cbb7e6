using System;
using System.Runtime.InteropServices;


namespace ModelServerTypes
{
	/*
	 * Common Structures, Enums, and Delegates
	 */
    public delegate void	ModelerStatusHandler(string ModelerName, string FileName, string CmdResult, int CmdResultLength, bool DataCached, string Source);

	/// <summary>
	/// Translator type delegate, used to guarantee type safety
	/// </summary>
    public delegate string	Translator(string sInput);
	/// <summary>
	/// TimerTickHandler type delegate, used to guarantee type safety
	/// </summary>
    public delegate void	TimerTickHandler(string TimerName);

	/// <summary>
	/// Trace level types
	/// </summary>
    public enum MSTLev
    {
        /// <summary>
        /// The numeric values rise with verbosity, from Off at 0 to Verbose at 4.
        /// </summary>
        Off = 0,
        Error = 1,
        Warning = 2,
        Info = 3,
        Verbose = 4
	}
	/// <summary>
	/// Structure for Windows version information
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
    public struct OSVERSIONINFO
    {
        /// <summary>
        /// The size field must be set to the marshaled size of this struct before the struct is
        /// passed to the Win32 version call.
        /// </summary>
        public int dwOSVersionInfoSize;
        public int dwMajorVersion;
        public int dwMinorVersion;
        public int dwBuildNumber;
        public int dwPlatformId;
        /// <summary>
        /// Sequential layout and a fixed 128-character inline string keep this struct matching the
        /// native OSVERSIONINFO buffer.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
		public string szCSDVersion;
	}

    /// <summary>
    /// Interface for the modeler client-side status functions
    /// </summary>
    public interface IStatus
    {
        /// <summary>
        /// The result comes back through the ref parameters CmdResult and CmdResultLength.
        /// </summary>
        void GetXmlStatusSynch(string FileName, string ModelerName, string ModelerIP, ref string CmdResult, ref int CmdResultLength);
        bool GetCachedXmlStatusSynch(string FileName, string ModelerName, string ModelerIP, ref string CmdResult, ref int CmdResultLength);
        void GetXmlStatusAsynch(string ModelerName, string ModelerIP);
        void GetCachedStatusAsynchAll();
        void DoDispose();
        event ModelerStatusHandler ModelerStatus;
        void Subscribe(string CurrentModeler, string ImmediateModeler);
        void Subscribe(string CurrentModeler);
        void Subscribe();
        void Unsubscribe();
        void UnsubscribeSynch();
        void SubscriptionChangeCurrentModeler(string ModelerName);
        void SubscriptionReset(string CurrentModeler);
        void SetNotifySettings(NotifySettings settings);
        void TestNotify(string TestSubject, string TestMessage, NotifySettings Settings, ref string ErrorString);
        void SetDisplayUnits(string DisplayUnits);
        System.TimeSpan SlowInterval { get; set; }
        System.TimeSpan FastInterval { get; set; }

        string Version { get; }
    }
}
