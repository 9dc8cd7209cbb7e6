using System;
using System.Collections;
using System.Diagnostics;
using System.Globalization;
using System.IO;

namespace ModelServerTypes
{
    //
    // The phone home modeler list: one PHModelerHWM per modeler whose status and job log are
    // gathered for the debug files, kept in memory and written, one OutputString line per
    // modeler, to DebugA.dat in the data folder.
    //
    public static class PHModelerFile
    {
        private const string PhoneHomeFileName = "DebugA.dat";
        private const long StatusInterval = 24 * 60 * 60;     // seconds between two status files kept

        /// <summary>
        /// Keyed and sorted by modeler name, and also the lock object. Monitor locks are
        /// re-entrant, so the methods below can call each other while holding it.
        /// </summary>
        private static SortedList _phModelers = new SortedList();
        private static bool _listRead = false;

        // Seconds since 1970 (UTC), the unit of the time stamps in the list.
        private static long Now()
        {
            return (long)(DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
        }

        // Reads the list written by an earlier session, once, the first time a data folder is known.
        public static void ReadPhoneHomeModelerList(string folder)
        {
            if (_listRead)
            {
                return;
            }
            // Set before the file is opened, so later calls return at once even when this read
            // throws part way.
            _listRead = true;

            string sFile = Path.Combine(folder, PhoneHomeFileName);
            if (!File.Exists(sFile))
            {
                return;
            }
            using (StreamReader sr = new StreamReader(sFile))
            {
                string sLine;
                while ((sLine = sr.ReadLine()) != null)
                {
                    if (sLine.Trim().Length > 0)
                    {
                        PHModelerHWM entry = new PHModelerHWM(sLine);
                        // For a name seen twice the first line wins; names already in memory also
                        // win over the file.
                        if (!_phModelers.Contains(entry.ModelerName))
                        {
                            _phModelers.Add(entry.ModelerName, entry);
                        }
                    }
                }
            }
        }

        // The per-type adjustment of a serial number read from a job log is not known:
        // the number is only trimmed.
        public static string AdjustSerialNumber(string serialNumber, string modelerType)
        {
            return serialNumber.Trim();
        }

        public static bool IsPhoneHomeModeler(string modelerName)
        {
            lock (_phModelers)
            {
                return _phModelers.Contains(modelerName);
            }
        }

        // null when the modeler is not in the list
        public static PHModelerHWM GetPHModelerHWM(string modelerName)
        {
            lock (_phModelers)
            {
                return (PHModelerHWM)_phModelers[modelerName];
            }
        }

        // null when no modeler of the list has that address
        public static PHModelerHWM GetPHModelerHWMFromIP(string modelerIP)
        {
            lock (_phModelers)
            {
                foreach (PHModelerHWM entry in _phModelers.Values)
                {
                    if (entry.ModelerIP.Equals(modelerIP))
                    {
                        return entry;
                    }
                }
                return null;
            }
        }

        // Adds the modeler or updates its entry; an empty time value leaves the one held.
        public static void AddPhoneHomeModelerListEntry(string modelerName, string serialNumber, string modelerType, string modelerIP,
                                                        string lastGotStatus, string lastGotJobLog, string jobLogHWM)
        {
            lock (_phModelers)
            {
                // Neither reads nor writes the file. An entry made here before the file is read
                // keeps its values, since the read skips names already held.
                PHModelerHWM entry = (PHModelerHWM)_phModelers[modelerName];
                if (entry == null)
                {
                    entry = new PHModelerHWM();
                    entry.ModelerName = modelerName;
                    _phModelers.Add(modelerName, entry);
                }
                entry.ModelerSN = serialNumber;
                entry.ModelerType = modelerType;
                entry.ModelerIP = modelerIP;

                long lValue;
                if (long.TryParse(lastGotStatus, out lValue))
                {
                    entry.LastGotStatus = lValue;
                }
                if (long.TryParse(lastGotJobLog, out lValue))
                {
                    entry.LastGotJobLog = lValue;
                }
                if (long.TryParse(jobLogHWM, out lValue))
                {
                    entry.JobLogHWM = lValue;
                }
            }
        }

        public static void RemovePhoneHomeModelerListEntry(string modelerName, string folder)
        {
            lock (_phModelers)
            {
                ReadPhoneHomeModelerList(folder);
                // Removing an unknown name changes nothing, but the file is still rewritten.
                _phModelers.Remove(modelerName);
            }
            WritePhoneHomeModelerList(folder);
        }

        public static void UpdatePhoneHomeModelerListEntry(string oldModelerName, string newModelerName, string modelerType, string modelerIP, string folder)
        {
            lock (_phModelers)
            {
                ReadPhoneHomeModelerList(folder);
                PHModelerHWM entry = (PHModelerHWM)_phModelers[oldModelerName];
                if (entry != null)
                {
                    _phModelers.Remove(oldModelerName);
                    entry.ModelerName = newModelerName;
                    entry.ModelerType = modelerType;
                    entry.ModelerIP = modelerIP;
                    // If newModelerName is already present, that entry is replaced.
                    _phModelers[newModelerName] = entry;
                }
            }
            WritePhoneHomeModelerList(folder);
        }

        // lastDoneTime: the done time (modeler seconds) of the last job read from the job log; "" = none
        public static void UpdatePhoneHomeModelerJobLogHWM(string modelerName, string lastDoneTime, string folder)
        {
            lock (_phModelers)
            {
                ReadPhoneHomeModelerList(folder);
                PHModelerHWM entry = (PHModelerHWM)_phModelers[modelerName];
                if (entry != null)
                {
                    long lDone;
                    // The mark only moves forward: held 1000 and "900" keeps 1000. LastGotJobLog
                    // is stamped even when lastDoneTime is "" or unparsable.
                    if (long.TryParse(lastDoneTime, out lDone) && lDone > entry.JobLogHWM)
                    {
                        entry.JobLogHWM = lDone;
                    }
                    entry.LastGotJobLog = Now();
                }
            }
            WritePhoneHomeModelerList(folder);
        }

        public static void UpdatePhoneHomeGotModelerStatus(string modelerName)
        {
            lock (_phModelers)
            {
                PHModelerHWM entry = (PHModelerHWM)_phModelers[modelerName];
                if (entry != null)
                {
                    // Memory only; the stamp reaches the file with the next write.
                    entry.LastGotStatus = Now();
                }
            }
        }

        public static void WritePhoneHomeModelerList(string folder)
        {
            lock (_phModelers)
            {
                // Reads first so an earlier session's entries are merged in before the file is
                // overwritten.
                ReadPhoneHomeModelerList(folder);
                using (StreamWriter sw = new StreamWriter(Path.Combine(folder, PhoneHomeFileName), false))
                {
                    foreach (PHModelerHWM entry in _phModelers.Values)
                    {
                        sw.WriteLine(entry.OutputString());
                    }
                }
            }
        }

        // A phone home modeler's status file is kept once a day.
        public static bool NeedModelerStatus(string modelerName)
        {
            PHModelerHWM entry = GetPHModelerHWM(modelerName);
            // Example: last status at 1,000,000 gives false until Now() reaches 1,086,400.
            return entry != null && Now() - entry.LastGotStatus >= StatusInterval;
        }

        public static bool NeedModelerTimeOffset(string modelerName)
        {
            PHModelerHWM entry = GetPHModelerHWM(modelerName);
            return entry != null && !entry.SetTimeOffset;
        }

        // serverTime: the modeler's clock as the status XML gives it (General serverTime);
        // the offset kept is our clock minus the modeler's, in seconds.
        public static void ModelerServerTime(string modelerName, string serverTime)
        {
            PHModelerHWM entry = GetPHModelerHWM(modelerName);
            DateTime dtServer;
            if (entry != null && DateTime.TryParse(serverTime, CultureInfo.InvariantCulture, DateTimeStyles.None, out dtServer))
            {
                // DateTime.Now is local time, unlike the UTC seconds of Now(). Example: ours
                // 12:00:30 and the modeler's 12:00:00 give 30. An unparsable serverTime changes
                // nothing.
                entry.ModelerTimeOffset = (DateTime.Now - dtServer).TotalSeconds;
            }
        }
    }
}
