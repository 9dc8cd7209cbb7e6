/*
 * Fronts modeler status requests for clients. Name-based entry points look the modeler up in
 * _modelerSetup.ModelerList and pass its IP to the matching overload. Most public methods then
 * wrap a private _imp method in a delegate and start it with BeginInvoke, so they return at once
 * and hand no result back. Display-unit changes are serialized with StatusWorker.mutStatus, and
 * ModelerRestrictList is passed on to the QueueUnloader when one exists.
 */
using System;
using System.Collections;
using System.Configuration;
using System.Diagnostics;
using System.Threading;

using ModelServerTypes;

using RemoteNotify;

namespace ModelServer
{
    public partial class Status : IStatus, IDisposable
    {
        public enum CleanupType
        {
            ThisProcess = 1,
            StoppedProcesses = 0
        };

        private static int _numinst = 0;

        public static string _serverSubpath;

        public static KeyValueConfigurationCollection AppSettings;

        private ModelServerIO msio;
        private bool bLogClientAPI;

        private StatusQueue _statusQueue;
        private QueueUnloader _queueUnloader;
        private Thread _thUnloader;
        private RemoteNotify.StatusNotification _statusNotify;

        private TimeSpan _slowInterval, _fastInterval;
        private StatusTimer _slowTimer, _fastTimer;

        private Mutex _timerMutex;

        private ModelerSetupCollection _modelerSetup;
        private string _stratadir;
        private string _modelerSetupPath;
        private string _serverPath;

        private bool _simulate;
        private string _modelerTypes;

        private int _inst;

        TraceSource _trace;

        static DateTime _lastEventFired;
        static TimeSpan _totalTime;

        static uint _numEventsFired;

        /// <summary>
        /// Returns false when no modeler setup is loaded or the name resolves to an index outside
        /// 0..Count-1. Otherwise the result, with CmdResult and CmdResultLength, comes from the
        /// overload that also takes the modeler's IP address.
        /// </summary>
        public bool GetCachedXmlStatusSynch(string FileName, string ModelerName, ref String CmdResult, ref int CmdResultLength)
        {
            if (_modelerSetup == null) return (false);

            int index = _modelerSetup.ModelerList.IndexOfName(ModelerName);

            if (0 <= index && index < _modelerSetup.ModelerList.Count)
            {
                Modeler modeler = _modelerSetup.ModelerList.GetByIndex(index);

                string modelerIP = modeler.IPAddress;

                return (GetCachedXmlStatusSynch(FileName, ModelerName, modelerIP, ref CmdResult, ref CmdResultLength));

            }

            return false;
        }


        /// <summary>
        /// Uses the same name lookup as GetCachedXmlStatusSynch, but an unknown name or a missing
        /// setup is ignored silently, since there is no return value to report it.
        /// </summary>
        public void GetXmlStatusAsynch(string ModelerName)
        {
            if (_modelerSetup == null) return;

            int index = _modelerSetup.ModelerList.IndexOfName(ModelerName);

            if (0 <= index && index < _modelerSetup.ModelerList.Count)
            {
                Modeler modeler = _modelerSetup.ModelerList.GetByIndex(index);

                string modelerIP = modeler.IPAddress;

                GetXmlStatusAsynch(ModelerName, modelerIP);


            }

        }

        private delegate void GetXmlStatusAsynchHandler(string ModelerName, string ModelerIP);
        public virtual void GetXmlStatusAsynch(string ModelerName, string ModelerIP)
        {

            GetXmlStatusAsynchHandler getStatus = new GetXmlStatusAsynchHandler(GetXmlStatusAsynch_imp);

            // BeginInvoke runs GetXmlStatusAsynch_imp on a thread-pool thread with no callback or
            // state, so this returns before the request is made.
            getStatus.BeginInvoke(ModelerName, ModelerIP, null, null);
        }

        private delegate void GetCachedStatusAsynchAllHandler();
        public virtual void GetCachedStatusAsynchAll()
        {
            GetCachedStatusAsynchAllHandler pMethod = new GetCachedStatusAsynchAllHandler(GetCachedStatusAsynchAll_imp);

            pMethod.BeginInvoke(null, null);

        }



        private delegate void SetDisplayUnitsHandler(string DisplayUnits);
        public virtual void SetDisplayUnits(string DisplayUnits)
        {
            SetDisplayUnitsHandler setter = new SetDisplayUnitsHandler(SetDisplayUnits_imp);

            setter.BeginInvoke(DisplayUnits, null, null);

        }

