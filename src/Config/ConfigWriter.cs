using System;
using System.Configuration;
using System.Web.Configuration;
using System.Xml;

namespace QUABETO.ComLib.Config
{
	public class ConfigWriter
	{
		public static int Update(string key, string value)
		{
			try
			{
				int iret = 0;
				XmlDocument xmlDoc = new XmlDocument();
				xmlDoc.XmlResolver = null;
				xmlDoc.Load(AppDomain.CurrentDomain.SetupInformation.ConfigurationFile);
				foreach (XmlNode xElem in xmlDoc.DocumentElement)
				{
					if (xElem.Name.Equals("appSettings"))
					{
						foreach (XmlNode xNode in xElem.ChildNodes)
						{
							if (xNode.Name.Equals("add") && xNode.Attributes[0].Value.Equals(key))
							{
								xNode.Attributes[1].Value = value; 
								iret = 1;
							}
						}
					}
				}
				xmlDoc.Save(AppDomain.CurrentDomain.SetupInformation.ConfigurationFile);
				ConfigurationManager.RefreshSection("appSettings");
				return iret;				
			}
			catch(Exception)
			{
				return 0;
			}
		}

		public static bool Add(string key, string value)
		{
			try
			{
				Configuration cf  = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
				cf.AppSettings.Settings.Add(key,value);
				cf.Save(ConfigurationSaveMode.Modified, true);
				ConfigurationManager.RefreshSection("appSettings");
				return true;
			}
			catch
			{
				return false;
			}
		}
	}
}
