using System;
using System.Collections;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Text;
using System.Management;
using System.IO;


namespace ModelServerTypes
{
    /*
     * This is the only class that need not be "thread safe" since access
     * to the data is only allowed on one thread. As such, there is no synchronization
     * code here
     */

    [Serializable]
    public class Modeler : ICloneable, System.Runtime.Serialization.IDeserializationCallback
    {
        /// <summary>
        /// The m_ b upgrade sent
        /// </summary>
        private
            bool            m_bUpgradeSent           = false;
        /// <summary>
        /// The m_n command result length
        /// </summary>
        private int             m_nCmdResultLength       = 0;
        /// <summary>
        /// The m_b have cached data
        /// </summary>
        private bool            m_bHaveCachedData        = false;
        /// <summary>
        /// The m_b notified disconnected
        /// </summary>
        private bool            m_bNotifiedDisconnected  = false;
        /// <summary>
        /// The m_ UDN
        /// </summary>
        private string          m_sUDN                   = "";
        /// <summary>
        /// The m_s IP address
        /// </summary>
        private string          m_sIPAddress             = "0.0.0.0";
        /// <summary>
        /// The m_s model
        /// </summary>
        private string          m_sModel                 = "";
        /// <summary>
        /// The m_s internal model
        /// </summary>
        private string          m_sInternalModel         = "";
        /// <summary>
        /// The m_s serial number
        /// </summary>
        private string          m_sSerialNumber          = "";
        /// <summary>
        /// The m_s name
        /// </summary>
        private string          m_sName                  = "";
        /// <summary>
        /// The m_s location
        /// </summary>
        private string          m_sLocation              = "";
        /// <summary>
        /// The m_s materials
        /// </summary>
        private string          m_sMaterials             = "";
        /// <summary>
        /// The m_s XML file
        /// </summary>
        private string          m_sXMLFile               = "";
        /// <summary>
        /// The m_s command result
        /// </summary>
        private string          m_sCmdResult             = "";
        /// <summary>
        /// The m_dat first disconnect
        /// </summary>
        private DateTime        m_datFirstDisconnect     = DateTime.MinValue;
        /// <summary>
        /// The m_n num status requests
        /// </summary>
        private int             m_nNumStatusRequests     = 0;
        /// <summary>
        /// The m_n status timeout MS
        /// </summary>
        private int             m_nStatusTimeoutMS       = 1500;

        /// <summary>
        /// The num inst
        /// </summary>
        private static  int		_numinst			= 0;
        /// <summary>
        /// The _inst
        /// </summary>
        private         int		_inst	;
        /// <summary>
        /// used for tracing.  NonSerialized so can be null when deserialized. Need to provide our own
        /// deserialization event handler to set it to non null when deserialized.
        /// </summary>
        [NonSerialized]
        private TraceSource _trace;

        /// <summary>
        /// Initializes a new instance of the <see cref="Modeler" /> class.
        /// </summary>
        public Modeler()
        {
            // Each instance takes the next value of a static counter, so the first instance is 1.
            // Clone also runs this constructor, so a copy gets its own number.
            _numinst++;
            _inst = _numinst;

            // The trace source is not serialized. OnDeserialization must create it again with the
            // same name and level.
            _trace = new TraceSource("TraceMSStatus", SourceLevels.Error);
        }
        /// <summary>
        /// Finalizes an instance of the <see cref="Modeler" /> class.
        /// </summary>
        ~Modeler()
        {
            // An instance owns the temp file named in m_sXMLFile, so it deletes that file when
            // collected. Clone gives each copy its own file, so one finalizer never removes a file
            // another instance still uses.
            if(m_sXMLFile != "")
            {
                DeleteTempFile(m_sXMLFile);
            }
        }
        /// <summary>
        /// invoked when serializing/deserializing to determine how _trace is set.
        /// </summary>
        /// <param NAME="sender">The sender.</param>
        void System.Runtime.Serialization.IDeserializationCallback.OnDeserialization(object sender)
        {
            // Deserialization does not run the constructor, so _trace would stay null without
            // this.
            _trace = new TraceSource("TraceMSStatus", SourceLevels.Error);
        }