        /// <summary>
        /// Runs on a thread-pool thread. Holding StatusWorker.mutStatus keeps the optional debug
        /// command and the StatusWorker update together, relative to other code that takes the same
        /// mutex. The finally block releases the mutex even if either step throws, for example when
        /// DisplayUnits is null and StatusWorker.SetDisplayUnits calls ToLower on it.
        /// </summary>
        private void SetDisplayUnits_imp(string DisplayUnits)
        {
            try
            {
                StatusWorker.mutStatus.WaitOne();

                if(ModelServerWinService.bDebugTclStatus)
                {
                    // For example, "Metric" produces "set displayUnits Metric"; the value is
                    // lowercased only later, in StatusWorker.
                    string cmd = String.Format("set displayUnits {0}", DisplayUnits);
                    Module1.doSpdqCmd(cmd, null, 0);
                }

                StatusWorker.SetDisplayUnits(DisplayUnits);
            }
            finally
            {
                StatusWorker.mutStatus.ReleaseMutex();

            }
        }

        public virtual event ModelerStatusHandler ModelerStatus;

        protected void raise_ModelerStatus(string ModelerName, string FileName, string CmdResult, int CmdResultLength, bool DataCached, string Source)
        {
            // Copying the event to a local first means a handler removed on another thread between
            // the null check and the call cannot cause a NullReferenceException.
            ModelerStatusHandler tmp = ModelerStatus;
            if (tmp != null) tmp(ModelerName, FileName, CmdResult, CmdResultLength, DataCached, Source);
        }

#region ModelServerWebService interface

        delegate void SubscribeHandler(string CurrentModeler, string ImmediateModeler);

        delegate void UnsubscribeHandler();
        delegate void SubscriptionChangeCurrentModelerHandler(string ModelerName);
        delegate void SubscriptionResetHandler(string CurrentModeler);

        /// <summary>
        /// The shorter Subscribe overloads pass empty strings for the omitted modeler names. They
        /// all end in the two-argument form, which runs Subscribe_imp asynchronously.
        /// </summary>
        public virtual void Subscribe()
        {
            string CurrentModeler = "";
            string ImmediateModeler = "";

            Subscribe(CurrentModeler, ImmediateModeler);
        }
        public virtual void Subscribe(string CurrentModeler)
        {
            string ImmediateModeler = "";

            Subscribe(CurrentModeler, ImmediateModeler);
        }
        public virtual void Subscribe(string CurrentModeler, string ImmediateModeler)
        {
            SubscribeHandler start = new SubscribeHandler(Subscribe_imp);

            start.BeginInvoke(CurrentModeler, ImmediateModeler, null, null);

        }

        public virtual void Unsubscribe()
        {
            UnsubscribeHandler stop = new UnsubscribeHandler(Unsubscribe_imp);

            stop.BeginInvoke(null, null);

        }

        /// <summary>
        /// Unlike Unsubscribe, this runs Unsubscribe_imp on the calling thread and returns only
        /// after it finishes, so its exceptions reach the caller.
        /// </summary>
        public virtual void UnsubscribeSynch()
        {
            Unsubscribe_imp();
        }

        public virtual void SubscriptionChangeCurrentModeler(string ModelerName)
        {
            SubscriptionChangeCurrentModelerHandler changer = new SubscriptionChangeCurrentModelerHandler(SubscriptionChangeCurrentModeler_imp);

            changer.BeginInvoke(ModelerName, null, null);

        }

        public virtual void SubscriptionReset(string CurrentModeler)
        {
            SubscriptionResetHandler reset = new SubscriptionResetHandler(SubscriptionReset_imp);

            reset.BeginInvoke(CurrentModeler, null, null);

        }

        /// <summary>
        /// Write-only. The value is always kept in _modelerTypes, but it reaches the queue unloader
        /// only if _queueUnloader already exists when this is set.
        /// </summary>
        public string ModelerRestrictList
        {
            set
            {
                _modelerTypes = value;
                if (_queueUnloader != null)
                {
                    _queueUnloader.ModelerRestrictList = value;
                }
            }
        }

        public virtual void SetNotifySettings(NotifySettings settings)
        {
            // A null settings object, or no notifier yet, leaves the current settings unchanged.
            if(_statusNotify!=null && settings!=null)
            {
                _statusNotify.Settings = settings;
            }
        }


        /// <summary>
        /// Gets the slow / all modeler polling interval
        /// </summary>
        public virtual TimeSpan SlowInterval
        {
            get { return _slowInterval; }
            // Setting an interval only stores it; these setters do not touch _slowTimer or
            // _fastTimer.
            set { _slowInterval = value; }
        }
        /// <summary>
        /// Gets the fast / current-modeler polling interval
        /// </summary>
        public virtual TimeSpan FastInterval
        {
            get { return _fastInterval; }
            set { _fastInterval = value; }
        }

        public virtual string Version
        {
            get { return (_version); }
        }

#endregion

        private string _version;

        private bool _disposed = false;

        /// <summary>
        /// Only suppresses finalization of this object; it frees no resource itself.
        /// </summary>
        public void ReleaseUnmanaged() 
        {
            System.GC.SuppressFinalize(this);
        }
    }
}
