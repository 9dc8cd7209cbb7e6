/*
 * Holds the pending status requests in an ArrayList kept sorted by priority, guarded by one Mutex.
 * The ManualResetEvent _isNonEmpty is set while requests wait, and for good once the queue is
 * disposed, so a waiting unloader wakes and gets null from Dequeue.
 */
using ModelServerTypes;

using System;
using System.Collections;
using System.Threading;
using System.Diagnostics;

// The status requests waiting for the QueueUnloader, highest priority first, first come first within a priority.
public partial class StatusQueue
{
    public StatusQueue()
    {
        _numinst++;
        _inst = _numinst;
        _trace = new TraceSource("TraceMSStatus", SourceLevels.Error);
        _queueMutex = new Mutex();
        _isNonEmpty = new ManualResetEvent(false);
        _list = new ArrayList();
    }

    public bool Disposed
    {
        get { return _disposed; }
    }

    public void Enqueue(StatusRequest request)
    {
        try
        {
            _queueMutex.WaitOne();

            int index = 0;
            // The new request goes after every request of equal or higher priority. With
            // priorities [High, Normal, Normal], a new Normal lands at 3 and a new High at 1, so
            // equal priorities keep arrival order.
            while (index < _list.Count && (_list[index] as StatusRequest).Priority >= request.Priority)
            {
                index++;
            }
            _list.Insert(index, request);
            MSTrace.WriteLine(_trace, TraceEventType.Verbose, string.Format("MS: StatusQueue #{0} enqueued {1} ({2}) at {3}", _inst, request.ModelerName, PriorityString(request.Priority), index));
            // Wakes a waiting unloader; it stays set until Dequeue empties the list.
            _isNonEmpty.Set();
        }
        finally
        {
            _queueMutex.ReleaseMutex();
        }
    }

    // The first request, or null when the queue is empty or disposed.
    public StatusRequest Dequeue()
    {
        StatusRequest request = null;

        try
        {
            _queueMutex.WaitOne();

            if (!_disposed && _list.Count > 0)
            {
                request = _list[0] as StatusRequest;
                _list.RemoveAt(0);
            }
            // Once disposed, the event is never reset, so waiters keep waking and get null.
            if (!_disposed && _list.Count == 0)
            {
                _isNonEmpty.Reset();
            }
        }
        finally
        {
            _queueMutex.ReleaseMutex();
        }

        return request;
    }

    public void Clear()
    {
        try
        {
            _queueMutex.WaitOne();
            _list.Clear();
            if (!_disposed)
            {
                // Skipped after Dispose, which must leave the event set.
                _isNonEmpty.Reset();
            }
        }
        finally
        {
            _queueMutex.ReleaseMutex();
        }
    }

    // Wakes the waiting unloader for good; Dequeue then gives null.
    public void Dispose()
    {
        try
        {
            _queueMutex.WaitOne();
            _disposed = true;
            _list.Clear();
            // Set rather than reset, so every present and later waiter passes and sees the
            // disposed queue.
            _isNonEmpty.Set();
        }
        finally
        {
            _queueMutex.ReleaseMutex();
        }
    }
}