        /// <summary>
        /// Gets or sets the UDN.
        /// </summary>
        /// <value>The UDN.</value>
        public string UDN
        {
            get
            {
                return m_sUDN;
            }
            set
            {
                m_sUDN = value;
            }
        }
        /// <summary>
        /// Gets or sets the IP address.
        /// </summary>
        /// <value>The IP address.</value>
        public string IPAddress
        {
            get
            {
                return m_sIPAddress;
            }
            set
            {
                m_sIPAddress = value;
            }
        }
        /// <summary>
        /// Gets or sets the model.
        /// </summary>
        /// <value>The model.</value>
        public string Model
        {
            get
            {
                return m_sModel;
            }
            set
            {
                m_sModel = value;
            }
        }
        /// <summary>
        /// Gets or sets the internal model.
        /// </summary>
        /// <value>The internal model.</value>
        public string InternalModel
        {
            get
            {
                return m_sInternalModel;
            }
            set
            {
                m_sInternalModel = value;
            }
        }
        /// <summary>
        /// Gets the type of the display.
        /// </summary>
        /// <value>The type of the display.</value>
        public string DisplayType
        {
            get
            {
                // Unknown internal types fall back to the raw internal string.
                return DisplayTypeFromInternalMType(m_sInternalModel);
            }
        }
        /// <summary>
        /// Gets the type of the short display.
        /// </summary>
        /// <value>The type of the short display.</value>
        public string ShortDisplayType
        {
            get
            {
                return ShortDisplayTypeFromInternalMType(m_sInternalModel);
            }
        }
        public string NameAndFriendlyType
        {
        	get
        	{
        		// The format uses two spaces. Example: Name "Lab1" with internal type "hana" gives
        		// "Lab1  (uPrint)".
        		return string.Format("{0}  ({1})", m_sName, DisplayType);
        	}
        }
        /// <summary>
        /// Gets or sets the serial number.  If the serial number has not been polled yet, returns the
        /// serial number parsed from the UDN
        /// </summary>
        /// <value>The serial number.</value>
        public string SerialNumber
        {
            get
            {
                // An empty string means no serial has been set. The fallback is parsed from the
                // UDN on every read and is not stored.
                if (!String.Equals(m_sSerialNumber, ""))
                {
                    return m_sSerialNumber;
                }
                return SerialNumberFromUDN();
            }
            set
            {
                m_sSerialNumber = value;
            }
        }
        /// <summary>
        /// Gets or sets the NAME of the printer.
        /// </summary>
        /// <value>The NAME.</value>
        public string Name
        {
            get
            {
                return m_sName;
            }
            set
            {
                m_sName = value;
            }
        }
        /// <summary>
        /// Gets or sets the location.
        /// </summary>
        /// <value>The location.</value>
        public string Location
        {
            get
            {
                return m_sLocation;
            }
            set
            {
                m_sLocation = value;
            }
        }
        public string Materials
        {
            get
            {
                return m_sMaterials;
            }
            set
            {
                m_sMaterials = value;
            }
        }
        public bool UpgradeSent
        {
            get
            {
                return m_bUpgradeSent;
            }
            set
            {
                m_bUpgradeSent = value;
            }
        }
        public bool NotifiedDisconnected
        {
            get
            {
                return m_bNotifiedDisconnected;
            }
            set
            {
                m_bNotifiedDisconnected = value;
            }
        }
        public int StatusTimeoutMS
        {
            get
            {
                return m_nStatusTimeoutMS;
            }
            set
            {
                m_nStatusTimeoutMS = value;
            }
        }
        public int NumStatusRequests
        {
            get
            {
                return m_nNumStatusRequests;
            }
            set
            {
                m_nNumStatusRequests = value;
            }
        }

