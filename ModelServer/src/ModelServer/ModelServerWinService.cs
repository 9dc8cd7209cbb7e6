/*
 * Lets a host start and stop the service logic by calling StartStatusDLL and StopStatusDLL, which
 * forward to OnStart and OnStop. The class also keeps process-wide static state, such as the
 * shared ModelServerIO.
 */
using System.ServiceProcess;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;


using Microsoft.Win32;

namespace ModelServer
{
    public partial class ModelServerWinService
    {

        public static ModelServerIO msio;

        private System.ComponentModel.Container components = null;

        /// <summary>
        /// When true, Status.SetDisplayUnits_imp also passes a "set displayUnits" command to
        /// Module1.doSpdqCmd before updating StatusWorker.
        /// </summary>
        public static bool bDebugTclStatus = false;

        public void StartStatusDLL(string appName)
        {
            OnStart(appName);
        }

        public void StopStatusDLL()
        {
            OnStop();
        }

        public void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
        }

        private void InitializeComponent()
        {
        }

        private unsafe void * _upnpHandle;
        private bool _bUpnpEnabled;
    }
}
