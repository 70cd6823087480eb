using System;
using System.IO;
using System.Reflection;
using Xunit;

namespace Hardcodet.Wpf.TaskbarNotification.Tests
{
    public class LogTests
    {
        /// <summary>
        /// One entry header: 15 dashes, a date and a time, 14 dashes, then CRLF.
        /// </summary>
        private const string EntryPattern = @"-{15}\d+/\d+/\d+ \d+:\d+:\d+-{14}\r\n";

        private static readonly string LogDir = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
            Path.GetFileNameWithoutExtension(Assembly.GetEntryAssembly().Location),
            "Log");

        /// <summary>
        /// The date is taken once, when the class loads, so a run that spans midnight checks the
        /// previous day's file.
        /// </summary>
        private static readonly string NotifyIconLogPath = Path.Combine(
            LogDir, "NotifyIcon_Log_" + DateTime.Now.ToString("yyyy年MM月dd日") + ".log");

        [Fact]
        public void EntriesAreAppendedToTheDailyFile()
        {
            // Start with no file, so the pattern can anchor on the first entry.
            File.Delete(NotifyIconLogPath);

            // Both loggers must end up in the same daily file, in call order.
            LogForNotify.WriteLog("NotifyIcon_Log.log", "first");
            NotifyIconLog.WriteLog("second");

            Assert.Matches("^" + EntryPattern + "first\r\n" + EntryPattern + "second\r\n$", File.ReadAllText(NotifyIconLogPath));
        }

        [Fact]
        public void DeleteLogRemovesTheFilesAndLoggingGoesOn()
        {
            NotifyIconLog.WriteLog("before");

            LogForNotify.DeleteLog();
            // After DeleteLog the directory may be gone entirely, which also counts as empty.
            Assert.Empty(Directory.Exists(LogDir) ? Directory.GetFiles(LogDir) : new string[0]);

            NotifyIconLog.WriteLog("after");
            Assert.Matches("^" + EntryPattern + "after\r\n$", File.ReadAllText(NotifyIconLogPath));
        }
    }
}