        /// <summary>
        /// Until at least one status request has been counted, the current timeout is kept, which
        /// starts at 1500 ms. After that it switches to nStandardTimeout.
        /// </summary>
        public void AdjustStatusTimeout(int nInitialTimeout, int nStandardTimeout)
        {
            if (m_nNumStatusRequests >= 1)
            {
                int	 nThisTID = System.Threading.Thread.CurrentThread.ManagedThreadId;
                MSTrace.WriteLine(_trace, System.Diagnostics.TraceEventType.Information, string.Format("MSTypes: [{0}] Adjust timeout for {1} to {2}", Convert.ToString(nThisTID), this.Name, nStandardTimeout));
                m_nStatusTimeoutMS = nStandardTimeout;
            }
        }
        
        public string XMLFile
        {
            get
            {
                return m_sXMLFile;
            }
            set
            {
                // Replacing the path deletes the previous temp file, and assigning "" does so too.
                // Assigning the same path again keeps the file. The caller gives up ownership of
                // the new file to this instance.
                if (m_sXMLFile != "" && m_sXMLFile != value)
                {
                    DeleteTempFile(m_sXMLFile);
                }
                m_sXMLFile = value;
            }
        }
        public string CmdResult
        {
            get
            {
                return m_sCmdResult;
            }
            set
            {
                m_sCmdResult = value;
            }
        }
        public int CmdResultLength
        {
            get
            {
                return m_nCmdResultLength;
            }
            set
            {
                m_nCmdResultLength = value;
            }
        }
        public bool HaveCachedData
        {
            get
            {
                return m_bHaveCachedData;
            }
            set
            {
                m_bHaveCachedData = value;
            }
        }
        public DateTime FirstDisconnect
        {
            get
            {
                return m_datFirstDisconnect;
            }
            set
            {
                m_datFirstDisconnect = value;
            }
        }
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("Name:{0}", this.Name);
            sb.AppendFormat(", InternalModel:{0}", this.InternalModel);
            sb.AppendFormat(", IPAddress:{0}", this.IPAddress);
            sb.AppendFormat(", UDN:{0}", this.UDN);
            sb.AppendFormat(", Model:{0}", this.Model);
            sb.AppendFormat(", Location:{0}", this.Location);
            sb.AppendFormat(", Materials:{0}", this.m_sMaterials);
            sb.AppendFormat(", XMLFile:{0}", this.XMLFile);
            sb.AppendFormat(", CmdResult:{0}", this.CmdResult);
            sb.AppendFormat(", CmdResultLength:{0}", this.CmdResultLength.ToString());
            sb.AppendFormat(", SerialNumber:{0}", this.SerialNumber);
            sb.AppendFormat(", UpgradeSent:{0}", this.UpgradeSent.ToString());
            sb.AppendFormat(", HaveCachedData:{0}", this.HaveCachedData.ToString());
            sb.AppendFormat(", NotifiedDisconnected:{0}", this.NotifiedDisconnected.ToString());
            sb.AppendFormat(", FirstDisconnect:{0}", this.FirstDisconnect.ToString());
            return sb.ToString();
        }

