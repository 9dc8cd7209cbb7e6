namespace ModelServer
{
    // The status server run in-process: StartStatusDLL(appName) creates the Status engine and the modeler list.
    public partial class ModelServerWinService
    {
        private Status _status;
        private ModelerList _modelerList;

        public ModelServerWinService()
        {
            InitializeComponent();
        }

        public Status Status
        {
            get { return _status; }
        }

        public ModelerList ModelerList
        {
            get { return _modelerList; }
        }

        // appName: the application's data folder (full, or under CommonApplicationData); its modelers/modeler.setup
        // lists the modelers to poll.
        protected void OnStart(string appName)
        {
            msio = new ModelServerIO();
            // Must run before new Status(), whose constructor reads _serverSubpath for its data
            // path and copies ModelServerWinService.msio, so msio is set first as well.
            Status._serverSubpath = appName;
            _status = new Status();
            _modelerList = new ModelerList();
            _bUpnpEnabled = false;
            unsafe
            {
                _upnpHandle = null;
            }
        }

        protected void OnStop()
        {
            if (_status != null)
            {
                _status.Dispose();
            }
            // Static handlers, cleared so no callback outlives the service.
            ModelerList.pdelOnDeviceAdded = null;
            ModelerList.pdelOnDeviceRemoved = null;
        }
    }
}
