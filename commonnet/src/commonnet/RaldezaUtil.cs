/*
 * Shared static helpers for a Windows Forms client. Flags set at startup say which application is
 * running, and that choice selects the embedded resource set, the common data folder and the
 * reported application ID. A UI culture is read once from the config's UICulture app setting and
 * cached in _uiCulture. The resource getters apply that culture to the current thread before
 * creating a resource manager, and LocalizeFilename uses it to pick localized file variants. Other
 * helpers reformat progress strings with the culture's time separator or resource templates,
 * resolve subst drive letters, probe directory write access and classify focused controls and
 * keys.
 */
#define DEBUG

using System;
using System.Collections.Specialized;
using System.Configuration;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Threading;

namespace commonnet {
    /// <summary>
    /// Holds only static state. Instances exist to satisfy IDisposable, and constructing one resets
    /// the application flags but not the version or the cached culture.
    /// </summary>
    public class RaldezaUtil : System.IDisposable
    {
        /// <summary>
        /// Process-wide application flags. GetApplicationID, StrataDatadir and the resource getters
        /// read them, and the Set*Flag methods write them.
        /// </summary>
        private static bool _catalystex = false;
        private static bool _designjet3D = false;
        private static bool _teamBuilder = false;
        private static bool _controlCenter = false;
        private static bool _insight = false;
        /// <summary>
        /// Version folder that StrataDatadir appends; an empty value means no version level.
        /// </summary>
        private static string _appVersion = "";

        /// <summary>
        /// Cached UI culture. Null means the config has not been read yet, so every reader calls
        /// ReadConfigCultureOverride first.
        /// </summary>
        private static CultureInfo _uiCulture = null;

