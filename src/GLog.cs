/*
 * Appends timestamped lines to a per-day log file in a Log folder under the application directory.
 */
using System;
using System.IO;
using System.Text;

namespace WxdAutoReg
{
    /// <summary>
    /// 日志：每天一个文件 Log/yyyyMMdd.log
    /// </summary>
    public class GLog
    {
        public static void WriteLog(string msg)
        {
            string dir = Path.Combine(ConfigBll.GetAppPath(), "Log");
            // Does nothing if the folder already exists, so calling it on every write is harmless.
            Directory.CreateDirectory(dir);
            string file = Path.Combine(dir, DateTime.Now.ToString("yyyyMMdd") + ".log");
            // Each line is the local time in yyyy-MM-dd HH:mm:ss format, a space, then the
            // message.
            File.AppendAllText(file, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + msg + Environment.NewLine, Encoding.UTF8);
        }
    }
}