        /// <summary>
        /// The copy is built through the constructor, so its status timeout and request count start
        /// at 1500 ms and 0.
        /// </summary>
        public Object Clone()
        {
            Modeler Copy = new Modeler();
            Copy.m_sUDN                                 = this.m_sUDN;
            Copy.m_sIPAddress                           = this.m_sIPAddress;
            Copy.m_sModel                               = this.m_sModel;
            Copy.m_sInternalModel                       = this.m_sInternalModel;
            Copy.m_sSerialNumber                        = this.m_sSerialNumber;
            Copy.m_sName                                = this.m_sName;
            Copy.m_sLocation                            = this.m_sLocation;
            Copy.m_sMaterials                           = this.m_sMaterials;
            Copy.m_bUpgradeSent                         = this.m_bUpgradeSent;
            Copy.m_sCmdResult                           = this.m_sCmdResult;
            Copy.m_nCmdResultLength                     = this.m_nCmdResultLength;
            Copy.m_bHaveCachedData                      = this.m_bHaveCachedData;
            Copy.m_bNotifiedDisconnected                = this.m_bNotifiedDisconnected;
            Copy.m_datFirstDisconnect                   = this.m_datFirstDisconnect;
            // The XML file is copied to a new temp file in the same directory, so each instance
            // owns and later deletes only its own file.
            if(this.m_sXMLFile != "")
            {
                FileInfo fi                             = new FileInfo(this.m_sXMLFile);
                string TempFileName                     = Win32Util.GetTempFileName(fi.DirectoryName, "ms9");
                // Overwrite is set so the copy succeeds even if a file with the new name already
                // exists.
                File.Copy(this.m_sXMLFile, TempFileName, true);
                Copy.m_sXMLFile                         = TempFileName;
            }
            return Copy;
        }
        /// <summary>
        /// Deletes the temp file.
        /// </summary>
        /// <param NAME="Tempfile">The tempfile.</param>
        private void DeleteTempFile(string TempFile)
        {
            // for testing.  Temp file has 'DBGStatus' in path name, so don't delete
            if(TempFile.IndexOf("DBGStatus", 0) >= 0)
            {
                // This check also covers the finalizer and the XMLFile setter, so such files
                // survive both.
                return;
            }

			int	 nThisTID = System.Threading.Thread.CurrentThread.ManagedThreadId;

            // An empty path or an already missing file does nothing. Delete failures are only
            // logged, so this method never throws, even when called from the finalizer, where an
            // unhandled exception would end the process.
            if (TempFile.Length > 0 && File.Exists(TempFile))
            {
                MSTrace.WriteLine(_trace, System.Diagnostics.TraceEventType.Information, string.Format("MS:fil [{0}] Modeler.DeleteTempFile deleting temp file {1}", Convert.ToString(nThisTID), TempFile));
                try
                {
                    File.Delete(TempFile);
                }
                catch (Exception exc)
                {
                    MSTrace.WriteLine(_trace, System.Diagnostics.TraceEventType.Error, string.Format("MS:fil [{0}] Modeler.DeleteTempFile - FAILURE to delete temp file {1} [{2}]", Convert.ToString(nThisTID), TempFile, exc.Message));
                }
            }
        }
        /// <summary>
        /// Derives the serial number from printer's UDN
        /// </summary>
        /// <returns></returns>
        private
            string SerialNumberFromUDN()
        {
            string          sSerial                             = "";
            if (!m_sUDN.Equals(""))
            {
                // The search is case-sensitive and stops at the last 'P', 'T' or 'M' anywhere in
                // the UDN. Example: "ABT9P42" finds 'P' at index 4 and yields "42".
                int             index                           = m_sUDN.LastIndexOfAny(new char[] { 'P', 'T' , 'M' });
                // A match at index 0 or 1, or no match at all, leaves the serial empty.
                if ((index > 1) && (index < m_sUDN.Length))
                {
                    index++;
                    sSerial = m_sUDN.Substring(index, (m_sUDN.Length - index));
                }
            }
            return sSerial;
        }
        #region static stuff