        /// <summary>
        /// Maps an MS-DOS device name such as "S:" to its target path; TranslatePathWithSubst uses
        /// it.
        /// </summary>
        [DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern uint QueryDosDevice(string lpDeviceName, StringBuilder lpTargetPath, int ucchMax);

        /// <summary>
        /// Returns the handle of the window that has keyboard focus in the calling thread's message
        /// queue, or zero if there is none.
        /// </summary>
        [DllImport("user32.dll")]
        private static extern IntPtr GetFocus();

        /// <summary>
        /// Resets every application flag to false, and because the flags are static this affects
        /// all callers.
        /// </summary>
        public RaldezaUtil()
        {
            _catalystex = false;
            _designjet3D = false;
            _teamBuilder = false;
            _controlCenter = false;
            _insight = false;
        }

        //*ReleaseManaged()* 
        //- Releases managed resources, called from Dispose(bool)
        private void ReleaseManaged()
        {
        }

        //*IsCatalystEX()* 
        //- Returns true if CatEX is current app
        public static bool IsCatalystEX(){
            return _catalystex;
        }

        //*IsDesignjet3D()* 
        //- Returns true if Designjet3D is current app
        public static bool IsDesignjet3D(){
            return _designjet3D;
        }

        //*IsPelnodex3D()* 
        //- Former name of IsDesignjet3D()
        public static bool IsPelnodex3D(){
            return IsDesignjet3D();
        }

        //*GetApplicationID()* 
        public static ApplicationID GetApplicationID()
        {
            // Flags are tested in a fixed priority order, so when several are set the first one
            // wins: with both _designjet3D and _controlCenter true the result is Designjet3D. With
            // no flag set and _insight false, the default is CatalystEX.
            if (_catalystex){
                return ApplicationID.CatalystEX;
            }
            else
                if (_designjet3D){
                    return ApplicationID.Designjet3D;
                }
                else
                    if (_controlCenter){
                        return ApplicationID.ControlCenter;
                    }
                    else
                        if (_teamBuilder){
                            return ApplicationID.TeamBuilder;
                        }
                        else
                            if (!_insight){

                                return ApplicationID.CatalystEX;
                            }
                            else{
                                return ApplicationID.Insight;
                            }
        }

        //*GetApplicationResources()* 
        public static ResourceManager GetApplicationResources()
        {
            // Loads the culture on first use; later calls reuse the cached value.
            if (_uiCulture == null){
                ReadConfigCultureOverride();
            }

            // Set Thread.CurrentUICulture if an override culture is defined in the .exe.config
            if (Thread.CurrentThread.CurrentUICulture.Equals(_uiCulture) != true){
                // Ensure the _uiCulture member is defined
                if (_uiCulture == null){
                    ReadConfigCultureOverride();
                }
                CultureInfo newCultureInfo = _uiCulture;
                // Changing the thread UI culture here makes the returned ResourceManager, and any
                // later resource lookup on this thread, use the configured culture.
                Thread.CurrentThread.CurrentUICulture = newCultureInfo;
            }

            Assembly assembly = Assembly.GetExecutingAssembly();
            // The _catalystex and _designjet3D apps share the catex resource set, and every other
            // app uses fdmcc. A new manager is created on each call.
            if (!_catalystex && !_designjet3D){
                return new PucResourceManager("commonnet.fdmcc", assembly);
            }
            else{
                return new PucResourceManager("commonnet.catex", assembly);
            }
        }

        //*GetStringResources()* 
        public static ResourceManager GetStringResources()
        {
            if (_uiCulture == null){
                ReadConfigCultureOverride();
            }

            // Set Thread.CurrentUICulture if an override culture is defined in the .exe.config
            if (Thread.CurrentThread.CurrentUICulture.Equals(_uiCulture) != true){
                // Ensure the _uiCulture member is defined
                if (_uiCulture == null){
                    ReadConfigCultureOverride();
                }
                CultureInfo newCultureInfo = _uiCulture;
                Thread.CurrentThread.CurrentUICulture = newCultureInfo;
            }

            Assembly assembly = Assembly.GetExecutingAssembly();
            // Always the strings resource set, whatever the application flags are.
            return new PucResourceManager("commonnet.strings", assembly);
        }

        //*GetPucApplicationResources()* 
        public static ResourceManager GetPucApplicationResources()
        {
            if (_uiCulture == null){
                ReadConfigCultureOverride();
            }

            // Set Thread.CurrentUICulture if an override culture is defined in the .exe.config
            if (Thread.CurrentThread.CurrentUICulture.Equals(_uiCulture) != true){
                // Ensure the _uiCulture member is defined
                if (_uiCulture == null){
                    ReadConfigCultureOverride();
                }
                CultureInfo newCultureInfo = _uiCulture;
                Thread.CurrentThread.CurrentUICulture = newCultureInfo;
            }

            Assembly assembly = Assembly.GetExecutingAssembly();
            // Same selection as GetApplicationResources, but for the puc-prefixed resource sets.
            if (!_catalystex && !_designjet3D){
                return new PucResourceManager("commonnet.pucFdmcc", assembly);
            }
            else{
                return new PucResourceManager("commonnet.pucCatex", assembly);
            }
        }

        //*LocalizeElapsedTime()* 
        public static string LocalizeElapsedTime(string sElapsedTime)
        {
            // Empty input returns at once. Null fails this test and reaches Regex.Match, which
            // throws; the catch then returns null.
            if (string.Equals(sElapsedTime, "")){
                return "";
            }

            Match match;
            Regex regex;
            string localizedString = sElapsedTime;
            StringBuilder sbTime;
            int hr;
            int min;
            int percent;

            try{
                // Input patterns are tried from most to least specific. A match is rewritten with
                // the current culture's time separator and two-digit minutes, and unmatched text
                // comes back unchanged.
                string timeSeparator = CultureInfo.CurrentCulture.DateTimeFormat.TimeSeparator;
                sbTime = new StringBuilder();

                // Process hours, minutes, and percentage
                regex = new Regex(@"^(\d+) +hr +(\d+) +min +\((\d+)%\)$", RegexOptions.IgnoreCase);
                match = regex.Match(sElapsedTime);
                if (match.Success){
                    hr = int.Parse(match.Groups[1].Value);
                    min = int.Parse(match.Groups[2].Value);
                    percent = int.Parse(match.Groups[3].Value);
                    // For example "2 hr 5 min (40%)" with separator ":" becomes "2:05  (40%)",
                    // with two spaces before the percentage.
                    sbTime.AppendFormat("{0}{1}{2:D2}", hr, timeSeparator, min);
                    sbTime.AppendFormat("  ({0}%)", percent);
                    localizedString = sbTime.ToString();
                }

                    // Process hours and minutes
                else{
                    regex = new Regex(@"^(\d+) +hr +(\d+) +min$", RegexOptions.IgnoreCase);
                    match = regex.Match(sElapsedTime);
                    // "2 hr 5 min" becomes "2:05".
                    if (match.Success){
                        hr = int.Parse(match.Groups[1].Value);
                        min = int.Parse(match.Groups[2].Value);
                        sbTime.AppendFormat("{0}{1}{2:D2}", hr, timeSeparator, min);
                        localizedString = sbTime.ToString();
                    }

                        // Process minutes and percentage
                    else{
                        regex = new Regex(@"^(\d+) +min +\((\d+)%\)$", RegexOptions.IgnoreCase);
                        match = regex.Match(sElapsedTime);
                        if (match.Success){
                            min = int.Parse(match.Groups[1].Value);
                            percent = int.Parse(match.Groups[2].Value);
                            // Minutes-only input gets a zero hour.
                            localizedString = string.Format("0:{0:D2}  ({1}%)", min, percent);

                            match = regex.Match(sElapsedTime);
                            if (match.Success){
                                min = int.Parse(match.Groups[1].Value);
                                percent = int.Parse(match.Groups[2].Value);
                                // The final text uses the culture separator, so "5 min (40%)"
                                // becomes "0.05  (40%)" when the separator is ".".
                                localizedString = string.Format("0{0}{1:D2}  ({2}%)", timeSeparator, min, percent);
                            }
                        }
                    }
                }
            }
            catch (Exception pe){
                // An int.Parse overflow on a very long digit run ends up here. localizedString is
                // assigned only after a successful format, so the original text is returned.
                Debug.WriteLine(string.Format("CATEX: ** Excep in RaldezaUtil.LocalizeElapsedTime, [{0}]", pe.ToString()));
            }
            return localizedString;
        }

        //*LocalizeTimeRemaining()* 
        public static string LocalizeTimeRemaining(string sTimeRemaining)
        {
            if (string.Equals(sTimeRemaining, "")){
                return "";
            }

            Match match;
            string localizedString = sTimeRemaining;

            try{
                // Only a bare "h:m" string is reformatted: "12:5" becomes "12:05" with separator
                // ":". Any other text, including a value with seconds, is returned as given.
                Regex regex = new Regex(@"^(\d+):(\d+)$", RegexOptions.IgnoreCase);
                match = regex.Match(sTimeRemaining);
                if (match.Success){
                    int hr = int.Parse(match.Groups[1].Value);
                    int min = int.Parse(match.Groups[2].Value);

                    string timeSeparator = CultureInfo.CurrentCulture.DateTimeFormat.TimeSeparator;
                    localizedString = string.Format("{0}{1}{2:D2}", hr, timeSeparator, min);
                }
            }
            catch (Exception pe){
                Debug.WriteLine(string.Format("CATEX: ** Excep in RaldezaUtil.LocalizeTimeRemaining, [{0}]", pe.ToString()));
            }
            return localizedString;
        }

        //*LocalizeLayerText()* 
        //- Localize the GUI-constructed strings for Layer-Percent-Build and Layer-Percent-Finishing combinations
        public static string LocalizeLayerText(string sLayerText)
        {
            if (string.Equals(sLayerText, "")){
                return "";
            }

            Match match;
            string localizedString = sLayerText;
            string tempResource;
            int current;
            int total;
            int percent;

            try{
                // Get the string resources we'll need
                ResourceManager rm = GetStringResources();
                if (rm == null){
                    return localizedString;
                }

                // Process the 'current of total (percent%)' format
                Regex regex = new Regex(@"^(\d+) +of +(\d+) +\((\d+)%\)$", RegexOptions.IgnoreCase);
                match = regex.Match(sLayerText);
                if (match.Success){
                    current = int.Parse(match.Groups[1].Value);
                    total = int.Parse(match.Groups[2].Value);
                    percent = int.Parse(match.Groups[3].Value);
                    // "12 of 300 (4%)" fills the LayerText template with {0}=12, {1}=300 and
                    // {2}=4. A missing or empty template leaves the input text in place.
                    tempResource = rm.GetString(("PrinterSelect.LayerText"));
                    if (tempResource != null && !string.Equals(tempResource, "")){
                        localizedString = string.Format(tempResource, current, total, percent);
                    }
                }

                    // Process the 'current of total' format
                else{
                    regex = new Regex(@"^(\d+) +of +(\d+)$", RegexOptions.IgnoreCase);
                    match = regex.Match(sLayerText);
                    if (match.Success){
                        current = int.Parse(match.Groups[1].Value);
                        total = int.Parse(match.Groups[2].Value);
                        // The two-value form uses the LayerText2 template with {0}=current and
                        // {1}=total.
                        tempResource = rm.GetString(("PrinterSelect.LayerText2"));
                        if (tempResource != null && !string.Equals(tempResource, "")){
                            localizedString = string.Format(tempResource, current, total);
                        }
                    }
                }
            }
            catch (Exception pe){
                // Template format errors, such as a placeholder index beyond the supplied
                // arguments, are logged here and the input text is returned.
                Debug.WriteLine(string.Format("CATEX: ** Excep in RaldezaUtil.LocalizeLayerText, [{0}]", pe.ToString()));
            }
            return localizedString;
        }

        //*LocalizeFilename()* 
        //- If the specified file exists, return the same filename with  the current UI culture inserted before the file extension.  
        public static string LocalizeFilename(string sFullFilename)
        {
            // If the base file does not exist, no variant is probed and the name comes back as
            // given.
            string localizedFile = sFullFilename;
            if (File.Exists(sFullFilename)){
                CultureInfo culture;

                // Set Thread.CurrentUICulture if an override culture is defined in the .exe.config
                if (_uiCulture == null){
                    ReadConfigCultureOverride();
                }

                // Both branches end with the configured culture, because the else branch runs only
                // when the thread culture already equals _uiCulture.
                if (Thread.CurrentThread.CurrentUICulture.Equals(_uiCulture) != true){
                    // Ensure the _uiCulture member is defined
                    if (_uiCulture == null){
                        ReadConfigCultureOverride();
                    }
                    culture = _uiCulture;
                }
                else culture = Thread.CurrentThread.CurrentUICulture;

                // Skip the usual inserting steps if culture is English ('en-US')
                if (culture.Name != "en-US"){
                    // Build filename with culture.Name inserted before extension
                    string localizedFilename;
                    string tempFile;
                    string cultureName = culture.Name;
                    // Example: C:\docs\help.pdf with culture de-DE is first looked up as
                    // C:\docs\help.de-DE.pdf.
                    localizedFilename = string.Format("{0}.{1}{2}",
                        Path.GetFileNameWithoutExtension(sFullFilename),
                        cultureName,
                        Path.GetExtension(sFullFilename));

                    tempFile = Path.Combine(Path.GetDirectoryName(sFullFilename), localizedFilename);
                    if (File.Exists(tempFile)){
                        localizedFile = tempFile;
                    }
                    else{
                        // If it doesn't exist, and the culture is NOT neutral culture...
                        if (culture.IsNeutralCulture == false){

                            // Build filename with culture.Parent.Name inserted before extension and check it again
                            tempFile = pvtInsertBeforeExtension(sFullFilename, culture.Parent.Name);
                            // For de-DE the fallback is the parent neutral culture, giving
                            // help.de.pdf. A neutral culture gets no further attempt, and if
                            // neither variant exists the original name is returned.
                            if (File.Exists(tempFile)){
                                localizedFile = tempFile;
                            }
                        }
                    }
                }
            }

            return localizedFile;
        }

        //*TranslatePathWithSubst()* 
        //- Translate any 'subst' readirections done with a locaL drive letter
        public static string TranslatePathWithSubst(string inPath)
        {
            StringBuilder sbOut;
            string outTrans = inPath;

            try{
                // See if drive letter is there, and if it is, QueryDosDevice to check if it's a redirection.
                if (Regex.IsMatch(inPath, @"^[a-zA-z]:")){
                    // It matches; "X:" will give us what the drive is redirected to.
                    string driveString = inPath.Substring(0, 2); // gets the first two characters.

                    // Success is judged from the buffer contents, not from the return value; an
                    // empty buffer leaves the path unchanged.
                    sbOut = new StringBuilder(512);
                    QueryDosDevice(driveString, sbOut, sbOut.Capacity);

                    // It'll be in the form \??\C:\Documents and Settings\<user>\Desktop\Test (subst to current folder)
                    if ((sbOut.Length > 0) && (sbOut.ToString().StartsWith(@"\??"))){
                        // A subst target comes back as \??\C:\work. Dropping the four-character
                        // prefix and appending the part after "S:\" turns S:\dir\f.stl into
                        // C:\work\dir\f.stl. Ordinary drives map to device paths that do not start
                        // with \?? and are kept as they are.
                        outTrans = @sbOut.ToString().Substring(4) + "\\" + @inPath.Substring(3);
                    }
                }
            }
            catch (Exception pe){
                Debug.WriteLine(string.Format("CATEX: ** Excep in RaldezaUtil.TranslatePathWithSubst, [{0}]", pe.ToString()));
            }

            return outTrans;
        }

        //*SetCatalystEXFlag()* 
        //- Set flag for CatalystEX
        public static void SetCatalystEXFlag(bool isCatalystEX)
        {
            // Writes a process-wide flag read by GetApplicationID, StrataDatadir and the resource
            // getters. The other flags are not cleared, so GetApplicationID's priority order
            // decides when several are true.
            _catalystex = isCatalystEX;
        }

        //*SetDesignjet3DFlag()* 
        //- Set flag for Designjet3D
        public static void SetDesignjet3DFlag(bool isDesignjet3D)
        {
            _designjet3D = isDesignjet3D;
        }

        //*SetTeamBuilderFlag()* 
        //- Set flag for TeamBuilder
        public static void SetTeamBuilderFlag(bool isTeamBuilder)
        {
            _teamBuilder = isTeamBuilder;
        }

        //*SetControlCenterFlag()* 
        //- Set flag for ControlCenter
        public static void SetControlCenterFlag(bool isControlCenter)
        {
            _controlCenter = isControlCenter;
        }

        //*GetUserAppDataPath()* 
        public static string GetUserAppDataPath(bool includeVersion)
        {
            string appDataPath = Application.UserAppDataPath; // .../local settings/Application Data/<company>/CatalystEX/3.1.0.1

            string appVersion = Assembly.GetEntryAssembly().GetName().Version.ToString();

            //Now go back up one directory to remove the version
            string appDataDir = Directory.GetParent(appDataPath).FullName;
            if (includeVersion){
                appDataDir = string.Format("{0}\\{1}", appDataDir, appVersion);
            }

            //If the directory doesn't exist, create it
            if (!Directory.Exists(appDataDir)){
                // Created on demand so callers can write into the returned path straight away.
                Directory.CreateDirectory(appDataDir);
            }

            return appDataDir;
        }

        //*Stratadir* 
        //--Property (Stratadir)--
        public static string Stratadir{
            get{
                // Climbs two levels from the entry executable's folder, so for
                // X\ver\latest\app.exe the result is X.
                DirectoryInfo dirInfo = new DirectoryInfo(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location));

                // Go up 2 - From 'latest' directory up to version-specific directory up to Strata dir
                return dirInfo.Parent.Parent.FullName;
            }
        }

