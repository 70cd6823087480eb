/*
 * Appends timestamped text blocks to daily log files, one per log name, in a Log folder under the
 * user's roaming application data, inside a folder named after the configured executable name. The
 * static constructor fixes the folder path and the date suffix once. WriteLog then creates each
 * file on demand and appends to it, and DeleteLog empties the folder. Errors in setup and writing
 * are swallowed.
 */
using System;
using System.IO;
using System.Text;
using DrariBex.CustomizationReourses;

namespace Hardcodet.Wpf.TaskbarNotification
{
    public static class LogForNotify
    {
        static string strAppDataDir;
        static string strAppDataLogDir;
        /// <summary>
        /// The date suffix is computed once per process, so a run that passes midnight keeps
        /// writing to the first day's file.
        /// </summary>
        static string strDate;


        static LogForNotify()
        {
            // The year is padded to four digits and the month and day to two, so month 3 and day 5
            // become 03 and 05.
            strDate = DateTime.Now.Year.ToString("0000") + "年" + DateTime.Now.Month.ToString("00") + "月" + DateTime.Now.Day.ToString("00") + "日";

            // Any failure here, including reading the settings, is swallowed and can leave one or
            // both paths unset.
            try
            {
                string strTitle = SettingsFactory.CurrentSettings.AppExcuteFileName;

                strAppDataDir = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData) + "\\" + strTitle;
                if (!Directory.Exists(strAppDataDir))
                {
                    Directory.CreateDirectory(strAppDataDir);
                }
                strAppDataLogDir = strAppDataDir + "\\Log";
                if (!Directory.Exists(strAppDataLogDir))
                {
                    Directory.CreateDirectory(strAppDataLogDir);
                    if (!Directory.Exists(strAppDataLogDir))
                    {
                        return;
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// 创建新log
        /// </summary>
        /// <param name="strLogFileName"></param>
        /// <param name="strLogText"></param>
        public static void WriteLog(string strLogFileName, string strLogText)
        {
            try
            {
                // Strips a trailing .log so the suffix is not doubled: "app.log" becomes "app" and
                // then "app_<date>.log".
                if (strLogFileName.Contains(".log"))
                {
                    strLogFileName = strLogFileName.TrimEnd(new char[] { 'g' }).TrimEnd(new char[] { 'o' }).TrimEnd(new char[] { 'l' }).TrimEnd(new char[] { '.' });
                }

                string strLogPath = strAppDataLogDir + "\\" + strLogFileName + "_" + strDate + ".log";

                if (!File.Exists(strLogPath))
                {
                    // The file is created and closed at once so that File.Open with FileMode.Open
                    // below can find it.
                    FileStream fs = File.Create(strLogPath);
                    if (fs != null)
                    {
                        fs.Close();
                    }
                    if (!File.Exists(strLogPath))
                    {
                        return;
                    }
                }
                DateTime dt = DateTime.Now;
                // The fields are not zero-padded, so 9:07:02 is written as 9:7:2.
                string strtime = string.Format("{0}/{1}/{2} {3}:{4}:{5}", dt.Year, dt.Month, dt.Day, dt.Hour, dt.Minute, dt.Second);
                string strtxt = string.Format("---------------{0}--------------\r\n{1}\r\n", strtime, strLogText);

                using (FileStream fs = File.Open(strLogPath, FileMode.Open))
                {
                    byte[] writebyte = Encoding.Default.GetBytes(strtxt);
                    if (null != writebyte && writebyte.Length > 0)
                    {
                        // The stream opens at position 0, so seeking Length from Current moves to
                        // the end and the text is appended.
                        fs.Seek(fs.Length, SeekOrigin.Current);
                        fs.Write(writebyte, 0, writebyte.Length);
                    }
                    fs.Close();
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// Builds a path in a subfolder named after the log, with the date read on each call
        /// instead of from the cached suffix.
        /// </summary>
        private static string GetCurrentLogPath(string strLogFileName, int iCount)
        {
            string strLogPath = strAppDataLogDir + "\\" + strLogFileName + "\\" + DateTime.Now.Year.ToString("0000") +
                "年" + DateTime.Now.Month.ToString("00") +
                "月" + DateTime.Now.Day.ToString("00") + "日.log";
            return strLogPath;
        }

        /// <summary>
        /// 删除所有日志文件
        /// </summary>
        public static void DeleteLog()
        {
            // This method has no try block, so a file held open elsewhere can make Delete throw to
            // the caller.
            if (Directory.Exists(strAppDataLogDir))
            {
                // The Log folder goes with its files and is made again at once, since only the
                // static constructor would make it and that never runs again.
                Directory.Delete(strAppDataLogDir, true);
                Directory.CreateDirectory(strAppDataLogDir);
            }
        }

    }
}
