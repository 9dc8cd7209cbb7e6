using System;
using System.Reflection;
using System.Resources;

namespace commonnet
{
    /// <summary>
    /// Conversions between modeler status strings, ModelerState values and their localized text.
    /// </summary>
    public class ModelerStateUtil
    {
        private static ResourceManager _rmPucApp;     // Resource for localized strings in PUCApplication

        /// <summary>
        /// Get the modeler state named by a status string ("Idle", "Part Done", ...); UNKNOWN if none is.
        /// </summary>
        public static ModelerState StatusStringToModelerState(string status)
        {
            ModelerState state;
            // Spaces are removed and case is ignored, so "part done" parses as PartDone.
            // Enum.TryParse also accepts a numeric string, so "42" gives value 42 even if no state
            // is declared with it. Null gives UNKNOWN.
            if (status == null || !Enum.TryParse<ModelerState>(status.Replace(" ", ""), true, out state))
            {
                state = ModelerState.UNKNOWN;
            }
            return state;
        }

        /// <summary>
        /// Get the localized text of a modeler status string.
        /// </summary>
        public static string LocalizeStatusString(string status)
        {
            // This resource manager is separate from InsightUtil's and is loaded once, on first
            // use.
            if (_rmPucApp == null)
            {
                _rmPucApp = RaldezaUtil.GetPucApplicationResources();
            }
            // GetString returns null when no resource matches, and a null status throws.
            return _rmPucApp.GetString(status);
        }

        /// <summary>
        /// Get the localized text of a modeler status explanation.
        /// </summary>
        public static string LocalizeDetailStatusString(string statusExplanation)
        {
            return LocalizeStatusString(statusExplanation);
        }

        /// <summary>
        /// Get the localized text of a modeler state.
        /// </summary>
        public static string ModelerStateToLocalizedString(ModelerState state)
        {
            // The first name declared for the value (later names are other spellings of it)
            foreach (FieldInfo field in typeof(ModelerState).GetFields(BindingFlags.Public | BindingFlags.Static))
            {
                if ((ModelerState)field.GetValue(null) == state)
                {
                    return LocalizeStatusString(field.Name);
                }
            }
            // This is reached only for a value no field declares. ToString then gives the number,
            // for example "42", as the resource name.
            return LocalizeStatusString(state.ToString());
        }
    }
}