        // Internal type mappings:
        // Oahu	                "oahu" 	    "Dimension BST 1200"
        // Kona	                "kona"      "Dimension SST 1200"
        // BST 1200es	        "bst1230" 	"Dimension BST 1200es"
        // SST 1200es	        "sst1230" 	"Dimension SST 1200es"
        // Mojo                 "solo"      "Mojo"
        // Elite/Lanai	        "lanai"     "Dimension Elite"
        // uPrint	            "hana"      "uPrint"
        // uPrintPlus	        "paia"      "uPrint Plus"
        // uPrintSE	            "kaila"     "uPrint SE"
        // uPrintSEPlus	        "molokai"   "uPrint SE Plus"
        // HP Designjet 3D 	    "lahaina"	"HP Designjet 3D"
        // HP Designjet Color 3D "kapalua" "HP Designjet Color 3D"
        // Dimension/BST/BST 768 "dimension" "Dimension/BST/BST 768"
        // Dimension SST/SST/SST 768 "schooner" "Dimension SST/SST 768"
        // Prodigy	            "mariner"   "Prodigy"
        // Prodigy Plus	        "spinnaker" "Prodigy Plus"
        // Fortus 200mc	        "200mc" 	"Fortus 200mc"
        // Fortus 250mc	        "kapaa"     "Fortus 250mc"
        // Fortus Oahu2	        "waikiki"   "Fortus Oahu2"
        // Fortus 400mc Large	"vt2l"      "Fortus 400mc Large"
        // Fortus 400mc Small	"vt2s"      "Fortus 400mc Small"
        // Fortus 360mc Small	"mc360"     "Fortus 360mc Small"
        // Fortus 360mc Large	"mc360l"    "Fortus 360mc Large"
        // FDM Titan	        "fox"	    "FDM Titan"
        // TitanTI	            "titanti"	"FDM TitanTI"
        // Fortus 900mc	        "lffs"      "Fortus 900mc"
        // FDM Vantage i	    "caesara"   "FDM Vantage i"
        // FDM Vantage X	    "caesarx"   "FDM Vantage X"
        // FDM Vantage S	    "caesarb"   "FDM Vantage S"
        // FDM Vantage SE	    "caesarc"   "FDM Vantage SE"
        // FDM Maxum/Quantum	"quantum"	"FDM Maxum/Quantum"
        // FDM 1650	            "fdm1650"	"FDM 1650"
        // FDM 2000	            "fdm2000"	"FDM 2000"
        // FDM 3000	            "fdm3000"	"FDM 3000"




        /// <summary>
        /// The printer types
        /// </summary>
        private		static	    ListDictionary      _printerTypes           = new ListDictionary();
        /// <summary>
        /// The short printer types
        /// </summary>
        private     static      ListDictionary      _shortPrinterTypes      = new ListDictionary();
        /// <summary>
        /// The printer upgs
        /// </summary>
        private		static	    ListDictionary      _printerUpgs            = new ListDictionary();
        /// <summary>
        /// The printer serial number prefixs
        /// </summary>
        private     static	    ListDictionary      _printerSerialNumberPrefixs = new ListDictionary();

