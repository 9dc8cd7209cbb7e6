/*
 * Keeps a polling subscription to the modelers in modeler.setup and answers status requests from
 * it. Subscribe_imp, Unsubscribe_imp, SubscriptionChangeCurrentModeler_imp and
 * SubscriptionReset_imp rebuild the slow and fast timers under _timerMutex, reloading the setup
 * when its write time has moved. OnWorkerStatus caches each fetched status in the matching
 * Modeler, so GetCachedXmlStatusSynch and GetCachedStatusAsynchAll answer without a new fetch,
 * while GetXmlStatusSynch fetches directly. The mutex guards the modeler list and the timers, and
 * OnWorkerStatus raises ModelerStatus only after releasing it.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;

using ModelServerTypes;
using RemoteNotify;

namespace ModelServer
{
    // The status engine: the modelers of modeler.setup are polled by a slow timer (all modelers once per
    // SlowInterval) and a fast one (the current modeler once per FastInterval); the requests queue by priority,
    // the QueueUnloader's thread fetches each status, and every result is cached in its Modeler and raised as ModelerStatus.
    public partial class Status
    {
        /// <summary>
        /// Name of the modeler the fast timer polls; never null, and "" means no fast timer.
        /// </summary>
        private string _currentModeler = "";
        /// <summary>
        /// Write time of modeler.setup at the last load; a different time on disk triggers a
        /// reload.
        /// </summary>
        private DateTime _modelerSetupTime;

        public Status()
        {
            // Counts instances so trace lines can say which Status wrote them.
            _numinst++;
            _inst = _numinst;
            _trace = new TraceSource("TraceMSStatus", SourceLevels.Error);
            msio = ModelServerWinService.msio;
            bLogClientAPI = false;
            _version = Assembly.GetExecutingAssembly().GetName().Version.ToString();

            _stratadir = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            // _serverSubpath is static and must be set before construction, as OnStart does. A
            // null one leaves the server folder at CommonApplicationData itself, and an absolute
            // one replaces it, since Path.Combine keeps a rooted second path.
            _serverPath = Path.Combine(_stratadir, _serverSubpath == null ? "" : _serverSubpath);
            _modelerSetupPath = Path.Combine(Path.Combine(_serverPath, "modelers"), "modeler.setup");
            // The setup is loaded before any timer exists; polling starts only when Subscribe_imp
            // runs.
            LoadModelerSetup();

            // The slow timer polls all modelers every 30 seconds, the fast one the current modeler
            // every 5.
            _slowInterval = TimeSpan.FromSeconds(30);
            _fastInterval = TimeSpan.FromSeconds(5);
            _timerMutex = new Mutex();
            _simulate = false;
            _modelerTypes = "";

            _statusNotify = new StatusNotification();
            _statusQueue = new StatusQueue();
            _queueUnloader = new QueueUnloader(_statusQueue);
            _queueUnloader.StatusNotify = _statusNotify;
            // The unloader and the timers share one StatusQueue, and the unloader notifies through
            // the same StatusNotification that GetXmlStatusSynch uses.
            _thUnloader = new Thread(new ThreadStart(_queueUnloader.UnloadQueue));
            // A background thread does not keep the process alive at exit.
            _thUnloader.IsBackground = true;
            _thUnloader.Start();
        }

        // Reads modeler.setup again; a modeler kept under the same name and IP keeps its cached status.
        private void LoadModelerSetup()
        {
            ModelerSetupCollection setup = new ModelerSetupCollection(_modelerSetupPath);
            _modelerSetupTime = File.GetLastWriteTimeUtc(_modelerSetupPath);
            // On the first load there is nothing to carry over.
            if (_modelerSetup != null)
            {
                for (int i = 0; i < setup.ModelerList.Count; i++)
                {
                    Modeler modeler = setup.ModelerList.GetByIndex(i);
                    // E.g. "M1" at the same IP in the old and new file keeps its old Modeler
                    // object and so its cache; if its IP changed or it is new, the freshly read
                    // entry starts without cached data.
                    int old = _modelerSetup.ModelerList.IndexOfName(modeler.Name);
                    if (old >= 0 && _modelerSetup.ModelerList.GetByIndex(old).IPAddress == modeler.IPAddress)
                    {
                        setup.ModelerList.SetByIndex(i, _modelerSetup.ModelerList.GetByIndex(old));
                    }
                }
            }
            _modelerSetup = setup;
        }

        private void StartTimers()
        {
            // Only the slow timer gets a tick handler, so only it notices setup changes; its
            // requests go in at Low priority.
            _slowTimer = new StatusTimer("SlowTimer", _modelerSetup.ModelerList, _statusQueue, StatusPriority.Low, _slowInterval,
                new ModelerStatusHandler(OnWorkerStatus), new TimerTickHandler(OnSlowTimerTick));
            StartFastTimer();
        }

        private void StartFastTimer()
        {
            // With no current modeler, or one not in the list, there is no fast timer and only the
            // slow timer polls.
            int index = _modelerSetup.ModelerList.IndexOfName(_currentModeler);
            if (index >= 0)
            {
                // A one-entry list makes the fast timer poll just the current modeler, at Medium
                // priority.
                ModelersByName current = new ModelersByName();
                current.Add(_modelerSetup.ModelerList.GetByIndex(index));
                _fastTimer = new StatusTimer("FastTimer", current, _statusQueue, StatusPriority.Medium, _fastInterval,
                    new ModelerStatusHandler(OnWorkerStatus), null);
            }
        }

        private void StopTimers()
        {
            // Does nothing for a timer that is not running, so it can be called whether or not a
            // subscription exists.
            if (_slowTimer != null)
            {
                _slowTimer.Dispose();
                _slowTimer = null;
            }
            if (_fastTimer != null)
            {
                _fastTimer.Dispose();
                _fastTimer = null;
            }
        }

        // A changed modeler.setup (printers added, edited or deleted) restarts the polling over the new list.
        private void OnSlowTimerTick(string TimerName)
        {
            if (File.GetLastWriteTimeUtc(_modelerSetupPath) != _modelerSetupTime)
            {
                // The reset reloads the file, which refreshes _modelerSetupTime so the next tick
                // sees no change, and resubscribes with the same current modeler.
                SubscriptionReset_imp(_currentModeler);
            }
        }

        private void QueueRequest(string ModelerName, string ModelerIP, StatusPriority priority, string source)
        {
            StatusRequest request = new StatusRequest();
            request.ModelerName = ModelerName;
            request.ModelerIP = ModelerIP;
            request.Priority = priority;
            request.StatusDelegate = new ModelerStatusHandler(OnWorkerStatus);
            request.Source = source;
            // Each queued request gets a 1500 ms status timeout and reports back through
            // OnWorkerStatus.
            request.StatusTimeoutMS = 1500;
            _statusQueue.Enqueue(request);
        }

        // Each fetched status: cached in its Modeler (a copy of the XML file), then raised to the subscribers.
        private void OnWorkerStatus(string ModelerName, string FileName, string CmdResult, int CmdResultLength, bool DataCached, string Source)
        {
            try
            {
                // The mutex guards the list, which a reload can replace while fetches are running.
                _timerMutex.WaitOne();
                // A modeler no longer in the list is not cached, but its status is still raised
                // below.
                int index = _modelerSetup.ModelerList.IndexOfName(ModelerName);
                if (index >= 0)
                {
                    Modeler modeler = _modelerSetup.ModelerList.GetByIndex(index);
                    string cacheFile = "";
                    // An XML result (CmdResultLength 0) is copied to its own temp file in the same
                    // folder, so the cache does not depend on the caller's file; a command result
                    // caches no file, and XMLFile becomes "".
                    if (CmdResultLength == 0 && File.Exists(FileName))
                    {
                        cacheFile = Win32Util.GetTempFileName(Path.GetDirectoryName(FileName), "ms9");
                        File.Copy(FileName, cacheFile, true);
                    }
                    modeler.XMLFile = cacheFile;
                    modeler.CmdResult = CmdResult;
                    modeler.CmdResultLength = CmdResultLength;
                    modeler.HaveCachedData = true;
                    modeler.NumStatusRequests++;
                }
            }
            catch (Exception ex)
            {
                // A failed copy is traced, and the status is still raised below.
                MSTrace.WriteLine(_trace, TraceEventType.Error, string.Format("MS: Status #{0} caching {1}: {2}", _inst, ModelerName, ex.Message));
            }
            finally
            {
                _timerMutex.ReleaseMutex();
            }

            // _totalTime sums the gaps between events, so events at 0, 5 and 35 seconds give 35
            // seconds over 3 events; the first event only sets the start.
            _numEventsFired++;
            if (_lastEventFired != DateTime.MinValue)
            {
                _totalTime += DateTime.Now - _lastEventFired;
            }
            _lastEventFired = DateTime.Now;
            // Raised after the mutex is released, so subscribers' handlers run without holding it.
            raise_ModelerStatus(ModelerName, FileName, CmdResult, CmdResultLength, DataCached, Source);
        }

        public void GetXmlStatusSynch(string FileName, string ModelerName, string ModelerIP, ref string CmdResult, ref int CmdResultLength)
        {
            // Fetches now on the caller's thread, bypassing the queue and the cache; the finally
            // disposes the worker even when SaveXmlStatus throws.
            StatusWorker worker = new StatusWorker();
            try
            {
                worker.ModelerName = ModelerName;
                worker.ModelerIP = ModelerIP;
                worker.StatusNotify = _statusNotify;
                worker.ModelerRestrictList = _modelerTypes;
                CmdResult = worker.SaveXmlStatus(FileName);
                CmdResultLength = CmdResult.Length;
            }
            finally
            {
                worker.Dispose();
            }
        }

        public bool GetCachedXmlStatusSynch(string FileName, string ModelerName, string ModelerIP, ref string CmdResult, ref int CmdResultLength)
        {
            try
            {
                _timerMutex.WaitOne();
                int index = _modelerSetup.ModelerList.IndexOfName(ModelerName);
                // False for an unknown modeler or one that no status has come in for yet;
                // GetCachedStatusAsynchAll then queues a fetch.
                if (index < 0 || !_modelerSetup.ModelerList.GetByIndex(index).HaveCachedData)
                {
                    return false;
                }
                Modeler modeler = _modelerSetup.ModelerList.GetByIndex(index);
                // An empty XMLFile means the cached status is a command result, so only CmdResult
                // is handed back and FileName is left untouched.
                if (modeler.XMLFile != "")
                {
                    File.Copy(modeler.XMLFile, FileName, true);
                }
                CmdResult = modeler.CmdResult;
                CmdResultLength = modeler.CmdResultLength;
                return true;
            }
            finally
            {
                _timerMutex.ReleaseMutex();
            }
        }

        private void GetXmlStatusAsynch_imp(string ModelerName, string ModelerIP)
        {
            // Explicit requests go in at High priority, and the answer arrives later as
            // ModelerStatus.
            QueueRequest(ModelerName, ModelerIP, StatusPriority.High, "GetXmlStatusAsynch");
        }

        // The cached status of every modeler, as ModelerStatus with DataCached; a modeler without one is queued.
        private void GetCachedStatusAsynchAll_imp()
        {
            Modeler[] modelers;
            try
            {
                _timerMutex.WaitOne();
                // The snapshot is taken under the mutex, so a setup reload during the loop cannot
                // change the list being walked.
                modelers = new Modeler[_modelerSetup.ModelerList.Count];
                _modelerSetup.ModelerList.Values.CopyTo(modelers, 0);
            }
            finally
            {
                _timerMutex.ReleaseMutex();
            }

            foreach (Modeler modeler in modelers)
            {
                string fileName = Win32Util.GetTempFileName(Path.GetTempPath(), "ms9");
                string cmdResult = "";
                int cmdResultLength = 0;
                // The mutex is taken again for each modeler inside GetCachedXmlStatusSynch.
                if (GetCachedXmlStatusSynch(fileName, modeler.Name, modeler.IPAddress, ref cmdResult, ref cmdResultLength))
                {
                    if (cmdResultLength != 0)
                    {
                        File.Delete(fileName);
                    }
                    raise_ModelerStatus(modeler.Name, fileName, cmdResult, cmdResultLength, true, "GetCachedStatusAsynchAll");
                }
                else
                {
                    // With no cache yet, the temp file is not needed and a Medium-priority fetch
                    // is queued instead, so the status arrives later through OnWorkerStatus.
                    File.Delete(fileName);
                    QueueRequest(modeler.Name, modeler.IPAddress, StatusPriority.Medium, "GetCachedStatusAsynchAll");
                }
            }
        }

        private void Subscribe_imp(string CurrentModeler, string ImmediateModeler)
        {
            try
            {
                _timerMutex.WaitOne();
                // Timers are rebuilt from scratch, so a second Subscribe replaces the old
                // subscription rather than adding one.
                StopTimers();
                _currentModeler = CurrentModeler == null ? "" : CurrentModeler;
                if (File.GetLastWriteTimeUtc(_modelerSetupPath) != _modelerSetupTime)
                {
                    LoadModelerSetup();
                }
                StartTimers();

                // The immediate modeler, if named and listed, is fetched at High priority without
                // waiting for a timer; null or "" queues nothing.
                int index = _modelerSetup.ModelerList.IndexOfName(ImmediateModeler == null ? "" : ImmediateModeler);
                if (index >= 0)
                {
                    QueueRequest(ImmediateModeler, _modelerSetup.ModelerList.GetByIndex(index).IPAddress, StatusPriority.High, "Subscribe");
                }
            }
            finally
            {
                _timerMutex.ReleaseMutex();
            }
        }

        private void Unsubscribe_imp()
        {
            try
            {
                _timerMutex.WaitOne();
                StopTimers();
                // Requests still waiting in the queue are dropped along with the timers.
                _statusQueue.Clear();
            }
            finally
            {
                _timerMutex.ReleaseMutex();
            }
        }

        private void SubscriptionChangeCurrentModeler_imp(string ModelerName)
        {
            try
            {
                _timerMutex.WaitOne();
                _currentModeler = ModelerName == null ? "" : ModelerName;
                // The fast timer is rebuilt only while subscribed; otherwise only the name
                // changes.
                if (_slowTimer != null)
                {
                    if (_fastTimer != null)
                    {
                        _fastTimer.Dispose();
                        _fastTimer = null;
                    }
                    StartFastTimer();
                }
            }
            finally
            {
                _timerMutex.ReleaseMutex();
            }
        }

        private void SubscriptionReset_imp(string CurrentModeler)
        {
            try
            {
                // A Mutex can be taken again by the thread that holds it, so the nested WaitOne in
                // Subscribe_imp does not block; each WaitOne is paired with its own ReleaseMutex.
                _timerMutex.WaitOne();
                // Reloads unconditionally, unlike Subscribe_imp's time check; the immediate
                // modeler is "", so nothing is fetched at once.
                LoadModelerSetup();
                Subscribe_imp(CurrentModeler, "");
            }
            finally
            {
                _timerMutex.ReleaseMutex();
            }
        }

        public void TestNotify(string TestSubject, string TestMessage, NotifySettings Settings, ref string ErrorString)
        {
            ErrorString = _statusNotify.SendTestMessage(TestSubject, TestMessage, Settings);
        }

        public void DoDispose()
        {
            Dispose();
        }

        public void Dispose()
        {
            // A second call does nothing.
            if (_disposed)
            {
                return;
            }
            _disposed = true;
            // Timers stop and the queue is emptied before the queue itself is disposed.
            Unsubscribe_imp();
            _statusQueue.Dispose();
            for (int i = 0; i < _modelerSetup.ModelerList.Count; i++)
            {
                _modelerSetup.ModelerList.GetByIndex(i).XMLFile = "";
            }
            _modelerSetup.Dispose();
            GC.SuppressFinalize(this);
        }
    }
}
