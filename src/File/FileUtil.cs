/*
 * Wraps System.IO file operations in static helpers that report failure through return values
 * (false, "", null or 0) instead of exceptions. ReadAllText is the only method that lets
 * exceptions through. Most reads check Exists first, so a missing path becomes the failure value
 * before any stream opens. The readers load the whole file into one byte array sized from the
 * stream length. The two-argument Copy is the only method that records its failure, through
 * Log.Write.
 */
using System;
using System.Linq;
using System.Text;

namespace QUABETO.ComLib.File
{
    /// <summary>
    /// 文件读写操作
    /// </summary>
    public class FileUtil
    {
        /// <summary>
        /// 把文件拷贝到指定文件中
        /// </summary>
        /// <param name="src">要被拷贝的文件</param>
        /// <param name="des">目标文件,如果文件不存则创建,如果文件存在则覆盖</param>
        /// <returns>true成功，false失败</returns>
        public static bool Write(string src, string des)
        {
            try
            {
                // A missing source returns false before des is touched, so an existing destination
                // is left as it was.
                if (!Exists(src)) return false;

                byte[] bs;
                // The source stream is closed before des is created, so passing the same path for
                // both rewrites the file with its own content rather than truncating it before the
                // read.
                using (System.IO.FileStream rs = System.IO.File.OpenRead(src))
                {
                    bs = new byte[rs.Length];
                    int len = (int)rs.Length;
                    rs.Read(bs, 0, len);
                }

                // File.Create truncates an existing destination or creates a new one.
                using (System.IO.FileStream ws = System.IO.File.Create(des))
                {
                    ws.Write(bs, 0, bs.Length);
                }

                return true;
            }
            catch
            {
                // Any I/O or access failure, including an invalid path, ends as false, and no
                // exception detail is kept.
                return false;
            }
        }

