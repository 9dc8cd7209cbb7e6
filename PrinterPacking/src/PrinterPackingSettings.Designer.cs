namespace PrinterPacking {
    [global::System.Serializable()]
    internal class PrinterPackingSettings {
        private int _lastBuild;
        private bool _dontShow;
        private bool _printOnDownload;

        public PrinterPackingSettings() {
            _lastBuild = 1000;
            _dontShow = false;
        }

        public int LastBuild {
            get { return _lastBuild; }
            set { _lastBuild = value; }
        }

        public bool DontShow {
            get { return _dontShow; }
            set { _dontShow = value; }
        }

        public bool PrintOnDownload {
            get { return _printOnDownload; }
            set { _printOnDownload = value; }
        }
    }
}