        //*StrataDatadir()* 
        //--Property (StrataDatadir)--
        public static string StrataDatadir{
            get{
                // Get the Common App Data folder
                string commonAppData = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
                string subDir;
                string subSubDir;
                string strataDataDir;

                //Build datadir
                if (_catalystex){
                    // Folder names follow the same flag priority as GetApplicationID. Any app
                    // other than the first two or the control center, including TeamBuilder, lands
                    // in the FDMTeam folder.
                    subDir = "Dimension";
                    subSubDir = "CatalystEX";
                }
                else if (_designjet3D){
                    subDir = "MellaDor";
                    subSubDir = "Designjet3D";
                }
                else{
                    subDir = "Brisavia";
                    if (_controlCenter){
                        subSubDir = "FDMControlCenter";
                    }
                    else{
                        subSubDir = "FDMTeam";
                    }
                }

                strataDataDir = Path.Combine(commonAppData, subDir);
                strataDataDir = Path.Combine(strataDataDir, subSubDir);
                // The version level is added only when AppVersion was set before this read.
                if (!String.Equals(_appVersion, "")){
                    strataDataDir = Path.Combine(strataDataDir, _appVersion);
                }
                // Each read creates the data folder and its modelers subfolder. CreateDirectory
                // does nothing for folders that already exist, so repeated reads are harmless but
                // touch the disk every time.
                Directory.CreateDirectory(strataDataDir);

                string modelerDir = Path.Combine(strataDataDir, "modelers");
                Directory.CreateDirectory(modelerDir);

                return strataDataDir;
            }
        }

