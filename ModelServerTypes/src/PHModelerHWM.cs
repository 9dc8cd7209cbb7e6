using System;
using System.Diagnostics;

namespace ModelServerTypes
{
    public class PHModelerHWM
    {
        // Private data members of the PHModelerHWM class.
        private const char FieldDelimiter = '|';
        private string _modelerName;			// Modeler Name - e.g. "My 3D Printer"
        private string _SN;						// Modeler SN   - e.g. "3D04007-000013"
        private string _modelerType;			// Modeler type - e.g. "3DModelerXe"
        private string _IP;						// Modeler IP   - e.g. "127.0.0.1"
        private long _lastGotStatus;			// Last time a modeler status file was obtained
        private long _lastGotJobLog;			// Last time a modeler job log file was obtained
        private long _jobLogHWM;				// The sequence number for the last download of the modeler job log
        private bool _jobLogPending;			// True if we didn't get all the data from the last job log
        private double _timeOffset;				// The difference between our local clock and the modeler's
        private bool _setTimeOffset;			// True if _timeOffset has been set

        // This private method is used to initialize  appropriate values in each class instance.
        private void initValues()
        {
            _modelerName = "";				// Default to empty string
            _SN = "";						// Default to empty string
            _modelerType = "";				// Default to empty string
            _IP = "";						// Default to empty string
            _lastGotStatus = 0;				// Default to zero
            _lastGotJobLog = 0;				// Default to zero
            _jobLogHWM = 0;					// Default to zero (no records downloaded)
            _jobLogPending = false;			// Default to false
            _timeOffset = 0.0;				// Default to zero
            _setTimeOffset = false;			// Default to false
        }

        public PHModelerHWM()
        {
            initValues();
        }

        // Constructor with initialization string
        public PHModelerHWM(string initString)
        {
            // initString must not be null. Field values must not contain '|', or later fields
            // shift when the line is parsed again.
            initValues();
            if (!initString.Equals(""))
            {
                string[] sa = initString.Split(FieldDelimiter);

                // A line with fewer than eight fields throws IndexOutOfRangeException here. Fields
                // already read keep their values and the rest stay at their defaults.
                try
                {
                    _modelerName = sa[0];
                    _SN = sa[1];
                    _modelerType = sa[2];
                    _IP = sa[3];
                    // A field that fails to parse yields 0 or false, the same as the defaults.
                    long.TryParse(sa[4], out _lastGotStatus);
                    long.TryParse(sa[5], out _lastGotJobLog);
                    long.TryParse(sa[6], out _jobLogHWM);
                    bool.TryParse(sa[7], out _jobLogPending);
                }
                catch (Exception exc)
                {
                    Trace.WriteLine(string.Format("** Exception caught in MSTrace PHModelerHWM message:[{0}]", exc.Message));
                }
            }
        }

        // Accessors for various properties of the class.  
        public string ModelerName 
        {     
            get{ return _modelerName;} 
            set{ _modelerName = value;} 
        }

        public string ModelerSN
        {
            get{ return _SN;}
            set{ _SN = value;}
        }

        public string ModelerType
        {
            get{ return _modelerType;}
            set{ _modelerType = value;}
        }

        public string ModelerIP
        {
            get{ return _IP;}
            set{ _IP = value;}
        }

        public long LastGotStatus
        {
            get{ return _lastGotStatus;}
            set{ _lastGotStatus = value;}
        }

        public long LastGotJobLog
        {
            get{ return _lastGotJobLog;}
            set{ _lastGotJobLog = value;}
        }

        public long JobLogHWM
        {
            get{ return _jobLogHWM;}
            set{ _jobLogHWM = value;}
        }

        public bool JobLogPending
        {
            get{ return _jobLogPending;}
            set{ _jobLogPending = value;}
        }

        public double ModelerTimeOffset
        {
            get { return _timeOffset; }
            set
            {
                // Setting the offset, even to 0.0, marks it as set, so SetTimeOffset separates a
                // measured zero from one never measured.
                _timeOffset = value;
                _setTimeOffset = true;
            }
        }

        public bool SetTimeOffset
        {
            get { return _setTimeOffset; }
        }

        /// <summary>
        /// Writes the same eight fields the constructor reads. The time offset is left out, so a
        /// reparsed instance has SetTimeOffset false. Booleans print as "True" or "False", which
        /// bool.TryParse accepts.
        /// </summary>
        public string OutputString()
        {
            string rval = ModelerName + FieldDelimiter
                + ModelerSN + FieldDelimiter
                + ModelerType + FieldDelimiter
                + ModelerIP + FieldDelimiter
                + LastGotStatus.ToString() + FieldDelimiter
                + LastGotJobLog.ToString() + FieldDelimiter
                + JobLogHWM + FieldDelimiter
                + JobLogPending;

            return rval;
        }
    }

}
