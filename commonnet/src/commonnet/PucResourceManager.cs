using System;
using System.Globalization;
using System.Reflection;
using System.Resources;

namespace commonnet
{
    /// <summary>
    /// Resource manager for the application strings. Keys may be raw (engine) text: spaces are
    /// looked up as underscores, and a key without a resource is returned as its own text.
    /// </summary>
    public class PucResourceManager : ResourceManager
    {
        public PucResourceManager(string baseName, Assembly assembly)
            : base(baseName, assembly)
        {
        }

        public override string GetString(string name, CultureInfo culture)
        {
            // Engine text such as "CPU duration" is looked up under the key CPU_duration. A null
            // name throws here.
            string value = base.GetString(name.Replace(' ', '_'), culture);
            if (value == null)
            {
                // A missing key gives back the text that was passed in, so this overload never
                // returns null for a non-null name.
                value = name;
            }
            return value;
        }
    }
}