        //*AppVersion* 
        //--Property (AppVersion)--
        public static string AppVersion{
            get{
                return _appVersion;
            }
            set{
                _appVersion = value;
            }
        }

        //*HasWriteAccessToDirectory()* 
        public static bool HasWriteAccessToDirectory(string sDirPath)
        {
            // Records the last step reached so the catch can log where the probe failed.
            string step = null; // for debugging
            bool bRet = false;

            Debug.WriteLine(string.Format("->HasWriteAccessToDirectory [{0}]", sDirPath));

            try{
                step = "1-Get directory info";
                DirectoryInfo dirInfo = new DirectoryInfo(sDirPath);

                step = "2-Check directory existence";
                if (dirInfo.Exists){
                    // Create an open a temp file
                    string fileName = string.Format("{0}\\{1}", dirInfo.FullName, "CatEXTest.tmp");

                    step = "3-Create FileStream";
                    // FileMode.Create overwrites any existing file with this name, and the probe
                    // then deletes it.
                    FileStream fileStream = new FileStream(fileName, FileMode.Create);

                    StreamWriter streamWriter = null;
                    if (fileStream != null){
                        step = "4-Create StreamWriter";
                        streamWriter = new StreamWriter(fileStream);
                    }

                    if (streamWriter != null){
                        step = "5-Writing to file";
                        streamWriter.WriteLine("User has correct privileges");
                        streamWriter.Flush();
                        streamWriter.Close();
                        fileStream.Close();

                        step = "6-Deleting file";
                        File.Delete(fileName);

                        // True only after create, write and delete all succeed. A missing
                        // directory or any exception, such as UnauthorizedAccessException, leaves
                        // the result false.
                        bRet = true;
                    }
                }
                else{
                    Debug.WriteLine(string.Format("* Directory [{0}] does not exist", sDirPath));
                }
            }
            catch (Exception pe){
                Debug.WriteLine(string.Format("CATEX: ** Excep in HasWriteAccessToDirectory for dir [{0}] step [{1}], [{2}]",
                    sDirPath, step, pe.ToString()));
            }
            return bRet;
        }

