using System;
using System.Configuration;
using System.Web.Configuration;

namespace QUABETO.ComLib.Config
{
	//--Support file for Configuration
	public class ConfigReader
	{
		public static string ReadString(string key)
		{
			return ConfigurationManager.AppSettings[key];
		}

		public static string ReadString(string key, string sDefault)
		{
			string sv = ConfigurationManager.AppSettings[key];
			return(sv != null) ? sv : sDefault;
		}

		public static int ReadInt(string key)
		{
			int i = 0;
			try 
			{
				i = Int32.Parse(ConfigurationManager.AppSettings[key]);
			}
			catch(ArgumentNullException anx)	{anx.ToString();}
			catch(FormatException fx)			{fx.ToString();}
			return i;
		}

		public static int ReadInt(string key, int iDefault)
		{
			try 
			{
				return Int32.Parse(ConfigurationManager.AppSettings[key]);
			}
			catch(ArgumentNullException anx)	{anx.ToString(); return iDefault;}
			catch(FormatException fx)			{fx.ToString(); return iDefault;}
		}

		public static bool ReadValue(string key)
		{
			return bool.Parse(ConfigurationManager.AppSettings[key]);
		}

		public static bool ReadValue(string key, bool bDefault)
		{
			try
			{
				return bool.Parse(ConfigurationManager.AppSettings[key]);
			}
			catch
			{
				return bDefault;
			}
		}

		/// <summary>
		/// Reads the connection string from the application configuratio file.
		/// </summary>
		/// <param name="key">The key in the config file.</param>
		public static string ReadConnString(string key)
		{
			try
			{
				return ConfigurationManager.ConnectionStrings[key].ConnectionString;
			}		
			catch(Exception)
			{
				
			}
			return "";
		}

	}
}
