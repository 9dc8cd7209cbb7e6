/*
 * Gathers diagnostic records from modeler job logs, modeler status XML files, per-user usage
 * statistics and the host machine. Each record is written as a Rijndael-encrypted, base64-encoded
 * fragment ending in "*****" and added to one of the DebugN.dat files in a data folder.
 * ParseJobLog reads a job log through ParseJobLogContents, which sends each "$"-prefixed line to a
 * JobInfo or ModelerSystemInfo handler, and then passes one "|"-delimited record per job to Dbg7
 * and each modeler history line to Dbg9. ParseStatusFile loads the status XML into a DataSet, lets
 * the private status classes pick out their tables, and sends a modeler record to Dbg6 and a
 * material record to Dbg8. Job-log entries are emitted only when their timestamp is greater than
 * the jobLogHWM value kept per modeler by PHModelerFile. The trace-logging half shares static
 * state (_On, _Initialized, _currDay, _swList) and sets itself up lazily through pvtDoInit on the
 * first write.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Management;
using System.Net;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Configuration;
using DbgSupport;
using System.Threading;



namespace ModelServerTypes
{
    public class MSTrace
    {
        /// <summary>
        /// Number of SortedList categories that ExtractIStat fills and CompareIStat requires: index
        /// 0 holds procedure counts, 1 command counts, 2 subcommand word lists, 3 variable counts
        /// and 4 timing statistics. Dbg4 relies on these positions when it picks lists out of the
        /// diff.
        /// </summary>
        private static int _StatCategories = 5;
        /// <summary>
        /// Size of the List&lt;string&gt; array that DumpJobLog returns; its slot order (jobs,
        /// power, queue, system pause, filament, update, time change, calibration, warning, error,
        /// maintenance, other) is fixed in DumpJobLog.
        /// </summary>
        private static int _JobLogCategories = 12;
        /// <summary>
        /// Becomes true only when pvtDoInit actually adds a listener. While it is false,
        /// DoWriteLine and Fail call pvtDoInit again on every call, so with logging switched off or
        /// a TextWriterTraceListener already registered, the configuration is re-read on each
        /// write.
        /// </summary>
        private static bool _Initialized = false;
        /// <summary>
        /// Starts true so that WriteLine(switch, ...) works before any initialization; pvtDoInit
        /// then replaces it with the "LogFile" appSetting, and every write path returns early while
        /// it is false.
        /// </summary>
        private static bool _On = true;
        /// <summary>
        /// Maps switch names to TraceSwitch objects for WriteLine(sSwitch, ...). AddSwitch inserts
        /// with SortedList.Add, so registering the same name twice throws ArgumentException.
        /// </summary>
        private static SortedList _swList = new SortedList();
        /// <summary>
        /// Day of the last date banner. pvtLogFilePath sets it when the log file is created, and
        /// DoWriteLine writes a new banner and updates it whenever the wall-clock date differs.
        /// </summary>
        private static DateTime _currDay;
        /// <summary>
        /// True only while ParseJobLog runs; the finally block in ParseJobLog clears it even when
        /// parsing fails, and CurrentlyParsingJobLog exposes it.
        /// </summary>
        private static bool _parsingJobLog = false;

        //  Strings to use for job data matching

        //-----------------
        //  These are used in multiple versions of job log commands; the do not necessarily include a '-' at the start

        // jobStartCmd jobBuildStartCmd jobBuildDoneCmd jobDoneCmd
        private static string _strStartTime = @"\s\{*(?<startTime>\d+)\}*";
        /// <summary>
        /// The four time fragments capture a run of digits, optionally wrapped in braces, into a
        /// named group. For example " {1500}" or "1500" both give "1500". Only the start-time
        /// fragment above requires one leading whitespace character; the build, end and done
        /// fragments accept none.
        /// </summary>
        private static string _strStartBuildTime = @"\s*\{*(?<startBuildTime>\d+)\}*";
        private static string _strEndBuildTime = @"\s*\{*(?<endBuildTime>\d+)\}*";
        private static string _strDoneTime = @"\s*\{*(?<doneTime>\d+)\}*";

        /// <summary>
        /// Captures the numeric job id after "-id"; JobInfo uses it to check that later stage lines
        /// belong to the job opened by jobStartCmd.
        /// </summary>
        private static string _strId = @"\s*-id\s+(?<id>\d+)";

        // jobStartCmd jobBuildStartCmd jobBuildDoneCmd jobDoneCmd doCapture
        private static string _strName = @"\s*-name\s+\{*""*(?<name>.*)\}*""*";

        /// <summary>
        /// The name and owner captures use a greedy ".*". Inside a longer pattern the regex
        /// backtracks so the group ends just before the next flag, but trailing quotes and braces
        /// stay inside the group, which is why every caller runs the value through TrimJobInfo.
        /// </summary>
        private static string _strOwner = @"\s*-owner\s+\{*\""*(?<owner>.*)\}*\""*";

        // jobStartCmd procModeling
        private static string _strTimeEst = @"\s*-timeEst\s+(?<timeEst>-?\d+\.?\d*)";

        /// <summary>
        /// Tip fragments accept only "T" followed by digits, so a line with a differently shaped
        /// tip value fails this pattern and JobStartCmd moves on to a shorter fallback pattern or
        /// logs the line.
        /// </summary>
        private static string _strPartTip = @"\s*-partTip\s+(?<modelTip>T\d+)";
        private static string _strSupportTip = @"\s*-supportTip\s+(?<supportTip>T\d+)";
        /// <summary>
        /// Material, amount and temperature fragments take a single non-space token with \S*, which
        /// may be empty. The captured text is stored as is, so units or formats in the log pass
        /// straight through into the records.
        /// </summary>
        private static string _strPartMaterial = @"\s*-partMatlName\s+(?<modelMaterial>\S*)";
        private static string _strSupportMaterial = @"\s*-supportMatlName\s+(?<supportMaterial>\S*)";
        private static string _strPartMatlAmountEst = @"\s*-partMatlAmt\s+(?<modelMaterialAmountEst>\S*)";
        private static string _strSupportMatlAmountEst = @"\s*-supportMatlAmt\s+(?<supportMaterialAmountEst>\S*)";
        private static string _strPartHeadTemp = @"\s*-partHeadTemp\s+(?<partHeadTemp>\S*)";
        private static string _strSupportHeadTemp = @"\s*-supportHeadTemp\s+(?<supportHeadTemp>\S*)";
        private static string _strEnvTemp = @"\s*-envTemp\s+(?<envTemp>\S*)";
        /// <summary>
        /// The pack list capture keeps inner braces and is trimmed later by TrimJobInfo; JobInfo
        /// then encrypts it and counts its parts with ParseNumPartsInPack.
        /// </summary>
        private static string _strPackList = @"\s*-pack\s+\{*(?<pack>\{*.*\}?)\}*";
        /// <summary>
        /// The producer text is stored in the "versionBuild" group, which JobStartCmd places in the
        /// VersionBuild field.
        /// </summary>
        private static string _strProducer = @"\s*-producer\s+\{*""*(?<versionBuild>.*)\}*""*";
        /// <summary>
        /// The comment capture uses the same greedy quote/brace handling as the name, so its
        /// trailing quote is removed by TrimJobInfo.
        /// </summary>
        private static string _strComment = @"\s*-comment\s+\{*""*(?<comment>.*)\}*""*";

        // jobBuildStartCmd
        private static string _strPartMatlAmountAtStart = @"\s*-partSpoolAmt\s+(?<modelMaterialAmountAtStart>\S*)";
        /// <summary>
        /// The spool-amount flags appear in both build-start and build-done lines. Build-start uses
        /// the AtStart group names and build-done uses the AtFinish names, so the same
        /// "-partSpoolAmt" text fills a different JobInfo field depending on which command parses
        /// it.
        /// </summary>
        private static string _strSupportMatlAmountAtStart = @"\s*-supportSpoolAmt\s+(?<supportMaterialAmountAtStart>\S*)";

        // jobBuildDoneCmd
        private static string _strBuildTime = @"\s*-buildTime\s+(?<buildTime>\d+)";
        /// <summary>
        /// Status text from jobBuildDoneCmd; the status capture is greedy and JobBuildDoneCmd tries
        /// two orders of status and build time to keep it bounded.
        /// </summary>
        private static string _strStatus = @"\s*-status\s+\{*""*(?<status>.*)\}*""*";
        /// <summary>
        /// These reuse the "-partMatlAmt"/"-supportMatlAmt" flags of jobStartCmd but under "Actual"
        /// group names, so estimates come only from the start line and actual amounts only from the
        /// build-done line.
        /// </summary>
        private static string _strPartMatlAmountActual = @"\s*-partMatlAmt\s+(?<modelMaterialAmountActual>\S*)";
        private static string _strSupportMatlAmountActual = @"\s*-supportMatlAmt\s+(?<supportMaterialAmountActual>\S*)";
        private static string _strPartMatlAmountAtFinish = @"\s*-partSpoolAmt\s+(?<modelMaterialAmountAtFinish>\S*)";
        private static string _strSupportMatlAmountAtFinish = @"\s*-supportSpoolAmt\s+(?<supportMaterialAmountAtFinish>\S*)";

        //------
        private static string _strBuildMode = @"\s*-buildMode\s*""*";

        //------
        private static string _strNegative1 = "-1";     // for double and int values until you learn otherwise
        /// <summary>
        /// Default for string fields until a line provides a value. ParseJobLog compares SN_stored
        /// against the literal "UNDEFINED" and PossibleSerialNumber rejects any text containing it,
        /// so this value and those checks must stay in step.
        /// </summary>
        private static string _strUndefined = "UNDEFINED";  // for string values until you learn otherwise

        // Power Cmds
        private static string _strPowerUpCmd = @"\s*\{*(?<powerUpCmdTime>\d+)\}*";
        /// <summary>
        /// Power-down lines need only the timestamp; everything after it is ignored.
        /// </summary>
        private static string _strPowerDownCmd = @"\s*\{*(?<powerDownCmdTime>\d+)\}*\s*";
        /// <summary>
        /// The version capture must be followed by "-unique", which anchors where the version token
        /// ends in every power-up pattern.
        /// </summary>
        private static string _strVersion = @"\s*-version\s+""*\s*(?<version>\S*)\s*\""*\s*-unique";
        /// <summary>
        /// Build number digits after "-build"; only the first power-up pattern includes it, so for
        /// the others the "build" group is empty.
        /// </summary>
        private static string _strBuild = @"\s*\{*\s*-build\s+(?<build>\d*)\s*";
        /// <summary>
        /// Serial number capture is greedy ".*"; in patterns that end here it runs to the end of
        /// the line, and PowerUpCmd trims quotes, braces and spaces with TrimJobInfo.
        /// </summary>
        private static string _strSerialNumber = @"\s*\{*\s*-serialNumber\s+""*(?<serialNumber>.*)\}*""*\s*";

        //
        // From C:\Program Files\Microsoft Visual Studio .NET 2003\Vc7\PlatformSDK\Include\WinBase.h:
        //
        // typedef struct _OSVERSIONINFO { 
        //       DWORD dwOSVersionInfoSize; 
        //       DWORD dwMajorVersion; 
        //       DWORD dwMinorVersion; 
        //       DWORD dwBuildNumber; 
        //       DWORD dwPlatformId; 
        //       TCHAR szCSDVersion[ 128 ]; 
        //       WORD wServicePackMajor; 
        //       WORD wServicePackMinor; 
        //       WORD wSuiteMask; 
        //       BYTE wProductType; 
        //       BYTE wReserved; 
        //   } OSVERSIONINFO; 
        //
        //   typedef struct _OSVERSIONINFO *POSVERSIONINFO; 
        //   typedef struct _OSVERSIONINFO *LPOSVERSIONINFO; 

        [DllImport("kernel32.Dll")]
        public static extern short GetVersionEx(ref OSVERSIONINFO o);

        //--------------------------------------------
        private static bool DimensionFirstModelCassetteActive(MarinerStatus ms)
        {
            // Case-insensitive "contains", so any text with "true" in it selects the first model
            // cassette; an empty ModelInHead returns false and ParseStatusFileContents then uses
            // the second cassette row.
            if (ms.ModelInHead.ToLower().Contains("true"))
            {
                return true;
            }
            return false;
        } // DimensionFirstModelCassetteActive

        private static bool DimensionFirstSupportCassetteActive(MarinerStatus ms)
        {
            // Same rule for the support head: false here makes ParseStatusFileContents use
            // csSupportStatus1 instead of csSupportStatus0.
            if (ms.SupportInHead.ToLower().Contains("true"))
            {
                return true;
            }
            return false;
        } // DimensionFirstSupportCassetteActive

        private static CassetteStatus FortusActiveCassette(CassetteStatus cs0, CassetteStatus cs1)
        {
            // Picks a cassette by status priority: any "ACTIVE" beats any "LOADED", and within one
            // status cs0 wins over cs1. For example cs0 "LOADED" and cs1 "active" returns cs1
            // because the ACTIVE checks run first.
            if (cs0.Status.ToUpper().Equals("ACTIVE"))
            {
                return cs0;
            }
            if (cs1.Status.ToUpper().Equals("ACTIVE"))
            {
                return cs1;
            }
            if (cs0.Status.ToUpper().Equals("LOADED"))
            {
                return cs0;
            }
            if (cs1.Status.ToUpper().Equals("LOADED"))
            {
                return cs1;
            }
            // Neither cassette is active or loaded: an empty CassetteStatus (index -1, all strings
            // "") is returned, so the material record gets empty fields for that cassette.
            return new CassetteStatus();
        } // FortusActiveCassette

        //--------------------------------------------
        //--------------------------------------------
        private class GeneralStatus
        {
            //------- Data members
            private string _modelerType;
            /// <summary>
            /// The three fields stay "" until ParseGeneralStatus runs; the accessors return them
            /// unchanged.
            /// </summary>
            private string _controllerVersion;
            private string _serverTime;

            public GeneralStatus()
            {
                Initialize();
            }

            //------- Accessors
            public string ControllerVersion
            {
                get { return _controllerVersion; }
            }

            public string ModelerType
            {
                get { return _modelerType; }
            }

            public string ServerTime
            {
                get { return _serverTime; }
            }


            //------------------------------
            private void Initialize()
            {
                _modelerType = "";
                _controllerVersion = "";
                _serverTime = "";
            }

            //------------------------------
            public string DumpGeneralStatus()
            {
                StringBuilder sb;

                sb = new StringBuilder();

                sb.AppendLine("--- Extracted General Information ---");
                sb.AppendLine("modelerType: " + _modelerType);
                sb.AppendLine("controllerVersion: " + _controllerVersion);
                sb.AppendLine("serverTime: " + _serverTime);

                return sb.ToString();
            } // DumpGeneralStatus


            //------------------------------
            public void ParseGeneralStatus(DataSet ds)
            {
                // Takes the first row of the "General" table. DataTableCollection returns null for
                // a missing table name, so a status file without that section throws
                // NullReferenceException here, which ParseStatusFileContents catches and records
                // in its diagnostic text.
                DataRow dr = ds.Tables["General"].Rows[0];

                // ParseValueString returns "" instead of throwing when a column is missing, so an
                // absent field never stops the rest of the row from being read.
                _modelerType = ParseValueString(dr, "modelerType");
                _controllerVersion = ParseValueString(dr, "controllerVersion");
                // The server time is reparsed and rewritten in invariant-culture form by
                // ParseDateValueString; an unparsable value comes out as DateTime.MinValue
                // formatted the same way.
                _serverTime = ParseDateValueString(dr, "serverTime");
            } // ParseGeneralStatus

        } // class GeneralStatus

        //--------------------------------------------
        //--------------------------------------------
        private class ExtractedStatus
        {
            //------- Data members
            private string _currentModeler;
            private string _currentModelerIP;
            private string _partName;


            //------------------------------
            private void Initialize()
            {
                _currentModeler = "";
                _currentModelerIP = "";
                _partName = "";
            }

            public ExtractedStatus()
            {
                Initialize();
            }


            //------------------------------
            public string DumpExtractedStatus()
            {
                StringBuilder sb;

                sb = new StringBuilder();

                sb.AppendLine("--- Extracted Status Information ---");
                sb.AppendLine("currentModeler: " + _currentModeler);
                sb.AppendLine("currentModelerIP: " + _currentModelerIP);
                sb.AppendLine("partName: " + _partName);

                return sb.ToString();
            } // DumpExtractedStatus


            //------------------------------
            public void ParseExtractedStatus(DataSet ds)
            {
                // Reads the first row of "ExtractedStatus"; a missing table throws and leaves all
                // three fields "", which later makes the IP-based serial lookup in
                // ParseStatusFileContents search with an empty IP.
                DataRow dr = ds.Tables["ExtractedStatus"].Rows[0];

                _currentModeler = ParseValueString(dr, "currentModeler");
                _currentModelerIP = ParseValueString(dr, "currentModelerIP");
                _partName = ParseValueString(dr, "partName");
            } // ParseExtractedStatus

            //------- Accessors
            public string CurrentModeler 
            {
                get { return _currentModeler; }
            }

            /// <summary>
            /// Exposes _partName; ParseStatusFileContents puts it in the material record as the
            /// current part name.
            /// </summary>
            public string CurrentJobName
            {
                get { return _partName; }
            }

            public string CurrentModelerIP
            {
                get { return _currentModelerIP; }
            }

        } // class ExtractedStatus

        //--------------------------------------------
        //--------------------------------------------
        private class CassetteStatus
        {
            //---------- Data Members
            private int _cassetteIndex;
            private string _spool;
            private string _name; 
            private string _mfgDate; 
            private string _mfgLot; 
            private string _initialMatl;
            private string _1stUsageDate;
            private string _serialNumber; 
            private string _remainingMatl;
            private string _status;


            public CassetteStatus()
            {
                Initialize();
            }

            private void Initialize()
            {
                // An index of -1 marks a cassette that was never parsed or was reset because its
                // serial number was blank or "666".
                _cassetteIndex = -1;
                _spool = "";
                _name = "";
                _mfgDate = "";
                _mfgLot = "";
                _initialMatl = "";
                _1stUsageDate = "";
                _serialNumber = "";
                _remainingMatl = "";
                _status = "";
            }

            //--------------------------------
            public string DumpCassetteStatus()
            {
                StringBuilder sb;

                sb = new StringBuilder();

                sb.AppendFormat("--- Material Container ({0}) Information ---", _cassetteIndex);
                sb.AppendLine();
                sb.AppendLine("spool: " + _spool);
                sb.AppendLine("name: " + _name);
                sb.AppendLine("mfgDate: " + _mfgDate);
                sb.AppendLine("mfgLot: " + _mfgLot);
                sb.AppendLine("initialMatl: " + _initialMatl);
                sb.AppendLine("_1stUsageDate: " + _1stUsageDate);
                sb.AppendLine("serialNumber: " + _serialNumber);
                sb.AppendLine("remainingMatl: " + _remainingMatl);
                sb.AppendLine("status: " + _status);

                return sb.ToString();
            } // DumpCassetteStatus

            //--------------------------------
            public void ParseCassetteStatus(DataSet ds, int cassetteIndex)
            {
                // The index is stored before the row is fetched, so it is set even when the row
                // lookup then throws.
                _cassetteIndex = cassetteIndex;

                // Table row N is cassette N. A status file with fewer rows throws
                // IndexOutOfRangeException here, and ParsedCassetteStatus turns that into "not
                // present" when counting cassettes.
                DataRow dr = ds.Tables["Cassette"].Rows[cassetteIndex];

                _spool = ParseValueString(dr, "spool");
                _name = ParseValueString(dr, "name");
                _mfgDate = ParseDateValueString(dr, "mfgDate");
                _mfgLot = ParseValueString(dr, "mfgLot");
                // Material amounts are normalised to invariant-culture floats; text that does not
                // parse becomes "0".
                _initialMatl = ParseFloatValueString(dr, "initialMatl");
                // The column name "_1stUsageDate" is used exactly as it appears in the status
                // table.
                _1stUsageDate = ParseDateValueString(dr, "_1stUsageDate");

                _serialNumber = ParseValueString(dr, "serialNumber");
                _remainingMatl = ParseFloatValueString(dr, "remainingMatl");
                _status = ParseValueString(dr, "status");
                

                //  Hard-coded serial numbers are possible
                if(_serialNumber.Trim().Equals("") || _serialNumber.Trim().Equals("666")) 
                {
                    Initialize();
                    return;
                }

                //  encrypt the serial number.
                _serialNumber = Encrypt(_serialNumber, true);

            } // ParseCassetteStatus

            //------------------------------
            //------- Accessors

            public int Index
            {
                get { return _cassetteIndex; }
            }

            public string Spool
            {
                get { return _spool; }
            }

            public string Name
            {
                get { return _name; }
            }

            public string MfgDate
            {
                get { return _mfgDate; }
            }

            public string MfgLot
            {
                get { return _mfgLot; }
            }

            public string InitialMatl
            {
                get { return _initialMatl; }
            }

            public string FirstUsageDate
            {
                get { return _1stUsageDate; }
            }

            public string SerialNumber
            {
                get { return _serialNumber; }
            }

            public string RemainingMatl
            {
                get { return _remainingMatl; }
            }

            public string Status
            {
                get { return _status; }
            }
        } // class CassetteStatus

        //--------------------------------------------
        //--------------------------------------------
        public class ModelerSystemInfo
        {
            //------- Data members (counters)
            private int _powerDownCmds;
            /// <summary>
            /// Per-command counters, incremented by the handler methods as ParseJobLogContents
            /// reads the log and read back by DumpJobLog for its summary lines.
            /// </summary>
            private int _powerUpCmds;
            private int _systemPauseCmds;
            private int _userPauseCmds;
            private int _userResumeCmds;
            private int _filamentLoadCmds;
            private int _filamentUnloadCmds;
            private int _softwareUpdateCmds;
            private int _changeSystemTimeCmds;
            private int _calibrationCmds;
            private int _warningCount;
            private int _errorCount;
            private int _maintenanceStartCmds;
            private int _maintenanceEndCmds;
            private int _queueCmds;

            private int _otherCount;

            /// <summary>
            /// Job stage counters have public setters because ParseJobLogContents increments them
            /// itself rather than through a handler method.
            /// </summary>
            private int _jobStartCount;
            private int _jobBuildStartCount;
            private int _jobBuildDoneCount;
            private int _jobDoneCount;
            private int _jobOtherCount;

            /// <summary>
            /// Firmware version and build come only from accepted power-up lines.
            /// </summary>
            private string _version;
            private string _build;
            /// <summary>
            /// Plain serial number as taken from the log (after AdjustSerialNumber);
            /// _serialNumberStored holds the encrypted form that goes into the records.
            /// </summary>
            private string _serialNumberOrig;
            private string _serialNumberStored;

            //--------------------------------------------------
            private void Initialize()
            {
                _powerDownCmds = 0;
                _powerUpCmds = 0;
                _systemPauseCmds = 0;
                _userPauseCmds = 0;
                _userResumeCmds = 0;
                _filamentLoadCmds = 0;
                _filamentUnloadCmds = 0;
                _softwareUpdateCmds = 0;
                _changeSystemTimeCmds = 0;
                _calibrationCmds = 0;
                _warningCount = 0;
                _errorCount = 0;
                _maintenanceStartCmds = 0;
                _maintenanceEndCmds = 0;
                _queueCmds = 0;

                _otherCount = 0;

                _jobStartCount = 0;
                _jobBuildStartCount = 0;
                _jobBuildDoneCount = 0;
                _jobDoneCount = 0;
                _jobOtherCount = 0;

                // Both serial fields start as "UNDEFINED", which PossibleSerialNumber rejects, so
                // history records are suppressed until an accepted power-up line or the SN_orig
                // setter supplies a usable serial.
                _version = _strUndefined;
                _build = _strUndefined;
                _serialNumberOrig = _strUndefined;
                _serialNumberStored = _strUndefined;
            } // Initialize

            //--------------------------------------------------
            public ModelerSystemInfo()
            {
                Initialize();
            } // ModelerSystemInfo

            //--------------------------------------------------
            public string PowerUpCmd(string powerCmd, string modelerType, long jobLogHWM)
            {
                // Counted for every power-up line, whether or not it matches or is newer than
                // jobLogHWM.
                _powerUpCmds++;
                string sb = "";

                try
                {
                    // Four patterns, most specific first: with build and serial, serial followed
                    // by "-upsType", serial followed by "-DrvrVersion", and the bare version form.
                    // The bare pattern is a prefix of the others and would match every line, so
                    // trying it first would leave the serial and build groups empty.
                    string ubmPowerUpPattern = "powerUpCmd" + _strPowerUpCmd + _strVersion;
                    string machinePowerUpPattern = ubmPowerUpPattern + _strBuild + _strSerialNumber;
                    string machinePowerUpPattern2 = ubmPowerUpPattern + _strSerialNumber + @"-upsType";
                    string upsDrvrVersion = ubmPowerUpPattern + _strSerialNumber + "-DrvrVersion";
                                        
                    // Regex.Match searches anywhere in the line, so the "$" prefix that
                    // ParseJobLogContents dispatched on does not need to be part of the pattern.
                    Regex rgx = new Regex(machinePowerUpPattern);
                    Match match = rgx.Match(powerCmd);

                    if (!match.Success)
                    {
                        // Could be of older format?? ...
                        rgx = new Regex(machinePowerUpPattern2);
                        match = rgx.Match(powerCmd);

                        if(!match.Success)
                        {
                            // Could be of older format?? ...
                            rgx = new Regex(upsDrvrVersion);
                            match = rgx.Match(powerCmd);

                             if (!match.Success)
                            {
                                // Could be of oldest format?? ...
                                rgx = new Regex(ubmPowerUpPattern);
                                match = rgx.Match(powerCmd);
                            }
                        }
                    }

                    if (match.Success)
                    {
                        // Unix-style timestamp digits; this string is both compared with jobLogHWM
                        // and written as the record's time field.
                        string powerUpTime = match.Groups["powerUpCmdTime"].Value;

                        // Lines not newer than jobLogHWM only count toward PowerUpCmds; version
                        // and serial are taken only from newer lines, so ParseJobLogContents may
                        // later fill SN_orig from the stored modeler entry instead.
                        if (PastHWM(powerUpTime, jobLogHWM))
                        {
                            _version = match.Groups["version"].Value;
                            // The greedy serial capture can carry quotes, braces or spaces, which
                            // TrimJobInfo removes before the serial is validated.
                            _serialNumberOrig = TrimJobInfo(match.Groups["serialNumber"].Value);
                            
                            if (PossibleSerialNumber(_serialNumberOrig))
                            {
                                // The serial is adjusted for the modeler type before it is
                                // encrypted, so the stored form always matches the adjusted plain
                                // form.
                                _serialNumberOrig = PHModelerFile.AdjustSerialNumber(_serialNumberOrig, modelerType);
                                _serialNumberStored = Encrypt(_serialNumberOrig, true);
                                try
                                {
                                    // When the pattern that matched has no "build" group,
                                    // Groups["build"] yields an empty string rather than throwing.
                                    _build = match.Groups["build"].Value;
                                }
                                catch
                                {
                                }

                                // Generate the modeler history command
                                string delim = "|";
                                // Builds a history record "SN||time|PowerUp|||": encrypted serial,
                                // an empty name field, the timestamp, the event type and empty
                                // trailing fields. For time 1500 and stored serial ENC this gives
                                // "ENC||1500|PowerUp|||".
                                StringBuilder sbl = new StringBuilder();
                                sbl.Append(SN_stored);
                                sbl.Append(delim);       // modelName - not present in this log entry
                                sbl.Append(delim);       // ownerName - not present in this log entry
                                sbl.Append(powerUpTime);
                                sbl.Append(delim);
                                sbl.Append("PowerUp");
                                sbl.Append(delim);
                                sbl.Append(delim);
                                sbl.Append(delim);
                                sb = sbl.ToString();
                            }
                            else
                            {
                                Trace.WriteLine(string.Format("MSTraceSystemInfo PowerUpCmd bad serial number [{0}]", _serialNumberOrig));
                            }
                        }
                    }
                    else
                    {
                        // No pattern matched; the line is only logged and an empty string is
                        // returned, which ParseJobLogContents skips.
                        Trace.WriteLine(string.Format("MSTraceSystemInfo PowerUpCmd failed to match expression, string: [{0}]", powerCmd));
                    }
                }
                catch (Exception msge)
                {
                    Trace.WriteLine(string.Format("MSTraceSystemInfo PowerUpCmd exception: [{0}]", msge.Message));
                }

                // Returns "" whenever the line is rejected, too old or has an unusable serial;
                // callers add only non-empty results to the history list.
                return sb;
            } // PowerUpCmd

            //--------------------------------------------------
            public string PowerDownCmd(string powerCmd, long jobLogHWM)
            {
                // Counted for every power-down line regardless of age or match.
                _powerDownCmds++;
                string sb = "";

                try
                {
                    //
                    //  This method ignores everything except the time:
                    //
                    //  "powerDownCmd 1412956245 (Mon Oct 10 11:57:25 2014)  
                    //

                    string pattern = "powerDownCmd" + _strPowerDownCmd;
                    // Only the timestamp is extracted, so any power-down line that starts with
                    // "powerDownCmd" and a number matches.
                    Regex rgx = new Regex(pattern);
                    Match match = rgx.Match(powerCmd);

                    if (match.Success)
                    {
                        string delim = "|";
                        string timeStr = match.Groups["powerDownCmdTime"].Value;

                        if (PastHWM(timeStr, jobLogHWM))
                        {
                            // Uses the serial already captured from an earlier accepted power-up
                            // line in the same pass. Power-down, pause, filament, warning and
                            // error lines that come before any such line see "UNDEFINED" and are
                            // dropped, so line order in the log matters.
                            if (PossibleSerialNumber(SN_orig))
                            {
                                StringBuilder sbl = new StringBuilder();
                                sbl.Append(SN_stored);
                                sbl.Append(delim);          // modelName
                                sbl.Append(delim);          // ownerName
                                sbl.Append(timeStr);        // startTime
                                sbl.Append(delim);
                                sbl.Append("PowerDown");
                                sbl.Append(delim);          // modelMaterial
                                sbl.Append(delim);          // modelTip
                                sbl.Append(delim);          // supportMaterial
                                // Record layout matches the power-up one with "PowerDown" as the
                                // event type, e.g. "ENC||1600|PowerDown|||".
                                sb = sbl.ToString();
                            }
                            else
                            {
                                Trace.WriteLine(string.Format("MSTraceSystemInfo PowerDownCmd bad serial number [{0}]", _serialNumberOrig));
                            }

                        }
                    }
                    else
                    {
                        Trace.WriteLine(string.Format("MSTraceSystemInfo PowerDownCmd failed to match expression, string: [{0}]", powerCmd));
                    }
                }
                catch (Exception msge)
                {
                    Trace.WriteLine(string.Format("MSTraceSystemInfo PowerDownCmd exception: [{0}]", msge.Message));
                }

                return sb;
            } // PowerDownCmd

            //--------------------------------------------------
            public void SystemPauseCmd(string pauseResumeCmd)
            {
                //    "systemPause 1414788360 (Thu Oct 30 18:26:00 2014)  -reason "printer hatch opened"

                _systemPauseCmds++;
            } // SystemPauseCmd

            /// <summary>
            /// Builds a history record only; no counter changes here. The reason text goes into the
            /// slot after two empty fields.
            /// </summary>
            public string SystemPauseCmd(string systemPauseStr, long jobLogHWM)
            {
                string sb = "";

                try
                {                
                    // The reason must be double-quoted; the greedy "".*"" group spans from the
                    // first quote to the last, so the quotes stay in the recorded text.
                    string pattern = @"systemPause\s*\{*(?<pauseCmdTime>\d+)\}*\s*-reason\s*(?<reasonText>"".*"").*";
                    Regex rgx = new Regex(pattern);
                    Match match = rgx.Match(systemPauseStr);

                    if (match.Success)
                    {
                        string delim = "|";
                        string timeStr = match.Groups["pauseCmdTime"].Value;
                        string reasonText = match.Groups["reasonText"].Value;

                        if (PastHWM(timeStr, jobLogHWM))
                        {
                            if (PossibleSerialNumber(SN_orig))
                            {
                                StringBuilder sbl = new StringBuilder();
                                sbl.Append(SN_stored);
                                sbl.Append(delim);          // modelName
                                sbl.Append(delim);          // ownerName
                                sbl.Append(timeStr);        // startTime
                                sbl.Append(delim);
                                sbl.Append("SystemPause");
                                sbl.Append(delim);          // modelMaterial
                                sbl.Append(delim);          // modelTip
                                // Example result for time 1700 and reason "hatch open" (with
                                // quotes): ENC||1700|SystemPause||"hatch open"|.
                                sbl.Append(reasonText);     // supportMaterial
                                sbl.Append(delim);

                                sb = sbl.ToString();
                            }
                            else
                            {
                                Trace.WriteLine(string.Format("MSTraceSystemInfo SystemPauseCmd bad serial number [{0}]", _serialNumberOrig));
                            }
                        }
                    }
                    else
                    {
                        Trace.WriteLine(string.Format("MSTraceSystemInfo SystemPauseCmd failed to match expression, string: [{0}]", systemPauseStr));
                    }
                }
                catch (Exception msge)
                {
                    Trace.WriteLine(string.Format("MSTraceSystemInfo SystemPauseCmd exception: [{0}]", msge.Message));
                }


                return sb;
            } // SystemPauseCmd

            //--------------------------------------------------
            public void UserPauseCmd(string pauseResumeCmd)
            {
                //    "userPauseCmd 1414788271 (Thu Oct 30 18:24:31 2014)  "
                _userPauseCmds++;
            } // UserPauseCmd


            /// <summary>
            /// This overload both counts the pause and returns a history record;
            /// ParseJobLogContents calls this one.
            /// </summary>
            public string UserPauseCmd(string userPauseCmd, long jobLogHWM)
            {
                _userPauseCmds++;
                string sb = "";

                try
                {
                     // Only the timestamp is captured; anything after it is ignored.
                     string pattern = @"userPauseCmd\s*\{*(?<userPauseCmdTime>\d+)\}*\s*\.*";
                     Regex rgx = new Regex(pattern);
                     Match match = rgx.Match(userPauseCmd);

                    if (match.Success)
                     {
                         string delim = "|";
                         string timeStr = match.Groups["userPauseCmdTime"].Value;

                         if (PastHWM(timeStr, jobLogHWM))
                         {
                             if (PossibleSerialNumber(SN_orig))
                            {
                                StringBuilder sbl = new StringBuilder();
                                sbl.Append(SN_stored);
                                sbl.Append(delim);          // modelName
                                sbl.Append(delim);          // ownerName
                                sbl.Append(timeStr);        // startTime
                                sbl.Append(delim);
                                sbl.Append("UserPause");
                                sbl.Append(delim);          // modelMaterial
                                sbl.Append(delim);          // modelTip
                                sbl.Append(delim);          // supportMaterial

                                sb = sbl.ToString();
                            }
                            else
                            {
                                Trace.WriteLine(string.Format("MSTraceSystemInfo UserPauseCmd bad serial number [{0}]", _serialNumberOrig));
                            }
                        
                        }
                    }
                    else
                    {
                        Trace.WriteLine(string.Format("MSTraceSystemInfo UserPauseCmd failed to match expression, string: [{0}]", userPauseCmd));
                    }
                }
                catch (Exception msge)
                {
                    Trace.WriteLine(string.Format("MSTraceSystemInfo UserPauseCmd exception: [{0}]", msge.Message));
                }


                return sb;
            } // UserPauseCmd

            //--------------------------------------------------
            public void UserResumeCmd(string pauseResumeCmd)
            {
                //    "userResumeCmd 1414791213 (Thu Oct 30 19:13:33 2014)"
                _userResumeCmds++;
            } // UserResumeCmd

            /// <summary>
            /// Counts the resume and returns "ENC||time|UserResume|||" when the time is newer than
            /// jobLogHWM and the serial is usable.
            /// </summary>
            public string UserResumeCmd(string userResumeCmd, long jobLogHWM)
            {
                _userResumeCmds++;
                string sb = "";

                try
                {                    
                    string pattern = @"userResumeCmd\s*\{*(?<userResumeCmdTime>\d+)\}*\s*";
                    Regex rgx = new Regex(pattern);
                    Match match = rgx.Match(userResumeCmd);

                    if (match.Success)
                    {
                        string delim = "|";
                        string timeStr = match.Groups["userResumeCmdTime"].Value;

                        if (PastHWM(timeStr, jobLogHWM))
                        {
                            if (PossibleSerialNumber(SN_orig))
                            {
                                StringBuilder sbl = new StringBuilder();
                                sbl.Append(SN_stored);
                                sbl.Append(delim);          // modelName
                                sbl.Append(delim);          // ownerName
                                sbl.Append(timeStr);        // startTime
                                sbl.Append(delim);
                                sbl.Append("UserResume");
                                sbl.Append(delim);          // modelMaterial
                                sbl.Append(delim);          // modelTip
                                sbl.Append(delim);          // supportMaterial

                                sb = sbl.ToString();
                            }
                            else
                            {
                                Trace.WriteLine(string.Format("MSTraceSystemInfo UserResumeCmd bad serial number [{0}]", _serialNumberOrig));
                            }
                        }
                    }
                    else
                    {
                        Trace.WriteLine(string.Format("MSTraceSystemInfo UserResumeCmd failed to match expression, string: [{0}]", userResumeCmd));
                    }
                }
                catch (Exception msge)
                {
                    Trace.WriteLine(string.Format("MSTraceSystemInfo UserResumeCmd exception: [{0}]", msge.Message));
                }


                return sb;
            } // UserResumeCmd

            //--------------------------------------------------
            public void FilamentLoadCmd(string filamentCmd)
            {
                _filamentLoadCmds++;
            } // FilamentLoadCmd

            /// <summary>
            /// Produces a FilamentLoad record carrying material name, amount and the encrypted
            /// spool serial.
            /// </summary>
            public string FilamentLoadCmd(string filamentCmdStr, long jobLogHWM)
            {
                string sb = "";

                try
                {
                    //
                    //  (Thu Oct 30 19:13:33 2014)
                    //filamentLoadCmd 1414791213 -name "P430" -amount -160.945999 -number 0 -serial P00479

                    //filamentLoadCmd 1438295357 -detect 2.645000 -name "P430" -amount -72.599998 -number 0 -serial P00449

                    string pattern = @"filamentLoadCmd\s*\{*(?<filamentCmdTime>\d+)\}*\s*-name\s*\{*(?<nameText>\S*\s?H?R?)\}*\s*-amount\s*(?<amountText>-?\d*\.?\d*)\s*-number\s*(?<numText>\d)\s*";
                    // Optional serial and detect fragments are added to the base pattern only when
                    // the line contains them, because the base pattern has no slot for them.
                    string serialNumText = @"-serial\s*(?<snText>\S+)\s*";
                    string detectText = @"-detect\s*(?<detectText>\d*\.?\d*)\s*";
                    bool addSerialNumText = false;
                    // "-detect" is handled only on lines that also contain "serial"; the detect
                    // fragment is placed before "-name" because that is where it appears in such
                    // lines.
                    if(filamentCmdStr.Contains("serial"))
                    {
                        addSerialNumText = true;
                        if (filamentCmdStr.Contains("detect"))
                        {
                            // String.Replace inserts the detect fragment ahead of "-name", giving
                            // "...\s*\s*-detect ... \s*-name..." while the rest of the pattern is
                            // unchanged.
                            pattern = pattern.Replace(@"\s*-name", @"\s*" + detectText + @"-name") + serialNumText;
                        }
                        else
                        {
                            pattern = pattern + serialNumText;
                        }
                    }

                    Regex rgx = new Regex(pattern);
                    Match match = rgx.Match(filamentCmdStr);

                    if (match.Success)
                    {
                        string delim = "|";
                        string timeStr = match.Groups["filamentCmdTime"].Value;
                        // The name group takes one non-space token, optionally followed by one
                        // space and an "H" and/or "R"; TrimJobInfo then strips the quotes, so
                        // "\"ABC\"" becomes ABC.
                        string nameText = match.Groups["nameText"].Value; nameText = TrimJobInfo(nameText);
                        // Amounts may be negative decimals such as "-5.05" and are recorded
                        // exactly as written.
                        string amountText = match.Groups["amountText"].Value;
                        string numText = match.Groups["numText"].Value;
                        string serNumText = "";
                        if (addSerialNumText)
                        {
                            try
                            {
                                // The spool serial is encrypted before the age check, so it is
                                // encrypted even for lines that are later dropped; Encrypt returns
                                // "" if encryption fails.
                                serNumText = match.Groups["snText"].Value;

                            serNumText = Encrypt(serNumText, true);
                            }
                            catch (Exception eee)
                            {
                                Trace.WriteLine(string.Format("MSTraceSystemInfo FilamentLoadCmd exception looking for SN, message: [{0}]", eee.Message));
                            }

                        }

                        // Record layout: SN||time|FilamentLoad|name|amount|encryptedSpoolSerial|,
                        // e.g. "ENC||1800|FilamentLoad|ABC|-5.05|XYZ|".
                        if (PastHWM(timeStr, jobLogHWM))
                        {
                            if (PossibleSerialNumber(SN_orig))
                            {
                                StringBuilder sbl = new StringBuilder();
                                sbl.Append(SN_stored);
                                sbl.Append(delim);          // modelName
                                sbl.Append(delim);          // ownerName
                                sbl.Append(timeStr);        // startTime
                                sbl.Append(delim);
                                sbl.Append("FilamentLoad");
                                sbl.Append(delim);
                                sbl.Append(nameText);
                                sbl.Append(delim);
                                sbl.Append(amountText);
                                sbl.Append(delim);
                                sbl.Append(serNumText);
                                sbl.Append(delim);

                                sb = sbl.ToString();
                            }
                            else
                            {
                                Trace.WriteLine(string.Format("MSTraceSystemInfo FilamentLoadCmd bad serial number [{0}]", _serialNumberOrig));
                            }
                        }
                    }
                    else
                    {
                        Trace.WriteLine(string.Format("MSTraceSystemInfo FilamentLoadCmd failed to match expression, string: [{0}]", filamentCmdStr));
                    }
                }
                catch (Exception msge)
                {
                    Trace.WriteLine(string.Format("MSTraceSystemInfo FilamentLoadCmd exception: [{0}]", msge.Message));
                }


                return sb;
            } // FilamentLoadCmd

            //--------------------------------------------------
            public void FilamentUnloadCmd(string filamentCmd)
            {
                _filamentUnloadCmds++;
            } // FilamentUnloadCmd

            /// <summary>
            /// Same flow as FilamentLoadCmd for unload lines, without the "-detect" variant; the
            /// serial fragment is appended only when the line contains "serial".
            /// </summary>
            public string FilamentUnloadCmd(string filamentCmdStr, long jobLogHWM)
            {
                string sb = "";

                try
                {
                    //
                    //  (Thu Oct 30 19:13:33 2014)
                    //  filamentUnloadCmd 1414791266 -name "P430" -amount -5.050000 -number 0

                    string pattern = @"filamentUnloadCmd\s*\{*(?<filamentCmdTime>\d+)\}*\s*-name\s*\{*(?<nameText>\S*\s?H?R?)\}*\s*-amount\s*(?<amountText>-?\d*\.?\d*)\s*-number\s*(?<numText>\d)\s*";
                    string serialNumText = @"-serial\s*(?<snText>\S+)\s*";
                    bool addSerialNumText = false;
                    if (filamentCmdStr.Contains("serial"))
                    {
                        addSerialNumText = true;
                        pattern = pattern + serialNumText;
                    }

                    Regex rgx = new Regex(pattern);
                    Match match = rgx.Match(filamentCmdStr);

                    if (match.Success)
                    {
                        string delim = "|";
                        string timeStr = match.Groups["filamentCmdTime"].Value;
                        // Quotes around the material name are stripped the same way as for load
                        // lines.
                        string nameText = match.Groups["nameText"].Value; nameText = TrimJobInfo(nameText);
                        string amountText = match.Groups["amountText"].Value;
                        string numText = match.Groups["numText"].Value;
                        string serNumText = "";
                        if (addSerialNumText)
                        {
                            try
                            {
                                serNumText = match.Groups["snText"].Value;

                                serNumText = Encrypt(serNumText, true);
                            }
                            catch (Exception eee)
                            {
                                Trace.WriteLine(string.Format("MSTraceSystemInfo FilamentUnloadCmd exception looking for SN, message: [{0}]", eee.Message));
                            }

                        }

                        if (PastHWM(timeStr, jobLogHWM))
                        {
                            if (PossibleSerialNumber(SN_orig))
                            {
                                StringBuilder sbl = new StringBuilder();
                                sbl.Append(SN_stored);
                                sbl.Append(delim);          // modelName
                                sbl.Append(delim);          // ownerName
                                sbl.Append(timeStr);        // startTime
                                sbl.Append(delim);
                                sbl.Append("FilamentUnload");
                                sbl.Append(delim);
                                sbl.Append(nameText);
                                sbl.Append(delim);
                                sbl.Append(amountText);
                                sbl.Append(delim);
                                sbl.AppendFormat(serNumText);
                                sbl.Append(delim);

                                sb = sbl.ToString();
                            }
                            else
                            {
                                Trace.WriteLine(string.Format("MSTraceSystemInfo FilamentUnloadCmd bad serial number [{0}]", _serialNumberOrig));
                            }
                        }
                    }
                    else
                    {
                        Trace.WriteLine(string.Format("MSTraceSystemInfo FilamentUnloadCmd failed to match expression, string: [{0}]", filamentCmdStr));
                    }
                }
                catch (Exception msge)
                {
                    Trace.WriteLine(string.Format("MSTraceSystemInfo FilamentUnloadCmd exception: [{0}]", msge.Message));
                }


                return sb;
            } // FilamentUnloadCmd

            //--------------------------------------------------
            public void SoftwareUpdateCmd(string updateCmd)
            {
                _softwareUpdateCmds++;
            } // SoftwareUpdateCmd

            //--------------------------------------------------
            public void ChangeSystemTimeCmd(string changeCmd)
            {
                _changeSystemTimeCmds++;
            } // ChangeSystemTimeCmd

            //--------------------------------------------------
            public void CalibrationCmd(string calibrationCmd)
            {
                _calibrationCmds++;
            } // CalibrationCmd

            //--------------------------------------------------
            public void WarningStr(string warning)
            {
                _warningCount++;
            } // WarningStr

            /// <summary>
            /// Produces a Warning record with the quoted warning text in the slot after two empty
            /// fields; no counter is changed here.
            /// </summary>
            public string WarningCmd(string warning, long jobLogHWM)
            {
                string sb = "";

                try
                {
                    // The "-text" value must be quoted; the greedy group keeps everything between
                    // the first and last quote, quotes included.
                    string pattern = @"warningCmd\s*\{*(?<warningCmdTime>\d+)\}*\s*-text\s*(?<warningText>"".*"").*";
                    Regex rgx = new Regex(pattern);
                    Match match = rgx.Match(warning);

                    if (match.Success)
                    {
                        string delim = "|";
                        string timeStr = match.Groups["warningCmdTime"].Value;
                        string warningText = match.Groups["warningText"].Value;

                        if (PastHWM(timeStr, jobLogHWM))
                        {
                            if (PossibleSerialNumber(SN_orig))
                            {
                                StringBuilder sbl = new StringBuilder();
                                sbl.Append(SN_stored);
                                sbl.Append(delim);          // modelName
                                sbl.Append(delim);          // ownerName
                                sbl.Append(timeStr);        // startTime
                                sbl.Append(delim);
                                sbl.Append("Warning");
                                sbl.Append(delim);          // modelMaterial
                                sbl.Append(delim);          // modelTip
                                sbl.Append(warningText);    // supportMaterial
                                sbl.Append(delim);

                                sb = sbl.ToString();
                            }
                            else
                            {
                                Trace.WriteLine(string.Format("MSTraceSystemInfo WarningCmd bad serial number [{0}]", _serialNumberOrig));
                            }
                        }
                    }
                    else
                    {
                        Trace.WriteLine(string.Format("MSTraceSystemInfo WarningCmd failed to match expression, string: [{0}]", warning));
                    }
                }
                catch (Exception msge)
                {
                    Trace.WriteLine(string.Format("MSTraceSystemInfo WarningCmd exception: [{0}]", msge.Message));
                }


                return sb;
            } // WarningCmd
            //--------------------------------------------------
            public void ErrorStr(string warning)
            {
                _errorCount++;
            } // ErrorStr

            /// <summary>
            /// Same flow as WarningCmd with "Error" as the event type and the quoted "-text" value
            /// as the detail.
            /// </summary>
            public string ErrorCmd(string error, long jobLogHWM)
            {
                string sb = "";

                try
                {
                    string pattern = @"errorCmd\s*\{*(?<errorCmdTime>\d+)\}*\s*-text\s*(?<errorText>"".*"").*";
                    Regex rgx = new Regex(pattern);
                    Match match = rgx.Match(error);

                    if (match.Success)
                    {
                        string delim = "|";
                        string timeStr = match.Groups["errorCmdTime"].Value;
                        string errorText = match.Groups["errorText"].Value;

                        if (PastHWM(timeStr, jobLogHWM))
                        {
                            if (PossibleSerialNumber(SN_orig))
                            {
                                StringBuilder sbl = new StringBuilder();
                                sbl.Append(SN_stored);
                                sbl.Append(delim);          // modelName
                                sbl.Append(delim);          // ownerName
                                sbl.Append(timeStr);        // startTime
                                sbl.Append(delim);
                                sbl.Append("Error");
                                sbl.Append(delim);          // modelMaterial
                                sbl.Append(delim);          // modelTip
                                sbl.Append(errorText);       // supportMaterial
                                sbl.Append(delim);

                                sb = sbl.ToString();
                            }
                            else
                            {
                                Trace.WriteLine(string.Format("MSTraceSystemInfo ErrorCmd bad serial number [{0}]", _serialNumberOrig));
                            }
                        }
                    }
                    else
                    {
                        Trace.WriteLine(string.Format("MSTraceSystemInfo ErrorCmd failed to match expression, string: [{0}]", error));
                    }
                }
                catch (Exception msge)
                {
                    Trace.WriteLine(string.Format("MSTraceSystemInfo ErrorCmd exception: [{0}]", msge.Message));
                }


                return sb;
            } // ErrorCmd
            //--------------------------------------------------
            public void MaintenanceStartCmd(string maintenanceCmd)
            {
                _maintenanceStartCmds++;
            } // MaintenanceStartCmd

            public void MaintenanceEndCmd(string maintenanceCmd)
            {
                _maintenanceEndCmds++;
            } // MaintenanceEndCmd

            public void QueueCmd(string queueCmd)
            {
                _queueCmds++;
            } // QueueCmd

            //--------------------------------------------------
            public void OtherCmd(string otherCmd)
            {
                _otherCount++;
            } // OtherCmd

            //-----------------                
            //  Accessors
            public string SN_orig
            {
                // Returns the plain serial; the setter below keeps the encrypted copy in step.
                get { return _serialNumberOrig; }
                set 
                { 
                    _serialNumberOrig = value;
                    // Re-encrypts on every assignment, so SN_stored always corresponds to the
                    // latest SN_orig; ParseJobLogContents relies on this when it substitutes the
                    // stored modeler serial.
                    _serialNumberStored = Encrypt(value, true); 
                }
            }

            public string SN_stored
            {
                get { return _serialNumberStored; }
            }

            public string Version
            {
                get { return _version; }
            }

            public string Build
            {
                get { return _build; }
            }

            public int PowerUpCmds
            {
                get { return _powerUpCmds; }
            }

            public int PowerDownCmds
            {
                get { return _powerDownCmds; }
            }

            public int SystemPauseCmds
            {
                get { return _systemPauseCmds; }
            }

            public int UserPauseCmds
            {
                get { return _userPauseCmds; }
            }

            public int UserResumeCmds
            {
                get { return _userResumeCmds; }
            }

            public int FilamentLoadCmds
            {
                get { return _filamentLoadCmds; }
            }

            public int FilamentUnloadCmds
            {
                get { return _filamentUnloadCmds; }
            }

            public int SoftwareUpdateCmds
            {
                get { return _softwareUpdateCmds; }
            }

            public int ChangeSystemTimeCmds
            {
                get { return _changeSystemTimeCmds; }
            }

            public int CalibrationCmds
            {
                get { return _calibrationCmds; }
            }

            public int WarningCount
            {
                get { return _warningCount; }
            }

            public int ErrorCount
            {
                get { return _errorCount; }
            }

            public int MaintenanceStartCmds
            {
                get { return _maintenanceStartCmds; }
            }

            public int MaintenanceEndCmds
            {
                get { return _maintenanceEndCmds; }
            }

            public int QueueCmds
            {
                get { return _queueCmds; }
            }

            public int OtherCount
            {
                get { return _otherCount; }
            }

            /// <summary>
            /// ParseJobLogContents increments these directly as it sees each job stage, and
            /// DumpJobLog prints them.
            /// </summary>
            public int JobStartCount
            {
                get { return _jobStartCount; }
                set { _jobStartCount = value; }
            }

            public int JobBuildStartCount
            {
                get { return _jobBuildStartCount; }
                set { _jobBuildStartCount = value; }
            }

            public int JobBuildDoneCount         // should match calls to JobBuildStart
            {
                get { return _jobBuildDoneCount; }
                set { _jobBuildDoneCount = value; }
            }

            public int JobDoneCount
            {
                get { return _jobDoneCount; }
                set { _jobDoneCount = value; }
            }        
            
            public int JobOtherCount
            {
                get { return _jobOtherCount; }
                set { _jobOtherCount = value; }
            }

        } // class ModelerSystemInfo

        //--------------------------------------------
        //--------------------------------------------
        private class MarinerStatus
        {
            /// <summary>
            /// Values are kept as raw strings from the "Mariner" table; the odometers go into the
            /// modeler record unchanged.
            /// </summary>
            private string _runTimeOdometer;
            private string _buildTimeOdometer;
            private string _tipTimeOdometer;
            private string _modelInHead;
            private string _modelInHead2;
            private string _supportInHead;
            private string _supportInHead2;
            private string _productSerialNumber;
            private string _productVersion;

            //------------------------------
            private void Initialize()
            {
                _runTimeOdometer = "";
                _buildTimeOdometer = "";
                _tipTimeOdometer = "";
                _modelInHead = "";
                _modelInHead2 = "";
                _supportInHead = "";
                _supportInHead2 = "";
                _productSerialNumber = "";
                _productVersion = "";
            }

            public MarinerStatus()
            {
                Initialize();
            }


            //------------------------------
            public string DumpMarinerStatus()
            {
                StringBuilder sb;

                sb = new StringBuilder();

                sb.AppendLine("--- Extracted Mariner Information ---");
                sb.AppendLine("runTimeOdometer: " + _runTimeOdometer);
                sb.AppendLine("buildTimeOdometer: " + _buildTimeOdometer);
                sb.AppendLine("tipTimeOdometer: " + _tipTimeOdometer);
                sb.AppendLine("modelInHead: " + _modelInHead);
                sb.AppendLine("modelInHead2: " + _modelInHead2);
                sb.AppendLine("supportInHead: " + _supportInHead);
                sb.AppendLine("supportInHead2: " + _supportInHead2);
                sb.AppendLine("productSerialNumber: " + _productSerialNumber);
                sb.AppendLine("productVersion: " + _productVersion);

                return sb.ToString();
            } // DumpMarinerStatus


            //------------------------------
            public void ParseMarinerStatus(DataSet ds)
            {
                // A status file without a "Mariner" table throws here; ParseStatusFileContents
                // uses that failure to switch to FortusStatus instead.
                DataRow dr = ds.Tables["Mariner"].Rows[0];

                _runTimeOdometer = ParseValueString(dr, "runTimeOdometer");
                _buildTimeOdometer = ParseValueString(dr, "buildTimeOdometer");
                _tipTimeOdometer = ParseValueString(dr, "tipTimeOdometer");
                _modelInHead = ParseValueString(dr, "modelInHead");
                _modelInHead2 = ParseValueString(dr, "modelInHead2");
                _supportInHead = ParseValueString(dr, "supportInHead");
                _supportInHead2 = ParseValueString(dr, "supportInHead2");
                _productSerialNumber = ParseValueString(dr, "productSerialNumber");
                _productVersion = ParseValueString(dr, "productVersion");
            } // ParseMarinerStatus


            //------------------------------
            //------- Accessors

            public string PartTipOdometer
            {
                // Exposes the tip-time odometer under the name PartTipOdometer.
                get { return _tipTimeOdometer; }
            }

            public string RunOdometer
            {
                get { return _runTimeOdometer; }
            }

            public string BuildOdometer
            {
                get { return _buildTimeOdometer; }
            }

            public string ProductSerialNumber
            {
                get { return _productSerialNumber; }
            }

            public string ProductVersionNumber
            {
                get { return _productVersion; }
            }

            public string ModelInHead
            {
                get { return _modelInHead; }
            }

            public string ModelInHead2
            {
                get { return _modelInHead2; }
            }

            public string SupportInHead
            {
                get { return _supportInHead; }
            }

            /// <summary>
            /// Accessor name kept as spelled; ParseStatusFileContents reads it for the head-in-use
            /// summary line.
            /// </summary>
            public string SuppportInHead2
            {
                get { return _supportInHead2; }
            }

        } // class MarinerStatus

        //--------------------------------------------
        //--------------------------------------------
        public class JobInfo
        {
            //------- Data members
            private string _id;
            /// <summary>
            /// Name, owner and pack list are each kept twice: the Orig form in plain text for
            /// DumpJobLog and the Stored form encrypted for the Debug7 records.
            /// </summary>
            private string _nameOrig;
            private string _nameStored;
            private string _ownerOrig;
            private string _ownerStored;
            private string _startTime;
            private string _startBuildTime;
            private string _durationEstimate;
            private string _modelTip;
            private string _modelMaterial;
            private string _modelMaterialEstimate;
            private string _supportTip;
            private string _supportMaterial;
            private string _supportMaterialEstimate;
            /// <summary>
            /// The encrypted pack list is kept alongside the plain one; the part count is derived
            /// from the plain form.
            /// </summary>
            private string _packListOrig;
            private string _packListStored;
            private string _versionBuild;
            private string _comment;
            private string _modelMaterialAtStart;
            private string _supportMaterialAtStart;
            private string _endBuildTime;
            private string _durationActual;
            private string _completionStatus;
            private string _modelMaterialActual;
            private string _supportMaterialActual;
            private string _modelMaterialAtFinish;
            private string _supportMaterialAtFinish;
            private string _doneTime;
            /// <summary>
            /// Offset value carried with the job; Initialize sets it to 0 and only the public
            /// setter changes it.
            /// </summary>
            private double _timeOffset;
            private string _modelHeadTemp;
            private string _supportHeadTemp;
            private string _envTemp;
            /// <summary>
            /// Zero until JobStartCmd parses a pack list; Initialize does not reset it.
            /// </summary>
            private int _numPartsInPack;

            //--------------------------
            private void Initialize()
            {
                // Defaults matter to the parser: _id "0" and an empty _nameOrig let CheckID and
                // CheckName adopt the first values seen, the four stage times start "" so
                // ParseJobLogContents can tell which stages a job has reached, numeric fields
                // start "-1" and text fields "UNDEFINED".
                _id = "0";
                _nameOrig = "";
                _nameStored = MSTrace._strUndefined;
                _ownerOrig = MSTrace._strUndefined;
                _ownerStored = MSTrace._strUndefined;
                _startTime = "";
                _startBuildTime = "";
                _durationEstimate = MSTrace._strNegative1;
                _modelMaterial = MSTrace._strUndefined;
                _modelTip = MSTrace._strUndefined;
                _supportMaterial = MSTrace._strUndefined;
                _supportTip = MSTrace._strUndefined;
                _modelMaterialAtStart = MSTrace._strNegative1;
                _supportMaterialAtStart = MSTrace._strNegative1;
                _packListOrig = MSTrace._strUndefined;
                _packListStored = MSTrace._strUndefined;
                _versionBuild = MSTrace._strNegative1;
                _comment = MSTrace._strUndefined;
                _endBuildTime = "";
                _durationActual = MSTrace._strNegative1;
                _completionStatus = MSTrace._strUndefined;
                _modelMaterialActual = MSTrace._strNegative1;
                _supportMaterialActual = MSTrace._strNegative1;
                _modelMaterialAtFinish = MSTrace._strNegative1;
                _supportMaterialAtFinish = MSTrace._strNegative1;
                _doneTime = "";
                _timeOffset = 0;
                _modelHeadTemp = MSTrace._strNegative1;
                _supportHeadTemp = MSTrace._strNegative1;
                _envTemp = MSTrace._strNegative1;

            } // Initialize

            //-------------------------
            // Constructors
            //

            public JobInfo()
            {
                Initialize();
            }

            //-------------------------
            // Accessors
            //
            
            public string NameOrig
            {
                get { return this._nameOrig; }
            }

            public string NameStored
            {
                get { return this._nameStored; }
            }

            public string OwnerOrig
            {
                get { return this._ownerOrig; }
            }

            public string OwnerStored
            {
                get { return this._ownerStored; }
            }

            public string StartTime
            {
                get { return this._startTime; }
            }

            public string StartBuildTime
            {
                get { return this._startBuildTime; }
            }

            public string EndBuildTime
            {
                get { return this._endBuildTime; }
            }
            
            public string DoneTime
            {
                get { return this._doneTime; }
            }

            public string DurationEstimate
            {
                get { return this._durationEstimate; }
            }

            public string DurationActual
            {
                get { return this._durationActual; }
            }

            public string ModelMaterial
            {
                get { return this._modelMaterial; }
            }
            
            public string ModelTip
            {
                get { return this._modelTip; }
            }
            
            public string ModelMaterialEstimate
            {
                get { return this._modelMaterialEstimate; }
            }

            public string SupportMaterial
            {
                get { return this._supportMaterial; }
            }

            public string SupportTip
            {
                get { return this._supportTip; }
            }

            public string SupportMaterialEstimate
            {
                get { return this._supportMaterialEstimate; }
            }

            public string ModelMaterialAtStart
            {
                get { return this._modelMaterialAtStart; }
            }

            public string SupportMaterialAtStart
            {
                get { return this._supportMaterialAtStart; }
            }

            public string PackListOrig
            {
                get { return this._packListOrig; }
            }

            public string PackListStored
            {
                get { return this._packListStored; }
            }

            /// <summary>
            /// Returned as a string so it can be appended directly into the "|"-delimited job
            /// record.
            /// </summary>
            public string NumPartsInPack
            {
                get { return this._numPartsInPack.ToString(); }
            }

            public string VersionBuild
            {
                get { return this._versionBuild; }
            }
            
            public string Comment
            {
                get { return this._comment; }
            }

            public string CompletionStatus
            {
                get { return this._completionStatus; }
            }

            public string ModelMaterialActual
            {
                get { return this._modelMaterialActual; }
            }

            public string SupportMaterialActual
            {
                get { return this._supportMaterialActual; }
            }

            public string ModelMaterialAtFinish
            {
                get { return this._modelMaterialAtFinish; }
            }

            public string SupportMaterialAtFinish
            {
                get { return this._supportMaterialAtFinish; }
            }
            
            public string ModelHeadTemp
            {
                get { return this._modelHeadTemp; }
            }
            
            public string SupportHeadTemp
            {
                get { return this._supportHeadTemp; }
            }

            public string EnvTemp
            {
                get { return this._envTemp; }
            }

            public double TimeOffset
            {
                get { return this._timeOffset; }
                set { this._timeOffset = value; }
            }

            /// <summary>
            /// Removes one trailing comma only: "a,b," becomes "a,b", "a,b,," becomes "a,b," and an
            /// empty string is returned unchanged.
            /// </summary>
            private string StripEndingComma(string packList)
            {
                string packListTmp = packList;
                int packListLen = packList.Length;
                if (packListLen > 0)
                {
                    if (packList[packListLen - 1] == ',')
                    {
                        packListTmp = packList.Remove(packListLen - 1);
                    }
                }
                return packListTmp;
            }

            private int ParseNumPartsInPack(string packList)
            {
                // Starts at 1 so that an exception before the loop still reports one part.
                int numParts = 1;

                try
                {
                    string  delim = ",";
                    // The trailing comma is dropped first so it does not produce an extra empty
                    // item that would be counted as one part.
                    string  packListTmp = StripEndingComma(packList);
                    // Split always returns at least one element, so an empty pack list yields one
                    // empty item and counts as one part.
                    string[] subStrings = packListTmp.Split(delim.ToCharArray());
                    int numSubStrings = subStrings.Length;
                    if (numSubStrings > 0)
                    {
                        numParts = 0;

                        foreach (string subString in subStrings)
                        {
                            // part x num
                            if (subString.Contains('*'))
                            {
                                try
                                {
                                    // An item "name*N" adds N, taken from the text after the first
                                    // '*'. For "gear*3,bracket" the count is 3 + 1 = 4; for
                                    // "x*3*2" the text "3*2" fails int.Parse and the item adds 2
                                    // instead.
                                    string num = subString.Substring(subString.IndexOf('*') + 1);
                                    int num_i = int.Parse(num);
                                    numParts += num_i;

                                }
                                catch(Exception msge)
                                {
                                    Trace.WriteLine(string.Format("MSTraceJobInfo - ParseNumPartsInPack exception: [{0}]", msge.Message));
                                    numParts += 2;      // not sure, start with 2 and keep going.... 
                                }
                            }
                            // just part #
                            else
                            {
                                // An item with no multiplier counts as one part.
                                numParts++;
                            }
                        }
                    }
                    else
                    {
                        numParts = 1;
                    }
                }
                catch (Exception msge)
                {
                    Trace.WriteLine(string.Format("MSTraceJobInfo - ParseNumPartsInPack exception: [{0}]", msge.Message));
                }
                return numParts;
            } // ParseNumPartsInPack

            /// <summary>
            /// Reconciles a name from a later stage line with the one from jobStartCmd.
            /// </summary>
            private void CheckName(string name)
            {
                if(!name.Equals(_nameOrig))
                {
                    // A job with no name yet (for example when build lines arrive without a
                    // jobStartCmd) simply adopts the new name and its encrypted form.
                    if(_nameOrig.Trim().Equals(""))
                    {
                        _nameOrig = name;
                        _nameStored = Encrypt(_nameOrig, true);
                    }
                    else
                    {
                        // On a genuine mismatch the job keeps the newer name with a marker: orig
                        // "gear" and new "bracket" become "Name Mismatch bracket", re-encrypted so
                        // both forms agree.
                        Trace.WriteLine(string.Format("MSTraceJobInfo - unexpected job name mismatch orig: [{0}], new: [{1}]'", _nameOrig, name));
                        _nameOrig = "Name Mismatch " + name;
                        _nameStored = Encrypt(_nameOrig, true);

                    }
                }
            }

            /// <summary>
            /// Reconciles an id from a later stage line with the one from jobStartCmd.
            /// </summary>
            private void CheckID(string id)
            {
                if(!id.Equals(this._id))
                {
                    // "" and the default "0" both mean no id yet, so the parsed id is adopted.
                    if(this._id.Equals("") || this._id.Equals("0"))
                    {
                        this._id = id;
                    }
                    else
                    {
                        // Mismatch marks the id, e.g. "ID Mismatch 42"; any later stage line then
                        // also mismatches because no parsed id can equal that text.
                        Trace.WriteLine(string.Format("MSTraceJobInfo - unexpected ID mismatches, orig: [{0}], parsed: [{1}]", _id, id));
                        _id = "ID Mismatch " + id;
                    
                    }
                }
            }

            /// <summary>
            /// Opens a job from a jobStartCmd line, trying the longest layout first and falling
            /// back to shorter ones.
            /// </summary>
            public void JobStartCmd(string jobStartCmd)
            {
                try
                {
                    //  If make changes, review all "_durationEstimate" references

                    string basicPattern = "jobStartCmd" + _strStartTime + _strId + _strName + _strOwner + _strTimeEst + _strPartTip +
                        _strSupportTip + _strPartMaterial + _strSupportMaterial + _strPartMatlAmountEst + _strSupportMatlAmountEst;

                    // Three full layouts differ in where the temperature flags sit relative to
                    // pack/producer/comment and whether a buildMode flag is present; each extends
                    // basicPattern, which is tried last because it matches any of them.
                    string original2Pattern = basicPattern + _strPartHeadTemp + _strSupportHeadTemp + _strEnvTemp +
                                           _strPackList + _strProducer + _strComment;

                    string originalPattern = basicPattern + _strPackList + _strProducer + _strComment +
                                            _strBuildMode + _strPartHeadTemp + _strSupportHeadTemp + _strEnvTemp;

                    string minimalPattern = basicPattern + _strPackList + _strProducer + _strComment +
                                            _strPartHeadTemp + _strSupportHeadTemp + _strEnvTemp;
                    
                    // Reset first so that a line matching none of the patterns leaves the job with
                    // default values rather than values from an earlier line.
                    Initialize();

                    Regex rgx = new Regex(original2Pattern);
                    Match match = rgx.Match(jobStartCmd);
                    if (!match.Success)
                    {
                        rgx = new Regex(originalPattern);
                        match = rgx.Match(jobStartCmd);

                        if(!match.Success)
                        {
                            rgx = new Regex(minimalPattern);
                            match = rgx.Match(jobStartCmd);
                        
                            if(!match.Success)
                            {
                                rgx = new Regex(basicPattern);
                                match = rgx.Match(jobStartCmd);
                            }

                        }

                    }

                    // Groups missing from the layout that matched (for example temperatures when
                    // only basicPattern matched) return "", which replaces the "-1"/"UNDEFINED"
                    // defaults.
                    if (match.Success)
                    {
                        _startTime = match.Groups["startTime"].Value;
                        _id = match.Groups["id"].Value;                        
                        _nameOrig = TrimJobInfo(match.Groups["name"].Value);
                        _nameStored = Encrypt(_nameOrig, true);
                        // A new job has not started building yet; ParseJobLogContents treats an
                        // empty StartBuildTime as "no build-start seen".
                        _startBuildTime = "";
                        _ownerOrig = TrimJobInfo(match.Groups["owner"].Value);
                        _ownerStored = Encrypt(_ownerOrig, true); 
                        // The estimate is truncated at the decimal point: "5400.75" becomes "5400"
                        // and "-3.2" becomes "-3"; whole numbers are kept as written.
                        if (match.Groups["timeEst"].Value.Contains('.'))
                        {
                            string tmp = match.Groups["timeEst"].Value;
                            int dotIndx = tmp.IndexOf('.');
                            if (dotIndx > 0)
                            {
                                _durationEstimate = tmp.Substring(0, dotIndx);
                            }
                        }
                        else
                        {
                            _durationEstimate = match.Groups["timeEst"].Value;
                        }
                        _modelMaterial = match.Groups["modelMaterial"].Value;
                        _modelTip = match.Groups["modelTip"].Value;
                        _supportMaterial = match.Groups["supportMaterial"].Value;
                        _supportTip = match.Groups["supportTip"].Value;
                        _modelMaterialEstimate = match.Groups["modelMaterialAmountEst"].Value;
                        _supportMaterialEstimate = match.Groups["supportMaterialAmountEst"].Value;
                        // Pack list is trimmed, encrypted and counted in one place so the plain
                        // text, encrypted text and part count always describe the same list.
                        _packListOrig = TrimJobInfo(match.Groups["pack"].Value);
                        _packListStored = Encrypt(_packListOrig, true);
                        _numPartsInPack = ParseNumPartsInPack(_packListOrig);
                        _versionBuild = TrimJobInfo(match.Groups["versionBuild"].Value);
                        _comment = TrimJobInfo(match.Groups["comment"].Value);
                        _modelHeadTemp = match.Groups["partHeadTemp"].Value;
                        _supportHeadTemp = match.Groups["supportHeadTemp"].Value;
                        _envTemp = match.Groups["envTemp"].Value;
                    }
                    else
                    {
                        Trace.WriteLine(string.Format("MSTraceJobInfo - JobBuildCmd failed to match expression, string: [{0}]", jobStartCmd));
                    }
                }
                catch (Exception msge)
                {
                    Trace.WriteLine(string.Format("MSTraceJobInfo - JobStartCmd exception: [{0}]", msge.Message));
                }

            } // JobStartCmd

            /// <summary>
            /// Fills the build-start stage; name and id are checked against the job opened by
            /// jobStartCmd, while the owner is overwritten with this line's value.
            /// </summary>
            public void JobBuildStartCmd(string jobBuildStartCmd)
            {
                try
                {
                    //  If make changes, review all "_durationEstimate" references

                    string pattern = "jobBuildStartCmd" + _strStartBuildTime + _strId + _strName + _strOwner + _strPartHeadTemp + _strSupportHeadTemp + _strEnvTemp + _strPartMatlAmountAtStart + _strSupportMatlAmountAtStart;

                    // Build-start lines have a single layout; a line that differs is logged and
                    // leaves the job unchanged.
                    Regex rgx = new Regex(pattern);
                    Match match = rgx.Match(jobBuildStartCmd);
                    if (match.Success)
                    {
                        string idTmp = match.Groups["id"].Value;
                        string nameTmp = TrimJobInfo(match.Groups["name"].Value);
                        // The name is checked before the id; both checks only mark mismatches and
                        // never stop the remaining fields from being stored.
                        CheckName(nameTmp);
                        CheckID(idTmp);

                        _ownerOrig = TrimJobInfo(match.Groups["owner"].Value);
                        _ownerStored = Encrypt(_ownerOrig, true);
                        _startBuildTime = match.Groups["startBuildTime"].Value;
                        _modelMaterialAtStart = match.Groups["modelMaterialAmountAtStart"].Value;
                        _supportMaterialAtStart = match.Groups["supportMaterialAmountAtStart"].Value;
                        _modelHeadTemp = match.Groups["partHeadTemp"].Value;
                        _supportHeadTemp = match.Groups["supportHeadTemp"].Value;
                        _envTemp = match.Groups["envTemp"].Value;
                    }
                    else
                    {
                        Trace.WriteLine(string.Format("MSTraceJobInfo - JobBuildStartCmd failed to match expression, string: [{0}]", jobBuildStartCmd));
                    }
                }
                catch (Exception msge)
                {
                    Trace.WriteLine(string.Format("MSTraceJobInfo - JobBuildStartCmd exception: [{0}]", msge.Message));
                }

            } // JobBuildStartCmd

            /// <summary>
            /// Fills the build-done stage: status, actual build time and actual and remaining
            /// material amounts.
            /// </summary>
            public void JobBuildDoneCmd(string jobBuildDoneCmd)
            {
                try
                {
                    string basicPattern = "jobBuildDoneCmd" + _strEndBuildTime + _strId + _strName + _strOwner;
                    string final = _strPartMatlAmountActual + _strSupportMatlAmountActual + _strPartHeadTemp + _strSupportHeadTemp + _strEnvTemp +
                        _strPartMatlAmountAtFinish + _strSupportMatlAmountAtFinish;
                    // The build time and status flags may appear in either order, so both orders
                    // are tried, build time first.
                    string  buildTime_Status_Order = basicPattern + _strBuildTime + _strStatus + final;
                    string   status_BuildTime_Order = basicPattern + _strStatus + _strBuildTime + final;

                    Regex rgx = new Regex(buildTime_Status_Order);
                    Match match = rgx.Match(jobBuildDoneCmd);
                    if (!match.Success)
                    {
                        rgx = new Regex(status_BuildTime_Order);
                        match = rgx.Match(jobBuildDoneCmd);
                    }

                    if (match.Success)
                    {
                        string idTmp = match.Groups["id"].Value;
                        string nameTmp = TrimJobInfo(match.Groups["name"].Value);
                        CheckName(nameTmp);
                        CheckID(idTmp);

                        // Quotes and braces around the status text are stripped with TrimJobInfo.
                        _completionStatus = TrimJobInfo(match.Groups["status"].Value);
                        _endBuildTime = match.Groups["endBuildTime"].Value;
                        _durationActual = match.Groups["buildTime"].Value;
                        _modelMaterialActual = match.Groups["modelMaterialAmountActual"].Value;
                        _supportMaterialActual = match.Groups["supportMaterialAmountActual"].Value;
                        _modelMaterialAtFinish = match.Groups["modelMaterialAmountAtFinish"].Value;
                        _supportMaterialAtFinish = match.Groups["supportMaterialAmountAtFinish"].Value;
                    }
                    else
                    {
                        Trace.WriteLine(string.Format("MSTraceJobInfo - JobBuildDoneCmd failed to match expression, string: [{0}]", jobBuildDoneCmd));
                    }
                }
                catch (Exception msge)
                {
                    Trace.WriteLine(string.Format("MSTraceJobInfo - JobBuildDoneCmd exception: [{0}]", msge.Message));
                }

            } // JobBuildDoneCmd

            /// <summary>
            /// Records the final timestamp; ParseJobLogContents then closes the job.
            /// </summary>
            public void JobDoneCmd(string jobDoneCmd)
            {
                try
                {
                    string pattern = "jobDoneCmd" + _strDoneTime + _strId + _strName + _strOwner;
                    
                    Regex rgx = new Regex(pattern);
                    Match match = rgx.Match(jobDoneCmd);
                    
                    if (match.Success)
                    {
                        string idTmp = match.Groups["id"].Value;
                        string nameTmp = TrimJobInfo(match.Groups["name"].Value);
                        CheckName(nameTmp);
                        CheckID(idTmp);
                        // A non-empty DoneTime also marks the job as finished for the stage checks
                        // in ParseJobLogContents.
                        _doneTime = match.Groups["doneTime"].Value;
                    }
                    else
                    {
                        Trace.WriteLine(string.Format("MSTraceJobInfo - JobDoneCmd failed to match expression, string: [{0}]", jobDoneCmd));
                    }
                }
                catch (Exception msge)
                {
                    Trace.WriteLine(string.Format("MSTraceJobInfo - JobDoneCmd exception: [{0}]", msge.Message));
                }

            } // JobDoneCmd  

            /// <summary>
            /// Human-readable dump of every field, plain and encrypted side by side; DumpJobLog
            /// adds it after each job's "|" record.
            /// </summary>
            public string JobInfoAsFormattedString()
            {
                StringBuilder sb = new StringBuilder();
                
                sb.AppendFormat("Job (orig): {0}; (stored): {1}; id: {2}", _nameOrig, _nameStored, _id);
                sb.AppendLine();
                sb.AppendFormat("Owner (orig): {0}; (stored): {1}", _ownerOrig, _ownerStored);
                sb.AppendLine();
                sb.AppendFormat("start: {0}; startBuild: {1}; doneBuild: {2}; done: {3}", _startTime, _startBuildTime, _endBuildTime, _doneTime);
                sb.AppendLine();
                sb.AppendFormat("status: {0}; duration actual: {1}; estimate: {2}", _completionStatus, _durationActual, _durationEstimate);
                sb.AppendLine();
                sb.AppendFormat("model: {0}, tip: {1}; support: {2}, tip: {3}", _modelMaterial, _modelTip, _supportMaterial, _supportTip);
                sb.AppendLine();
                sb.AppendFormat("model actual: {0}, estimate: {1}; support actual: {2}, estimate: {3}", _modelMaterialActual, _modelMaterialEstimate, _supportMaterialActual, _supportMaterialEstimate);
                sb.AppendLine();
                sb.AppendFormat("model at start: {0}, finish: {1}; support start: {2}, finish: {3}", _modelMaterialAtStart, _modelMaterialAtFinish, _supportMaterialAtStart, _supportMaterialAtFinish);
                sb.AppendLine();
                sb.AppendFormat("Packlist orig: {0}; stored: {1}", _packListOrig, _packListStored);
                sb.AppendLine();
                sb.AppendFormat("NumPartsInPack: {0}", _numPartsInPack);
                sb.AppendLine();
                sb.AppendFormat("App version: {0}; comment: {1}", _versionBuild, _comment);
                sb.AppendLine();
                sb.AppendFormat("Temps - Model: {0}; Support: {1}; Env: {2}", _modelHeadTemp, _supportHeadTemp, _envTemp);
                sb.AppendLine();

                return sb.ToString();
            } // JobInfoAsFormattedString


        } // class JobInfo

        //--------------------------
        //--------------------------
        private class FortusStatus
        {
            //---------- Data Members
            private string _materialsSupported;
            /// <summary>
            /// Fields stay "" when none of the known tables is present.
            /// </summary>
            private string _partTipOdometer; // Aka "modelTipOdometer"
            private string _supportTipOdomenter;
            private string _productSerialNumber;



            private void Initialize()
            {
                _materialsSupported = "";
                _partTipOdometer = "";
                _supportTipOdomenter = "";
                _productSerialNumber = "";
            }

            public FortusStatus()
            {
                Initialize();
            }

            public string DumpFortusStatus()
            {
                StringBuilder sb;

                sb = new StringBuilder();

                sb.AppendLine("--- Extracted Status Information ---");
                sb.AppendLine("materialsSupported: " + _materialsSupported);
                sb.AppendLine("partTipOdomenter: " + _partTipOdometer);
                sb.AppendLine("supportTipOdometer: " + _supportTipOdomenter);
                sb.AppendLine("productSerialNumber: " + _productSerialNumber);

                return sb.ToString();
            } // DumpFortusStatus

            /// <summary>
            /// Treats any exception as "table not present": a missing table gives null and throws
            /// NullReferenceException, an empty one throws IndexOutOfRangeException; each miss is
            /// logged.
            /// </summary>
            private bool MatchedFortus(string modelerType, DataSet ds, out DataRow drStatusRow)
            {
                bool result = false;
                try
                {
                    drStatusRow = ds.Tables[modelerType].Rows[0];
                    result = true;
                }
                catch (Exception msge)
                {
                    drStatusRow = null;
                    Trace.WriteLine(string.Format("MSTraceSt MSTraceFortusStatus exception trying to match modeler type: [{0}], message: [{1}]", modelerType, msge.Message));
                }

                return result;
            }

            /// <summary>
            /// Tries five table names in a fixed order and uses the first one with a row; later
            /// names are not looked at once one is found.
            /// </summary>
            public void ParseFortusStatus(DataSet ds)
            {
                DataRow statusRow = null;

                bool fortusFound = false;
                fortusFound = MatchedFortus("vt2l", ds, out statusRow);
                if(!fortusFound)
                {
                    fortusFound = MatchedFortus("vt2s", ds, out statusRow);
                }
                if(!fortusFound)
                {
                    fortusFound = MatchedFortus("mc360l", ds, out statusRow);
                }
                if(!fortusFound)
                {
                    fortusFound = MatchedFortus("mc360", ds, out statusRow);
                }
                if(!fortusFound)
                {
                    fortusFound = MatchedFortus("lffs", ds, out statusRow);
                }


                // When no table was found the fields keep their "" defaults, which then appear as
                // empty fields in the modeler record.
                if (fortusFound && statusRow != null)
                {

                    _materialsSupported = ParseValueString(statusRow, "materials");
                    _partTipOdometer = ParseValueString(statusRow, "modelTipOdometer");
                    _supportTipOdomenter = ParseValueString(statusRow, "supportTipOdometer");
                    _productSerialNumber = ParseValueString(statusRow, "productSerialNumber");
                }
            } // ParseFortusStatus


            //------- Accessors
            public string MaterialsSupported
            {
                get { return _materialsSupported; }
            }

            public string PartTipOdometer
            {
                get { return _partTipOdometer; }
            }

            public string SupportTipOdometer
            {
                get { return _supportTipOdomenter; }
            }

            public string ProductSerialNumber
            {
                get { return _productSerialNumber; }
            }

        } // class FortusStatus

        //--------------------------
        //--------------------------
        public static void ExtractIStat(string fname, out SortedList[] ilist)
        {
            // ilist is set null before anything else; once the five empty lists exist, callers get
            // a non-null array even when the file is missing or a later step fails.
            ilist = null;

            try
            {
                SortedList opList = new SortedList();
                SortedList cmdList = new SortedList();
                SortedList varList = new SortedList();
                SortedList usageList = new SortedList();
                SortedList statsList = new SortedList();

                ilist = new SortedList[_StatCategories];
                ilist[0] = opList;
                ilist[1] = cmdList;
                ilist[2] = varList;
                ilist[3] = usageList;
                ilist[4] = statsList;

                // A missing statistics file is not an error: five empty lists are returned, so
                // every key later counts as new in CompareIStat.
                if (!File.Exists(fname))
                {
                    return;
                }

                // The whole file is read into memory and each pattern is then run over the
                // complete text.
                StreamReader sreader = new StreamReader(fname);
                string text = sreader.ReadToEnd();
                sreader.Close();

                // Expressions to match usage lines. Note (?<OpName>\w+) and (?<OpCount>\p{N}+).
                string[] patterns = 
                {   
                    @"set ::statsOp\((?<OpName>\w+)\)\s+\{(?<OpCount>\p{N}+)\};", 
                    @"set ::statsCmd\((?<CmdName>\w+)\)\s+\{(?<CmdCount>\p{N}+)\};",
                    @"set ::statsSubcmd\((?<SubcmdName>\w+)\)\s+\{(?<SubcmdList>[\w\s]+)\};",
                    @"set ::statsVar\((?<VarName>[\w\:]+)\)\s+\{(?<VarCount>\p{N}+)\};",
                    @"set ::stats\((?<StatName>\w+,\w+)\)\s+\{(?<StatVal>[\+\-\.eE0-9]+)\};"
                };

                // nameGroups and valueGroups are parallel to patterns: pattern i puts its captures
                // into ilist[i]. For example "set ::statsOp(flipOp) {3};" gives ilist[0]["flipOp"]
                // = "3".
                string[] nameGroups =
                {
                    "OpName",
                    "CmdName",
                    "SubcmdName",
                    "VarName",
                    "StatName"
                };

                string[] valueGroups =
                {
                    "OpCount",
                    "CmdCount",
                    "SubcmdList",
                    "VarCount",
                    "StatVal"
                };

                // Loop through expressions.
                for (int i = 0; i < patterns.Length; i++)
                {
                    string pattern = patterns[i];
                    Regex rexpr = new Regex(pattern);
                    MatchCollection matches = rexpr.Matches(text);
                    // Loop through matches for this expression type.
                    foreach (Match m in matches)
                    {
                        // Zero-length matches are skipped.
                        if (m.Length > 0)
                        {
                            string key = m.Groups[nameGroups[i]].Value;
                            string val = m.Groups[valueGroups[i]].Value;
                            // SortedList.Add throws on a repeated key; the outer catch then logs
                            // it and later categories stay partly or wholly empty.
                            ilist[i].Add(key, val);
                        }
                    }
                }
            }
            catch (Exception msge)
            {
                Trace.WriteLine(string.Format("** Exception caught in MSTrace.ExtractIStat: {0}", msge.Message));
            }
        } // ExtractIStat

        //--------------------------
        //--------------------------
        public static void CompareIStat(SortedList[] listA, SortedList[] listB, out SortedList[] listC)
        {
            // listC stays null when the inputs are unusable; Dbg4 checks for null before writing
            // anything.
            listC = null;

            // Must have all stat categories.
            if (listA.Length != _StatCategories ||
                listB.Length != _StatCategories)
            {
                return;
            }

            // The length check above runs outside this try, so null arguments throw to the caller
            // rather than being logged.
            try
            {
                // Result list.
                listC = new SortedList[_StatCategories];

                // For each pair of sorted list of keys.
                for (int i = 0; i < _StatCategories; i++)
                {
                    // A is the earlier snapshot and B the later one; the result has one entry for
                    // every key in B, and keys found only in A are dropped.
                    SortedList a = listA[i]; // earlier, prolly run = 0
                    SortedList b = listB[i]; // later, prolly run = 1
                    listC[i] = new SortedList();
                    SortedList c = listC[i];

                    // Walks both sorted key lists in step, like a merge. string.Compare uses the
                    // same culture-sensitive ordering as SortedList's default comparer, so the
                    // walk agrees with the order the lists are kept in.
                    IDictionaryEnumerator a2b = a.GetEnumerator();
                    IDictionaryEnumerator b2a = b.GetEnumerator();

                    // Try to advance first enumerator.
                    bool endOfA = !a2b.MoveNext();
                    // Each B key is visited once; the A enumerator only ever moves forward, so the
                    // comparison takes one pass over each list.
                    while (b2a.MoveNext())
                    {
                        //
                        // Find first key in A that is equal to or after the current key in B.
                        //
                        while (!endOfA && string.Compare(a2b.Key.ToString(), b2a.Key.ToString()) < 0)
                        {
                            if (!a2b.MoveNext())
                            {
                                endOfA = true;
                            }
                        }

                        // If key was missing from A list, it is new.
                        if (endOfA || !a2b.Key.ToString().Equals(b2a.Key.ToString()))
                        {
                            // A key that is not in A is copied with its B value unchanged, e.g. a
                            // command first used in this session keeps its full count.
                            c.Add(b2a.Key.ToString(), b2a.Value.ToString());
                        }
                        // Difference for usage, variable or procedure call count.
                        else if (i == 0 || i == 1 || i == 3)
                        {
                            // Both counters are ints. Subtract a from b.
                            int ai = 0, bi = 0;
                            // Counters become B minus A: A "5" and B "8" give "3". If either value
                            // is not an integer, no entry is written for that key.
                            if (int.TryParse(a2b.Value.ToString(), NumberStyles.Integer, CultureInfo.InvariantCulture, out ai)
                                && int.TryParse(b2a.Value.ToString(), NumberStyles.Integer, CultureInfo.InvariantCulture, out bi))
                            {
                                int ci = bi - ai;
                                c.Add(b2a.Key.ToString(), ci.ToString(CultureInfo.InvariantCulture));
                            }
                        }
                        // Procedure timings.
                        else if (i == 4)
                        {
                            // Timing statistics are combined according to the key suffix. For
                            // ",min" A 1.5 and B 0.9 give 0.9; ",max" keeps the larger; ",avg" and
                            // ",dev" average, so 2 and 4 give 3; any other suffix such as ",n" or
                            // ",sum" becomes B minus A.
                            double ad = 0, bd = 0;
                            if (double.TryParse(a2b.Value.ToString(), NumberStyles.Float, CultureInfo.InvariantCulture, out ad)
                                && double.TryParse(b2a.Value.ToString(), NumberStyles.Float, CultureInfo.InvariantCulture, out bd))
                            {
                                double cd = 0;
                                if (b2a.Key.ToString().EndsWith(",min"))
                                {
                                    cd = Math.Min(ad, bd);
                                }
                                else if (b2a.Key.ToString().EndsWith(",max"))
                                {
                                    cd = Math.Max(ad, bd);
                                }
                                else if (b2a.Key.ToString().EndsWith(",avg") || b2a.Key.ToString().EndsWith(",dev"))
                                {
                                    cd = 0.5 * (ad + bd);
                                }
                                else
                                {
                                    cd = (bd - ad);
                                }

                                c.Add(b2a.Key.ToString(), cd.ToString(CultureInfo.InvariantCulture));
                            }
                        }
                        else
                        {
                            // Subcommand lists: merge the words of both values.
                            StringBuilder sb = new StringBuilder();
                            // Subcommand lists are merged: A's words first, then B's words not
                            // already present. A "x y" and B "y z" give "x y z". The test is a
                            // substring search, so a word contained in an earlier word is not
                            // added again.
                            string vala = a2b.Value.ToString();
                            foreach (string substr in vala.Split(' '))
                            {
                                sb.AppendFormat("{0} ", substr);
                            }
                            string valb = b2a.Value.ToString();
                            foreach (string substr in valb.Split(' '))
                            {
                                if(sb.ToString().IndexOf(substr) < 0)
                                {
                                    sb.AppendFormat("{0} ", substr);
                                }
                            }

                            c.Add(b2a.Key.ToString(), sb.ToString().Trim());
                        }
                    }
                }
            }
            catch (Exception msge)
            {
                // Any exception discards the partial result so callers never see half-built lists.
                listC = null;
                Trace.WriteLine(string.Format("** Exception caught in MSTrace.CompareIStat: {0}", msge.Message));
            }
        } // CompareIStat

        //------------------------------
        public static void DebugDumpIStat(StreamWriter sWriter, SortedList usageList, string[] keys, string defaultString)
        {
            // Writes one field per key in the order given, using defaultString for keys not in the
            // list, so every record has the same number of fields in the same positions.
            string vval;
            foreach (string key in keys)
            {
                if (usageList.ContainsKey(key))
                {
                    vval = usageList[key].ToString();
                }
                else
                {
                    vval = defaultString;
                }

                DebugDump(sWriter, vval);
            }
        } // DebugDumpIStat

        //-------------------------------
        public static void DebugDumpIStatFloat(StreamWriter sWriter, SortedList usageList, string[] keys, string defaultString)
        {
            string vval;
            double vvalFloat;
            foreach (string key in keys)
            {
                if (usageList.ContainsKey(key))
                {
                    vval = usageList[key].ToString();
                    // Values that parse as invariant floats are rewritten with six decimals ("3"
                    // becomes "3.000000"); other text is written unchanged.
                    if (double.TryParse(vval, NumberStyles.Float, CultureInfo.InvariantCulture, out vvalFloat))
                    {
                        vval = vvalFloat.ToString("F6", CultureInfo.InvariantCulture);
                    }

                }
                else
                {
                    vval = defaultString;
                }

                DebugDump(sWriter, vval);
            }
        } // DebugDumpIStatFloat

        //------------------------------
        private static string GetServicePack()
        {
            /* 
               In C:\Program Files\Microsoft Visual Studio .NET 2003\Vc7\PlatformSDK\Include\WinBase.h:
     
               typedef struct _OSVERSIONINFO { 
                DWORD dwOSVersionInfoSize; 
                DWORD dwMajorVersion; 
                DWORD dwMinorVersion; 
                DWORD dwBuildNumber; 
                DWORD dwPlatformId; 
                TCHAR szCSDVersion[ 128 ]; 
                WORD wServicePackMajor; 
                WORD wServicePackMinor; 
                WORD wSuiteMask; 
                BYTE wProductType; 
                BYTE wReserved; 
               } OSVERSIONINFO; 
            */

            OSVERSIONINFO osInfo = new OSVERSIONINFO();
            // GetVersionEx requires the structure size to be set before the call; the result is
            // the service-pack text from szCSDVersion.
            osInfo.dwOSVersionInfoSize = Marshal.SizeOf(typeof(OSVERSIONINFO));
            GetVersionEx(ref osInfo);
            if (osInfo.szCSDVersion == "")
            {
                return "No Service Pack Installed";
            }
            return osInfo.szCSDVersion;
        } // GetServicePack

        //------------------------------
        // 
        // Initialization is wrapped in a function so that MSTrace.* calls can be written before Trace is set up,
        // so they are always visible and no part of the log is missed. This means the log writing part of
        // MSTrace does not use thread-local storage.
        //
        public static void Init(Assembly assem)
        {
            // Takes the caller's assembly so its name and location appear in the log header and
            // determine the log file's folder and name.
            pvtDoInit(assem);
        } // Init

        //------------------------------
        // 
        // Sets up the log file listener.
        //
        private static void pvtDoInit(Assembly assem)
        {
            //
            // The logger can be turned on in a config file.
            //
            string switchVal = ConfigurationManager.AppSettings["LogFile"];
            // Logging is on only when "LogFile" is "on" in any letter case; a missing setting
            // switches it off.
            if (switchVal != null && switchVal.ToLower().Equals("on"))
            {
                _On = true;
            }
            else
            {
                _On = false;
            }

            //
            // If there's not already a trace listener of the desired data type in 
            // the Listeners collection, add one.
            //
            if (_On && !pvtTextWriterTraceListenerPresent(System.Diagnostics.Trace.Listeners))
            {
                // A log file and listener are created only when logging is on and no
                // TextWriterTraceListener is registered yet, which keeps repeated initialization
                // from opening a second file.
                string sLogFilename;
                DateTime creDateTime;
                // pvtLogFilePath also deletes old log files and sets _currDay, so the date banner
                // logic starts from the file's creation day.
                string sFilepath = pvtLogFilePath(assem, out sLogFilename, out creDateTime);
                // OpenOrCreate reuses a file of the same name; the name includes the time to the
                // second, so a repeat within one second goes to the same file.
                FileStream fs = new FileStream(sFilepath, FileMode.OpenOrCreate);

                TextWriterTraceListener listener = new TextWriterTraceListener(fs);

                System.Diagnostics.Trace.Listeners.Add(listener);
                // AutoFlush pushes every trace write to the file at once, so the log is complete
                // up to the last line written.
                System.Diagnostics.Trace.AutoFlush = true;

                string delim = new string('-', 80);

                // Header block: log name, creation time, caller and executing assembly identities,
                // runtime version, machine, processor, OS, service pack, domain and user.
                System.Diagnostics.Trace.WriteLine(delim);
                System.Diagnostics.Trace.WriteLine(string.Format("-- {0} log file", sLogFilename));
                System.Diagnostics.Trace.WriteLine(string.Format("-- Created: {0}", creDateTime.ToString("dddd, dd-MMM-yyyy HH:mm:ss")));
                System.Diagnostics.Trace.WriteLine("--");

                System.Diagnostics.Trace.WriteLine("-- Assembly info:");
                System.Diagnostics.Trace.WriteLine(string.Format("--   {0}", assem.FullName));
                System.Diagnostics.Trace.WriteLine(string.Format("--     ({0})", assem.Location));


                System.Diagnostics.Trace.WriteLine(string.Format("--   {0}", System.Reflection.Assembly.GetExecutingAssembly().FullName));
                System.Diagnostics.Trace.WriteLine(string.Format("--     ({0})", System.Reflection.Assembly.GetExecutingAssembly().Location));

                System.Diagnostics.Trace.WriteLine("--");

                System.Diagnostics.Trace.WriteLine(string.Format("-- .NET Framework version: {0}", Environment.Version.ToString()));
                System.Diagnostics.Trace.WriteLine("-- Machine info:");
                System.Diagnostics.Trace.WriteLine(string.Format("--   Name: {0}", Environment.MachineName));
                // DumpProcessorInfo and DumpSystemInfo catch nothing, so a WMI failure here
                // propagates out of pvtDoInit before _Initialized is set.
                System.Diagnostics.Trace.Write(DumpProcessorInfo());
                System.Diagnostics.Trace.Write(DumpSystemInfo());

                System.Diagnostics.Trace.WriteLine(string.Format("--   Operating System: {0}", Environment.OSVersion));
                System.Diagnostics.Trace.WriteLine(string.Format("--   Service Pack: {0}", GetServicePack()));

                System.Diagnostics.Trace.WriteLine(string.Format("-- Domain: {0}", Environment.UserDomainName));
       
                System.Diagnostics.Trace.WriteLine(string.Format("-- User: {0}", Environment.UserName));

                System.Diagnostics.Trace.WriteLine(delim);

                // Set only here, after the listener and header exist.
                _Initialized = true;
            }
        } // pvtDoInit


        //------------------------------
        //
        // Appends one file to another, then deletes the appended file.
        //
        internal static void AppendDebugFile(string sFileToAppend, System.IO.FileInfo fi, string sFileOut)
        {
            // Copies the whole source file onto the end of sFileOut when the source exists.
            if (fi.Exists)
            {
                try
                {
                    // The output is opened in append mode, so fragments already in it are kept.
                    using (StreamWriter sw = new StreamWriter(sFileOut, true))
                    using (StreamReader sr = new StreamReader(sFileToAppend))
                    {
                        sw.Write(sr.ReadToEnd());
                    }
                }
                finally
                {
                    File.Delete(sFileToAppend);  // Debug6-10.dat
                }
            }
        } // AppendDebugFile

        //--------------------------------------------
        public static void DbgInit(Assembly assem, float dpiX, float dpiY, string strataDataDir, 
            bool bNotificationEnabled, int nSNRecipientCount, int nSNModelerCount)
        {
            try
            {
                // Writing is on unless "DbgFile" is "off" in any letter case; a missing setting
                // leaves it on.
                bool debugEnabled = true;

                // To disable data writes, create an AppSetting called DbgFile and set its value to "off".
                string val = ConfigurationManager.AppSettings["DbgFile"];
                if (val != null && val.ToLower().Equals("off"))
                {
                    debugEnabled = false;
                }

                if (debugEnabled)
                {
                    //
                    //  Create a string containing data in a StreamWriter object, using a CryptoStream beneath it to encrypt it.
                    // Then write that content, base64-encoded, to Debug.dat
                    //
                    byte[] kkey = new byte[32];     // placeholder key
                    // The encryptor is built from kkey and iiv. Dbg2, Dbg3, Dbg4, Dbg5 and DbgX
                    // declare theirs the same way, so every fragment in the DebugN.dat files needs
                    // the same pair to decrypt.
                    byte[] iiv = new byte[16];      // placeholder IV

                    MemoryStream memstrm = new MemoryStream();
                    Rijndael nij = Rijndael.Create();
                    // Plain text written to sWriter passes through the CryptoStream into memstrm;
                    // the final padded block reaches memstrm only when the CryptoStream is closed,
                    // which is why the bytes are read after the finally block.
                    CryptoStream cs = new CryptoStream(memstrm, nij.CreateEncryptor(kkey, iiv), CryptoStreamMode.Write);
                    StreamWriter sWriter = new StreamWriter(cs);
                    // AutoFlush hands every DebugDump straight to the CryptoStream so nothing is
                    // left buffered in the writer.
                    sWriter.AutoFlush = true;

                    try
                    {
                        // Each field is written by DebugDump and ends with "|"; this record opens
                        // with the tag "[SysInfo]", and readers of the fragment depend on the
                        // order of the fields that follow.
                        DebugDump(sWriter, "[SysInfo]");

                        // Version
                        DebugDump(sWriter, "1.5");

                        // Process name
                        FileInfo fPInfo = new FileInfo(assem.Location);
                        // Only the file name of the calling assembly is written here; the full
                        // path follows after the time.
                        DebugDump(sWriter, fPInfo.Name);

                        // Current time
                        DateTime drStatusTime = DateTime.Now;
                        // Invariant culture keeps the month abbreviation and digits the same on
                        // every machine.
                        DebugDump(sWriter, drStatusTime.ToString("dd-MMM-yyyy HH:mm:ss", CultureInfo.InvariantCulture));
                        
                        //Path
                        DebugDump(sWriter, assem.Location);

                        // Assembly version
                        Version ver = assem.GetName().Version;
                        StringBuilder dumpStr = new StringBuilder(string.Format("{0}.{1}", (ver.Major), (ver.Minor)));
                        if (ver.Build > 0)
                        {
                            dumpStr.AppendFormat(".{0}", (ver.Build.ToString(CultureInfo.InvariantCulture)));
                        }
                        DebugDump(sWriter, dumpStr.ToString());     
                        DebugDump(sWriter, ver.Revision.ToString(CultureInfo.InvariantCulture));

                        //Runtime version
                        DebugDump(sWriter, Environment.Version.ToString());

                        // Processor Info
                        DebugDump(sWriter, DumpProcessorInfo2());

                        // Machine info
                        DebugDump(sWriter, DumpSystemInfo2());

                        //Service Pack
                        DebugDump(sWriter, Environment.OSVersion.ToString());

                        // The processor and system strings written just above already contain "|"
                        // separators; DebugDump turns them into "*", so "8|a|b|1800|c|" is stored
                        // as one field "8*a*b*1800*c*".
                        OperatingSystem os = Environment.OSVersion;
                        Version vs = os.Version;
                        // OS version as major.minor.build, then the major and minor revision
                        // numbers, each with a leading space, then the service-pack text.
                        DebugDump(sWriter, string.Format("{0}.{1}.{2}", vs.Major, vs.Minor, vs.Build));
                        DebugDump(sWriter, string.Format(" {0}", vs.MajorRevision));
                        DebugDump(sWriter, string.Format(" {0}", vs.MinorRevision));

                        DebugDump(sWriter, os.ServicePack);

                        //IP address
                        StringBuilder ipStrBldr = new StringBuilder();
                        try
                        {
                            // All addresses for the host name, comma-separated; a lookup failure
                            // leaves the field empty but still written, so positions of later
                            // fields do not shift.
                            string localHost = Dns.GetHostName();
                            IPAddress[] adrr = Dns.GetHostAddresses(localHost);
                            for (int idx = 0; idx < adrr.Length; ++idx)
                            {
                                if (idx > 0)
                                {
                                    ipStrBldr.AppendFormat(",");
                                }

                                ipStrBldr.Append(adrr[idx].ToString());
                            }
                        }
                        catch
                        {
                        }
                        DebugDump(sWriter, ipStrBldr.ToString());

                        //Timezone
                        TimeZone tz = TimeZone.CurrentTimeZone;
                        // Standard name of the local time zone.
                        DebugDump(sWriter, tz.StandardName);

                        // Graphics card info
                        DebugDump(sWriter, DumpGraphicsCardInfo());

                        //Culture
                        DebugDump(sWriter, CultureInfo.CurrentUICulture.ToString());

                        // The UI culture is written first, then the formatting culture.
                        DebugDump(sWriter, CultureInfo.CurrentCulture.ToString());

                        // Screen resolution
                        DebugDump(sWriter, dpiX.ToString(CultureInfo.InvariantCulture));

                        // Horizontal and vertical DPI passed in by the caller, written in
                        // invariant form.
                        DebugDump(sWriter, dpiY.ToString(CultureInfo.InvariantCulture));

                        // Configured modelers
                        string mList = "";
                        StringBuilder sb = new StringBuilder();
                        try
                        {
                            // Reads the modeler setup file under "<data>\modelers\modeler.setup"
                            // and lists each modeler's model and UDN. With two modelers the field
                            // is "==2*m1*u1*m2*u2*"; a missing or unreadable file gives an empty
                            // field.
                            ModelerSetupCollection msc = new ModelerSetupCollection(System.IO.Path.Combine(System.IO.Path.Combine(strataDataDir, "modelers"), "modeler.setup"));
                            if (msc != null && msc.ModelerList.Count > 0)
                            {
                                sb.AppendFormat("=={0}*", (msc.ModelerList.Count.ToString(CultureInfo.InvariantCulture)));
                                for (int mmm = 0; mmm < msc.ModelerList.Count; mmm++)
                                {
                                    Modeler mmd = msc.ModelerList.GetByIndex(mmm);
                                    sb.AppendFormat("{0}*", mmd.InternalModel);
                                    sb.AppendFormat("{0}*", mmd.UDN);
                                }
                            }
                        }
                        catch
                        {
                        }
                        mList = sb.ToString();
                        DebugDump(sWriter, mList);                        

                        // Notification
                        if (bNotificationEnabled)
                        {
                            // Notification state as "1" or "0".
                            DebugDump(sWriter, "1");
                        }
                        else
                        {
                            DebugDump(sWriter, "0");
                        }

                        // The modeler count is written before the recipient count, the reverse of
                        // the parameter order.
                        DebugDump(sWriter, nSNModelerCount.ToString());

                        DebugDump(sWriter, nSNRecipientCount.ToString());
                    }
                    finally
                    {
                        // Closing the writer closes the CryptoStream and, through it, memstrm;
                        // this flushes the final encrypted block.
                        sWriter.Close();
                        cs.Close();
                    }

                    // MemoryStream.ToArray still works after the stream is closed, so the
                    // encrypted bytes are taken here.
                    byte[] xClone = memstrm.ToArray();
                    memstrm.Close();

                    string s = System.IO.Path.Combine(strataDataDir, "Debug.dat");
                    string s2 = System.IO.Path.Combine(strataDataDir, "Debug2.dat");
                    // Debug.dat is overwritten, not appended: each run starts it with this SysInfo
                    // fragment and then gathers the other DebugN.dat files after it.
                    using (StreamWriter sw = new StreamWriter(s))
                    {
                        sw.Write(System.Convert.ToBase64String(xClone) + "*****");
                    }

                    // Fragments collected since the last run are folded into Debug.dat in the
                    // order 2, 3, 5, 6 to 10, and each source file is deleted afterwards even if
                    // copying it threw.
                    FileInfo fi2 = new FileInfo(s2);
                    if(fi2.Exists )
                    {
                        try
                        {
                            using(StreamWriter sw = new StreamWriter(s, true))
                            using (StreamReader sr = new StreamReader(s2))
                            {
                                sw.Write(sr.ReadToEnd());
                            }
                        }
                        finally
                        {
                            File.Delete(s2);
                        }

                    }

                    // Debug3.dat
                    string sErr = System.IO.Path.Combine(strataDataDir, "Debug3.dat");
                    // Debug3.dat holds only the most recent unhandled-exception fragment, because
                    // Dbg3 overwrites it.
                    FileInfo finfo = new FileInfo(sErr);
                    if(finfo.Exists)
                    {
                        try
                        {
                            using (StreamWriter sw = new StreamWriter(s, true))
                            using (StreamReader sr = new StreamReader(sErr))
                            {
                                sw.Write(sr.ReadToEnd());
                            }
                        }
                        finally
                        {
                            File.Delete(sErr);
                        }

                    }

                    // Debug5.dat
                    string s5 = System.IO.Path.Combine(strataDataDir, "Debug5.dat");
                    FileInfo fi5 = new FileInfo(s5);
                    if (fi5.Exists)
                    {
                        try
                        {
                            using (StreamWriter sw = new StreamWriter(s, true))
                            using (StreamReader sr = new StreamReader(s5))
                            {
                                sw.Write(sr.ReadToEnd());
                            }
                        }
                        finally
                        {
                            File.Delete(s5);
                        }
                    }

                    // Debug6 - Debug10

                    string s6 = System.IO.Path.Combine(strataDataDir, "Debug6.dat");
                    // AppendDebugFile does the same append-then-delete as the blocks above for the
                    // remaining files.
                    FileInfo fi6 = new FileInfo(s6);
                    AppendDebugFile(s6, fi6, s);

                    string s7 = System.IO.Path.Combine(strataDataDir, "Debug7.dat");
                    FileInfo fi7 = new FileInfo(s7);
                    AppendDebugFile(s7, fi7, s);

                    string s8 = System.IO.Path.Combine(strataDataDir, "Debug8.dat");
                    FileInfo fi8 = new FileInfo(s8);
                    AppendDebugFile(s8, fi8, s);

                    string s9 = System.IO.Path.Combine(strataDataDir, "Debug9.dat");
                    FileInfo fi9 = new FileInfo(s9);
                    AppendDebugFile(s9, fi9, s);

                    string s10 = System.IO.Path.Combine(strataDataDir, "Debug10.dat");
                    FileInfo fi10 = new FileInfo(s10);
                    AppendDebugFile(s10, fi10, s);
                }

                // Runs even when writing was switched off above; Dbg4 checks "DbgFile" itself and
                // returns early in that case. The usage fragment is appended after the files
                // gathered above.
                if (assem.FullName.ToLower().Contains("controlcenter"))
                {
                    Dbg4(strataDataDir, "Debug.dat");
                }
            }
            catch (Exception msge)
            {
                // Any failure is logged and swallowed, so a partly built Debug.dat may remain.
                System.Diagnostics.Trace.WriteLine(string.Format("** Exception caught in MSTrace.DbgInit: {0}", msge.Message));
            }

        } // DbgInit 

        //--------------------------------------------
        public static void Dbg2(string strataDataDir, string machineType, string partMaterial, string partTip, string supportMaterial, string supportTip,
                        double sliceHeight, double[,] boundingBox, double timeEstimate, double partVolume, double supportVolume, string cmbList)
        {
            try
            {
                // Same "DbgFile" switch as the other writers.
                bool debugEnabled = true;

                // To disable data writes, create an AppSetting called DbgFile and set its value to "off".
                string val = ConfigurationManager.AppSettings["DbgFile"];
                if (val != null && val.ToLower().Equals("off"))
                {
                    debugEnabled = false;
                }

                if (debugEnabled)
                {
                    //
                    //  Create a string containing data in a StreamWriter object, using a CryptoStream beneath it to encrypt it.
                    // Then append that content, base64-encoded, to Debug2.dat
                    //
                    byte[] kkey = new byte[32];     // placeholder key
                    byte[] iiv = new byte[16];      // placeholder IV

                    MemoryStream memstrm = new MemoryStream();
                    Rijndael nij = Rijndael.Create();
                    CryptoStream cs = new CryptoStream(memstrm, nij.CreateEncryptor(kkey, iiv), CryptoStreamMode.Write);
                    StreamWriter sWriter = new StreamWriter(cs);
                    sWriter.AutoFlush = true;

                    try
                    {
                        // Record tag "[CMBOut]" followed by time, machine, materials, tips, slice
                        // height, two bounding-box corners, estimate, volumes and the caller's
                        // list.
                        DebugDump(sWriter, "[CMBOut]");

                        // Current time
                        DateTime drStatusTime = DateTime.Now;
                        DebugDump(sWriter, drStatusTime.ToString("dd-MMM-yyyy HH:mm:ss", CultureInfo.InvariantCulture));
                        
                        // Machine Type
                        DebugDump(sWriter, machineType);

                        // Part Material
                        DebugDump(sWriter, partMaterial);

                        // Part Tip
                        DebugDump(sWriter, partTip);

                        // Support Material
                        DebugDump(sWriter, supportMaterial);

                        // Support Tip
                        DebugDump(sWriter, supportTip);

                        // Slice Height
                        DebugDump(sWriter, FormatFloat(sliceHeight));

                        // Rows 0 and 1 of boundingBox are written as "x,y,z" each; a box smaller
                        // than 2 by 3 throws IndexOutOfRangeException and the fragment is not
                        // written.
                        for (int j = 0; j <= 1; ++j)
                        {
                            DebugDump(sWriter, string.Format("{0},{1},{2}", FormatFloat(boundingBox[j, 0]), FormatFloat(boundingBox[j, 1]), FormatFloat(boundingBox[j, 2])));
                        }

                        DebugDump(sWriter, FormatFloat(timeEstimate));
                        DebugDump(sWriter, FormatFloat(partVolume));
                        DebugDump(sWriter, FormatFloat(supportVolume));

                        // cmbList already uses "|" between its own items, so it is written without
                        // substitution.
                        DebugDumpWithInternalDelims(sWriter, cmbList);
                    }
                    finally
                    {
                        sWriter.Close();
                        cs.Close();
                    }

                    byte[] xClone = memstrm.ToArray();
                    memstrm.Close();

                    string s = System.IO.Path.Combine(strataDataDir, "Debug2.dat");

                    // Job log will saturate in the data folder unless we introduce a file size constraint...
                    FileInfo fi = new FileInfo(s);
                    // Appends only while the file is under 10 * 1024 * 1024 = 10485760 bytes;
                    // because && binds tighter than ||, this reads as "missing, or present and
                    // under the cap". The fragment that crosses the cap is still written in full.
                    if (!fi.Exists || fi.Exists && fi.Length < 10 * 1024 * 1024) // 10 MB
                    {
                        using (StreamWriter sw = new StreamWriter(s, true))
                        {
                            sw.Write(System.Convert.ToBase64String(xClone) + "*****");
                        }
                    }
                }
            }
            catch (Exception msge)
            {
                System.Diagnostics.Trace.WriteLine(string.Format("** Exception caught in MSTrace.Dbg2: {0}", msge.Message));
            }
        } // Dbg2



        //--------------------------------------------------------
        public static void Dbg3(string strataDataDir, string sErrFull)
        {
            // Records an unhandled-exception text as a "[UnhExc]" fragment.
            try
            {
                bool debugEnabled = true;

                // To disable data writes, create an AppSetting called DbgFile and set its value to "off".
                string val = ConfigurationManager.AppSettings["DbgFile"];
                if (val != null && val.ToLower().Equals("off"))
                {
                    debugEnabled = false;
                }

                if (debugEnabled)
                {
                    byte[] kkey = new byte[32];     // placeholder key
                    byte[] iiv = new byte[16];      // placeholder IV

                    MemoryStream memstrm = new MemoryStream();
                    Rijndael nij = Rijndael.Create();
                    CryptoStream cs = new CryptoStream(memstrm, nij.CreateEncryptor(kkey, iiv), CryptoStreamMode.Write);
                    StreamWriter sWriter = new StreamWriter(cs);
                    sWriter.AutoFlush = true;

                    try
                    {
                        // Only tag, time and trimmed error text are written.
                        DebugDump(sWriter, "[UnhExc]");

                        // Current time
                        DateTime drStatusTime = DateTime.Now;
                        DebugDump(sWriter, drStatusTime.ToString("dd-MMM-yyyy HH:mm:ss", CultureInfo.InvariantCulture));

                        // Error info
                        DebugDump(sWriter, sErrFull.Trim());
                    }
                    finally
                    {
                        sWriter.Close();
                        cs.Close();

                    }

                    byte[] xClone = memstrm.ToArray();
                    memstrm.Close();

                    string s = System.IO.Path.Combine(strataDataDir, "Debug3.dat");

                    // Overwrite mode: a newer error replaces any fragment not yet gathered by
                    // DbgInit.
                    using (StreamWriter sw = new StreamWriter(s))
                    {
                        sw.Write(System.Convert.ToBase64String(xClone) + "*****");
                    }
                }
            }
            catch (Exception msge)
            {
                System.Diagnostics.Trace.WriteLine(string.Format("** Exception caught in MSTrace.Dbg3: {0}", msge.Message));
            }
        } // Dbg3

        //-----------------------------------------
        public static void Dbg4(string strataDataDir, string outfile)
        {
            // Compares the current user's usage statistics with the baseline from the last run and
            // appends the differences to outfile as an "[InsightUsage]" fragment.
            try
            {
                // To disable data writes, create an AppSetting called DbgFile and set its value to "off".
                string val = ConfigurationManager.AppSettings["DbgFile"];
                if (val != null && val.ToLower().Equals("off"))
                {
                    return;
                }

                // "<user>b.stat" is the baseline kept from the previous run and "<user>.stat" is
                // the live file; both live under the "users" subfolder of the data directory.
                string fname0 = System.Environment.UserName +"b.stat";
                string fname0Copy = System.IO.Path.Combine(strataDataDir, System.IO.Path.Combine("users", fname0));
                string fname1 = System.Environment.UserName +".stat";
                string fname1Path = System.IO.Path.Combine(strataDataDir, System.IO.Path.Combine("users", fname1));

                string outbase64Path = System.IO.Path.Combine(strataDataDir, outfile);

                // Read in baseline.
                SortedList[] ilistBase;
                // Read the baseline before it is deleted; a missing baseline gives five empty
                // lists, so all current values count as new.
                ExtractIStat(fname0Copy, out ilistBase);

                // Remove the baseline stats, calculate diffs, then write this session's stats for next time.
                if (File.Exists(fname0Copy))
                {
                   // The baseline is deleted before the copy is tried, so if the copy fails the
                   // next run also starts without a baseline.
                   File.Delete(fname0Copy);
                }

                // Copy the stats file so it's not in use by another process, and won't fight us when we try to .Delete it
                bool fileCopied = false;
                // At most two attempts with a 100 ms pause between them.
                int copyAttempts = 0;
                int copyAttemptsMax = 2;
                FileStream fst = null;
                while (!fileCopied && copyAttempts < copyAttemptsMax)
                {
                    try
                    {
                        // The live file is opened read-only with read sharing before File.Copy,
                        // and the handle is closed in finally on every attempt.
                        fst = new FileStream(fname1Path, FileMode.Open, FileAccess.Read, FileShare.Read);
                        // The copy overwrites the baseline path, so this session's statistics
                        // become the baseline for the next run.
                        File.Copy(fname1Path, fname0Copy, true);
                        fileCopied = true;
                    }
                    catch (Exception msge)
                    {
                        copyAttempts++;
                        Thread.Sleep(100);  // give it a chance to clear whatever it's doing so we can Copy it, warning: this may pause the DM for a few ms
                        Trace.WriteLine(string.Format("*** Failure to copy stats file in MSTrace.Dbg4: {0}", msge.Message));
                    }
                    finally
                    {
                        if (fst != null)
                        {
                            fst.Close();
                        }
                    }
                }

                // Failed to copy the stat file ..
                if (copyAttempts >= copyAttemptsMax)
                {
                    // Two failed copies end the method without writing anything.
                    return;
                }

                // Read in copy of current.
                SortedList[] ilist;
                ExtractIStat(fname0Copy, out ilist);

                // Compare current vs baseline.
                SortedList[] ilistDiff;
                // Differences run from baseline to current: counters subtract, timings combine by
                // suffix, and keys only in the current file pass through unchanged.
                CompareIStat(ilistBase, ilist, out ilistDiff);

                // Bail if missing anything.
                if (ilistDiff == null ||
                    ilistDiff[0] == null ||
                    ilistDiff[1] == null ||
                    ilistDiff[2] == null ||
                    ilistDiff[3] == null ||
                    ilistDiff[4] == null)
                {
                    // CompareIStat returns null on bad input or failure; any missing category
                    // stops the write.
                    return;
                }

                //  Create a byte array containing data in a StreamWriter object, using a CryptoStream beneath it to encrypt it.
                //
                string[] opkeys =  
                {
                    // Procedures.
                    "closeOpenCurveOp",
                    "cmbFilePrefixOp",
                    "combineSliceFileOp",
                    "copyCurveZOp",
                    "curveInfo",
                    "customGroups",
                    "deleteCurveOp",
	                "displayOptions",
	                "drawBoxOp",
	                "drawCircleOp",
	                "drawPolyOp",
	                "estimateTime",
	                "filterPointsOp",
	                "filterSmoothOp",
	                "filterSpikesOp",
	                "filterWallOp",
	                "flipOp",
	                "hideGeometry",
	                "initial",
	                "insertPause",
	                "makePaths",
	                "mergeclipByGroupOp",
	                "mergeCloseCurveOp",
	                "mergeCurveOp",
	                "mirrorCurvesOp",
	                "mirrorCurvesOp2",
	                "moveCurveOp",
	                "next",
	                "offsetCurveOp",
	                "previous",
	                "redEyeQuoteOp",
	                "seamControl",
	                "setupOp",
	                "sliceSectionHOp",
	                "sliceSectionVOp",
	                "sliceSlice",
	                "splitCurveOp",
	                "stlAutoOrient",
	                "stlRotate",
	                "stlScaleOp",
	                "supportManual",
	                "supportSupport",
	                "trimclipCurveOp",
	                "trimCurveOp",
	                "vertexCurveOp",
	                "viewFitScale",
	                "viewPanRotate",
            };

                // Keys are written in this fixed order with "0" for any key absent from the diff,
                // so the field position identifies each command; adding, removing or reordering
                // entries changes the record layout.
                string[] cmdkeys =  
                {
                    // Commands.
                    "addGroupSelections",
                    "advPathParameters",
                    "applyUserComment",
                    "buildJob",
                    "buildTimeEstimate",
                    "changeGroupParams",
                    "checkForUpdates",
                    "commitPause",
                    "confirmSectionVCurve",
                    "copyZ",
                    "createNewGroup",
                    "deleteCurve",
                    "deleteCustomGroup",
                    "deleteSlices",
                    "deleteToolpath",
                    "doCapture",
                    "doCombineSliceFile",
                    "doFinish",
                    "doImportGroup",
                    "doPrint",
                    "doPrintSTL",
                    "doRedEyeQuoteOp",
                    "doSeamControl",
                    "doSlice",
                    "doSliceMW",
                    "doSupports",
                    "doToolpath",
                    "drawClosePoly",
                    "drawOK",
                    "drawOpenPoly",
                    "editCurveUndo",
                    "editPopupMenu",
                    "editPreferences",
                    "editToolbar",
                    "editToolPalette",
                    "editVertex",
                    "execStatus",
                    "exitOrion",
                    "exportGroupDlg",
                    "fileCopyJob",
                    "fileDeleteJob",
                    "fileExport",
                    "fileOpenJob",
                    "fileSaveJob",
                    "filterCurve",
                    "flipPart",
                    "getRedEyeEstimate",
                    "help",
                    "hideGeometry",
                    "importGroupDlg",
                    "latch",
                    "loadStyle",
                    "loadToolpath",
                    "magicsRP",
                    "mdlConfigure",
                    "mergeclipGroup",
                    "mergeCloseCurve",
                    "mergeCurve",
                    "mirrorCurves",
                    "modelerSetup",
                    "moveRotateCurves",
                    "nextAutoOrient",
                    "offsetCurve",
                    "orientByFacet",
                    "orientSTL",
                    "pasteJob",
                    "previewToolpath",
                    "previewToolpathG",
                    "previewToolpathZ",
                    "progressParentMinimize",
                    "removeGroupSelections",
                    "repeatLastEditCommand",
                    "reverseCurve",
                    "rotateSTL",
                    "saveStlReport",
                    "saveStyle",
                    "searchOrient",
                    "sectionHPart",
                    "sectionVPart",
                    "sectionVUndo",
                    "selectByColor",
                    "selectByName",
                    "selectDrawMenu",
                    "selectGroupTemplate",
                    "selectOrientBy",
                    "selectSplitMenu",
                    "showDeffile",
                    "showJobLog",
                    "showStlReport",
                    "sliceAdvanced",
                    "splitCurve",
                    "startOrder",
                    "startOrion",
                    "supportsAdvanced",
                    "trimclipCurve",
                    "trimCurve",
                    "unHideGeometry",
                    "viewCustomFit",
                    "viewOptions"
                };

                // Variable keys are looked up in category 3 of the diff, in this fixed order.
                string[] vkeys =  
                {    
                    // Variables.
                    "autoloadGroupLibrary",
                    "autoloadGroupLibraryFile",
                    "autoloadStyle",
                    "autoloadStyleFile",
                    "defaultMeasureBox",
                    "jobDirLocation",
                    "toolbarSize",
                    "uiFontSize",

                    "processCmbState_count",

                    "supportType_convex" ,    
                    "supportType_sparse",    
                    "supportType_basic" ,    
                    "supportType_surround" ,    
                    "supportType_breakaway",    
            
                    "alt:support:doubleFace_true",
                    "alt:support:doubleFace_false",
                    "alt:support:doubleBaseTop_true",
                    "alt:support:doubleBaseTop_false",
            
                    "supFacePerimeter_true",
                    "supFacePerimeter_false",

                    "alt:support:perforate_true",
                    "alt:support:perforate_false",
            
                    "partFillStyle_rasters",
                    "partFillStyle_contours",
            
                    "partInteriorStyle_solid",
                    "partInteriorStyle_wide",    
                    "partInteriorStyle_sparse",    
                    "partInteriorStyle_semisparse",    
                    "partInteriorStyle_doublesparse",

                    "partExposedStyle_Normal",    
                    "partExposedStyle_Fine",    
        
                    "buildModeCase_none",    
                    "buildModeCase_titanDraft",    
                    "buildModeCase_ultemThin",    
                    "buildModeCase_absBrick",    
                    "buildModeCase_absBrickFine",    
            
                    "buildMode_normal",    
                    "buildMode_draft",    
                    "buildMode_fine"    ,
                    "buildMode_thinwall",
                    "buildMode_bri",
                    "buildMode_brs"
                };

                // Usage statistics.
                string[] ustats =
                {
                    "sliceSuccess,n",
                    "sliceErrors,n",
                    "supportSuccess,n",
                    "supportErrors,n",
                    "toolpathSuccess,n",
                    "toolpathErrors,n",
                    "xExtent,n",
                    "xExtent,sum",
                    "xExtent,sum2",
                    "yExtent,n",
                    "yExtent,sum",
                    "yExtent,sum2",
                    "zExtent,n",
                    "zExtent,sum",
                    "zExtent,sum2",
                    "numFacet,n",
                    "numFacet,sum",
                    "numFacet,sum2",
                    "numLevel,n",
                    "numLevel,sum",
                    "numLevel,sum2",
                    "sliceTimePerSlice,n",
                    "sliceTimePerSlice,sum",
                    "sliceTimePerSlice,sum2",
                    "supportTimePerSlice,n",
                    "supportTimePerSlice,sum",
                    "supportTimePerSlice,sum2",
                    "toolpathTimePerSlice,n",
                    "toolpathTimePerSlice,sum",
                    "toolpathTimePerSlice,sum2",
                };


                // Same encryptor arrangement as the other Debug writers.
                byte[] kkey = new byte[32];     // placeholder key
                byte[] iiv = new byte[16];      // placeholder IV

                MemoryStream memstrm = new MemoryStream();
                Rijndael nij = Rijndael.Create();
                CryptoStream cs = new CryptoStream(memstrm, nij.CreateEncryptor(kkey, iiv), CryptoStreamMode.Write);
                StreamWriter sWriter = new StreamWriter(cs);
                sWriter.AutoFlush = true;

                try
                {
                    // Record: tag, time, "1.0", then four sections each introduced by a marker
                    // field followed by one field per key.
                    DebugDump(sWriter, "[InsightUsage]");

                    // Current time
                    DateTime drStatusTime = DateTime.Now;
                    DebugDump(sWriter, drStatusTime.ToString("dd-MMM-yyyy HH:mm:ss", CultureInfo.InvariantCulture));

                    // Version
                    DebugDump(sWriter, "1.0");

                    // Procedures
                    DebugDump(sWriter, "InsightOps");
                    // Procedure counts from category 0, missing ones written as "0".
                    DebugDumpIStat(sWriter, ilistDiff[0], opkeys, "0");

                    // Commands
                    DebugDump(sWriter, "InsightCmds");
                    DebugDumpIStat(sWriter, ilistDiff[1], cmdkeys, "0");

                    // Variables
                    DebugDump(sWriter, "InsightVars");
                    // Variable counts come from category 3, the list ExtractIStat fills from
                    // "statsVar" lines.
                    DebugDumpIStat(sWriter, ilistDiff[3], vkeys, "0");

                    // Procedure timings.
                    DebugDump(sWriter, "InsightStats");
                    // Timing statistics from category 4 in six-decimal form.
                    DebugDumpIStatFloat(sWriter, ilistDiff[4], ustats, "0");

                }
                finally
                {
                    sWriter.Close();
                    cs.Close();
                }

                byte[] xClone = memstrm.ToArray();
                memstrm.Close();

                // Appended to the given output file with no size cap.
                using (StreamWriter sw = new StreamWriter(outbase64Path, true))
                {
                    sw.Write(System.Convert.ToBase64String(xClone) + "*****");
                }
            }
            catch (Exception msge)
            {
                System.Diagnostics.Trace.WriteLine(string.Format("** Exception caught in MSTrace.Dbg4: {0}", msge.Message));
            }
        }	// Dbg4

        //------------------------------------------
        public static void Dbg5(string strataDataDir, string partSummaryInfo)
        {
            // Writes a "[PP]" fragment holding the caller's part summary, appended to Debug5.dat
            // under the 10 MB cap.
            try
            {
                bool debugEnabled = true;

                // To disable data writes, create an AppSetting called DbgFile and set its value to "off".
                string val = ConfigurationManager.AppSettings["DbgFile"];
                if (val != null && val.ToLower().Equals("off"))
                {
                    debugEnabled = false;
                }

                if (debugEnabled)
                {
                    //
                    //  Create a string containing data in a StreamWriter object, using a CryptoStream beneath it to encrypt it.
                    // Then append that content, base64-encoded, to Debug5.dat
                    //
                    byte[] kkey = new byte[32];     // placeholder key
                    byte[] iiv = new byte[16];      // placeholder IV

                    MemoryStream memstrm = new MemoryStream();
                    Rijndael nij = Rijndael.Create();
                    CryptoStream cs = new CryptoStream(memstrm, nij.CreateEncryptor(kkey, iiv), CryptoStreamMode.Write);
                    StreamWriter sWriter = new StreamWriter(cs);
                    sWriter.AutoFlush = true;

                    try
                    {
                        // Unlike DbgX fragments, this record carries no version field after its
                        // tag.
                        DebugDump(sWriter, "[PP]");

                        // Info
                        DebugDumpWithInternalDelims(sWriter, partSummaryInfo);
                    }
                    finally
                    {
                        sWriter.Close();
                        cs.Close();
                    }

                    byte[] xClone = memstrm.ToArray();
                    memstrm.Close();

                    // Gathered into Debug.dat and deleted by the next DbgInit.
                    string s = System.IO.Path.Combine(strataDataDir, "Debug5.dat");

                    // Job log will saturate in the data folder unless we introduce a file size constraint...
                    FileInfo fi = new FileInfo(s);
                    if (!fi.Exists || fi.Exists && fi.Length < 10 * 1024 * 1024) // 10 MB
                    {
                        using (StreamWriter sw = new StreamWriter(s, true))
                        {
                            sw.Write(System.Convert.ToBase64String(xClone) + "*****");
                        }
                    }
                }
            }
            catch (Exception msge)
            {
                System.Diagnostics.Trace.WriteLine(string.Format("** Exception caught in MSTrace.Dbg5: {0}", msge.Message));
            }
        } // Dbg5


        //------------------------------------------
        public static void Dbg10(string strataDataDir, string stlInfo)
        {
            try
            {
                // DbgX catches its own exceptions, so this wrapper's catch only sees failures
                // outside DbgX.
                DbgX(strataDataDir, "Debug10.dat", "[STL]", stlInfo);
            }
            catch(Exception msge)
            {
                Trace.WriteLine(string.Format("** Exception caught in MSTrace.Dbg10: {0}", msge.Message));
            }
        }

        //------------------------------
        // --- Utility Subroutines for encrypted debug file creation 

        private static string FormatFloat(double dblNumber)
        {
            // see http://msdn2.microsoft.com/en-us/library/2y6cz8tk(VS.80).aspx for numeric format strings
            string formatSpecifier = "F3";
            // Three decimals in invariant form, e.g. 0.25 becomes "0.250", so every machine writes
            // the same decimal separator.
            return dblNumber.ToString(formatSpecifier, CultureInfo.InvariantCulture);
        }

        private static void DebugDump(StreamWriter sw, string sTextToDump)
        {
            // Parsing these encrypted files is done using the bar (|) symbol as a delimiter,
            // so it will be better to substitute an asterisk (*) for any bar in the text to be 
            // dumped.
            char badDelim = '|';
            char goodDelim = '*';
            // "|" ends each field, so any "|" inside the value becomes "*": "a|b" is written as
            // "a*b|".
            sw.Write(string.Format("{0}{1}", sTextToDump.Replace(badDelim, goodDelim), badDelim));
        } // DebugDump

        private static void DebugDumpWithInternalDelims(StreamWriter sw, string sTextToDump)
        {
            // The text already uses the bar (|) symbol as its own delimiter, so it is
            // written as is, followed by a bar.
            char goodDelim = '|';
            // The value's own "|" separators are kept and a final "|" is added: "x|y" is written
            // as "x|y|".
            sw.Write(string.Format("{0}{1}", sTextToDump, goodDelim));
        } // DebugDumpWithInternalDelims

        //-------------------------------
        // 
        // Registers a named trace switch.
        //
        public static void AddSwitch(string sName, string sDescription)
        {
            // TraceSwitch takes its level from the configuration switch of the same name.
            TraceSwitch tswitch = new TraceSwitch(sName, sDescription);
            _swList.Add(sName, tswitch);
        } // AddSwitch

        //------------------------------
        public static void WriteLine(TraceSource tSource, TraceEventType etype, string sMsg)
        {
            // Bypasses _On, lazy initialization and the timestamp/thread prefix; the message goes
            // straight to Trace when the source's switch allows this event type.
            if (tSource.Switch.ShouldTrace(etype))
            {
                System.Diagnostics.Trace.WriteLine(sMsg);
            }
        } // WriteLine

        //------------------------------
        private static void DoWriteLine(string sPrefix, string sMsg)
        {
            // Lazy initialization uses this assembly, not the caller's, for the log header and
            // file location.
            if (!_Initialized)
            {
                pvtDoInit(System.Reflection.Assembly.GetExecutingAssembly());
            }

            // Checked after initialization because pvtDoInit is what reads the "LogFile" setting.
            if (!_On)
            {
                return;
            }

            int iThreadID = Thread.CurrentThread.ManagedThreadId;
            StringBuilder sb = new StringBuilder();
            DateTime now = DateTime.Now;

            // A date banner is written when the first line of a new day arrives; _currDay starts
            // at the log's creation time, or at default(DateTime) when no file was created, in
            // which case the first line also gets a banner.
            if (now.Date != _currDay.Date)
            {
                System.Diagnostics.Trace.Write(DumpDateInfo(now));
                _currDay = now;
            }

            // Line format "HH:mm:ss.fff | prefix:[thread] message", e.g. "09:15:02.500 | Net:[12]
            // connected"; without a prefix it is "09:15:02.500 | [12] connected".
            sb.AppendFormat("{0} | ", now.ToString("HH:mm:ss.fff"));

            if(!sPrefix.Equals(""))
            {
                sb.AppendFormat("{0}:", sPrefix);
            }


            sb.AppendFormat("[{0}] ", Convert.ToString(iThreadID));

            sb.Append(sMsg);

            System.Diagnostics.Trace.WriteLine(sb.ToString());

        } // DoWriteLine


        //------------------------------
        public static void WriteLine(string sMsg)
        {
            DoWriteLine("", sMsg);

        } // WriteLine

        //------------------------------
        public static void WriteLine(System.Object val)
        {
            // val.ToString() is called directly, so a null argument throws NullReferenceException.
            DoWriteLine("", val.ToString());

        } // WriteLine

        //------------------------------
        public static void WriteLine(string sSwitch, string sMsg)
        {
            // Messages without an explicit level are written at the Verbose level.
            WriteLine(sSwitch, sMsg, MSTLev.Verbose);

        } // WriteLine

        //------------------------------
        public static void WriteLine(string sSwitch, string sMsg, MSTLev level)
        {
            // Checks _On before any initialization; since _On starts true, the first call reaches
            // DoWriteLine, which then initializes.
            if (!_On)
            {
                return;
            }

            // A switch name never registered with AddSwitch causes the message to be dropped
            // silently.
            int iIndx = _swList.IndexOfKey(sSwitch);
            if (iIndx >= 0)
            {
                TraceSwitch tSwitch = (TraceSwitch)_swList.GetByIndex(iIndx);

                // The level is cast to TraceLevel and compared numerically, so a message is
                // written only when the switch is set at least as verbose as the requested level.
                if (tSwitch.Level >= (System.Diagnostics.TraceLevel)level)
                {
                    DoWriteLine(sSwitch, sMsg);
                }
            }
            
        } // WriteLine

        //-------------------------------
        // Writes a message and if supplied, exception info,
        // to the log file
        public static void Fail(string sMsg, Exception exc)
        {
            // Same lazy initialization and _On check as DoWriteLine.
            if (!_Initialized)
            {
                pvtDoInit(System.Reflection.Assembly.GetExecutingAssembly());
            }

            if (!_On)
            {
                return;
            }

            int iThreadID = Thread.CurrentThread.ManagedThreadId;
            // Error block: a line of "=" characters, thread and message, timestamp, exception text
            // if given, current stack trace, disk-space lines, and a closing line of "=".
            System.Diagnostics.Trace.WriteLine(new string('=', 80));
            System.Diagnostics.Trace.WriteLine(string.Format("** ERROR on thread [{0}] **   {1}", iThreadID.ToString(), sMsg));
            System.Diagnostics.Trace.WriteLine(string.Format("{0}", DateTime.Now.ToString("dd-MMM-yyyy HH:mm:ss.fff")));
            if (exc != null)
            {
                System.Diagnostics.Trace.WriteLine("-- Exception info & stack -----------------------");
                System.Diagnostics.Trace.WriteLine(exc.ToString());
            }
            // Environment.StackTrace shows where Fail was called, which also covers calls made
            // without an exception.
            System.Diagnostics.Trace.WriteLine("-- Environment.StackTrace -----------------------");
            System.Diagnostics.Trace.WriteLine(Environment.StackTrace.ToString());
            // DumpDiskSpace writes its own header line through Trace before its disk lines are
            // written here.
            System.Diagnostics.Trace.Write(DumpDiskSpace());

            System.Diagnostics.Trace.WriteLine(new string('=', 80));

        } // Fail

        public static void Fail(Exception exc)
        {
            // An empty message with the exception details.
            Fail("", exc);

        } // Fail


        public static void Fail(string sMsg)
        {
            // A message only; the exception section is left out.
            Fail(sMsg, null);

        } // Fail

        //------------------------------
        // 
        // Returns path and filename for log file (also sets the out param sFilenamePart as a side-effect).
        //
        private static string pvtLogFilePath(Assembly assem, out string sFilenamePart, out DateTime creDateTime)
        {
            // The log directory is "LogFiles" one level above the folder holding the assembly: for
            // root\app\bin\X.dll the file's parent is root\app\bin and its grandparent root\app,
            // giving root\app\LogFiles.
            string sPath1 = assem.Location;

            // Get directory info of the LogFiles directory
            DirectoryInfo pdir = new DirectoryInfo(sPath1);
            string sPath2 = Path.Combine(pdir.Parent.Parent.FullName, "LogFiles");

            pdir = new DirectoryInfo(sPath2);
            // The folder is created on first use.
            if (!pdir.Exists)
            {
                pdir.Create();
            }

            FileInfo ci = new FileInfo(assem.Location);

            sFilenamePart = ci.Name;
            // The base name is the assembly's simple name from FullName; "ModelServerTypes" is
            // used if FullName has no comma.
            int iCommaIndex = assem.FullName.IndexOf(',');
            string sBase;
            if (iCommaIndex == -1)
            {
                sBase = "ModelServerTypes";
            }
            else
            {
                sBase = assem.FullName.Substring(0, iCommaIndex);
            }

            //
            // Delete old files since we're creating a new one...
            //
            try
            {
                // Only logs of this assembly ("<base>-*.log") are considered for deletion.
                FileSystemInfo[] fiLst = pdir.GetFileSystemInfos(string.Format("{0}-*.log", sBase));

                // Log files are kept for 5 days by default.
                //  This is a long-running app with some minor footprint, so its good to keep 
                //    log files around for a while to allow them to be used.
                int iNumDaysToKeep;

                try
                {
                    // "NumDaysToKeepLogFiles" overrides the retention period; a missing setting
                    // makes int.Parse throw on null, and the catch falls back to 5.
                    iNumDaysToKeep = int.Parse(System.Configuration.ConfigurationManager.AppSettings["NumDaysToKeepLogFiles"]);
                }
                catch
                {
                    iNumDaysToKeep = 5; // 5 days
                }

                DateTime dtNow = DateTime.Now;
                TimeSpan ts;
                foreach (FileSystemInfo currFile in fiLst)
                {
                     // Age is measured from each file's last write time.
                     ts = dtNow.Subtract(currFile.LastWriteTime);
                    // TimeSpan.Days truncates, so with 5 days kept a file 5 days 23 hours old
                    // stays and one 6 days old is deleted.
                    if (ts.Days > iNumDaysToKeep)
                    {
                        currFile.Delete();
                    }
                }
            }
            catch
            {
                // Doesn't matter ...
            }

            //
            // Form path to log file...
            //
            creDateTime = DateTime.Now;

            // Sets _currDay for DoWriteLine's date banner.
            _currDay = creDateTime;

            // File name "<base>-yyMMdd-HHmmss.log", so each start of logging gets its own file.
            StringBuilder sb = new StringBuilder(string.Format("{0}-{1}-{2}.log",
                sBase, creDateTime.ToString("yyMMdd"), creDateTime.ToString("HHmmss")));

            return Path.Combine(sPath2, sb.ToString());

        } // pvtLogFilePath

        //------------------------------
        // 
        // Returns true if there's a TextWriterTraceListener in this listener collection.
        //
        private static bool pvtTextWriterTraceListenerPresent(TraceListenerCollection coll)
        {
            // Only an exact TextWriterTraceListener counts; derived listener types in the
            // collection do not stop pvtDoInit from adding its own.
            bool bFound = false;

            IEnumerator ie = coll.GetEnumerator();
            // Stops scanning at the first match.
            while (ie.MoveNext() && !bFound)
            {
                Type ctype = ie.Current.GetType();
                if (ctype == typeof(TextWriterTraceListener))
                {
                    bFound = true;
                }
            }

            return bFound;

        } // pvtTextWriterTraceListenerPresent

        //------------------------------

        public static string DumpDiskSpace()
        {
            //======================
            // Dump disk space 

            ManagementClass dmClass = new ManagementClass("Win32_LogicalDisk");
            // Queries WMI for all logical disks; nothing here is caught, so a WMI failure throws
            // to Fail.
            ManagementObjectCollection moc = dmClass.GetInstances();
            Trace.WriteLine("-- Local Disk information -----------------------");

            StringBuilder sbOut = new StringBuilder();

            foreach (ManagementObject wmi_HD in moc)
            {
                StringBuilder sb = new StringBuilder();
                // Only disks whose DriveType equals 3 are listed.
                uint driveType = (uint)wmi_HD["DriveType"];

                if (driveType == 3)
                {
                    sb.AppendFormat("{0} ({1}) - ", wmi_HD["VolumeName"], wmi_HD["Name"]);
                    sb.AppendFormat("FileSystem=[{0}], ", wmi_HD["FileSystem"]);
                    // Size and free space are shown through pvtFriendlySize, e.g. 1536 bytes
                    // becomes "1.50 KB".
                    sb.AppendFormat("Size={0}, ", pvtFriendlySize((System.UInt64)wmi_HD["Size"]));
                    sb.AppendFormat("FreeSpace={0}, ", pvtFriendlySize((System.UInt64)wmi_HD["FreeSpace"]));

                    sbOut.AppendFormat("{0}\n", sb.ToString());
                }
            }
            return sbOut.ToString();
        }

        //------------------------------
        public static string DumpProcessorInfo()
        {
            // One line per processor reported by WMI, with description, manufacturer, maximum
            // clock speed and name.
            ManagementClass mclass = new ManagementClass("Win32_Processor");
            ManagementObjectCollection moc = mclass.GetInstances();

            StringBuilder sbOut = new StringBuilder();

            //
            // Loop over CPUs (there may only be 1)
            //
            foreach (ManagementObject wmi_ProcInfo in moc)
            {
                StringBuilder sb = new StringBuilder("--   Processor: ");
                sb.AppendFormat((string)wmi_ProcInfo["Description"]);
                sb.AppendFormat(" {0}", (string)wmi_ProcInfo["Manufacturer"]);
                uint mhz = (uint)wmi_ProcInfo["MaxClockSpeed"];
                sb.AppendFormat(" ~{0} Mhz", mhz.ToString());

                string name = (string)wmi_ProcInfo["Name"];
                sb.AppendFormat(" ({0})", name.Trim());

                sbOut.AppendFormat("{0}\n", sb.ToString());
            }

            return sbOut.ToString();
        } // DumpProcessorInfo

        //------------------------------
        public static string DumpProcessorInfo2()
        {
            // Always returns exactly five "|"-terminated fields: the logical processor count
            // followed by description, manufacturer, maximum clock speed and name of the first
            // processor only.
            StringBuilder sbOut = new StringBuilder("");

            // numHeaders counts fields written so far so the padding loop can fill up to
            // numBaseDataHeaders.
            uint numHeaders = 0;
            uint numBaseDataHeaders = 5;

            try
            {       
                // The count comes from Environment, so this field is written even when WMI fails.
                sbOut.AppendFormat("{0}|", Environment.ProcessorCount.ToString(CultureInfo.InvariantCulture));
                numHeaders++;

                ManagementClass mclass = new ManagementClass("Win32_Processor");
                ManagementObjectCollection moc = mclass.GetInstances();

                //
                // Loop over CPUs (there may only be 1)
                //
                foreach (ManagementObject wmi_ProcInfo in moc)
                {
                    sbOut.AppendFormat("{0}|", (string)wmi_ProcInfo["Description"]);
                    numHeaders++;

                    sbOut.AppendFormat("{0}|", (string)wmi_ProcInfo["Manufacturer"]);
                    numHeaders++;

                    uint mhz = (uint)wmi_ProcInfo["MaxClockSpeed"];
                    sbOut.AppendFormat("{0}|", mhz.ToString(CultureInfo.InvariantCulture));
                    numHeaders++;

                    string name = (string)wmi_ProcInfo["Name"];
                    sbOut.AppendFormat("{0}|", name.Trim());
                    numHeaders++;

                    // Only the first processor is described, so the field count does not grow with
                    // the number of sockets.
                    break;
                }
            }
            catch
            {
            }

            // Pad the processor info with delimiters to be sure to have this as a constant-length header
            for (int j = 0; j < (numBaseDataHeaders - numHeaders); ++j)
            {
                // Pads missing fields: if WMI fails after the count, "8|" becomes "8|||||", still
                // five fields.
                sbOut.Append('|');
            }

            return sbOut.ToString();
        } // DumpProcessorInfo2

        //------------------------------
        public static string DumpGraphicsCardInfo()
        {
            // One block of eight "|"-terminated fields per video controller, each block starting
            // with "==N"; the total length therefore varies with the number of adapters, and a WMI
            // failure returns "".
            StringBuilder sbOut = new StringBuilder("");
            try
            {
                ManagementClass mclass = new ManagementClass("Win32_VideoController");
                ManagementObjectCollection moc = mclass.GetInstances();

                object prop;
                //
                // Loop over graphics cards (there may only be 1)
                //
                int isn = 1;
                foreach (ManagementObject wmi_ProcInfo in moc)
                {
                    // Adapters are numbered from 1 in the order WMI returns them.
                    sbOut.AppendFormat("=={0}|", isn.ToString());
                    ++isn;

                    prop = wmi_ProcInfo["DriverVersion"];
                    string driverVers;
                    // Missing text properties become "?" and missing numbers 0, so each block
                    // always has eight fields.
                    if (prop != null)
                    {
                        driverVers = (string)prop;
                    }
                    else
                    {
                        driverVers = "?";
                    }
                    sbOut.AppendFormat("{0}|", driverVers);

                    prop = wmi_ProcInfo["AdapterRAM"];
                    uint adapterRam;
                    if (prop != null)
                    {
                        // Adapter memory is converted from bytes to MiB by two integer divisions:
                        // 268435456 becomes 256.
                        adapterRam = (uint)wmi_ProcInfo["AdapterRAM"] / 1024 / 1024;
                    }
                    else
                    {
                        adapterRam = 0;
                    }
                    sbOut.AppendFormat("{0}|", adapterRam.ToString());

                    prop = wmi_ProcInfo["CurrentHorizontalResolution"];
                    uint horzRez;
                    if (prop != null)
                    {
                        horzRez = (uint)prop;
                    }
                    else
                    {
                        horzRez = 0;
                    }
                    sbOut.AppendFormat("{0}|", horzRez.ToString());

                    prop = wmi_ProcInfo["CurrentVerticalResolution"];
                    uint vertRez;
                    if (prop != null)
                    {
                        vertRez = (uint)prop;
                    }
                    else
                    {
                        vertRez = 0;
                    }
                    sbOut.AppendFormat("{0}|", vertRez.ToString());

                    prop = wmi_ProcInfo["CurrentBitsPerPixel"];
                    uint bpp;
                    if (prop != null)
                    {
                        bpp = (uint)prop;
                    }
                    else
                    {
                        bpp = 0;
                    }
                    sbOut.AppendFormat("{0}|", bpp.ToString());

                    prop = wmi_ProcInfo["CurrentRefreshRate"];
                    uint refreshRate;
                    if (prop != null)
                    {
                        refreshRate = (uint)prop;
                    }
                    else
                    {
                        refreshRate = 0;
                    }
                    sbOut.AppendFormat("{0}|", refreshRate.ToString());

                    prop = wmi_ProcInfo["Name"];
                    string name;
                    if (prop != null)
                    {
                        name = (string)prop;
                    }
                    else
                    {
                        name = "?";
                    }
                    sbOut.AppendFormat("{0}|", name);

                    prop = wmi_ProcInfo["Description"];
                    string desc;
                    if (prop != null)
                    {
                        desc = (string)prop;
                    }
                    else
                    {
                        desc = "?";
                    }
                    sbOut.AppendFormat("{0}|", desc);
                }
            }
            catch
            {
            }

            return sbOut.ToString();
        } // DumpGraphicsCardInfo

        //------------------------------
        public static string DumpSystemInfo()
        {
            // Looks up the Win32_ComputerSystem object by host name; nothing here is caught.
            ManagementObject mobj = new ManagementObject(string.Format(@"Win32_ComputerSystem.Name=""{0}""", Dns.GetHostName()));

            StringBuilder sbOut = new StringBuilder();
            sbOut.AppendFormat("--   Model: {0}\n", (string)mobj["Model"]);
            sbOut.AppendFormat("--   Type: {0}\n", (string)mobj["SystemType"]);

            // Physical memory in bytes, shown through pvtFriendlySize.
            UInt64 physMemBytes = (UInt64)mobj["TotalPhysicalMemory"];
            sbOut.AppendFormat("--   Physical Memory: {0}\n", pvtFriendlySize(physMemBytes));

            return sbOut.ToString();
        } // DumpSystemInfo

        //------------------------------
        public static string DumpSystemInfo2()
        {
            // Three "|"-terminated fields: model, system type and physical memory; on failure
            // whatever was appended so far is returned, without padding.
            StringBuilder sbOut = new StringBuilder("");
            uint numHeaders = 0;

            try
            {
                ManagementObject mobj = new ManagementObject(string.Format(@"Win32_ComputerSystem.Name=""{0}""", Dns.GetHostName()));

                sbOut.AppendFormat("{0}|", (string)mobj["Model"]);
                numHeaders++;
                
                sbOut.AppendFormat("{0}|", (string)mobj["SystemType"]);
                numHeaders++;

                UInt64 physMemBytes = (UInt64)mobj["TotalPhysicalMemory"];
                sbOut.AppendFormat("{0}|", pvtFriendlySize(physMemBytes));
                numHeaders++;
            }
            catch
            {
            }

            return sbOut.ToString();
        } // DumpSystemInfo2

        //------------------------------
        private static string pvtFriendlySize(UInt64 sizeBytes)
        {
            // Picks the largest unit below the value's size and prints two decimals with the
            // current culture, e.g. 3221225472 becomes "3.00 GB".
            StringBuilder sb = new StringBuilder();

            // Converted to float first so the unit divisions below produce fractions.
            float floetSize = (float)sizeBytes;
            if (floetSize < 1024)
            {
                sb.AppendFormat("{0:f2} Bytes", floetSize);
            }
            else if (floetSize < (1024 * 1024))
            {
                sb.AppendFormat("{0:f2} KB", floetSize / 1024);
            }
            else if (floetSize < (1024 * 1024 * 1024))
            {
                sb.AppendFormat("{0:f2} MB", floetSize / (1024 * 1024));
            }
            else if (floetSize < ((Int64)1024 * 1024 * 1024 * 1024))
            {
                // 1024^3 fits in an int; the TB branch casts to Int64 because 1024^4 does not.
                sb.AppendFormat("{0:f2} GB", floetSize / (1024 * 1024 * 1024));
            }
            else
            {
                sb.AppendFormat("{0:f2} TB", floetSize / ((Int64)1024 * 1024 * 1024 * 1024));
            }

            return sb.ToString();
        } // pvtFriendlySize

        //------------------------------
        public static string DumpDateInfo(DateTime date)
        {
            // Banner of two 50-dash lines around the full weekday and date, used by DoWriteLine
            // when the day changes.
            StringBuilder sOut = new StringBuilder();

            sOut.AppendFormat(string.Format("{0}\n",  new string('-', 50)));
            sOut.AppendFormat(string.Format("         Date: {0}\n", date.ToString("dddd, dd-MMM-yyyy")));
            sOut.AppendFormat(string.Format("{0}\n", new string('-', 50)));

            return sOut.ToString();
        } // DumpDateInfo

        //------------------------------
        // Debug7.dat
        //
        public static void Dbg7(string strataDataDir, string jobInfo)
        {
            try
            {
                // Job records go into Debug7.dat as "[JOB]" fragments through DbgX.
                DbgX(strataDataDir, "Debug7.dat", "[JOB]", jobInfo);
            }
            catch (Exception msge)
            {
                Trace.WriteLine(string.Format("** Exception caught in MSTrace.Dbg7: {0}", msge.Message));
            }

        } // Dbg7

        //------------------------------
        // Debug9.dat
        //

        public static void Dbg9(string strataDataDir, string jobInfo)
        {
            try
            {
                // Modeler history records go into Debug9.dat as "[MH]" fragments through DbgX.
                DbgX(strataDataDir, "Debug9.dat", "[MH]", jobInfo);
            }
            catch(Exception msge)
            {
                Trace.WriteLine(string.Format("** Exception caught in MSTrace.Dbg9: {0}", msge.Message));
            }

        } // Dbg9

        // ------- Data Collection routines -------------------------------
        private static bool PastHWM(string inputTimestampStr, long jobLogHWM)
        {
            // True only for timestamps strictly greater than jobLogHWM: "1500" against 1000 is
            // true, "1000" is false.
            bool pastHWM = false;

            try
            {
                // An empty or non-numeric string throws here, is logged, and counts as not newer;
                // an unset job stage therefore never makes a job count as new.
                long inputTimestamp = long.Parse(inputTimestampStr);
                if (inputTimestamp > jobLogHWM)
                {
                    pastHWM = true;
                }
            }
            catch(Exception msge)
            {
                Trace.WriteLine(string.Format("** Exception caught in MSTrace.PastHWM input: [{0}], message: [{1}]", inputTimestampStr, msge.Message));
            }

            return pastHWM;
        }

        private static bool PastHWMJob(JobInfo jobInfo, long jobLogHWM)
        {
            bool result = false;
            try
            {
                // A job counts as new if any of its four stage times is newer than jobLogHWM, so a
                // job started before the mark but finished after it is still reported.
                if ( PastHWM(jobInfo.StartTime, jobLogHWM) ||
                     PastHWM(jobInfo.StartBuildTime, jobLogHWM) ||
                     PastHWM(jobInfo.EndBuildTime, jobLogHWM) ||
                     PastHWM(jobInfo.DoneTime, jobLogHWM))
                {
                    result = true;
                }
            }
            catch(Exception msge)
            {
                Trace.WriteLine(string.Format("** Exception caught in MSTrace.PastHWMJob {0}", msge.Message));
            }

            return result;
        }

        // NOTE: SMAs defaults to P00000 when it can't access it or can't find it.
        private static bool PossibleSerialNumber(string serialNumberStr)
        {
            // Assumes a serial is usable unless one of the rejection rules below applies; an
            // exception, such as a null argument, makes it unusable.
            bool possible = true;

            try
            {
                
                // Trimmed first so spaces around the value do not affect length or exact-match
                // checks.
                serialNumberStr = serialNumberStr.Trim();


                // A bare digit string needs at least one character.
                int minTotLen = 1;

                // Duetto's are T####, check for 'T'
                if (serialNumberStr.IndexOfAny("PpTtMmQqJj".ToCharArray()) >= 0)
                {
                    // If any of the listed letters appears anywhere, at least two characters are
                    // required, so "T" alone is rejected while "T1" passes.
                    minTotLen++;
                }
                // Strings such as UNDEFINED
                // Strings such as P00000
                // P models always contain characters, M models are always invalid, 
                // Q models are uart-connected and never have serial numbers
                if (serialNumberStr.Length < minTotLen || serialNumberStr.ToUpper().Contains("UNDEFINED") ||
                    serialNumberStr.ToUpper().Contains("NOT") && serialNumberStr.ToUpper().Contains("SET") || // NOT (or NOT YET) SET
                    (serialNumberStr.Equals("P00000") || serialNumberStr.Equals("0") || serialNumberStr.StartsWith("M")) )
                {
                    // Rejects values shorter than the minimum, containing "UNDEFINED", containing
                    // both "NOT" and "SET" (so "Not Set" and "NOT YET SET"), exactly "P00000" or
                    // "0", or starting with upper-case "M". "12345" passes; "M123" does not.
                    possible = false;
                }

            }
            catch(Exception msge)
            {
                possible = false;
                Trace.WriteLine(string.Format("** Exception caught in MSTrace.PossibleSerialNumber {0}", msge.Message));
            }

            return possible;
        }
        //
        // Use a cryptography facility to encrypt stuff before it's dumped to the log file
        //
        private static string Encrypt(string toEncrypt, bool useHashing)
        {
            try
            {
                // Any exception from DbgEncrypt is logged and turns into "", so callers always get
                // a string.
                return DbgEncrypt.Encrypt(toEncrypt, useHashing);
            }
            catch(Exception msge)
            {
                Trace.WriteLine(string.Format("** Exception caught in MSTrace Encrypt, message: [{0}]", msge.Message));
                return "";
            }
        }

        private static string TrimJobInfo(string inputString)
        {
            string outputString;

            // Only space, double quote and '}' are stripped, from both ends; '{' is kept, so
            // "\"gear\"} " becomes gear and "{gear}" becomes "{gear".
            char[] trimChars = new char[3];

            trimChars[0] = ' ';
            trimChars[1] = '\"';
            trimChars[2] = '}';

            string temp = inputString;

            outputString = temp.Trim(trimChars);

            return outputString;
        }


        public static bool CurrentlyParsingJobLog
        {
            // Read-only view of _parsingJobLog for other code that needs to know whether a parse
            // is in progress.
            get { return _parsingJobLog; }
        }


        public static void ParseJobLog(string modelerName, string folder, string fname)
        {
            try
            {
                // Set first so the flag covers the whole parse; the finally block clears it.
                _parsingJobLog = true;
                string delim = "|";
                string lastDoneTimeStr = "";

                // jobLogHWM is read once; every stage and history line in this parse is compared
                // against this value.
                PHModelerHWM phModHWM = PHModelerFile.GetPHModelerHWM(modelerName);
                long jobLogHWM = phModHWM.JobLogHWM;

                ModelerSystemInfo modelerSystemInfo;
                List<JobInfo> jobList;

                List<string> modelerHistoryCmds;

                // Fills the system info, the list of jobs newer than jobLogHWM and the history
                // records in one pass over the file.
                ParseJobLogContents(modelerName, jobLogHWM, folder, fname, out modelerSystemInfo, out jobList, out modelerHistoryCmds);
                // Without a usable serial nothing is written and jobLogHWM is not moved; the
                // exception goes to the catch below, which only logs it.
                if(!PossibleSerialNumber(modelerSystemInfo.SN_orig) || modelerSystemInfo.SN_stored.Equals("UNDEFINED"))
                {
                    throw new Exception(string.Format(@"Parsed JobLogContents but unable to get usable serial number, modeler: [{0}], SN_orig: [{1}], encrypted: [{2}]", modelerName, modelerSystemInfo.SN_orig, modelerSystemInfo.SN_stored));
                }
            
                // One record per job: SN|name|owner||estimate|model material|model tip|model
                // estimate|support material|support tip|support estimate|status|parts|actual
                // duration|model actual|support actual|start|build start|build end|done|time
                // offset. The fourth field is always empty and there is no trailing "|".
                foreach (JobInfo currJob in jobList)
                {
                    StringBuilder sb = new StringBuilder();
                    sb.Append(modelerSystemInfo.SN_stored);
                    sb.Append(delim);
                    sb.Append(currJob.NameStored);
                    sb.Append(delim);
                    sb.Append(currJob.OwnerStored);
                    sb.Append(delim);
                    sb.Append(delim);
                    sb.Append(currJob.DurationEstimate);
                    sb.Append(delim);
                    sb.Append(currJob.ModelMaterial);
                    sb.Append(delim);
                    sb.Append(currJob.ModelTip);
                    sb.Append(delim);
                    sb.Append(currJob.ModelMaterialEstimate);
                    sb.Append(delim);
                    sb.Append(currJob.SupportMaterial);
                    sb.Append(delim);
                    sb.Append(currJob.SupportTip);
                    sb.Append(delim);
                    sb.Append(currJob.SupportMaterialEstimate);
                    sb.Append(delim);
                    sb.Append(currJob.CompletionStatus);
                    sb.Append(delim);
                    sb.Append(currJob.NumPartsInPack);
                    sb.Append(delim);
                    sb.Append(currJob.DurationActual);
                    sb.Append(delim);
                    sb.Append(currJob.ModelMaterialActual);
                    sb.Append(delim);
                    sb.Append(currJob.SupportMaterialActual);
                    sb.Append(delim);
                    sb.Append(currJob.StartTime);
                    sb.Append(delim);
                    sb.Append(currJob.StartBuildTime);
                    sb.Append(delim);
                    sb.Append(currJob.EndBuildTime);
                    sb.Append(delim);
                    sb.Append(currJob.DoneTime);
                    sb.Append(delim);
                    sb.Append(phModHWM.ModelerTimeOffset.ToString(CultureInfo.InvariantCulture));

                    // Jobs are in log order, so after the loop this holds the done time of the
                    // last job that reached jobDoneCmd, or "" if none did.
                    if(!currJob.DoneTime.Equals(""))
                    {
                        lastDoneTimeStr = currJob.DoneTime;
                    }

                    Dbg7(folder, sb.ToString());
                }

                // jobLogHWM is advanced before the history records are written, so entries up to
                // this time are skipped on the next parse.
                PHModelerFile.UpdatePhoneHomeModelerJobLogHWM(modelerName, lastDoneTimeStr, folder);

                foreach(string currCmd in modelerHistoryCmds)
                {
                    // Only non-blank history records are written.
                    if (!currCmd.Trim().Equals(""))
                    {
                        Dbg9(folder, currCmd);
                    }
                }

            }
            catch (Exception msge)
            {
                Trace.WriteLine(string.Format("MSTraceJL ParseJobLog Exception, modeler: [{0}], folder: [{1}], filename: [{2}], message:[{3}]", modelerName, folder, fname, msge.Message));
            }
            finally
            {
                _parsingJobLog = false;
            }

        } // ParseJobLog

        public static void ParseJobLogContents(string modelerName, long jobLogHWM, string folder, string fname, out ModelerSystemInfo modelerSystemInfo,
                    out List<JobInfo> jobList, out List<string> modelerHistoryCmds)
        {
            SortedList<long, string> logList = new SortedList<long, string>();

            // The out parameters are created before anything can fail, so callers always get
            // non-null objects, empty when the file is missing or unreadable.
            modelerSystemInfo = new ModelerSystemInfo();
            jobList = new List<JobInfo>();
            modelerHistoryCmds = new List<string>();
            
            // An unknown modeler is only logged here; parsing still goes ahead.
            if(!PHModelerFile.IsPhoneHomeModeler(modelerName))
            {
                System.Diagnostics.Trace.WriteLine(string.Format("MS ParseJobLog Modeler [{0}] not in list", modelerName));
            }
            try
            {
                // A missing file returns the empty results created above.
                if (!File.Exists(fname))
                {
                    System.Diagnostics.Trace.WriteLine(string.Format("MSTraceJL ParseJobLog - file: [{0}] in folder: [{1}] not found for modeler: [{2}]", fname, folder, modelerName));
                    return;
                }

                StreamReader sr = new StreamReader(fname);
                string nextLine;

                // Starts with an empty job so that build or done lines seen before any jobStartCmd
                // still have a job to fill.
                JobInfo currJob = new JobInfo();
                long logEntryNum = 0;
                while ((nextLine = sr.ReadLine()) != null)
                {
                    logList.Add(logEntryNum, nextLine);
                    ++logEntryNum;

                    // startswith "$job"
                    if (nextLine.StartsWith("$job"))
                    {
                        // startswith "$jobStartCmd"
                        if (nextLine.StartsWith("$jobStartCmd"))
                        {
                            // A new jobStartCmd replaces the current job without storing it, so a
                            // job that never reached a later stage is dropped.
                            currJob = new JobInfo();
                            currJob.JobStartCmd(nextLine);
                            modelerSystemInfo.JobStartCount++;
                        }
                        // startswith "$jobBuildStartCmd"
                        else if (nextLine.StartsWith("$jobBuildStartCmd"))
                        {
                            // If the current job already has a build-start, build-done or done
                            // time, this build-start belongs to another job: the current one is
                            // kept if newer than jobLogHWM and a fresh job takes the line. For
                            // example start A, build-start A, build-start B stores A.
                            if(!currJob.DoneTime.Equals("") || !currJob.EndBuildTime.Equals("") || !currJob.StartBuildTime.Equals(""))
                            {
                                if(PastHWMJob(currJob, jobLogHWM))
                                {
                                    jobList.Add(currJob);
                                }
                                currJob = new JobInfo();                                
                            }

                            currJob.JobBuildStartCmd(nextLine);
                            modelerSystemInfo.JobBuildStartCount++;

                        }
                        // startswith "$jobBuildDoneCmd"
                        else if (nextLine.StartsWith("$jobBuildDoneCmd"))
                        {
                            // A build-done after a job has already finished building or is done
                            // likewise closes the current job and starts a new one.
                            if (!currJob.DoneTime.Equals("") || !currJob.EndBuildTime.Equals(""))
                            {
                                if (PastHWMJob(currJob, jobLogHWM))
                                {
                                    jobList.Add(currJob);
                                }
                                currJob = new JobInfo();
                            }

                            currJob.JobBuildDoneCmd(nextLine);
                            modelerSystemInfo.JobBuildDoneCount++;
                        }
                        // startswith "$jobDoneCmd"
                        else if (nextLine.StartsWith("$jobDoneCmd"))
                        {
                            // A done line always closes the job: it is kept if any stage is newer
                            // than jobLogHWM and a new empty job follows.
                            currJob.JobDoneCmd(nextLine);
                            modelerSystemInfo.JobDoneCount++;

                            if (PastHWMJob(currJob, jobLogHWM))
                            {
                                jobList.Add(currJob);
                            }

                            currJob = new JobInfo();
                        }
                        else
                        {
                            // Other "$job" lines are only counted.
                            modelerSystemInfo.JobOtherCount++;
                        }
                    }
                    // startswith "$power"
                    else if (nextLine.StartsWith("$power"))
                    {
                        // "$power" is checked before its two specific forms; anything else under
                        // it is logged as unrecognised and produces no record.
                        string modelerHistoryCmd = "";
                        // startswith "$powerUpCmd"
                        if (nextLine.StartsWith("$powerUpCmd"))
                        {
                            // The modeler type is looked up again for each power-up line and
                            // passed on for serial adjustment.
                            modelerHistoryCmd = modelerSystemInfo.PowerUpCmd(nextLine, PHModelerFile.GetPHModelerHWM(modelerName).ModelerType, jobLogHWM);
                        }
                        // startswith "$powerDownCmd"
                        else if (nextLine.StartsWith("$powerDownCmd"))
                        {
                            modelerHistoryCmd = modelerSystemInfo.PowerDownCmd(nextLine, jobLogHWM);
                        }
                        else
                        {
                            Trace.WriteLine(string.Format("MSTrace Unrecognized Power command: [{0}]", nextLine));
                        }

                        // Empty results (too old, unmatched or no usable serial) are not added to
                        // the history list.
                        if (!modelerHistoryCmd.Equals(""))
                        {
                            modelerHistoryCmds.Add(modelerHistoryCmd);
                        }

                    }
                    // startswith "$queue"
                    else if (nextLine.StartsWith("$queue"))
                    {
                        // Queue lines are only counted.
                        modelerSystemInfo.QueueCmd(nextLine);
                    }
                    // startswith "$systemPause"
                    else if (nextLine.StartsWith("$systemPause"))
                    {
                        string modelerHistoryCmd = "";
                        modelerHistoryCmd = modelerSystemInfo.SystemPauseCmd(nextLine, jobLogHWM);

                        if (!modelerHistoryCmd.Equals(""))
                        {
                            modelerHistoryCmds.Add(modelerHistoryCmd);
                        }

                    }
                    // startswith "$userPause"
                    else if (nextLine.StartsWith("$userPause"))
                    {
                        string modelerHistoryCmd = "";
                        modelerHistoryCmd = modelerSystemInfo.UserPauseCmd(nextLine, jobLogHWM);

                        if (!modelerHistoryCmd.Equals(""))
                        {
                            modelerHistoryCmds.Add(modelerHistoryCmd);
                        }

                    }
                    // startswith "$userResume"
                    else if (nextLine.StartsWith("$userResume"))
                    {
                        string modelerHistoryCmd = "";
                        modelerHistoryCmd = modelerSystemInfo.UserResumeCmd(nextLine, jobLogHWM);

                        if (!modelerHistoryCmd.Equals(""))
                        {
                            modelerHistoryCmds.Add(modelerHistoryCmd);
                        }
                        
                    }
                    // startswith "$filamentLoad"
                    else if (nextLine.StartsWith("$filamentLoad"))
                    {
                        string modelerHistoryCmd = "";

                        modelerHistoryCmd = modelerSystemInfo.FilamentLoadCmd(nextLine, jobLogHWM);

                        if (!modelerHistoryCmd.Equals(""))
                        {
                            modelerHistoryCmds.Add(modelerHistoryCmd);
                        }
                    }
                    // startswith "$filamentUnload"
                    else if (nextLine.StartsWith("$filamentUnload"))
                    {
                        string modelerHistoryCmd = "";

                        modelerHistoryCmd = modelerSystemInfo.FilamentUnloadCmd(nextLine, jobLogHWM);

                        if (!modelerHistoryCmd.Equals(""))
                        {
                            modelerHistoryCmds.Add(modelerHistoryCmd);
                        }
                    }
                    // startswith "$softwareUpdate"
                    else if (nextLine.StartsWith("$softwareUpdate"))
                    {
                        modelerSystemInfo.SoftwareUpdateCmd(nextLine);
                    }
                    // startswith "$change"
                    else if (nextLine.StartsWith("$change"))
                    {
                        // Any line starting with "$change" is counted as a system time change.
                        modelerSystemInfo.ChangeSystemTimeCmd(nextLine);
                    }
                    // startswith "$calibration"
                    else if (nextLine.StartsWith("$calibration"))
                    {
                        modelerSystemInfo.CalibrationCmd(nextLine);
                    }
                    // startswith "$warning"
                    else if (nextLine.StartsWith("$warning"))
                    {
                        string modelerHistoryCmd = "";
                        modelerHistoryCmd = modelerSystemInfo.WarningCmd(nextLine, jobLogHWM);

                        if (!modelerHistoryCmd.Equals(""))
                        {
                            modelerHistoryCmds.Add(modelerHistoryCmd);
                        }

                    }
                    // startswith "$error"
                    else if (nextLine.StartsWith("$error"))
                    {
                        string modelerHistoryCmd = "";
                        modelerHistoryCmd = modelerSystemInfo.ErrorCmd(nextLine, jobLogHWM);

                        if (!modelerHistoryCmd.Equals(""))
                        {
                            modelerHistoryCmds.Add(modelerHistoryCmd);
                        }

                    }
                    // startswith "$maintenanceStart"
                    else if (nextLine.StartsWith("$maintenanceStart"))
                    {
                        modelerSystemInfo.MaintenanceStartCmd(nextLine);
                    }
                    // startswith "$maintenanceEnd"
                    else if (nextLine.StartsWith("$maintenanceEnd"))
                    {
                        modelerSystemInfo.MaintenanceEndCmd(nextLine);
                    }
                    else
                    {
                        // Lines matching no prefix, including lines without a leading "$", are
                        // counted as other.
                        modelerSystemInfo.OtherCmd(nextLine);
                    }


                }

                // The file is closed only when reading completes; an exception while reading
                // leaves closing to the reader's finalizer.
                sr.Close();

                // After reading, the serial found in the log is reconciled with the serial stored
                // for this modeler.
                if (PHModelerFile.IsPhoneHomeModeler(modelerName))
                {
                    PHModelerHWM thisModHWM = PHModelerFile.GetPHModelerHWM(modelerName);
                    string currName = thisModHWM.ModelerName;
                    string currIP = thisModHWM.ModelerIP;
                    string currSN = thisModHWM.ModelerSN;
                    string currType = thisModHWM.ModelerType;

                    // The stored serial is unusable: if the log supplied a usable one, the modeler
                    // entry is rewritten with it while keeping the existing IP, status time,
                    // job-log time and jobLogHWM.
                    if (!PossibleSerialNumber(currSN))    // don't have a valid serial number
                    {
                        if (PossibleSerialNumber(modelerSystemInfo.SN_orig))   // update it if what we found is valid ...
                        {
                            PHModelerFile.AddPhoneHomeModelerListEntry(currName, modelerSystemInfo.SN_orig, currType, currIP, thisModHWM.LastGotStatus.ToString(), thisModHWM.LastGotJobLog.ToString(), thisModHWM.JobLogHWM.ToString());
                        }
                        else
                        {
                            Trace.WriteLine(string.Format("MSTraceJL - ParseJobLogContents - both candidate serial numbers are bad! Parsed from log: [{0}], from debug file: [{1}]", currSN, modelerSystemInfo.SN_orig));
                        }
                    }
                    else if(!modelerSystemInfo.SN_orig.Equals(thisModHWM.ModelerSN) && !PossibleSerialNumber(modelerSystemInfo.SN_orig)) 
                    {
                        // The stored serial is usable but the log's is not: the stored one is
                        // adopted, which through the SN_orig setter also refreshes SN_stored. When
                        // both are usable but differ, the log's serial is kept.
                        modelerSystemInfo.SN_orig = thisModHWM.ModelerSN;
                    }

                }
                else
                {
                    // The modeler was not in the list after parsing, so no reconciliation took
                    // place.
                    Trace.WriteLine(string.Format("MS ParseJobLog - HOW IS Modeler [{0}] NOT IN LIST?", modelerName));
                }

            }
            catch (Exception msge)
            {
                System.Diagnostics.Trace.WriteLine(string.Format("** Exception caught in MSTrace ParseJobLog for modeler: [{0}], message: [{1}]", modelerName, msge.Message));
            }

        } // ParseJobLogContents
        
        //-------------------------
        public static void DumpJobLog(string modelerName, long jobLogHWM, string folder, string fname, ModelerSystemInfo modelerSystemInfo,  
                                            List<JobInfo> jobList, out List<string>[] ilist)
        {
            // Checked before the try, so the exception reaches the caller instead of being logged
            // here.
            if (!PHModelerFile.IsPhoneHomeModeler(modelerName))
            {
                throw new Exception(string.Format(@"Modeler: [{0}] is not a phone home modeler. Check the debugA.dat file.", modelerName));
            }

            // ilist stays null if the category lists cannot be created.
            ilist = null;

            try
            {
                List<string> jobLogStrings = new List<string>();
                List<string> powerUpDownCmdStrings = new List<string>();
                List<string> systemPauseStrings = new List<string>();
                List<string> filamentStrings = new List<string>();
                List<string> softwareUpdateStrings = new List<string>();
                List<string> changeSystemTimeStrings = new List<string>();
                List<string> queueCmdStrings = new List<string>();
                List<string> calibrationStrings = new List<string>();
                List<string> warningStrings = new List<string>();
                List<string> errorStrings = new List<string>();
                List<string> maintenanceStrings = new List<string>();
                List<string> otherStrings = new List<string>();

                // Slots are filled in the order given by the _JobLogCategories comment; each list
                // starts with summary lines, and the jobs list then gets two strings per job.
                ilist = new List<string>[_JobLogCategories];
                ilist[0] = jobLogStrings;
                ilist[1] = powerUpDownCmdStrings;
                ilist[2] = queueCmdStrings;
                ilist[3] = systemPauseStrings;
                ilist[4] = filamentStrings;
                ilist[5] = softwareUpdateStrings;
                ilist[6] = changeSystemTimeStrings;
                ilist[7] = calibrationStrings;
                ilist[8] = warningStrings;
                ilist[9] = errorStrings;
                ilist[10] = maintenanceStrings;
                ilist[11] = otherStrings;
                // Diff is power-ups minus power-downs.
                powerUpDownCmdStrings.Add(string.Format("Number of PowerUp Cmds: {0}; PowerDown Cmds: {1}; Diff: {2}", modelerSystemInfo.PowerUpCmds, modelerSystemInfo.PowerDownCmds, modelerSystemInfo.PowerUpCmds - modelerSystemInfo.PowerDownCmds));
                powerUpDownCmdStrings.Add(string.Format("System SN orig: [{0}]", modelerSystemInfo.SN_orig));
                powerUpDownCmdStrings.Add(string.Format("System SN stored: [{0}]", modelerSystemInfo.SN_stored));
                powerUpDownCmdStrings.Add(string.Format("Firmware version: [{0}]; build: [{1}]", modelerSystemInfo.Version, modelerSystemInfo.Build));

                // Re-check the SN we are using!
                if (PHModelerFile.IsPhoneHomeModeler(modelerName))
                {
                    PHModelerHWM thisModHWM = PHModelerFile.GetPHModelerHWM(modelerName);
                    string currName = thisModHWM.ModelerName;
                    string currIP = thisModHWM.ModelerIP;
                    string currSN = thisModHWM.ModelerSN;
                    string currType = thisModHWM.ModelerType;

                    // don't detect serial number of modeler?
                    if (!PossibleSerialNumber(currSN))    // don't have a valid serial number
                    {
                        // An unusable stored serial is replaced with the one from parsing, even if
                        // that one is unusable as well, and the entry is read back so the summary
                        // shows what is now stored.
                        PHModelerFile.AddPhoneHomeModelerListEntry(currName, modelerSystemInfo.SN_orig, currType, currIP, thisModHWM.LastGotStatus.ToString(), thisModHWM.LastGotJobLog.ToString(), thisModHWM.JobLogHWM.ToString());
                        thisModHWM = PHModelerFile.GetPHModelerHWM(modelerName);
                        currSN = thisModHWM.ModelerSN;
                    }
                    // This line shows the stored modeler entry, which may differ from the serial
                    // parsed from the log printed above.
                    powerUpDownCmdStrings.Add(string.Format("ModelerInfo Name: [{0}], IP: [{1}], SerialNumber: [{2}], Type: [{3}]", currName, currIP, currSN, currType));

                    // Diff is resumes minus system pauses minus user pauses.
                    systemPauseStrings.Add(string.Format("Number of SystemPauses: {0}; UserPauses Cmds: {1}; UserResumes: {2}; Diff: {3}", modelerSystemInfo.SystemPauseCmds, modelerSystemInfo.UserPauseCmds, modelerSystemInfo.UserResumeCmds, modelerSystemInfo.UserResumeCmds - modelerSystemInfo.SystemPauseCmds - modelerSystemInfo.UserPauseCmds));
                    // Diff is loads minus unloads.
                    filamentStrings.Add(string.Format("Number of FilamentLoads: {0}; FilamentUnloads: {1}; Diff: {2}", modelerSystemInfo.FilamentLoadCmds, modelerSystemInfo.FilamentUnloadCmds, modelerSystemInfo.FilamentLoadCmds - modelerSystemInfo.FilamentUnloadCmds));
                    softwareUpdateStrings.Add(string.Format("Number of SoftwareUpdate Cmds: {0}", modelerSystemInfo.SoftwareUpdateCmds));
                    changeSystemTimeStrings.Add(string.Format("System time set {0} times.", modelerSystemInfo.ChangeSystemTimeCmds));
                    queueCmdStrings.Add(string.Format("Discarded Queue Cmds: {0}.", modelerSystemInfo.QueueCmds));
                    calibrationStrings.Add(string.Format("Calibration Cmds: {0}.", modelerSystemInfo.CalibrationCmds));
                    warningStrings.Add(string.Format("Number of warnings: {0}.", modelerSystemInfo.WarningCount));
                    errorStrings.Add(string.Format("Number of errors: {0}.", modelerSystemInfo.ErrorCount));
                    // Diff is maintenance starts minus ends.
                    maintenanceStrings.Add(string.Format("Number of Maintenance Cmds Start: {0}; End: {1}; Diff: {2}", modelerSystemInfo.MaintenanceStartCmds, modelerSystemInfo.MaintenanceEndCmds, modelerSystemInfo.MaintenanceStartCmds - modelerSystemInfo.MaintenanceEndCmds));
                    otherStrings.Add(string.Format("Number of other strings: {0}.", modelerSystemInfo.OtherCount));

                    // Job stage counters as incremented by ParseJobLogContents.
                    jobLogStrings.Add(string.Format("Number of Job Starts: {0}; BuildStarts: {1}; BuildDones: {2}; Dones: {3}; Others: {4}",
                        modelerSystemInfo.JobStartCount, modelerSystemInfo.JobBuildStartCount, modelerSystemInfo.JobBuildDoneCount, modelerSystemInfo.JobDoneCount, modelerSystemInfo.JobOtherCount));

                    String delim = "|";
                    // Same field layout as the records ParseJobLog writes to Debug7, but with the
                    // plain serial, name and owner instead of the encrypted ones.
                    foreach (JobInfo currJob in jobList)
                    {
                        StringBuilder sb = new StringBuilder();
                        sb.Append(modelerSystemInfo.SN_orig);
                        sb.Append(delim);
                        sb.Append(currJob.NameOrig);
                        sb.Append(delim);
                        sb.Append(currJob.OwnerOrig);
                        sb.Append(delim);
                        sb.Append(delim);
                        sb.Append(currJob.DurationEstimate);
                        sb.Append(delim);
                        sb.Append(currJob.ModelMaterial);
                        sb.Append(delim);
                        sb.Append(currJob.ModelTip);
                        sb.Append(delim);
                        sb.Append(currJob.ModelMaterialEstimate);
                        sb.Append(delim);
                        sb.Append(currJob.SupportMaterial);
                        sb.Append(delim);
                        sb.Append(currJob.SupportTip);
                        sb.Append(delim);
                        sb.Append(currJob.SupportMaterialEstimate);
                        sb.Append(delim);
                        sb.Append(currJob.CompletionStatus);
                        sb.Append(delim);
                        sb.Append(currJob.NumPartsInPack);
                        sb.Append(delim);
                        sb.Append(currJob.DurationActual);
                        sb.Append(delim);
                        sb.Append(currJob.ModelMaterialActual);
                        sb.Append(delim);
                        sb.Append(currJob.SupportMaterialActual);
                        sb.Append(delim);
                        sb.Append(currJob.StartTime);
                        sb.Append(delim);
                        sb.Append(currJob.StartBuildTime);
                        sb.Append(delim);
                        sb.Append(currJob.EndBuildTime);
                        sb.Append(delim);
                        sb.Append(currJob.DoneTime);
                        sb.Append(delim);
                        sb.Append(thisModHWM.ModelerTimeOffset.ToString(CultureInfo.InvariantCulture));

                        jobLogStrings.Add("JobInfoFragment: " + sb.ToString());
                        // The formatted multi-line dump follows each job's one-line record.
                        jobLogStrings.Add("JobInfo: " + currJob.JobInfoAsFormattedString());
                    }
                }
            }
            catch (Exception msge)
            {
                System.Diagnostics.Trace.WriteLine(string.Format("** Exception caught in MSTrace - MSTraceJL - DumpJobLog: {0}", msge.Message));
            }

        } // DumpJobLog

        //------------------------------
        // For dumping generic content: the fragment designation (a short bracketed tag) marks the
        // base64-encoded string fragment as a particular type of content, and the file name selects
        // the debugX.dat file the fragment is appended to.
        //
        private static void DbgX(string strataDataDir, string filename, string fragmentDesignation, string stringToAppend)
        {
            // Shared writer for Dbg6 to Dbg10: builds "tag|1.5|payload|", encrypts it and appends
            // it base64-encoded to the named file under the 10 MB cap.
            try
            {
                bool debugEnabled = true;

                // To disable data writes, create an AppSetting called DbgFile and set its value to "off".
                string val = ConfigurationManager.AppSettings["DbgFile"];
                if (val != null && val.ToLower().Equals("off"))
                {
                    debugEnabled = false;
                }

                if (debugEnabled)
                {
                    //
                    //  Create a string containing data in a StreamWriter object, using a CryptoStream beneath it to encrypt it.
                    // Then append that content, base64-encoded, to the given file
                    //
                    byte[] kkey = new byte[32];     // placeholder key
                    byte[] iiv = new byte[16];      // placeholder IV

                    MemoryStream memstrm = new MemoryStream();
                    Rijndael nij = Rijndael.Create();
                    CryptoStream cs = new CryptoStream(memstrm, nij.CreateEncryptor(kkey, iiv), CryptoStreamMode.Write);
                    StreamWriter sWriter = new StreamWriter(cs);
                    sWriter.AutoFlush = true;

                    try
                    {
                        // The tag, such as "[JOB]" or "[MH]", identifies the record type within
                        // the gathered Debug.dat.
                        DebugDump(sWriter, fragmentDesignation);

                        // Version
                        DebugDump(sWriter, "1.5");

                        // The payload keeps its own "|" separators.
                        DebugDumpWithInternalDelims(sWriter, stringToAppend);
                    }
                    finally
                    {
                        sWriter.Close();
                        cs.Close();
                    }

                    byte[] xClone = memstrm.ToArray();
                    memstrm.Close();

                    string s = System.IO.Path.Combine(strataDataDir, filename);

                    // Job log will saturate in the data folder unless we introduce a file size constraint...
                    FileInfo fi = new FileInfo(s);
                    // The same 10485760-byte cap as Dbg2 and Dbg5; once a file reaches it, new
                    // fragments are dropped until DbgInit gathers and deletes the file.
                    if (!fi.Exists || fi.Exists && fi.Length < 10 * 1024 * 1024) // 10 MB
                    {
                        using (StreamWriter sw = new StreamWriter(s, true))
                        {
                            sw.Write(System.Convert.ToBase64String(xClone) + "*****");
                        }
                    }
                }
            }
            catch (Exception msge)
            {
                System.Diagnostics.Trace.WriteLine(string.Format("** Exception caught in MSTrace.DbgStatus: {0}", msge.Message));
            }
        } // DbgX

        //------------------------------------------
        public static void Dbg6(string strataDataDir, string statusInfo)
        {
            try
            {
                // Modeler status records go into Debug6.dat as "[MOD]" fragments.
                DbgX(strataDataDir, "Debug6.dat", "[MOD]", statusInfo);
            }
            catch (Exception msge)
            {
                Trace.WriteLine(string.Format("** Exception caught in MSTrace.Dbg6: {0}", msge.Message));
            }

        } // Dbg6

        //------------------------------------------
        public static void Dbg8(string strataDataDir, string statusInfo)
        {
            try
            {
                // Material records go into Debug8.dat as "[MAT]" fragments.
                DbgX(strataDataDir, "Debug8.dat", "[MAT]", statusInfo);
            }
            catch (Exception msge)
            {
                Trace.WriteLine(string.Format("** Exception caught in MSTrace.Dbg8: {0}", msge.Message));
            }
        } // Dbg8

        //------------------------------
        //--- Helpers for reading status file values

        private static string ParseValueString(DataRow dr, string name)
        {
            // A missing column throws inside the try and returns ""; a DBNull value also yields ""
            // through its ToString.
            string s = "";
            try
            {
                s = dr[name].ToString();
            }
            catch (Exception msge)
            {
                Trace.WriteLine(string.Format("** Exception caught in MSTrace.ParseValueString: {0}", msge.Message));
            }

            return s;
        }

        /// <summary>
        /// Parses with the current culture and writes with the invariant culture; unparsable or
        /// empty text becomes "0" because float.TryParse leaves 0 on failure.
        /// </summary>
        private static string ParseFloatValueString(DataRow dr, string name)
        {
            string s = "";
            try
            {
                s = dr[name].ToString();
                float f;
                float.TryParse(s, out f);
                s = f.ToString(CultureInfo.InvariantCulture);
            }
            catch (Exception msge)
            {
                Trace.WriteLine(string.Format("** Exception caught in MSTrace.ParseFloatValueString: {0}", msge.Message));
            }

            return s;
        }

        /// <summary>
        /// Parses with the current culture and writes with the invariant culture's general format;
        /// unparsable text becomes DateTime.MinValue in that format.
        /// </summary>
        private static string ParseDateValueString(DataRow dr, string name)
        {
            string s = "";
            try
            {
                s = dr[name].ToString();
                DateTime dt;
                DateTime.TryParse(s, out dt);
                s = dt.ToString(CultureInfo.InvariantCulture);
            }
            catch (Exception msge)
            {
                Trace.WriteLine(string.Format("** Exception caught in MSTrace.ParseDateValueString: {0}", msge.Message));
            }

            return s;
        }

        /// <summary>
        /// Parses one status file and writes its modeler and material records, then marks the
        /// modeler as having sent status and saves the modeler list.
        /// </summary>
        public static void ParseStatusFile(string modelerName, string folderName, string fName)
        {
            try
            {
                string modelerInfo, materialInfo, tempParsedInfo;
                // Both records come back "" when no usable serial was found, and nothing is
                // written for them.
                ParseStatusFileContents(modelerName, fName, out modelerInfo, out materialInfo, out tempParsedInfo);

                if (!modelerInfo.Trim().Equals(""))
                {
                    Dbg6(folderName, modelerInfo);
                }

                if (!materialInfo.Trim().Equals(""))
                {
                    Dbg8(folderName, materialInfo);
                }

                // The modeler is marked even when neither record was written.
                PHModelerFile.UpdatePhoneHomeGotModelerStatus(modelerName);

                PHModelerFile.WritePhoneHomeModelerList(folderName);
            }
            catch (Exception msge)
            {
                Trace.WriteLine(string.Format("MSTrace ParseStatusFile Exception message: [{0}]", msge.Message));
            }

        } // ParseStatusFile

        /// <summary>
        /// Converts a cassette parse into true or false; ParseStatusFileContents counts the true
        /// results.
        /// </summary>
        private static bool ParsedCassetteStatus(DataSet ds, int cassetteIndex, ref CassetteStatus cs)
        {
            bool result = false;

            try
            {
                cs.ParseCassetteStatus(ds, cassetteIndex);
                result = true;
            }
            catch(Exception msge)
            {
                // Rows 2 and 3 may legitimately be missing, so only failures on rows 0 and 1 are
                // logged.
                if(cassetteIndex < 2)
                {
                    Trace.WriteLine(string.Format("MSTraceSt Unexpected Exception trying to parse cassette information, index: [{0}], message: [{1}]", cassetteIndex, msge.Message));
                }
            }

            return result;
        }

        //------------------------------
        public static void ParseStatusFileContents(string modelerName, string fName, out string modelerInfo, out string materialInfo, out string tempParsedInfo)
        {
            // Reads a status XML file and returns three strings: the "|"-delimited modeler record,
            // the material record, and readable diagnostic text from every section.
            try
            {
                modelerInfo = "";
                materialInfo = "";

                ExtractedStatus exStatus = new ExtractedStatus();
                GeneralStatus generalStatus = new GeneralStatus();
                CassetteStatus csStatus0 = new CassetteStatus();
                CassetteStatus csStatus1 = new CassetteStatus();
                CassetteStatus csSupportStatus0 = new CassetteStatus();
                CassetteStatus csSupportStatus1 = new CassetteStatus();
                MarinerStatus marStatus = new MarinerStatus();
                FortusStatus ftStatus = new FortusStatus();

                // Decides both whether the FortusStatus fallback runs and how the active cassettes
                // are chosen later.
                bool marinerParsed = false;
                string currentModeler = "";
                string productSerialNumber = "";
                string encryptedProductSerialNumber = "";
                string modelerType = "";
                string controllerVersion="";
                string modelerIP = "";
                int cassetteCount = 0;
                string materialsSupported = "";
                string modelerServerTime="";
                string curPartName="";

                string runOdometer="";
                string buildOdometer="";
                string partTipOdometer="";
                string modelTipOdometer = "";
                string supportTipOdometer = "";

                string mhInUse = "";
                string mhInUse2 = "";
                string shInUse = "";
                string shInUse2 = "" ;

                string delim;

                // DataSet.ReadXml infers tables from the element structure, so each status section
                // becomes a table named after its element.
                StreamReader xmlFile = new StreamReader(fName);
                StringBuilder sb = new StringBuilder();

                DataSet ds1 = new DataSet("Status");
                ds1.ReadXml(xmlFile);

                string s1 = ds1.GetXml();

                xmlFile.Close();

                //--- ExtractedStatus
                try
                {
                    // Each section is parsed inside its own try so that one missing section does
                    // not stop the others; a failure's message goes into the diagnostic text.
                    exStatus.ParseExtractedStatus(ds1);
                    sb.AppendLine(exStatus.DumpExtractedStatus());
                    curPartName = exStatus.CurrentJobName;
                    modelerIP = exStatus.CurrentModelerIP;
                    currentModeler = exStatus.CurrentModeler;

                }
                catch (Exception msge)
                {
                    Trace.WriteLine(string.Format("MSTraceSt - EXCEPTION ParseStatusFileContents ExtractedStatus modeler: [{0}], message: [{1}]", modelerName, msge.Message));
                    sb.AppendLine(msge.Message);
                }


                //--- GeneralStatus
                try
                {
                    // Modeler type, controller version and server time come from the "General"
                    // table.
                    generalStatus.ParseGeneralStatus(ds1);
                    sb.AppendLine(generalStatus.DumpGeneralStatus());
                    modelerType = generalStatus.ModelerType;
                    controllerVersion = generalStatus.ControllerVersion;
                    modelerServerTime = generalStatus.ServerTime;
                }
                catch (Exception msge)
                {
                    Trace.WriteLine(string.Format("MSTraceSt - EXCEPTION ParseStatusFileContents GeneralStatus modeler: [{0}], message: [{1}]", modelerName, msge.Message));
                    sb.AppendLine(msge.Message);
                }


                //--- MarinerStatus
                try
                {
                    // ParseValueString swallows missing columns, so only a missing "Mariner" table
                    // or an empty one makes this block fail.
                    marStatus.ParseMarinerStatus(ds1);
                    sb.AppendLine(marStatus.DumpMarinerStatus());
                    productSerialNumber = marStatus.ProductSerialNumber;
                    runOdometer = marStatus.RunOdometer;
                    buildOdometer = marStatus.BuildOdometer;
                    partTipOdometer = marStatus.PartTipOdometer;
                    mhInUse = marStatus.ModelInHead;
                    mhInUse2 = marStatus.ModelInHead2;
                    shInUse = marStatus.SupportInHead;
                    shInUse2 = marStatus.SuppportInHead2;

                    if (!marStatus.ProductVersionNumber.Trim().Equals(""))
                    {
                        if (marStatus.ProductVersionNumber.Contains('.'))
                        {
                            string[] tokens = marStatus.ProductVersionNumber.Split(new char[] { '.' }, 4);
                            if (tokens.Count() > 0)
                            {
                                string tmpStr = "";
                                if (tokens.Count() == 1)
                                {
                                    tmpStr = string.Format(@"{0}.0.0.", tokens[0]);
                                }
                                else if (tokens.Count() == 2)
                                {
                                    tmpStr = string.Format(@"{0}.{1}.0.", tokens[0], tokens[1]);
                                }
                                else
                                {
                                    tmpStr = string.Format(@"{0}.{1}.{2}.", tokens[0], tokens[1], tokens[2]);
                                }
                                controllerVersion = tmpStr + controllerVersion;
                            }
                        }
                    }
                    // Set only when the Mariner section parsed without throwing.
                    marinerParsed = true;
                }
                catch (Exception msge)
                {
                    Trace.WriteLine(string.Format("MSTraceSt - EXCEPTION ParseStatusFileContents MarinerStatus modeler: [{0}], message: [{1}]", modelerName, msge.Message));
                    sb.AppendLine(msge.Message);
                }

                // Only status files without the Mariner table are read for the Fortus fields.
                if (!marinerParsed)
                {
                    try
                    {
                        ftStatus.ParseFortusStatus(ds1);
                        sb.AppendLine(ftStatus.DumpFortusStatus());
                        productSerialNumber = ftStatus.ProductSerialNumber;
                        supportTipOdometer = ftStatus.SupportTipOdometer;
                        modelTipOdometer = ftStatus.PartTipOdometer;
                        materialsSupported = ftStatus.MaterialsSupported;
                    }
                    catch (Exception msge)
                    {
                        Trace.WriteLine(string.Format("MSTraceSt - EXCEPTION ParseStatusFileContents FortusStatus modeler: [{0}], message: [{1}]", modelerName, msge.Message));
                        sb.AppendLine(msge.Message);
                    }

                }

                //--- CassetteStatus (if have a serial number...)
                if (ParsedCassetteStatus(ds1, 0, ref csStatus0)) cassetteCount++;
                // Rows 0 and 1 are model cassettes and rows 2 and 3 support cassettes; the count
                // is the number of rows that parsed, from 0 to 4.
                if (ParsedCassetteStatus(ds1, 1, ref csStatus1)) cassetteCount++;
                if (ParsedCassetteStatus(ds1, 2, ref csSupportStatus0)) cassetteCount++;
                if (ParsedCassetteStatus(ds1, 3, ref csSupportStatus1)) cassetteCount++;


                
                // Serial fallback order: the status file, then the stored entry for this modeler
                // name, then the stored entry for the modeler's IP.
                if(productSerialNumber.Trim().Equals(""))
                {
                    // Get the serial number from the phone home modeler list
                    try
                    {
                        string PHMSN = PHModelerFile.GetPHModelerHWM(modelerName).ModelerSN;
                        productSerialNumber = PHMSN;
                    }
                    catch(Exception msge)
                    {
                        Trace.WriteLine(string.Format("MSTrace Exception trying to get SN via ModelerName: [{0}], message: [{1}]", modelerName, msge.Message));
                    }
                }
                if(!PossibleSerialNumber(productSerialNumber))
                {
                    // Get the serial number from the phone home modeler list via IP address
                    try
                    {
                        // Looks up by the IP found in the status file; an empty IP from a failed
                        // ExtractedStatus parse is passed on as is.
                        string PHMSN = PHModelerFile.GetPHModelerHWMFromIP(exStatus.CurrentModelerIP).ModelerSN;
                        productSerialNumber = PHMSN;
                    }
                    catch(Exception msge)
                    {
                        Trace.WriteLine(string.Format("MSTrace Exception trying to get SN via IP: [{0}]", msge.Message));
                    }
                }

                
                // With no usable serial both records stay "" and only the diagnostic text is
                // returned.
                if (!PossibleSerialNumber(productSerialNumber))
                {
                    Trace.WriteLine(string.Format("MSTrace ParseStatusFileContents BAD ParsedSerialNumber: [{0}]", productSerialNumber));
                }
                else
                {
                    encryptedProductSerialNumber = Encrypt(productSerialNumber, true);
                    delim = "|";
                    // Eleven fields: encrypted serial, type, controller version, cassette count,
                    // supported materials, server time, run, build and part-tip odometers, then
                    // model-tip and support-tip odometers. Mariner files fill the three odometers
                    // and Fortus files the materials and tip odometers; the others stay empty.
                    modelerInfo = encryptedProductSerialNumber + delim + modelerType + delim + controllerVersion +
                        delim + cassetteCount.ToString() + delim + materialsSupported + delim + modelerServerTime + delim + runOdometer +
                        delim + buildOdometer + delim + partTipOdometer + delim + modelTipOdometer + delim + supportTipOdometer;

                    sb.AppendLine(modelerInfo);

                    try
                    {
                        // With no modeler name given, the entry is stored under the modeler name
                        // read from the status file.
                        if (modelerName.Equals(""))
                        {
                            PHModelerFile.AddPhoneHomeModelerListEntry(currentModeler, productSerialNumber, modelerType, modelerIP, "", "", "");
                        }
                        else
                        {
                            PHModelerFile.AddPhoneHomeModelerListEntry(modelerName, productSerialNumber, modelerType, modelerIP, "", "", "");
                        }
                    }
                    catch (Exception msge)
                    {
                        Trace.WriteLine(string.Format("MSTrace ParseStatusFileContents AddPhoneHomeModelerListEntry EXCEPTION: [{0}]", msge.Message));
                    }

                    CassetteStatus activeModelCS, activeSupportCS;
                    // Fewer than three cassette rows: row 0 is treated as model and row 1 as
                    // support. Otherwise Mariner files use their in-head flags and other files the
                    // ACTIVE/LOADED priority.
                    if (cassetteCount < 3)
                    {
                        activeModelCS = csStatus0;
                        activeSupportCS = csStatus1;
                    }
                    else if(marinerParsed)
                    {
                        // With three or more rows the in-head flags choose between rows 0 and 1
                        // for model and rows 2 and 3 for support.
                        if (DimensionFirstModelCassetteActive(marStatus))
                        {
                            activeModelCS = csStatus0;
                        }
                        else
                        {
                            activeModelCS = csStatus1;
                        }
                        if (DimensionFirstSupportCassetteActive(marStatus))
                        {
                            activeSupportCS = csSupportStatus0;
                        }
                        else
                        {
                            activeSupportCS = csSupportStatus1;
                        }
                    }
                    else
                    {
                        // FortusActiveCassette returns an empty cassette when neither row is
                        // active or loaded, which leaves those material fields empty.
                        activeModelCS = FortusActiveCassette(csStatus0, csStatus1);
                        activeSupportCS = FortusActiveCassette(csSupportStatus0, csSupportStatus1);
                    }


                    // Both selected cassettes are added to the diagnostic text, including ones
                    // that were reset for a missing serial.
                    sb.AppendLine(activeModelCS.DumpCassetteStatus());
                    sb.AppendLine(activeSupportCS.DumpCassetteStatus()); 

                    // Fifteen fields: encrypted modeler serial, server time, current part name,
                    // then encrypted cassette serial, name, manufacture date, initial amount,
                    // first-use date and remaining amount for the model cassette, followed by the
                    // same five for the support cassette.
                    materialInfo = encryptedProductSerialNumber + delim +
                        modelerServerTime + delim +
                        curPartName + delim +
                        activeModelCS.SerialNumber + delim +
                        activeModelCS.Name + delim + 
                        activeModelCS.MfgDate + delim + 
                        activeModelCS.InitialMatl + delim +
                        activeModelCS.FirstUsageDate + delim +
                        activeModelCS.RemainingMatl + delim +
                        activeSupportCS.SerialNumber + delim +
                        activeSupportCS.Name + delim +
                        activeSupportCS.MfgDate + delim +
                        activeSupportCS.InitialMatl + delim +
                        activeSupportCS.FirstUsageDate + delim +
                        activeSupportCS.RemainingMatl;

                    sb.AppendLine(materialInfo);

                    // The head-in-use flags appear only in the diagnostic text, not in either
                    // record.
                    sb.AppendLine(string.Format("MH: {0}; MH2: {1}; SH: {2}; SH2: {3}", mhInUse, mhInUse2, shInUse, shInUse2));
                }

                // The diagnostic text holds every section dump and error message gathered above.
                tempParsedInfo = sb.ToString();

            }
            catch(Exception msge)
            {
                // On failure the diagnostic text becomes the error message and the exception is
                // rethrown for ParseStatusFile to log.
                tempParsedInfo = msge.Message;
                Trace.WriteLine(string.Format("MSTrace ParseStatusFileContents EXCEPTION: [{0}]", msge.Message));
                throw msge;
            }
        } // ParseStatusFileContents

    } // class MSTrace
} // namespace ModelServerTypes
