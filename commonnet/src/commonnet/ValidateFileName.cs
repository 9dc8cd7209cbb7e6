using System;
using System.Text;
using System.Globalization;
using System.IO;

namespace commonnet
{
    /// <summary>
    /// Truncated and TruncatedName share the value 1, so they compare equal and ToString may give
    /// either name.
    /// </summary>
    public enum CmbFileNameValid { Truncated = 1, NameOK = 0, UnmatchedOpenBrace = 2, UnmatchedCloseBrace = 3, InvalidCharacter = 4, TruncatedName = Truncated }

    public class ValidateFileName : IDisposable
    {
        public ValidateFileName()
        {
        }

        /// <summary>
        /// Validates a supplied file name based on the standards for cmb file names
        /// </summary>
        /// <param name="fileName">StringBuilder object containing the proposed file name and that will be modified as necessary to comply with the standards, i.e. eliminate invalid characters</param>
        /// <returns>Name validity code</returns>
        public static CmbFileNameValid GetValidName(System.Text.StringBuilder fileName)
        {
            string s;
            CmbFileNameValid valid;

            valid = CmbFileNameValid.NameOK;
            s = fileName.ToString();
            // Case-insensitive, and .gz is stripped before .cmb, so "PART.CMB.GZ" becomes "PART".
            // When a branch runs, GetFileNameWithoutExtension also drops any directory part.
            if (s.EndsWith("gz", true, CultureInfo.InvariantCulture))
            {
                //drop the .gz extension, will be added back in later
                s = System.IO.Path.GetFileNameWithoutExtension(s);
            }
            if (s.EndsWith("cmb", true, CultureInfo.InvariantCulture))
            {
                //drop the .cmb extension, will be added back in later
                s = System.IO.Path.GetFileNameWithoutExtension(s);
            }

            // Trimmed before the length check, so surrounding blanks do not count toward the 63
            // characters.
            s = s.Trim();
            //max length is 63 (66 minus .cmb.gz)
            if (s.Length > 63)
            {
                // Truncation comes before the replacements, which are one-for-one, so the result
                // stays at most 63 characters. A 70-character name keeps its first 63 and reports
                // Truncated.
                valid = CmbFileNameValid.Truncated;
                s = s.Substring(0, 63);
            }

            //replace spaces with underscores
            s = s.Replace(' ', '_');
            //replace dots with underscores
            s = s.Replace('.', '_');
            //replace commas with underscores
            s = s.Replace(',', '_');
            //replace tildes with underscores
            s = s.Replace('~', '_');
            //replace open square brackets with underscores
            s = s.Replace('[', '_');
            //replace closed square brackets with underscores
            s = s.Replace(']', '_');
            //replace open brackets with underscores
            s = s.Replace('{', '_');
            //replace closed brackets with underscores
            s = s.Replace('}', '_');
            //replace ?'s with underscores
            s = s.Replace('?', '_');
            //replace <'s with underscores
            s = s.Replace('<', '_');
            //replace >'s with underscores
            s = s.Replace('>', '_');
            //replace :'s with underscores
            s = s.Replace(':', '_');
            //replace "'s with underscores
            s = s.Replace('"', '_');
            //replace /'s with underscores
            s = s.Replace('/', '_');
            //replace \'s with underscores
            s = s.Replace('\\', '_');
            //replace |'s with underscores
            s = s.Replace('|', '_');
            //replace *'s with underscores
            s = s.Replace('*', '_');
            // The caller's StringBuilder is rewritten in place, without any extension. An empty
            // name comes back empty with NameOK.
            fileName.Remove(0, fileName.Length);
            fileName.Append(s);
            return valid;
        }
		
