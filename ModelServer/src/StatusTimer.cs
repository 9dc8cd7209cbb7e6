/*
 * Holds the state of a named timer tied to a StatusQueue, a ModelersByName list and a
 * StatusPriority, along with status and tick delegates. NumInProcess reads a static count shared
 * by every StatusTimer, not one per timer.
 */
using ModelServerTypes;

using System;

using System.Collections;
using System.Threading;
using System.Diagnostics;


public partial class StatusTimer : System.IDisposable
{
    TraceSource _trace;

    private int _inst;
    private static int _numInProcess = 0, _numinst = 0;

    private string _name;

    private ModelersByName _modelerList;

    private StatusQueue _queue;

    private StatusPriority _priority;

    private ModelerStatusHandler _statusDelegate;
    private TimerTickHandler _tickDelegate;

    private TimeSpan _interval;
    private Timer _timer;

    private TimeSpan _tickInterval;

    private int _nextModelerIndex;
    private string _nextModelerAfterResume;

    
    public int NumInProcess
    {
        get { return _numInProcess; }
    }

    public ModelersByName ModelerList
    {
        get { return _modelerList; }
    }

    private bool _disposed=false;

    /// <summary>
    /// Only suppresses finalization; it frees nothing by itself.
    /// </summary>
    public void ReleaseUnmanaged() 
    {
        System.GC.SuppressFinalize(this);
    }
}
