/*
 * Handles one status request per instance. QueueUnloader sets its name, IP, source, temp folder,
 * notifier, restriction list and timeout, subscribes the request's handler to ModelerStatus, calls
 * GetStatus, then disposes it. Some members are static and therefore shared by every worker:
 * mutStatus (also held by Status.SetDisplayUnits_imp), the display units, and the RPC client
 * wrapper.
 */
using ModelServerTypes;

using System;
using System.IO;

using Microsoft.Win32;
using System.Diagnostics;
using System.Threading;
using System.Runtime.Remoting;

using sio = System.IO;

using RemoteNotify;

public partial class StatusWorker : IDisposable
{
    public event ModelerStatusHandler ModelerStatus;

    protected void raise_ModelerStatus(string ModelerName, string FileName, string CmdResult, int CmdResultLength, bool DataCached, string Source)
    {
        ModelerStatusHandler tmp = ModelerStatus;
        if (tmp != null) tmp(ModelerName, FileName, CmdResult, CmdResultLength, DataCached, Source);
    }


    private string m_ModelerName;
    private string m_ModelerIP;

    private string m_Source;

    public static Mutex mutStatus;
    static string m_DisplayUnits;

    private static int _numinst;
    private int _inst;

    TraceSource _trace;


    private ManualResetEvent m_WorkDone;

    private bool _disposed = false;

    private string _tempPath;

    private string _modelerTypes;

    private int _statusTimeoutMS;

    private StatusNotification _statusNotify;

    private static RpcStatusClientWrapper _rpcStatusClient;

    public string ModelerRestrictList
    {
        set { _modelerTypes = value; }
    }

    public string ModelerName
    {
        get { return m_ModelerName; }
        set { m_ModelerName = value; }
    }
    public string ModelerIP
    {
        get { return m_ModelerIP; }
        set { m_ModelerIP = value; }
    }

    public string TempPath
    {
        get { return _tempPath; }
        set { _tempPath = value; }
    }

    public StatusNotification StatusNotify
    {
        get { return _statusNotify; }
        set { _statusNotify = value; }
    }

    public int StatusTimeoutMS
    {
        get { return _statusTimeoutMS; }
        set { _statusTimeoutMS = value; }
    }

    public void WaitForWorkDone()
    {
        m_WorkDone.WaitOne();
    }

    public string Source
    {
        get { return m_Source; }
        set { m_Source = value; }
    }

    /// <summary>
    /// Stores the units lowercased for all workers at once, e.g. "Metric" becomes "metric". It
    /// takes no lock itself, and a null argument throws NullReferenceException.
    /// </summary>
    public static void SetDisplayUnits(string dspUnits)
    {
        m_DisplayUnits = dspUnits.ToLower();
    }

    /// <summary>
    /// Compares the two paths after FileInfo expands them to full paths, so "data\a.txt" and
    /// ".\data\a.txt" match. The comparison is ordinal and case-sensitive, so "A.txt" and "a.txt"
    /// do not match, and neither file has to exist.
    /// </summary>
    private bool IsSameFile(string sFile1, string sFile2)
    {
        //Creation of instance of FileInfo class for the sFile1 & sFile2
        FileInfo f1 = new FileInfo(sFile1); FileInfo f2 = new FileInfo(sFile2);
        return (string.Equals(f1.FullName, f2.FullName));
    }


    public void ReleaseUnmanaged() 
    {
        System.GC.SuppressFinalize(this);
    }
}
