/*
 * Config lookup by app setting key, and lenient text to int parsing.
 */
using System.Configuration;

namespace MyLibrary
{
    public static class ConfigExt
    {
        public static string GetAppConfig(string key) => ConfigurationManager.AppSettings[key];

        public static int ToInt(this string value)
        {
            int i;
            // Null, empty, "12.5" and out-of-range text all give 0.
            return int.TryParse(value, out i) ? i : 0;
        }
    }
}
