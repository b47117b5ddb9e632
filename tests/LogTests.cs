/*
 * Checks that every overload of Log.Write, and WriteSimple, lands in today's log file under logs
 * in the base directory. Echo and Debug are checked to write to their own files at EchoPath and
 * DebugPath.
 */
using System;
using System.IO;
using QUABETO.ComLib.File;
using Xunit;

namespace ComLibTests
{
    public class LogTests
    {
        [Fact]
        public void EachFormLandsInTheFileItNames()
        {
            // A fresh GUID in every message means each Contains check matches only lines written
            // by this run.
            string tag = Guid.NewGuid().ToString("N");
            Log.Write("one-" + tag);
            Log.Write("Checkout", "two-" + tag);
            Log.Write("Checkout", new InvalidOperationException("three-" + tag));
            Log.Write("Checkout", "source", "four-" + tag);
            Log.Write("Checkout", "source", "five-" + tag, "stack-" + tag);
            Log.WriteSimple("six-" + tag);
            string log = System.IO.File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "logs", DateTime.Now.ToString("yyyy-MM-dd") + ".log"));
            foreach (string part in new[] { "one-", "two-", "three-", "four-", "five-", "stack-", "six-" })
            {
                Assert.Contains(part + tag, log);
            }
            // The category passed as Checkout is expected in the file in upper case inside
            // brackets.
            Assert.Contains("[CHECKOUT]", log);

            Log.Echo("echo-" + tag);
            Log.Debug("debug-" + tag);
            Assert.Contains("echo-" + tag, System.IO.File.ReadAllText(Log.EchoPath));
            Assert.Contains("debug-" + tag, System.IO.File.ReadAllText(Log.DebugPath));
        }
    }
}
