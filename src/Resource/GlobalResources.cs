using System;
using System.Resources;
using System.Text;

namespace QUABETO.ComLib.Resource
{
    public class GlobalResources
    {
        public GlobalResources()
        {
        }
        public static ResourceManager LoadResource(string baseName, string lang)
        {
            string strBasePath = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resources/");
            ResourceManager rm = ResourceManager.CreateFileBasedResourceManager(baseName + "." + lang, strBasePath, null);          
            return rm;
        }

        public static ResourceManager LoadResource(string baseName, string lang, string resourceFolder)
        {
            string rootDirectory = resourceFolder.TrimEnd("/".ToCharArray());
            string strBasePath = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, rootDirectory + "/");
            ResourceManager rm = ResourceManager.CreateFileBasedResourceManager(baseName + "." + lang, strBasePath, null);
            return rm;
        }

        public static string GetGlobalResource(string lang, string key)
        {
            ResourceManager rm = LoadResource("Global", lang);
            try
            {
                return rm.GetString(key);
            }
            finally
            {
                rm.ReleaseAllResources();
            }
        }


        public static string GetGlobalResource(string lang, string key, string resourceFolder)
        {
            ResourceManager rm = LoadResource("Global", lang, resourceFolder);
            try
            {
                return rm.GetString(key);
            }
            finally
            {
                rm.ReleaseAllResources();
            }
        }

        public static string GetResource(string baseName, string lang, string key)
        {
            ResourceManager rm = LoadResource(baseName, lang);
            try
            {
                return rm.GetString(key);
            }
            finally
            {
                rm.ReleaseAllResources();
            }
        }

        public static string GetResource(string baseName, string lang, string key, string resourceFolder)
        {
            ResourceManager rm = LoadResource(baseName, lang, resourceFolder);
            try
            {
                return rm.GetString(key);
            }
            finally
            {
                rm.ReleaseAllResources();
            }
        }
    }
}
