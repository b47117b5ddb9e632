/*
 * Looks up localized strings in file-based .resources files under the application base directory,
 * one file per base name and language such as "Global.en". Each lookup creates a new
 * ResourceManager, reads one key and releases its files, so nothing stays open or cached between
 * calls.
 */
using System;
using System.Resources;
using System.Text;

namespace QUABETO.ComLib.Resource
{
    public class GlobalResources
    {
        /// <summary>
        /// reads one string and releases the opened resource file
        /// </summary>
        private static string GetString(ResourceManager rm, string key)
        {
            // The release runs in finally so the file is closed even when the lookup throws. A
            // missing key returns null.
            try
            {
                return rm.GetString(key);
            }
            finally
            {
                rm.ReleaseAllResources();
            }
        }

        public GlobalResources()
        {
        }
        public static ResourceManager LoadResource(string baseName, string lang)
        {
            // For ("Global", "en") the manager looks for Resources/Global.en.resources under the
            // application base directory.
            string strBasePath = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resources/");
            ResourceManager rm = ResourceManager.CreateFileBasedResourceManager(baseName + "." + lang, strBasePath, null);          
            return rm;
        }

        public static ResourceManager LoadResource(string baseName, string lang, string resourceFolder)
        {
            // Trailing slashes are trimmed and one is appended, so "Lang" and "Lang/" resolve to
            // the same folder.
            string rootDirectory = resourceFolder.TrimEnd("/".ToCharArray());
            string strBasePath = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, rootDirectory + "/");
            ResourceManager rm = ResourceManager.CreateFileBasedResourceManager(baseName + "." + lang, strBasePath, null);
            return rm;
        }

        public static string GetGlobalResource(string lang, string key)
        {
            return GetString(LoadResource("Global", lang), key);
        }


        public static string GetGlobalResource(string lang, string key, string resourceFolder)
        {
            return GetString(LoadResource("Global", lang, resourceFolder), key);
        }

        public static string GetResource(string baseName, string lang, string key)
        {
            return GetString(LoadResource(baseName, lang), key);
        }

        public static string GetResource(string baseName, string lang, string key, string resourceFolder)
        {
            return GetString(LoadResource(baseName, lang, resourceFolder), key);
        }
    }
}