        /// <summary>
        /// 把byte数组写入文件，如果文件存在则覆盖
        /// </summary>
        /// <param name="srcbuff">byte数组</param>
        /// <param name="des">目标文件,如果文件不存则创建,如果文件存在则覆盖</param>
        /// <returns>true成功，false失败</returns>
        public static bool Write(byte[] srcbuff, string des)
        {
            try
            {
                // An empty array returns false without creating or truncating des. A null array
                // throws inside the try and also returns false.
                if (srcbuff.Length == 0) return false;

                // FileMode.Create replaces any existing content, so the file ends up holding
                // exactly srcbuff.
                using (System.IO.FileStream ws = System.IO.File.Open(des, System.IO.FileMode.Create))
                {
                    ws.Write(srcbuff, 0, srcbuff.Length);
                }

                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// 按照文本方式读取一个文件
        /// </summary>
        /// <param name="src">要被读取的文件</param>
        /// <returns>读取的文本，如果失败将返回空字符串</returns>
        public static string Read(string src)
        {
            try
            {
                if (!Exists(src)) return "";

                using (System.IO.FileStream rs = new System.IO.FileStream(src, System.IO.FileMode.Open, System.IO.FileAccess.Read))
                {
                    int len = (int)rs.Length;
                    byte[] bs = new byte[len];
                    rs.Read(bs, 0, len);

                    // Skips a UTF-8 byte order mark (EF BB BF) so it does not show up as a leading
                    // character. A file holding only those three bytes yields "".
                    int start = (len >= 3 && bs[0] == 0xEF && bs[1] == 0xBB && bs[2] == 0xBF) ? 3 : 0;
                    // The bytes are decoded as UTF-8 whatever encoding the file was written in.
                    return System.Text.Encoding.UTF8.GetString(bs, start, len - start);
                }
            }
            catch
            {
                return "";
            }
        }

        public static string ReadAllText(string src)
        {
            // Unlike Read, this has no try/catch, so access and I/O errors reach the caller.
            // File.ReadAllText also detects a byte order mark itself.
            if (!Exists(src)) return "";
            return System.IO.File.ReadAllText(src);
        }

        /// <summary>
        /// 按照BASE64方式读取一个文件
        /// </summary>
        /// <param name="srcfile">要被读取的文件</param>
        /// <returns>base64编码后的文本，如果失败将返回空字符串</returns>
        public static string Read2Base64(string srcfile)
        {
            try
            {
                if (!Exists(srcfile)) return "";

                using (System.IO.FileStream rs = new System.IO.FileStream(srcfile, System.IO.FileMode.Open, System.IO.FileAccess.Read))
                {
                    int len = (int)rs.Length;
                    byte[] bs = new byte[len];
                    rs.Read(bs, 0, len);

                    // An empty file encodes to "", the same value returned on failure.
                    return System.Convert.ToBase64String(bs);
                }
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// 按照BYTE方式读取一个文件
        /// </summary>
        /// <param name="src">要被读取的文件</param>
        /// <returns>有可能为空</returns>
        public static byte[] ReadEx(string src)
        {
            try
            {
                if (!Exists(src)) return null;

                using (System.IO.FileStream rs = new System.IO.FileStream(src, System.IO.FileMode.Open, System.IO.FileAccess.Read))
                {
                    int len = (int)rs.Length;
                    byte[] bs = new byte[len];
                    rs.Read(bs, 0, len);
                    // An empty file returns a zero-length array, which callers can tell apart from
                    // the null returned for a missing file or a failure.
                    return bs;
                }
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// 复制文件，如果目标文件存在则不覆盖
        /// </summary>
        /// <param name="sourceFileName">源文件</param>
        /// <param name="destFileName">目标文件</param>
        /// <returns>true成功，false失败</returns>
        public static bool Copy(string sourceFileName, string destFileName)
        {
            try
            {
                // Without overwrite, File.Copy throws when destFileName exists. That and every
                // other failure is written to the daily log as four lines before returning false.
                System.IO.File.Copy(sourceFileName, destFileName);
                return true;
            }
            catch (Exception ex)
            {
                Log.Write("Copy", ex.Source, ex.Message, ex.StackTrace);
                return false;
            }
        }

        /// <summary>
        /// 复制文件，本方法可指定目标文件存在时是否覆盖
        /// </summary>
        /// <param name="sourceFileName">源文件</param>
        /// <param name="destFileName">目标文件</param>
        /// <param name="overwrite">是否覆写，true则覆写，false则不覆写</param>
        /// <returns>true成功，false失败</returns>
        public static bool Copy(string sourceFileName, string destFileName, bool overwrite)
        {
            try
            {
                // Failures here are not logged, unlike in the two-argument overload.
                System.IO.File.Copy(sourceFileName, destFileName, overwrite);
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// 判断文件是否存在
        /// </summary>
        /// <param name="fileName">文件名称</param>
        /// <returns>true 如果文件已经存在 false 如果文件不存在</returns>
        public static bool Exists(string fileName)
        {
            try
            {
                // FileInfo.Exists is false for directories, so a directory path counts as missing.
                // A null or malformed path throws in the constructor and is reported as false.
                if (new System.IO.FileInfo(fileName).Exists)
                    return true;

                return false;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// 重命名文件
        /// </summary>
        /// <param name="oldFileName">原文件</param>
        /// <param name="newFileName">新文件</param>
        /// <param name="bOverWrite">新文件存在时是否覆写</param>
        /// <returns>true成功，false失败</returns>
        public static bool RenameFile(string oldFileName, string newFileName, bool bOverWrite = false)
        {
            try
            {
                // Moves the file by copying then deleting rather than by a single move call.
                System.IO.FileInfo fi = new System.IO.FileInfo(oldFileName);
                if (fi.Exists)
                {
                    // If newFileName exists and bOverWrite is false, Copy throws and the source
                    // stays untouched. If the copy succeeds but Delete throws, the method returns
                    // false while both files exist.
                    System.IO.File.Copy(oldFileName, newFileName, bOverWrite);
                    fi.Delete();
                    return true;
                }
                return false;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// 获取不重复的文件名，文件已存在时在扩展名前加上[序号]
        /// </summary>
        /// <param name="fileName">文件名称</param>
        /// <returns>可用的文件名，失败返回空字符串</returns>
        public static string GetFileName(string fileName)
        {
            try
            {
                if (string.IsNullOrEmpty(fileName)) return "";
                // A name that is not taken is returned unchanged.
                if (!Exists(fileName)) return fileName;

                string ext = System.IO.Path.GetExtension(fileName);
                // The base keeps its directory: "logs/report.txt" splits into "logs/report" and
                // ".txt". A name with no extension gets "" as ext, so the counter goes at the very
                // end.
                string name = fileName.Substring(0, fileName.Length - ext.Length);

                for (int i = 1; i < int.MaxValue; i++)
                {
                    // Tries "report[1].txt", "report[2].txt" and so on, returning the first name
                    // that Exists reports as absent. Nothing is created, so the name is only known
                    // free at the moment of the check.
                    string newName = name + "[" + i + "]" + ext;
                    if (!Exists(newName)) return newName;
                }
                return "";
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// 删除文件
        /// </summary>
        /// <param name="fileName">文件名称</param>
        /// <returns>true成功或文件不存在，false失败</returns>
        public static bool Delete(string fileName)
        {
            try
            {
                System.IO.FileInfo fi = new System.IO.FileInfo(fileName);
                // A missing file counts as success; only a delete that throws, such as on a locked
                // file or without permission, returns false.
                if (fi.Exists)
                    fi.Delete();
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// 向文件追加一行文本
        /// </summary>
        /// <param name="srctext">文本</param>
        /// <param name="desfile">目标文件</param>
        /// <returns>true成功，false失败</returns>
        public static bool AppendText(string srctext, string desfile)
        {
            try
            {
                // Null or empty text returns false and does not create desfile. Log's writers rely
                // on this, so a null stack trace adds no line.
                if (string.IsNullOrEmpty(srctext)) return false;

                // File.AppendText creates the file if needed and writes UTF-8, and WriteLine ends
                // the text with the platform newline.
                using (System.IO.StreamWriter sw = System.IO.File.AppendText(desfile))
                {
                    sw.WriteLine(srctext);
                    sw.Flush();
                }

                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// 获取文件大小
        /// </summary>
        /// <param name="fileName">文件名称</param>
        /// <returns>文件字节数，文件不存在或失败返回0</returns>
        public static long GetFileSize(string fileName)
        {
            try
            {
                System.IO.FileInfo fi = new System.IO.FileInfo(fileName);
                // A missing file, an empty file and a failure all give 0, so 0 alone does not tell
                // them apart.
                if (fi.Exists)
                    return fi.Length;

                return 0L;
            }
            catch
            {
                return 0L;
            }
        }

        public static string DefaultImg = "iVBORw0KGgoAAAANSUhEUgAAAP8AAAD/CAIAAACxapedAAAAB3RJTUUH2AYMBgwsbc8hpwAAAr5JREFUeJzt0jENACAAwDDAv04+EiQgg2Otgh2b9+wBSet3AHzjfrrcT5f76XI/Xe6ny/10uZ8u99PlfrrcT5f76XI/Xe6ny/10uZ8u99PlfrrcT5f76XI/Xe6ny/10uZ8u99PlfrrcT5f76XI/Xe6ny/10uZ8u99PlfrrcT5f76XI/Xe6ny/10uZ8u99PlfrrcT5f76XI/Xe6ny/10uZ8u99PlfrrcT5f76XI/Xe6ny/10uZ8u99PlfrrcT5f76XI/Xe6ny/10uZ8u99PlfrrcT5f76XI/Xe6ny/10uZ8u99PlfrrcT5f76XI/Xe6ny/10uZ8u99PlfrrcT5f76XI/Xe6ny/10uZ8u99PlfrrcT5f76XI/Xe6ny/10uZ8u99PlfrrcT5f76XI/Xe6ny/10uZ8u99PlfrrcT5f76XI/Xe6ny/10uZ8u99PlfrrcT5f76XI/Xe6ny/10uZ8u99PlfrrcT5f76XI/Xe6ny/10uZ8u99PlfrrcT5f76XI/Xe6ny/10uZ8u99PlfrrcT5f76XI/Xe6ny/10uZ8u99PlfrrcT5f76XI/Xe6ny/10uZ8u99PlfrrcT5f76XI/Xe6ny/10uZ8u99PlfrrcT5f76XI/Xe6ny/10uZ8u99PlfrrcT5f76XI/Xe6ny/10uZ8u99PlfrrcT5f76XI/Xe6ny/10uZ8u99PlfrrcT5f76XI/Xe6ny/10uZ8u99PlfrrcT5f76XI/Xe6ny/10uZ8u99PlfrrcT5f76XI/Xe6ny/10uZ8u99PlfrrcT5f76XI/Xe6ny/10uZ8u99PlfrrcT5f76XI/Xe6ny/10uZ8u99PlfrrcT5f76XI/Xe6ny/10uZ8u99PlfrrcT5f76XI/Xe6n6wHbNATBLQlZwAAAAABJRU5ErkJggg==";
        public static string DefaultNotImg = "iVBORw0KGgoAAAANSUhEUgAAAQAAAAEACAIAAADTED8xAAAABGdBTUEAALGPC/xhBQAACSdJREFUeF7tm22O3EYMBZ37XyrXya8AOUGcCBAa6k+JPWNTVQvDMMYaiv0e61HeWf/xz99//fBLBbAK/ATAXyqAVeAH9uQeXAX+e/xRBRUgKyAAPgGiFRAAtP3k7D/OLgACgFZAAND2uwEEQADQCggA2n43gAAIAFoBAUDb7wYQAAFAKyAAaPvdAAIgAGgFBABtvxtAAAQArYAAoO13AwiAAKAVEAC0/W4AARAAtAICgLbfDSAAAoBWQADQ9rsBBEAA0AoIANp+N4AACABaAQFA2+8GEAABQCsgAGj73QACIABoBQQAbb8bQAAEAK2AAKDtdwMIgACgFRAAtP1uAAEQALQCAoC23w0gAAKAVkAA0Pa7AQRAANAKCADafjeAAAgAWgEBQNvvBhAAAUArIABo+90AAiAAaAUEAG2/G0AABACtgACg7XcDCIAAoBUQALT9bgABEAC0AgKAtt8NIAACgFZAAND2uwEEQADQCggA2n43gAAIAFoBAUDb7wYQAAFAK/BbA/Dn/18/U+r43V8qsF2B3xeAc+id/u2uW/BU4PcFQJNU4AsKbAOgmdMPUryscz4CnUI82wbP3vVA/cUblbJMn/GaGtbKPOj208+Wi2o863zXuz4IwLPz134/q1MKFK+wIvf6XS5nHE9zXfZBrPT6X+95RYHva363q/r6bQBc4uSxso/fONDiEzUfS3+3mbvX32rso8VvdfKrLv4IABdZ1wOvfv65vDKV6UjT+l3NF49ql4eQusLlps0LFt9VxkSzyfpeZZPnn6fHqYVaVObocLCUTrlKW3s23dV26u/2C3YCcGo3cPECw6Lf9RA0hWjaUHrZvHtp0pS33i3OfsoL6hebzdQQNt/YJGHwYu+BpDm4A2Wa/JcoXnrogT3VdvtwrxTcD0Aze275dJmhMTPjySsTd5C+46ldHO4epSvH6SXu5eyLpXqxMnj9EtWDxBmHfS14s/LKaH7nmp0A9I56K10uCvamdoDZ1OYeFcfr5dfKJPWGsofNuhr12S/tLZZq4t0UYXqWsXSLO+o7k714l20A9HJ6+nrZ6CCHei6ux/N0XKY7emVR1Nc0y07vVQ7TeAdOS03bXvfobvxP9/PimH7usj0ADJJjOna1RtOJacoxfVfdyRGoTZOeDc34XeXtymamCT3WcFrqgTL1Hh6ke3NL39X2cyM+rrwBgF2Zd/Gpp2BvXMoHmOlMn8VrdI+/Ggxl/bfjt5yN1c8Px13WAWiesVf/sloXJ3J6/Li2v2rWm/fdAMCXzzMA4MudeLsXKJAMAKd/sDFeMI7fP0IyAL4vkHd8twIC4H8zQCsgAGj7353uK6cTAAFAK/A2APxX8krsec2pwNsA8JskDvctBV4IwK3zezFcgW0AnJ8g1p84rnx0en4mOv1g/8z4adn6U1642R6/VmAbACufkB/X9H40pTn6zWf6cvTLd116aN7IIVCBUoHNAAxmrvlzL4PxrWmZMiYADvddBd4DQP0M1qTrrkBe/24FdgIwfuYebIDe3ug9/5SW1GXrufd7o+8e4sjptgFQD1nvWb9+knkMwPgJqolcRCzf+z4F9gCw5VtAg38i15HfvPhso2TM+H/f1G480R4ANja0t5TTv1fP91UTAPRPwrxvoO+e6LUA1B+T3ZXG6wkKvBYAgnmeMa6AAPgIhFZAAND2xxM0ewUBEAC0AgKAtj97fsf7FwABQCsgAGj74wmavYIACABaAQFA2589v+P9C4AAoBUQALT98QTNXkEABACtgACg7c+e3/H+BUAA0AoIANr+eIJmryAAAoBWQADQ9mfP73j/AiAAaAUEAG1/PEGzVxAAAUArIABo+7Pnd7x/ARAAtAICgLY/nqDZKwiAAKAVEAC0/dnzO96/AAgAWgEBQNsfT9DsFQRAANAKCADa/uz5He9fAAQArYAAoO2PJ2j2CgIgAGgFBABtf/b8jvcvAAKAVkAA0PbHEzR7BQEQALQCAoC2P3t+x/sXAAFAKyAAaPvjCZq9ggAIAFoBAUDbnz2/4/0LgACgFRAAtP3xBM1eQQAEAK2AAKDtz57f8f4FQADQCggA2v54gmavIAACgFZAAND2Z8/veP8CIABoBQQAbX88QbNXEAABQCsgAGj7s+d3vH8BEAC0AgKAtj+eoNkrCIAAoBUQALT92fM73r8ACABaAQFA2x9P0OwVBEAA0AoIANr+7Pkd718ABACtgACg7Y8naPYKAiAAaAUEAG1/9vyO9y8AAoBWQADQ9scTNHsFARAAtAICgLY/e37H+xcAAUArIABo++MJmr2CAAgAWgEBQNufPb/j/QuAAKAVEAC0/fEEzV5BAAQArYAAoO3Pnt/x/gVAANAKCADa/niCZq8gAAKAVkAA0PZnz+94/wIgAGgFBABtfzxBs1cQAAFAKyAAaPuz53e8fwEQALQCAoC2P56g2SsIgACgFRAAtP3Z8zvevwAIAFoBAUDbH0/Q7BUEQADQCggA2v7s+R3vXwAEAK2AAKDtjydo9goCIABoBQQAbX/2/I73LwACgFZAAND2xxM0ewUBEAC0AgKAtj97fsf7FwABQCsgAGj74wmavYIACABaAQFA2589v+P9C4AAoBUQALT98QTNXkEABACtgACg7c+e3/H+BUAA0AoIANr+eIJmryAAAoBWQADQ9mfP73j/AiAAaAUEAG1/PEGzVxAAAUArIABo+7Pnd7x/ARAAtAICgLY/nqDZKwiAAKAVEAC0/dnzO96/AAgAWgEBQNsfT9DsFQRAANAKCADa/uz5He9fAAQArYAAoO2PJ2j2CgIgAGgFBABtf/b8jvcvAAKAVkAA0PbHEzR7BQEQALQCAoC2P3t+x/sXAAFAKyAAaPvjCZq9ggAIAFoBAUDbnz2/4/0LgACgFRAAtP3xBM1eQQAEAK2AAKDtz57f8f4FQADQCggA2v54gmavIAACgFZAAND2Z8/veP8CIABoBQQAbX88QbNXEAABQCsgAGj7s+d3vH8BEAC0AgKAtj+eoNkrCIAAoBUQALT92fM73r8ACABaAQFA2x9P0OwVBEAA0AoIANr+7Pkd718ABACtgACg7Y8naPYKAiAAaAUEAG1/9vyO9y8AAoBWQADQ9scTNHuFfwHybUXGoA4sfwAAAABJRU5ErkJggg==";
    }
}
