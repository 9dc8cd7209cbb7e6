/*
 * Performs one status fetch of a modeler. GetStatus, run on its own thread, gets a temp file name,
 * calls SaveXmlStatus, raises ModelerStatus with the file and any error text, and then sets
 * WorkDone. SaveXmlStatus fetches the raw status through the shared RPC client, converts it with
 * StatusFileReader into XML, reads modelerState from it, and reports that state to the
 * notification. All workers share one static Mutex, so only one fetch runs at a time.
 */
using ModelServerTypes;

using System;
using System.IO;
using System.Diagnostics;
using System.Threading;
using System.Xml;

using StatusFileTypes;

// One status fetch: the printer's status file is fetched, saved as the status XML (StatusFileTypes' StatusFileReader),
// the state handed to the notification, and the XML file raised through ModelerStatus (the subscriber deletes it).
public partial class StatusWorker
{
    /// <summary>
    /// The mutex, display units and RPC client are static and shared by every worker.
    /// </summary>
    static StatusWorker()
    {
        mutStatus = new Mutex();
        m_DisplayUnits = "inches";
        _rpcStatusClient = new RpcStatusClientWrapper();
    }

    public StatusWorker()
    {
        _numinst++;
        _inst = _numinst;
        _trace = new TraceSource("TraceMSStatus", SourceLevels.Error);
        m_WorkDone = new ManualResetEvent(false);
        m_ModelerName = "";
        m_ModelerIP = "";
        m_Source = "";
        _tempPath = Path.GetTempPath();
        _modelerTypes = "";
        // Default fetch timeout of 1500 ms.
        _statusTimeoutMS = 1500;
    }

    // Thread entry of the QueueUnloader: fetch, raise ModelerStatus, then signal WorkDone.
    public void GetStatus()
    {
        try
        {
            string xmlFile = Win32Util.GetTempFileName(_tempPath, "ms9");
            string cmdResult = SaveXmlStatus(xmlFile);
            // The length of cmdResult tells the subscriber whether xmlFile holds a status; on
            // error the file name is still passed, but the file is already deleted.
            raise_ModelerStatus(m_ModelerName, xmlFile, cmdResult, cmdResult.Length, false, m_Source);
        }
        catch (Exception ex)
        {
            MSTrace.WriteLine(_trace, TraceEventType.Error, string.Format("MS: StatusWorker #{0} {1}: {2}", _inst, m_ModelerName, ex.ToString()));
        }
        finally
        {
            // WorkDone is set in finally, so the waiting unloader wakes even when the fetch
            // throws.
            m_WorkDone.Set();
        }
    }

    // Writes the modeler's status XML into xmlFile; returns "" when written, else the error (xmlFile then does not exist).
    public string SaveXmlStatus(string xmlFile)
    {
        string cmdResult = "";
        // Stays "Disconnected" on every error path, so the notification sees a lost modeler as a
        // change of state.
        string state = "Disconnected";
        string rawFile = Win32Util.GetTempFileName(_tempPath, "ms9");

        try
        {
            mutStatus.WaitOne();

            // A non-zero result means no status file came back.
            if (_rpcStatusClient.GetStatusFile(m_ModelerName, m_ModelerIP, _statusTimeoutMS, rawFile) != 0)
            {
                cmdResult = string.Format("Error: Unable to establish a connection to {0} ({1})", m_ModelerName, m_ModelerIP);
            }
            else
            {
                StsFileStatus sfs;
                using (StatusFileReader reader = new StatusFileReader(rawFile))
                {
                    reader.ModelerRestrictList = _modelerTypes;
                    sfs = reader.SaveXML(xmlFile, m_ModelerName, m_ModelerIP, m_DisplayUnits);
                }
                if (sfs == StsFileStatus.Success)
                {
                    XmlDocument doc = new XmlDocument();
                    doc.Load(xmlFile);
                    XmlAttribute attr = doc.SelectSingleNode("/Status/ExtractedStatus/@modelerState") as XmlAttribute;
                    // A missing modelerState attribute gives "", which still counts as a state for
                    // the notification.
                    state = attr == null ? "" : attr.Value;
                }
                else if (new FileInfo(rawFile).Length == 0)
                {
                    cmdResult = string.Format("Error: Not responding: {0} ({1})", m_ModelerName, m_ModelerIP);
                }
                else if (sfs == StsFileStatus.Disconnected)
                {
                    cmdResult = string.Format("Error: Invalid printer: {0} ({1})", m_ModelerName, m_ModelerIP);
                }
                else
                {
                    cmdResult = string.Format("Error: Unreadable status of {0} ({1})", m_ModelerName, m_ModelerIP);
                }
            }
        }
        finally
        {
            mutStatus.ReleaseMutex();
            // The raw file is deleted whatever the outcome; the mutex is released first so other
            // workers are not held up by the delete.
            File.Delete(rawFile);
        }

        if (cmdResult.Length != 0)
        {
            // On any error the partial XML file is removed, so an error result never comes with a
            // file.
            File.Delete(xmlFile);
        }
        if (_statusNotify != null)
        {
            _statusNotify.ModelerStateChanged(m_ModelerName, m_ModelerIP, state);
        }
        return cmdResult;
    }

    public void Dispose()
    {
        if (!_disposed)
        {
            _disposed = true;
            // Dropping the subscribers stops events from being raised after disposal.
            ModelerStatus = null;
            m_WorkDone.Close();
        }
    }
}