        //*UseUICultureOverride()* 
        //--Property (UseUICultureOverride)--
        public static bool UseUICultureOverride{
            get{
                if (_uiCulture == null){
                    ReadConfigCultureOverride();
                }

                // True while the thread still runs a different culture. It turns false once any
                // resource getter has applied the override to this thread.
                return (Thread.CurrentThread.CurrentUICulture.Equals(_uiCulture) != true);
            }
        }

        //*UICultureOverride()* 
        //--Property (UICultureOverride)--
        public static CultureInfo UICultureOverride{
            get{
                if (_uiCulture == null){
                    ReadConfigCultureOverride();
                }

                // Returns the config culture, or the thread culture captured at first read when no
                // valid UICulture setting exists.
                return _uiCulture;
            }
        }

        //*IsEntryWidgetKey()* 
        public static bool IsEntryWidgetKey(Keys key){
            // Keys that edit, spin or grid controls handle themselves: arrows, plus and minus on
            // the keypad and the main row (plus the listed Shift combinations), Home, End, Prior
            // and Next (Page Up and Page Down), Delete and Backspace. Any other modifier changes
            // the value, so Ctrl+Left returns false.
            switch (key){
                case Keys.Up:
                case Keys.Down:
                case Keys.Left:
                case Keys.Right:
                case Keys.Add:
                case Keys.Shift | Keys.Oemplus:
                case Keys.Oemplus:
                case Keys.Subtract:
                case Keys.Shift | Keys.OemMinus:
                case Keys.OemMinus:
                case Keys.Home:
                case Keys.End:
                case Keys.Prior:
                case Keys.Next:
                case Keys.Delete:
                case Keys.Back:
                    return true;
            }
            return false;
        }

