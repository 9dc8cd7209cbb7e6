/*
 * Holds the e-mail notification settings. The constructor fills in the SMTP server, the sender and
 * one recipient from the local machine registry, sets the modeler list to the single entry "*",
 * and builds the config file path from the folder of the executing assembly. The trace source is
 * not serialized and is rebuilt through IDeserializationCallback, so tracing still works after a
 * copy is restored. The CatEx flag is static, so every instance shares it and the last constructor
 * call sets it.
 */
using System;
using System.Diagnostics;
using System.Text;
using System.IO;
using System.Collections.Specialized;
using System.Reflection;
using System.Threading;
using System.Runtime.Serialization;
using Microsoft.Win32;

namespace ModelServerTypes
{
    [SerializableAttribute()]
    public class NotifySettings : IDeserializationCallback
    {
        private string _sSmtpServer = "";
        private EMailRecipients _colEMailList;
        private string _sFrom = "";
        private bool _bEnabled;
        private string _sConfigFile = "";
        private string _sSubjectPrefix = "";
        private StringCollection _colModelerList;
        /// <summary>
        /// Static: each constructor overwrites it, so the value from the most recently built
        /// instance applies to all instances.
        /// </summary>
        private static bool _bIsCatEx;

        /// <summary>
        /// Excluded from serialization and recreated in OnDeserialization; without that, DebugDump
        /// would dereference null after a restore.
        /// </summary>
        [NonSerialized]
        private TraceSource _trace;
        
        private Translator _delTransStatus;
        
        /// <summary>
        /// Counts constructions in the process, and _inst keeps this instance's number so that
        /// constructor and finalizer trace lines can be paired.
        /// </summary>
        private static int    _numinst = 0;
        private int _inst = 0;


        public NotifySettings(string sBaseConfigFileName, bool bLocalizeConfig, bool bIsCatEX, Translator delTransStatus)
        {
            _numinst += 1;
            _inst = _numinst;
            _trace = new System.Diagnostics.TraceSource("TraceMSNotify", System.Diagnostics.SourceLevels.Error);
            int nThreadID = System.Threading.Thread.CurrentThread.ManagedThreadId;
            MSTrace.WriteLine(_trace, System.Diagnostics.TraceEventType.Verbose, string.Format("MST: [{0}] NotifySettings constructor #{1}", Convert.ToString(nThreadID), Convert.ToString(_inst)));
            
            // Fill in remote notification settings from the registry

            _colEMailList = new EMailRecipients();
            RegistryKey key = Registry.LocalMachine;
            // If the key is absent, notifications stay disabled and the server, the sender and the
            // recipient list stay empty.
            RegistryKey testKey = key.OpenSubKey("Software\\Brisavia, Inc.\\ModelServer");    
            if (testKey != null)
            {
                string eMailTo   = (string)testKey.GetValue("RNTo");
                string eMailFrom = (string)testKey.GetValue("RNFrom");
                string SmtpServer = (string)testKey.GetValue("RNSmtpServer");
                string enabled = (string)testKey.GetValue("RNEnabled");

                // Only the string "true", in any case, enables notifications; a missing value or
                // any other text leaves them off.
                if (enabled != null && enabled.ToLower() == "true")
                {
                    _bEnabled = true;

                    if (eMailTo!=null && eMailFrom!=null && SmtpServer!=null)
                    {
                        // Enabled can end up true with no server or recipient, because the three
                        // values are used only when all of them are present and non-empty.
                        if (eMailTo != "" && eMailFrom != "" && SmtpServer != "")
                        {
                            _colEMailList.Add( new EMailRecipient(eMailTo, true) );
                            _sFrom = eMailFrom;
                            _sSmtpServer = SmtpServer;
                        }
                    }
                }
            }

            _colModelerList = new StringCollection();
            _colModelerList.Add("*");

            StringBuilder sbNew = new StringBuilder();
            Assembly A = Assembly.GetExecutingAssembly();
            // Location is the path of the assembly file, so Parent is its folder. For an assembly
            // in C:\App and the base name "Notify", the path is C:\App\Notify.config.
            DirectoryInfo nfsi = new DirectoryInfo(A.Location);
            try
            {
                sbNew.AppendFormat(@"{0}\{1}.config", nfsi.Parent.FullName, sBaseConfigFileName);
                if (bLocalizeConfig)
                {
                    // When the base file exists and the UI culture is not en-US, LocalizeFilename
                    // uses a sibling such as Notify.fr-FR.config if it exists, or else
                    // Notify.fr.config for the parent culture.
                    _sConfigFile = IntlUtil.LocalizeFilename(sbNew.ToString());
                }
                else
                {
                    _sConfigFile = sbNew.ToString();
                }
            }
            catch (Exception E)
            {
                // On failure ConfigFile stays an empty string and the error is only traced.
                MSTrace.WriteLine(_trace, System.Diagnostics.TraceEventType.Error, string.Format("MST: [{0}] NotifySettings constructor", E.Message) );
            }

            // Read through the resource manager, so the prefix follows the current UI culture
            // unless Resources.Culture is set.
            _sSubjectPrefix = ModelServerTypes.Properties.Resources.SubjectPrefix;

            _bIsCatEx = bIsCatEX;
            _delTransStatus = delTransStatus;
        }

