/*
 * Drains a StatusQueue in a loop. UnloadQueue blocks until the queue reports work, dequeues one
 * StatusRequest, and builds a fresh StatusWorker from the request plus this unloader's shared
 * settings (temp folder, notifier, modeler restriction list). The request's handler is attached to
 * the worker's ModelerStatus event before GetStatus runs, and the worker is disposed afterwards
 * whether or not it failed. Changing a property here affects only workers created after the
 * change.
 */
using System;
using System.Threading;
using System.Diagnostics;

using System.Configuration;
using System.Collections;
using System.Collections.Generic;

using ModelServerTypes;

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

    /// <summary>
    /// Numbers each instance through the static _numinst for trace messages. Each instance starts
    /// with no debug pause, the system temp folder, and an empty restriction list.
    /// </summary>
    public QueueUnloader(StatusQueue queue)
    {
        _numinst++;
        _inst = _numinst;
        _trace = new TraceSource("TraceMSStatus", SourceLevels.Error);
        m_Queue = queue;
        _debugPause = 0;
        _tempPath = sio.Path.GetTempPath();
        _modelerTypes = "";
    }

    // Thread loop: each queued request is worked by a StatusWorker, until the queue is disposed.
    public void UnloadQueue()
    {
        while (!m_Queue.Disposed)
        {
            // Blocks until the queue signals it has items; Disposed is only rechecked after this
            // wait returns.
            m_Queue.WaitForNonEmpty();

            StatusRequest request = m_Queue.Dequeue();
            // A null dequeue is skipped, and the loop goes back to the Disposed check and the
            // wait.
            if (request == null)
            {
                continue;
            }

            MSTrace.WriteLine(_trace, TraceEventType.Verbose, string.Format("MS: QueueUnloader #{0} status of {1} ({2})", _inst, request.ModelerName, PriorityString(request.Priority)));
            StatusWorker worker = new StatusWorker();
            try
            {
                worker.ModelerName = request.ModelerName;
                worker.ModelerIP = request.ModelerIP;
                worker.Source = request.Source;
                worker.TempPath = _tempPath;
                worker.StatusNotify = _statusNotify;
                worker.ModelerRestrictList = _modelerTypes;
                worker.StatusTimeoutMS = request.StatusTimeoutMS;
                if (request.StatusDelegate != null)
                {
                    worker.ModelerStatus += request.StatusDelegate;
                }

                worker.GetStatus();
            }
            catch (Exception ex)
            {
                MSTrace.WriteLine(_trace, TraceEventType.Error, string.Format("MS: QueueUnloader status of {0}: {1}", request.ModelerName, ex.Message));
            }
            finally
            {
                worker.Dispose();
            }

            // Optional delay in milliseconds between requests; zero or less means none.
            if (_debugPause > 0)
            {
                Thread.Sleep(_debugPause);
            }
        }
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
