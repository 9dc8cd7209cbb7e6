/*
 * Queue of StatusRequest objects shared across threads. _list holds the requests under
 * _queueMutex, and WaitForNonEmpty blocks on the manual-reset event _isNonEmpty.
 */
using ModelServerTypes;

using System;
using System.Collections;
using System.Threading;
using System.Diagnostics;



public partial class StatusQueue : System.IDisposable
{
    private int _inst;
    static int _numinst = 0;

    private TraceSource _trace;

    private Mutex _queueMutex;
    private ManualResetEvent _isNonEmpty;

    private ArrayList _list;


    private bool _disposed = false;
   
    public void WaitForNonEmpty()
    {
        _isNonEmpty.WaitOne();
       
    }

    public int NumTimesInQueue(StatusRequest request)
    {
        string modeler = request.ModelerName;

        int count = 0;

        try
        {
            _queueMutex.WaitOne();

            IEnumerator en = _list.GetEnumerator();
            while (en.MoveNext())
            {
                // Matches by modeler name only, using ordinal, case-sensitive equality. For
                // example, two queued requests for "A" and one for "B" give 2 for a request named
                // "A" and 0 for "a". A queued entry with a null name throws here, though the
                // finally block still releases the mutex.
                if ((en.Current as StatusRequest).ModelerName.Equals(modeler))
                {
                    count++;
                }
            }
        }
        finally
        {
            _queueMutex.ReleaseMutex();
        }

        return count;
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