        //*IsEntryOrGridWidget()* 
        public static bool IsEntryOrGridWidget(){
            String strWindowType;
            IntPtr hWnd;
            bool retVal = false;
            try{
                // Focus is tracked per thread, so a control is found only when this is called on
                // the UI thread that owns it.
                hWnd = GetFocus();
                if (hWnd != IntPtr.Zero){
                    Control control = Control.FromChildHandle(hWnd);

                    if (control != null){
                        strWindowType = control.GetType().ToString();

                        // Exact runtime type names are compared, so subclasses of these controls
                        // do not count. UpDownBase+UpDownEdit is the text box inside an up-down
                        // control.
                        if (string.Equals(strWindowType, "System.Windows.Forms.ComboBox") ||
                            string.Equals(strWindowType, "System.Windows.Forms.TextBox") ||
                            string.Equals(strWindowType, "System.Windows.Forms.UpDownBase+UpDownEdit") ||
                            string.Equals(strWindowType, "System.Windows.Forms.RadioButton") ||
                            string.Equals(strWindowType, "System.Windows.Forms.DataGrid")){
                            retVal = true;
                        }
                    }
                }
            }
            catch (Exception){
                retVal = false;
            }
            return retVal;
        }

        //*pvtInsertBeforeExtension()* 
        private static string pvtInsertBeforeExtension(string sFilename, string sInsertion){
            // Example: (C:\docs\help.pdf, de) gives C:\docs\help.de.pdf. A name without an
            // extension only gets the suffix, so readme becomes readme.de.
            string sInsertedFilename = string.Format("{0}.{1}{2}",
                Path.GetFileNameWithoutExtension(sFilename),
                sInsertion,
                Path.GetExtension(sFilename));

            return Path.Combine(Path.GetDirectoryName(sFilename), sInsertedFilename);
        }

