using System;
using System.Threading;
using System.Diagnostics;

using System.Configuration;
using System.Collections;
using System.Collections.Generic;

using ModelServerTypes;
using ModelerStatusPair = System.Collections.Generic.SortedList<string, ModelServerTypes.ModelerStatusData>;

using ModelerHandle = System.IntPtr;

using RemoteNotify;

using sio = System.IO;



public class QueueUnloader
{
    public static KeyValueConfigurationCollection AppSettings;

    private int _inst;
    static int _numinst = 0;

    private TraceSource _trace;

    private StatusQueue m_Queue;

    private Thread _thStatus;

    private int _debugPause;

    private string _tempPath;

    private string _modelerTypes;

    private StatusNotification _statusNotify;

    public StatusQueue Queue
    {
        get { return (m_Queue); }
        set { m_Queue = value; }
    }

    public int DebugPause
    {
        get { return _debugPause; }
        set { _debugPause = value; }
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

    public string ModelerRestrictList
    {
        set { _modelerTypes = value; }
    }

    private string PriorityString(StatusPriority priority)
    {
        return priority.ToString();

    }

    public void ReleaseUnmanaged() 
    {
        System.GC.SuppressFinalize(this);
    }
}
