/*
 * Walks a list of modelers round-robin on a System.Threading.Timer. Each tick picks the next
 * modeler and enqueues one StatusRequest with this timer's priority, unless an equal request is
 * already queued. The tick period is the interval divided by the list size, so each modeler comes
 * up about once per interval. The lock on this covers the index and the disposed flag against
 * overlapping ticks and Dispose.
 */
using ModelServerTypes;

using System;

using System.Collections;
using System.Threading;
using System.Diagnostics;

// Polls a list of modelers: each tick queues a status request for the next modeler of the list, so that
// the whole list is asked once per interval (the slow timer over all modelers, the fast one over the current).
public partial class StatusTimer
{
    public StatusTimer(string name, ModelersByName modelerList, StatusQueue queue, StatusPriority priority, TimeSpan interval,
        ModelerStatusHandler statusDelegate, TimerTickHandler tickDelegate)
    {
        _numinst++;
        _inst = _numinst;
        _trace = new TraceSource("TraceMSStatus", SourceLevels.Error);
        _name = name;
        _modelerList = modelerList;
        _queue = queue;
        _priority = priority;
        _interval = interval;
        _statusDelegate = statusDelegate;
        _tickDelegate = tickDelegate;
        _nextModelerIndex = 0;
        _nextModelerAfterResume = "";

        // A 60 s interval over 4 modelers gives a 15 s tick. Math.Max keeps an empty list from
        // dividing by zero, and the count is taken only here, so a later change in list size does
        // not change the tick.
        _tickInterval = TimeSpan.FromTicks(_interval.Ticks / Math.Max(_modelerList.Count, 1));
        // Due time zero: the first tick runs at once.
        _timer = new Timer(new TimerCallback(OnTick), null, TimeSpan.Zero, _tickInterval);
    }

    public string Name
    {
        get { return _name; }
    }

    private void OnTick(object state)
    {
        Modeler modeler = null;

        // The tick delegate runs on every tick, even when the list is empty.
        if (_tickDelegate != null && !_disposed)
        {
            _tickDelegate(_name);
        }

        lock (this)
        {
            if (_disposed || _modelerList.Count == 0)
            {
                return;
            }
            _numInProcess++;
            // Wraps to the start, which also covers a list that has shrunk below the saved index.
            if (_nextModelerIndex >= _modelerList.Count)
            {
                _nextModelerIndex = 0;
            }
            modeler = _modelerList.GetByIndex(_nextModelerIndex);
            _nextModelerIndex++;
        }

        try
        {
            StatusRequest request = new StatusRequest();
            request.ModelerName = modeler.Name;
            request.ModelerIP = modeler.IPAddress;
            request.Priority = _priority;
            request.StatusDelegate = _statusDelegate;
            request.StatusTimeoutMS = modeler.StatusTimeoutMS;
            request.Source = _name;

            // Skips the request when an equal one is still waiting, so a slow queue does not pile
            // up repeats.
            if (_queue.NumTimesInQueue(request) == 0)
            {
                _queue.Enqueue(request);
            }
        }
        catch (Exception ex)
        {
            MSTrace.WriteLine(_trace, TraceEventType.Error, string.Format("MS: StatusTimer {0} tick: {1}", _name, ex.Message));
        }
        finally
        {
            _numInProcess--;
        }
    }

    public void Dispose()
    {
        lock (this)
        {
            if (!_disposed)
            {
                _disposed = true;
                // A callback already running may still finish, but it sees _disposed under the
                // lock and returns.
                _timer.Dispose();
            }
        }
    }
}
