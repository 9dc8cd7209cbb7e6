/*
 * Sends e-mail when a modeler's state changes, following the NotifySettings held in Settings.
 * ModelerStateChanged is called with each fetched state; it remembers the last state per modeler
 * and mails only on a real change, for a modeler that the settings cover. SendTestMessage uses the
 * same Send path but returns the error text instead of logging it. Send builds one MailMessage for
 * every address of EMailList and splits SmtpServer into host and port before handing the mail to
 * an SmtpClient.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Net.Mail;
using System.Text;

using ModelServerTypes;

namespace RemoteNotify
{
    // E-mail notice of modeler state changes, per the NotifySettings of the remote notification options:
    // a mail to every address of EMailList when a modeler of ModelerList ("*" = all) changes state.
    public class StatusNotification
    {
        private NotifySettings _settings;
        /// <summary>
        /// Last state seen per modeler name; it is written on every call, so it holds the newest
        /// state even when no mail goes out.
        /// </summary>
        private Hashtable _lastStates;
        private TraceSource _trace;

        public StatusNotification()
        {
            _lastStates = new Hashtable();
            _trace = new TraceSource("TraceMSNotify", SourceLevels.Error);
        }

        public NotifySettings Settings
        {
            get { return _settings; }
            set { _settings = value; }
        }

        // Called with each status fetched; mails the change when the state differs from the last one of that modeler.
        public void ModelerStateChanged(string modelerName, string modelerIP, string state)
        {
            string lastState;
            lock (_lastStates)
            {
                // The read and the write happen under one lock, so two threads reporting the same
                // modeler cannot both see the same old state.
                lastState = _lastStates[modelerName] as string;
                _lastStates[modelerName] = state;
            }

            // Settings is read once into a local, so a concurrent change of Settings cannot mix
            // two configurations within one notice.
            NotifySettings settings = _settings;
            // A null lastState means this is the first status of the modeler, which is only
            // recorded. For example, "Idle" then "Idle" sends nothing, and "Idle" then "Building"
            // sends one mail.
            if (lastState == null || lastState == state || settings == null || !settings.Enabled)
            {
                return;
            }
            if (!settings.ModelerList.Contains("*") && !settings.ModelerList.Contains(modelerName))
            {
                return;
            }

            // With prefix "[MS] ", modeler "M1" and state "Building", the subject is "[MS] M1:
            // Building", passed through TransStatus.
            string subject = string.Format("{0}{1}: {2}", settings.SubjectPrefix, modelerName, TransStatus(settings, state));
            string body = string.Format("{0} ({1}): {2} -> {3}\r\n{4}", modelerName, modelerIP,
                TransStatus(settings, lastState), TransStatus(settings, state), DateTime.Now.ToString());
            // A failed send is only traced, so the status fetch that called in goes on.
            try
            {
                Send(settings, subject, body);
            }
            catch (Exception ex)
            {
                MSTrace.WriteLine(_trace, TraceEventType.Error, string.Format("RemNot: notice for {0} not sent: {1}", modelerName, ex.Message));
            }
        }

        // The test message of the notification options; returns "" when sent, else the error.
        public string SendTestMessage(string subject, string message, NotifySettings settings)
        {
            try
            {
                Send(settings, subject, message);
                return "";
            }
            catch (Exception ex)
            {
                // The outer message and every inner message are joined with spaces, so the options
                // dialog shows the whole cause chain.
                StringBuilder sb = new StringBuilder(ex.Message);
                for (Exception inner = ex.InnerException; inner != null; inner = inner.InnerException)
                {
                    sb.AppendFormat(" {0}", inner.Message);
                }
                return sb.ToString();
            }
        }

        private static string TransStatus(NotifySettings settings, string state)
        {
            // With no TransStatus delegate set, the raw state string is shown.
            return settings.TransStatus == null ? state : settings.TransStatus(state);
        }

        // SmtpServer is "host" or "host:port".
        private void Send(NotifySettings settings, string subject, string body)
        {
            using (MailMessage mail = new MailMessage())
            {
                mail.From = new MailAddress(settings.From);
                for (int i = 0; i < settings.EMailList.Count; i++)
                {
                    mail.To.Add(settings.EMailList.GetAddress(i));
                }
                mail.Subject = subject;
                mail.Body = body;

                string host = settings.SmtpServer;
                int port = 25;
                // For "mail:587" the colon is at 4, so the host is "mail" and the port 587.
                // Without a colon, or with a colon at 0, the whole string is the host and port 25
                // is used. A non-numeric port makes int.Parse throw, which reaches the caller's
                // catch.
                int colon = host.LastIndexOf(':');
                if (colon > 0)
                {
                    port = int.Parse(host.Substring(colon + 1));
                    host = host.Substring(0, colon);
                }
                using (SmtpClient client = new SmtpClient(host, port))
                {
                    client.Send(mail);
                }
                MSTrace.WriteLine(_trace, TraceEventType.Information, string.Format("RemNot: sent [{0}] to {1}", subject, mail.To.ToString()));
            }
        }
    }
}
