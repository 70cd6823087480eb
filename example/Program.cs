using System;
using Hardcodet.Wpf.TaskbarNotification;
using Hardcodet.Wpf.TaskbarNotification.Interop;

namespace Example
{
    /// <summary>
    /// Logs its arguments, keeps its tray icon shown and prints where the icon is.
    /// </summary>
    internal static class Program
    {
        private static void Main(string[] args)
        {
            NotifyIconLog.WriteLog(string.Join(" ", args));
            SysTrayHelper.AddTrayNotifyBlock();
            RECT rect = NotifyIconPosition.GetNotifyIconRect(new NotifyIconData { TaskbarIconId = 1 });
            Console.WriteLine("Icon rectangle: left {0}, top {1}, right {2}, bottom {3}", rect.left, rect.top, rect.right, rect.bottom);
        }
    }
}