        // Override the destructor to get a little debug support out of it at the the moment
        ~NotifySettings()
        {
            int nThreadID = System.Threading.Thread.CurrentThread.ManagedThreadId;
            MSTrace.WriteLine(_trace, System.Diagnostics.TraceEventType.Verbose, string.Format("MST: [{0}] NotifySettings destructor #{1}", Convert.ToString(nThreadID), Convert.ToString(_inst)));
        }

        #region IDeserializationCallback Members

        void IDeserializationCallback.OnDeserialization(object sender)
        {
            // Uses the same source name and default level as the constructor, so trace
            // configuration applies to restored objects in the same way.
            _trace = new System.Diagnostics.TraceSource("TraceMSNotify", System.Diagnostics.SourceLevels.Error);
        }

        #endregion

        // public methods/properties for access to this classes members
        public string SmtpServer
        {
            get { return _sSmtpServer; }
            set { _sSmtpServer = value; }
        }

        public EMailRecipients EMailList
        {
            get { return _colEMailList; }
            set { _colEMailList = value; }
        }

        public string From
        {
            get { return _sFrom; }
            set { _sFrom = value; }
        }

        public bool Enabled
        {
            get { return _bEnabled; }
            set { _bEnabled = value; }
        }

        // path of the notification config file
        public string ConfigFile
        {
            get { return _sConfigFile; }
            set { _sConfigFile = value; }
        }

        // subject prefix is the beginning of the eMail's subject line
        public string SubjectPrefix
        {
            get { return _sSubjectPrefix; }
            set { _sSubjectPrefix = value; }
        }

        // list the modelers that need to report status
        public StringCollection ModelerList
        {
            get { return _colModelerList; }
            set { _colModelerList = value; }
        }

        public Translator TransStatus
        {
            get { return _delTransStatus; }
        }

        public static bool IsCatEx
        {
            get { return _bIsCatEx; }
        }

        // holistic dump of the entire structure
        public void DebugDump(string sPrefix)
        {
            // The source is created at Error level, so the dump appears only when configuration
            // raises the TraceMSNotify switch to Verbose. The lines go to the global Trace
            // listeners, not to the source's listeners.
            if (_trace.Switch.ShouldTrace(System.Diagnostics.TraceEventType.Verbose))
            {
                Trace.WriteLine("RemNot: --- NotifySettings dump ---");
                Trace.WriteLine(string.Format("RemNot: ({0})", sPrefix));
                Trace.WriteLine(string.Format("RemNot: SmtpServer = {0}", _sSmtpServer));
                Trace.WriteLine(string.Format("RemNot: EMailList: {0}", _colEMailList.ToString() ));
                Trace.WriteLine(string.Format("RemNot: From = {0}", _sFrom));
                Trace.WriteLine(string.Format("RemNot: Enabled = {0}", _bEnabled.ToString()));
                Trace.WriteLine(string.Format("RemNot: ConfigFile = {0}", _sConfigFile));
                Trace.WriteLine(string.Format("RemNot: SubjectPrefix = {0}", _sSubjectPrefix));
                Trace.WriteLine("RemNot: ModelerList");
                foreach (string sModelerUDN in _colModelerList)
                {
                    Trace.WriteLine(string.Format("RemNot: {0}", sModelerUDN));
                }
            }
        }
    }
}
