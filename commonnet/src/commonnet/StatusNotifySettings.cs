/*
 * Holds the e-mail notification settings as mutable fields behind pass-through properties. Because
 * the class is [Serializable], all five fields are written and read together whenever an object
 * holding it is binary-serialized. DebugDump writes each field to debug output, one line per
 * recipient and per modeler.
 */
using System;
using System.Collections.Specialized;
using System.Diagnostics;

namespace commonnet
{
    /// <summary>
    /// E-mail notification settings for modeler status changes (the GUI side of ModelServerTypes.NotifySettings).
    /// </summary>
    [Serializable]
    public class StatusNotifySettings
    {
        private string _smtpServer;
        /// <summary>
        /// A NameValueCollection can hold several values under one key; its indexer, as used in
        /// DebugDump, returns them joined with commas.
        /// </summary>
        private NameValueCollection _eMailRecipients;
        private bool _enabled;
        private string _fromEmail;
        private StringCollection _modelers;

        /// <summary>
        /// The defaults are empty strings and empty collections, not null, so a new instance can be
        /// dumped or iterated at once; the setters still accept null, which is why DebugDump tests
        /// both collections.
        /// </summary>
        public StatusNotifySettings()
        {
            _smtpServer = "";
            _eMailRecipients = new NameValueCollection();
            _enabled = false;
            _fromEmail = "";
            _modelers = new StringCollection();
        }

        public string SMTPServer
        {
            get { return _smtpServer; }
            set { _smtpServer = value; }
        }

        public NameValueCollection EMailRecipients
        {
            get { return _eMailRecipients; }
            set { _eMailRecipients = value; }
        }

        public bool Enabled
        {
            get { return _enabled; }
            set { _enabled = value; }
        }

        public string FromEmail
        {
            get { return _fromEmail; }
            set { _fromEmail = value; }
        }

        public StringCollection Modelers
        {
            get { return _modelers; }
            // Replaces the reference: a caller still holding the old collection no longer edits
            // these settings.
            set { _modelers = value; }
        }

        /// <summary>
        /// Debug.WriteLine emits only in builds with DEBUG defined; prefix names the caller, so
        /// dumps from several places can be told apart.
        /// </summary>
        public void DebugDump(string prefix)
        {
            Debug.WriteLine("CATEX: --- StatusNotifySettings dump ---");
            Debug.WriteLine(string.Format("CATEX: ({0})", prefix));
            Debug.WriteLine(string.Format("CATEX: SMTPServer = {0}", _smtpServer));
            if (_eMailRecipients != null)
            {
                foreach (string key in _eMailRecipients.AllKeys)
                {
                    Debug.WriteLine(string.Format("CATEX: EMail {0} = {1}", key, _eMailRecipients[key]));
                }
            }
            Debug.WriteLine(string.Format("CATEX: FromEmail = {0}", _fromEmail));
            Debug.WriteLine(string.Format("CATEX: Enabled = {0}", _enabled));
            if (_modelers != null)
            {
                foreach (string modeler in _modelers)
                {
                    Debug.WriteLine(string.Format("CATEX: Modeler {0}", modeler));
                }
            }
        }
    }
}