        /// <summary>
        /// Initializes the <see cref="Modeler"/> class.
        /// </summary>
        static Modeler()
        {
            // All four tables are keyed by the case-sensitive internal type. ListDictionary.Add
            // throws on a duplicate key, and that would make the static constructor fail, leaving
            // the class unusable for the rest of the process. Keep every key unique within its
            // table.
            _printerTypes.Add("oahu",     "Dimension BST 1200");
            _printerTypes.Add("kona",     "Dimension SST 1200");
            _printerTypes.Add("bst1230",  "Dimension BST 1200es");
            _printerTypes.Add("sst1230",  "Dimension SST 1200es");
            _printerTypes.Add("solo",     "Mojo");
            // The "elite" alias is only present in the upgrade table, so display lookups for
            // "elite" fall back to the raw string.
            _printerTypes.Add("lanai",    "Dimension Elite");       // aka "elite"
            _printerTypes.Add("hana",     "uPrint");
            _printerTypes.Add("paia",     "uPrint Plus");
            _printerTypes.Add("kaila",    "uPrint SE");
            _printerTypes.Add("molokai",  "uPrint SE Plus");
            _printerTypes.Add("lahaina",  "HP Designjet 3D");
            _printerTypes.Add("kapalua",  "HP Designjet Color 3D");
            _printerTypes.Add("dimension","Dimension/BST/BST 768");
            _printerTypes.Add("schooner", "Dimension SST/SST 768");
            _printerTypes.Add("mariner",  "Prodigy");
            _printerTypes.Add("spinnaker","Prodigy Plus");
            _printerTypes.Add("200mc",    "Fortus 200mc");
            _printerTypes.Add("kapaa",    "Fortus 250mc");
            _printerTypes.Add("waikiki",  "Fortus Oahu2");
            _printerTypes.Add("vt2l",     "Fortus 400mc Large");
            _printerTypes.Add("vt2s",     "Fortus 400mc Small");
            _printerTypes.Add("mc360",    "Fortus 360mc Small");
            _printerTypes.Add("mc360l",   "Fortus 360mc Large");
            _printerTypes.Add("fox",      "FDM Titan");
            _printerTypes.Add("titanti",  "FDM TitanTI");
            _printerTypes.Add("lffs",     "Fortus 900mc");
            _printerTypes.Add("caesara",  "FDM Vantage i");
            _printerTypes.Add("caesarx",  "FDM Vantage X");
            _printerTypes.Add("caesarb",  "FDM Vantage S");
            _printerTypes.Add("caesarc",  "FDM Vantage SE");
            _printerTypes.Add("quantum",  "FDM Maxum/Quantum");
            _printerTypes.Add("fdm1650",  "FDM 1650");
            _printerTypes.Add("fdm2000",  "FDM 2000");
            _printerTypes.Add("fdm3000",  "FDM 3000");


            // Short names must use the same keys as _printerTypes. A missing key here makes
            // ShortDisplayType return the internal type.
            _shortPrinterTypes.Add("oahu",     "BST 1200");
            _shortPrinterTypes.Add("kona",     "SST 1200");
            _shortPrinterTypes.Add("bst1230",  "BST 1200es");
            _shortPrinterTypes.Add("sst1230",  "SST 1200es");
            _shortPrinterTypes.Add("solo",     "Mojo");
            _shortPrinterTypes.Add("lanai",    "Elite");       // aka "elite"
            _shortPrinterTypes.Add("hana",     "uPrint");
            _shortPrinterTypes.Add("paia",     "uPrint Plus");
            _shortPrinterTypes.Add("kaila",    "uPrint SE");
            _shortPrinterTypes.Add("molokai",  "uPrint SE Plus");
            _shortPrinterTypes.Add("lahaina",  "Designjet 3D");
            _shortPrinterTypes.Add("kapalua",  "Designjet Color 3D");
            _shortPrinterTypes.Add("dimension","BST 768");
            _shortPrinterTypes.Add("schooner", "SST 768");
            _shortPrinterTypes.Add("mariner",  "Prodigy");
            _shortPrinterTypes.Add("spinnaker","Prodigy Plus");
            _shortPrinterTypes.Add("200mc",    "200mc");
            _shortPrinterTypes.Add("kapaa",    "250mc");
            _shortPrinterTypes.Add("waikiki",  "Oahu2");
            _shortPrinterTypes.Add("vt2l",     "400mc Large");
            _shortPrinterTypes.Add("vt2s",     "400mc Small");
            _shortPrinterTypes.Add("mc360",    "360mc Small");
            _shortPrinterTypes.Add("mc360l",   "360mc Large");
            _shortPrinterTypes.Add("fox",      "Titan");
            _shortPrinterTypes.Add("titanti",  "TitanTI");
            _shortPrinterTypes.Add("lffs",     "900mc");
            _shortPrinterTypes.Add("caesara",  "Vantage i");
            _shortPrinterTypes.Add("caesarx",  "Vantage X");
            _shortPrinterTypes.Add("caesarb",  "Vantage S");
            _shortPrinterTypes.Add("caesarc",  "Vantage SE");
            _shortPrinterTypes.Add("quantum",  "Maxum/Quantum");
            _shortPrinterTypes.Add("fdm1650",  "1650");
            _shortPrinterTypes.Add("fdm2000",  "2000");
            _shortPrinterTypes.Add("fdm3000",  "3000");


            // This table has extra aliases ("elite", "fdm200mc", "fdm900mc"), and several types
            // share one upgrade file.
            _printerUpgs.Add("oahu",      "bst1200.upg");
            _printerUpgs.Add("kona",      "sst1200.upg");
            _printerUpgs.Add("bst1230",   "bst1200es.upg");
            _printerUpgs.Add("sst1230",   "sst1200es.upg");
            _printerUpgs.Add("kapaa",     "250mc.upg");
            _printerUpgs.Add("waikiki",   "Oahu2.upg");
            _printerUpgs.Add("solo",      "solo.upg");
            _printerUpgs.Add("lanai",     "elite.upg");
            _printerUpgs.Add("elite",     "elite.upg");
            _printerUpgs.Add("hana",      "uPrint.upg");
            _printerUpgs.Add("paia",      "uPrintPlus.upg");
            _printerUpgs.Add("kaila",     "uPrintSE.upg");
            _printerUpgs.Add("molokai",   "uPrintSEPlus.upg");
            _printerUpgs.Add("lahaina",   "HP Designjet 3D.upg");
            _printerUpgs.Add("kapalua",   "HP Designjet Color 3D.upg");
            _printerUpgs.Add("dimension", "Dimension_BST768.upg");
            _printerUpgs.Add("schooner",  "Dimension_SST768.upg");
            _printerUpgs.Add("mariner",   "Prodigy.upg");
            _printerUpgs.Add("spinnaker", "ProdigyPlus.upg");

            _printerUpgs.Add("200mc",     "200mc.upg");
            _printerUpgs.Add("fdm200mc",  "200mc.upg");
            _printerUpgs.Add("vt2l",      "vt2l.upg");
            _printerUpgs.Add("vt2s",      "vt2s.upg");
            _printerUpgs.Add("mc360",     "mc360.upg");
            _printerUpgs.Add("mc360l",    "mc360l.upg");
            _printerUpgs.Add("fox",       "titan.upg");
            _printerUpgs.Add("titanti",   "titan.upg");
            _printerUpgs.Add("lffs",      "900mc.upg");
            _printerUpgs.Add("fdm900mc",  "900mc.upg");
            _printerUpgs.Add("caesara",   "titan.upg");
            _printerUpgs.Add("caesarx",   "titan.upg");
            _printerUpgs.Add("caesarb",   "titan.upg");
            _printerUpgs.Add("caesarc",   "titan.upg");
            _printerUpgs.Add("quantum",   "maxum.upg");
            // These entries return the same value as the fallback in UpgFromInternalMType.
            _printerUpgs.Add("fdm1650",   "invalid.upg");
            _printerUpgs.Add("fdm2000",   "invalid.upg");
            _printerUpgs.Add("fdm3000",   "invalid.upg");


            // The FDM 1650/2000/3000 types map to "". SerialNumberPrefixFromInternalType returns
            // "" for them but null for types not listed.
            _printerSerialNumberPrefixs.Add("oahu",      "P");
            _printerSerialNumberPrefixs.Add("kona",      "P");
            _printerSerialNumberPrefixs.Add("bst1230",   "P");
            _printerSerialNumberPrefixs.Add("sst1230",   "P");
            _printerSerialNumberPrefixs.Add("kapaa",     "P");
            _printerSerialNumberPrefixs.Add("waikiki",   "P");
            _printerSerialNumberPrefixs.Add("solo",      "J");
            _printerSerialNumberPrefixs.Add("lanai",     "P");
            _printerSerialNumberPrefixs.Add("hana",      "P");
            _printerSerialNumberPrefixs.Add("paia",      "P");
            _printerSerialNumberPrefixs.Add("kaila",     "P");
            _printerSerialNumberPrefixs.Add("molokai",   "P");
            _printerSerialNumberPrefixs.Add("lahaina",   "M");
            _printerSerialNumberPrefixs.Add("kapalua",   "M");
            _printerSerialNumberPrefixs.Add("dimension", "P");
            _printerSerialNumberPrefixs.Add("schooner",  "P");
            _printerSerialNumberPrefixs.Add("mariner",   "P");
            _printerSerialNumberPrefixs.Add("spinnaker", "P");

            _printerSerialNumberPrefixs.Add("200mc",     "P");
            _printerSerialNumberPrefixs.Add("vt2l",      "T");
            _printerSerialNumberPrefixs.Add("vt2s",      "T");
            _printerSerialNumberPrefixs.Add("mc360",     "T");
            _printerSerialNumberPrefixs.Add("mc360l",    "T");
            _printerSerialNumberPrefixs.Add("fox",       "T");
            _printerSerialNumberPrefixs.Add("titanti",   "T");
            _printerSerialNumberPrefixs.Add("lffs",      "T");
            _printerSerialNumberPrefixs.Add("caesara",   "T");
            _printerSerialNumberPrefixs.Add("caesarx",   "T");
            _printerSerialNumberPrefixs.Add("caesarb",   "T");
            _printerSerialNumberPrefixs.Add("caesarc",   "T");
            _printerSerialNumberPrefixs.Add("quantum",   "Q");
            _printerSerialNumberPrefixs.Add("fdm1650",   "");
            _printerSerialNumberPrefixs.Add("fdm2000",   "");
            _printerSerialNumberPrefixs.Add("fdm3000",   "");
        }

