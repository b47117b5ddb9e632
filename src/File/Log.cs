/*
 * Writes log text in two ways. Echo and Debug append one timestamped line to fixed files beside
 * the executing assembly. The Write overloads append bracketed header lines plus the message to a
 * per-day file under a logs folder in the application base directory, one FileUtil.AppendText call
 * per line, with file names from Today and timestamps from Now.
 */
using System;

namespace QUABETO.ComLib.File
{
    using DateTime = System.DateTime;

    /// <summary>
    /// 系统日志
    /// </summary>
    public class Log
    {
        /// <summary>
        /// 回显日志
        /// </summary>
        public static string EchoPath = System.IO.Directory.GetParent(System.Reflection.Assembly.GetExecutingAssembly().Location) + "/log.txt";

        /// <summary>
        /// 调试日志
        /// </summary>
        public static string DebugPath = System.IO.Directory.GetParent(System.Reflection.Assembly.GetExecutingAssembly().Location) + "/debug.txt";

        /// <summary>
        /// 写入回显日志
        /// </summary>
        /// <param name="obj">日志内容</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        public static void Echo(object obj)
        {
            // Synchronized on a static method locks on the type, so Echo and Debug never run at
            // the same time within one process. A null obj writes nothing, and setting EchoPath to
            // null turns Echo off.
            if (obj == null) return;
            string msg = obj.ToString();
            if (EchoPath == null) return;
            using (System.IO.StreamWriter objWrite = new System.IO.StreamWriter(EchoPath, true))
            {
                // The timestamp uses DateTime's current-culture ToString, so the line layout
                // depends on the culture.
                objWrite.WriteLine(System.DateTime.Now + " " + msg);
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        public static void Debug(object obj)
        {
            if (obj == null) return;
            string msg = obj.ToString();
            // Setting DebugPath to null turns Debug off without touching Echo.
            if (DebugPath == null) return;
            using (System.IO.StreamWriter objWrite = new System.IO.StreamWriter(DebugPath, true))
            {
                objWrite.WriteLine(System.DateTime.Now + " " + msg);
            }
        }


        public static void Write(string msg)
        {
            // One file per local day, named like "2006-07-08.log". The header line and the message
            // are two separate appends.
            string fileName = System.IO.Path.Combine(AppPath(), Today("-") + ".log");
            FileUtil.AppendText("[" + Now("-") + "]", fileName);
            FileUtil.AppendText(msg, fileName);
        }

        public static void WriteSimple(string msg)
        {
            string fileName = System.IO.Path.Combine(AppPath(), Today("-") + ".log");
            FileUtil.AppendText(msg, fileName);
        }

        public static void Write(string funcname, string msg)
        {
            string fileName = System.IO.Path.Combine(AppPath(), Today("-") + ".log");
            FileUtil.AppendText("[" + Now("-") + "]", fileName);
            // funcname must not be null, since ToUpper would throw and nothing here catches it.
            FileUtil.AppendText("[" + funcname.ToUpper() + "]", fileName);
            FileUtil.AppendText(msg, fileName);
        }

        public static void Write(string funcname, Exception ex)
        {
            if (ex == null) return;
            // The inner exception's message, if any, follows on a new line; a null ex writes
            // nothing.
            Write(funcname, ex.Source,  ex.Message + (ex.InnerException != null ? "\n" + ex.InnerException.Message : ""), ex.StackTrace);
        }

        public static void Write(string funcname, string src, string msg)
        {
            string fileName = System.IO.Path.Combine(AppPath(), Today("-") + ".log");
            FileUtil.AppendText("[" + Now("-") + "]", fileName);
            FileUtil.AppendText("[" + funcname.ToUpper() + "]", fileName);
            FileUtil.AppendText("[" + src + "]", fileName);
            FileUtil.AppendText(msg, fileName);
        }

        public static void Write(string funcname, string src, string msg, string stacktrace)
        {
            string fileName = System.IO.Path.Combine(AppPath(), Today("-") + ".log");
            FileUtil.AppendText("[" + Now("-") + "]", fileName);
            FileUtil.AppendText("[" + funcname.ToUpper() + "]", fileName);
            FileUtil.AppendText("[" + src + "]", fileName);
            FileUtil.AppendText(msg, fileName);
            // A null or empty stacktrace is skipped by AppendText, leaving four lines.
            FileUtil.AppendText(stacktrace, fileName);
        }

        private static string AppPath()
        {
            // Checked on every call, so a deleted logs folder is recreated on the next write.
            string filePath = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "logs");
            if (!System.IO.Directory.Exists(filePath))
                System.IO.Directory.CreateDirectory(filePath);
            return filePath;
        }

        private static string Now(string space)
        {
            // The long time format follows the current culture.
            return Today(space) + " " + DateTime.Now.ToLongTimeString();
        }

        private static string Today(string space)
        {
            // The separator is inserted literally into a custom format string, so "-" stays as is,
            // whereas "/" would be replaced by the culture's date separator.
            return DateTime.Now.ToString("yyyy" + space + "MM" + space + "dd");
        }
    }
}
