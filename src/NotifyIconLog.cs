/*
 * Writes text to LogForNotify under the fixed name NotifyIcon_Log.
 */
namespace Hardcodet.Wpf.TaskbarNotification
{
    public static class NotifyIconLog
    {

        public static void WriteLog(string strlogtxt)
        {
            LogForNotify.WriteLog("NotifyIcon_Log", strlogtxt);
        }
    }
}