        /// <summary>
        /// This returns the shared static table itself, so any change a caller makes affects every
        /// lookup.
        /// </summary>
        public static ListDictionary PrinterTypes
        {
            get
            {
                return _printerTypes;
            }
        }
        /// <summary>
        /// Displays the type of the type from internal m.
        /// </summary>
        /// <param NAME="sInternalType">Type of the s internal.</param>
        /// <returns></returns>
        public static string DisplayTypeFromInternalMType(string sInternalType)
        {
            // The indexer returns null for a missing key, but ListDictionary throws on a null key,
            // so sInternalType must not be null.
            string s    = (string)_printerTypes[sInternalType];
            if (string.IsNullOrEmpty(s))
            {
                s       = sInternalType;
            }
            return s;
        }
        public static string ShortDisplayTypeFromInternalMType(string sInternalType)
        {
            string s    = (string)_shortPrinterTypes[sInternalType];
            if (string.IsNullOrEmpty(s))
            {
                s       = sInternalType;
            }
            return s;
        }
        /// <summary>
        /// Internals the type from display m type.
        /// </summary>
        /// <param NAME="sDisplayType">Type of the s display.</param>
        /// <returns></returns>
        public static string InternalTypeFromDisplayMType(string sDisplayType)
        {
            // The reverse lookup is linear and case-sensitive, and it takes the first match in
            // insertion order. With no match, the input comes back unchanged. Example: "uPrint"
            // gives "hana".
            string s    = sDisplayType;
            foreach (DictionaryEntry d in _printerTypes)
            {
                if ((string)d.Value == sDisplayType)
                {
                    s   = (string)d.Key;
                    break;
                }
            }
            return s;
        }
        /// <summary>
        /// Upgs from internal m type.
        /// </summary>
        /// <param NAME="sInternalType">Type of the s internal.</param>
        /// <returns></returns>
        public static  string UpgFromInternalMType(string sInternalType)
        {
            // Unknown or null-mapped types yield "invalid.upg" rather than null.
            string s    = (string)_printerUpgs[sInternalType];
            if (string.IsNullOrEmpty(s))
            {
                s = "invalid.upg";
            }
            return s;
        }

        public static string SerialNumberPrefixFromInternalType(string sInternalType)
        {
            // There is no fallback. An unknown type returns null.
            string s    = (string)_printerSerialNumberPrefixs[sInternalType];
            return s;
        }
        #endregion	// static stuff
    }
}
