/*
 * Carries one status request through the queue: the modeler's name and IP, priority, the handler
 * that receives results, a source tag, a timeout in milliseconds, and a modeler index for
 * synchronous calls. QueueUnloader copies the name, IP, source, timeout and handler onto a
 * StatusWorker.
 */
using System;

using ModelServerTypes;

public class StatusRequest
{
    private int _inst;
    static int _numinst = 0;

    private string _modelerName;
    private string _modelerIP;
    private StatusPriority _priority;
    private ModelerStatusHandler _statusDelegate;

    private int _modelerIndex;  // only used for synch calls

    private string _source;

    private int _statusTimeoutMS;

    /// <summary>
    /// Each instance takes the next value of a counter shared by all requests, so InstIndex is 1
    /// for the first one built. Source starts empty rather than null.
    /// </summary>
    public StatusRequest()
    {
        _numinst++;
        _inst = _numinst;
        _source = "";
    }

    public int InstIndex
    {
        get { return _inst; }
    }

    public string ModelerName
    {
        get { return _modelerName; }
        set { _modelerName = value; }
    }
    public string ModelerIP
    {
        get { return _modelerIP; }
        set { _modelerIP = value; }
    }
    public StatusPriority Priority
    {
        get { return _priority; }
        set { _priority = value; }
    }
    public ModelerStatusHandler StatusDelegate
    {
        get { return _statusDelegate; }
        set { _statusDelegate = value; }
    }

    public int ModelerIndex
    {
        get { return _modelerIndex; }
        set { _modelerIndex = value; }
    }

    public string Source
    {
        get { return _source; }
        set { _source = value; }
    }

    public int StatusTimeoutMS
    {
        get { return _statusTimeoutMS; }
        set { _statusTimeoutMS = value; }
    }

    public void ReleaseUnmanaged() 
    {
        System.GC.SuppressFinalize(this);
    }
}
