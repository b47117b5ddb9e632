/*
 * Checks reading of app settings and connection strings, with and without defaults, and writing
 * settings back into the configuration file. Reads cover keys that exist, keys that are missing
 * and values that will not parse. The writing test changes files on disk and puts back their
 * earlier text afterwards.
 */
using System;
using System.Configuration;
using System.IO;
using QUABETO.ComLib.Config;
using Xunit;

namespace ComLibTests
{
    public class ConfigTests
    {
        [Fact]
        public void ReadsSettingsWithAndWithoutTheKey()
        {
            // A missing key reads as null unless a default is given.
            Assert.Equal("TestValue", ConfigReader.ReadString("TestKey"));
            Assert.Null(ConfigReader.ReadString("no_such_key"));
            Assert.Equal("fallback", ConfigReader.ReadString("no_such_key", "fallback"));
            Assert.Equal(25, ConfigReader.ReadInt("page_size"));
            // A value that does not parse as a number and a missing key both read as 0. When a
            // default is given, it replaces 0 in both cases, but not a valid value such as 25.
            Assert.Equal(0, ConfigReader.ReadInt("bad_number"));
            Assert.Equal(0, ConfigReader.ReadInt("no_such_key"));
            Assert.Equal(25, ConfigReader.ReadInt("page_size", 7));
            Assert.Equal(7, ConfigReader.ReadInt("bad_number", 7));
            Assert.Equal(7, ConfigReader.ReadInt("no_such_key", 7));
            Assert.True(ConfigReader.ReadValue("enabled"));
            // With no default, a missing key makes ReadValue throw ArgumentNullException; a
            // default avoids the throw, and an unparseable value also gives the default.
            Assert.Throws<ArgumentNullException>(() => ConfigReader.ReadValue("no_such_key"));
            Assert.True(ConfigReader.ReadValue("no_such_key", true));
            Assert.False(ConfigReader.ReadValue("bad_number", false));
            Assert.Contains("Initial Catalog=ComLib", ConfigReader.ReadConnString("CNString"));
            // A missing connection string reads as an empty string, not null.
            Assert.Equal("", ConfigReader.ReadConnString("no_such_key"));
        }

        [Fact]
        public void WritesSettingsIntoTheConfigFile()
        {
            // The AppDomain's configuration file and the path ConfigurationManager opens are kept
            // apart, as they may be different files.
            string file = AppDomain.CurrentDomain.SetupInformation.ConfigurationFile;
            string addedTo = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None).FilePath;
            string original = System.IO.File.ReadAllText(file);
            // Null marks a file that did not exist, so the finally block deletes it instead of
            // writing it back.
            string originalAddedTo = System.IO.File.Exists(addedTo) ? System.IO.File.ReadAllText(addedTo) : null;
            try
            {
                // Update returns the number of keys changed: 1 for an existing key, 0 for an
                // unknown one, which is not added.
                Assert.Equal(1, ConfigWriter.Update("page_size", "50"));
                Assert.Contains("<add key=\"page_size\" value=\"50\" />", System.IO.File.ReadAllText(file));
                Assert.Equal(0, ConfigWriter.Update("no_such_key", "1"));
                Assert.True(ConfigWriter.Add("added_key", "added value"));
                // The added key is read back by reopening the configuration, so the check reads
                // the saved file and not a cached value.
                Assert.Equal("added value", ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None).AppSettings.Settings["added_key"].Value);
            }
            finally
            {
                // Restores both files even when an assert fails, so later tests see the settings
                // they expect.
                System.IO.File.WriteAllText(file, original);
                if (originalAddedTo == null) System.IO.File.Delete(addedTo); else System.IO.File.WriteAllText(addedTo, originalAddedTo);
            }
        }
    }
}