        /// <summary>
        /// Checks a supplied file name against the standards for stl file names
        /// </summary>
        /// <param name="fileName">The proposed file name</param>
        /// <returns>Name validity code</returns>
        public static CmbFileNameValid IsStlNameValid(string fileName)
        {
            string s;
            CmbFileNameValid valid;

            valid = CmbFileNameValid.NameOK;
            // A null fileName throws NullReferenceException here.
            s = fileName.ToString();
            if (s.EndsWith("gz", true, CultureInfo.InvariantCulture))
            {
                //drop the .gz extension
                s = System.IO.Path.GetFileNameWithoutExtension(s);
            }
            if (s.EndsWith("stl", true, CultureInfo.InvariantCulture))
            {
                //drop the .stl extension
                s = System.IO.Path.GetFileNameWithoutExtension(s);
            }
            // This only reports and changes nothing. Unlike GetValidName, it has no length limit
            // and allows spaces, dots, commas, tildes, slashes and square brackets.
            if (s.Contains("*") || s.Contains("|") || s.Contains("\"") || s.Contains(":") || s.Contains("<") || s.Contains(">") || s.Contains("{") || s.Contains("}") || s.Contains("?"))
            {
                valid = CmbFileNameValid.InvalidCharacter;
            }
            return valid;
        }
		
		/* Protected virtual dispose method */
		protected virtual void Dispose(bool disposing)
		{
		}
		
		/* Implement IDisposable. Do not make this method virtual. */
		public void Dispose()
		{
			Dispose(true);
			System.GC.SuppressFinalize(this);
		}
		
    }

    public enum ApplicationID
    {
        Unknown=0,
        Insight,
        ControlCenter,
        TeamBuilder,
        CatalystEX,
        Designjet3D,
        applicationOfflineDebug,
        /// <summary>
        /// Aliases share numbers with earlier members, so a switch cannot list both, and ToString
        /// may return either name. The same holds for the enums below.
        /// </summary>
        Designjet = Designjet3D, applicationDesignjet = Designjet3D, SyvaLia = ControlCenter, Prodesk = TeamBuilder
    }

    public enum CellSelectMode
    {
        None=0,
        SelectRow,
        Default,
        CELL_SELECT_NONE = None
    }

    public enum CmbSendStatus
    {
        Success=0,
        UnableToConnect,
        UserCancel,
        UnspecifiedError,
        Unable = UnableToConnect, Cancel = UserCancel, PrintFailed = UnspecifiedError
    }

    public enum DragColumnDisplayMode
    {
        None=0,
        HeaderOnly,
        FullColumn,
        ConfigureOnly = None, Outline = HeaderOnly, HeaderOnlyForFocus = HeaderOnly
    }

    public enum ModelerState
    {
        /// <summary>
        /// Values are implicit and sequential from 0, so inserting a member shifts every later
        /// number. The aliases after NO_MODELER reuse existing values and shift nothing.
        /// </summary>
        Connecting=0,
        Building,
        Pause,
        Disconnected,
        Upgrade,
        Rebooting,
        PartDone,
        PendingStart,
        AutoChangeover,
        CoolDown,
        OutOfMaterial,
        Idle,
        WaitingForPart,
        Calibrating,
        InvalidModeler,
        RecheckingModelerType,
        ModelerNeedsSetup,
        Maintenance,
        Error,
        UNKNOWN,
        NO_MODELER,
        Upgrading = Upgrade, NotConfigured = ModelerNeedsSetup,
        DISCONNECTED = Disconnected, UNKNOWN_STATE = UNKNOWN, IDLE = Idle, IDLE_WITH_ERRORS = Error, PRINTING = Building, PAUSED = Pause, WAITING_FOR_UPGRADE = Upgrade
    }

    public enum StatusMsgType
    {
        Info=0,
        Warning,
        Error,
        Normal = Info, CONSOLE = Info, ALERT = Error, AppError = Error, AppStatus = Info, ERROR = Error, Help = Info,
        PERMANENT_ERROR = Error, STATUS_WARNING = Warning, STATUS_NORMAL = Info, Ready = Info
    }

}