        //*ReadConfigCultureOverride()* 
        //- A CultureInfo override may be defined in the catexclient.exe.config  or the fdmcc_stub.exe.config.
        private static void ReadConfigCultureOverride()
        {
            // Defaults to the thread's current UI culture, so the cache is never left null after
            // this call.
            _uiCulture = Thread.CurrentThread.CurrentUICulture;

            NameValueCollection appSetting = ConfigurationManager.AppSettings;

            // Read UICulture
            if (appSetting.Get("UICulture") != null){
                string newCulture = appSetting.Get("UICulture");
                try{
                    // An unknown culture name throws and falls back to the thread culture. The
                    // setting is read only once, because callers check for null first.
                    _uiCulture = CultureInfo.GetCultureInfo(newCulture);
                }
                catch (Exception){
                    _uiCulture = Thread.CurrentThread.CurrentUICulture;
                }
            }
        }

        /// <summary>
        /// Only managed cleanup exists, and ReleaseManaged has an empty body. The disposing=false
        /// path returns at once.
        /// </summary>
        protected virtual void Dispose(bool disposing) {
            if (!disposing) {
                return;
            }
            ReleaseManaged();
        }

        public void Dispose() {
            Dispose(true);
            // No finalizer is declared in this class, so suppressing it only matters for derived
            // classes that add one.
            GC.SuppressFinalize(this);
        }
    } // end class RaldezaUtil
} // end namespace commonnet
