using System;
using System.Globalization;
using System.Threading;
using System.IO;

namespace ModelServerTypes
{
    [Serializable]
    public class IntlUtil
    {
        // This method determines if there is a localized version of the specified file, and if so,
        //  returns that filename.
        public static string LocalizeFilename(string sFullFilename)
        {
            string rval = sFullFilename;
            // The base file must exist before any localized variant is tried; otherwise the name
            // comes back unchanged. en-US always uses the base file.
            if (File.Exists(sFullFilename))
            {
                // See if there's a localized version of this file
                CultureInfo ci = Thread.CurrentThread.CurrentUICulture;
                if (ci.Name != "en-US")
                {
                    // See if there's a file that matches the current locale
                    string sLocalizedFile = InsertBeforeExtension(rval, ci.Name);
                    // The full culture name is tried first, e.g. fr-FR gives Notify.fr-FR.config.
                    // A specific culture then falls back to its parent, Notify.fr.config.
                    if (File.Exists(sLocalizedFile))
                    {
                        rval = sLocalizedFile;
                    }
                    else if (!ci.IsNeutralCulture)
                    {
                        // See if there's a file that matches the neutral region
                        sLocalizedFile = InsertBeforeExtension(rval, ci.Parent.Name);
                        if (File.Exists(sLocalizedFile))
                        {
                            rval = sLocalizedFile;
                        }
                    }
                }
            }

            return rval;
        }

        /// <summary>
        /// Inserts the text before the extension with a dot, e.g. C:\App\Notify.config and "de"
        /// give C:\App\Notify.de.config. A name with no extension gives Notify.de.
        /// </summary>
        public static string InsertBeforeExtension(string sFilename, string sInsertion)
        {
            string sLocalFilename = String.Format("{0}.{1}{2}", Path.GetFileNameWithoutExtension(sFilename), sInsertion, Path.GetExtension(sFilename));

            return Path.Combine(Path.GetDirectoryName(sFilename), sLocalFilename);
        }
    }
}
