using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using global::Hardcodet.Wpf.TaskbarNotification.Interop;
using global::Hardcodet.Wpf.TaskbarNotification.Properties;
using Microsoft.Win32;
using NLog;

namespace Hardcodet.Wpf.TaskbarNotification
{
    /// <summary>
    /// Status of the notify stream in the registry
    /// </summary>
    internal enum TrayNotifyBlockStatus
    {
        /// <summary>
        /// Unknown
        /// </summary>
        Unknown,
        /// <summary>
        /// Block does not exist
        /// </summary>
        DoesNotExist,
        /// <summary>
        /// Block does exist and icon will be shown
        /// </summary>
        ExistsAndVisible,
        /// <summary>
        /// Block does exist and icon will not be shown
        /// </summary>
        ExistsAndNotVisible
    }

    internal struct TrayNotifyStatus
    {
        public int Version;
        public int MaxPosition;
        public TrayNotifyBlockStatus TrayNotifyBlockStatus;
    }

    /// <summary>
    /// Helper class for the system tray icon.
    /// </summary>
    public static class SysTrayHelper
    {
        
        /// <summary>
        /// Path to the registry entry for Windows XP.
        /// </summary>
        private const string RegPathWindowsXP =
            @"Software\Microsoft\Windows\CurrentVersion\Explorer\TrayNotify";

        /// <summary>
        /// Path to the registry entry for Windows Vista and Windows 7.
        /// </summary>
        private const string RegPathWindowsVistaAnd7 =
            @"Software\Classes\Local Settings" +
                @"\Software\Microsoft\Windows\CurrentVersion\TrayNotify";

        /// <summary>
        /// Property key word for the icon streams in the registry.
        /// </summary>
        private const string RegIconStreams = "IconStreams";

        /// <summary>
        /// Maximum byte length of the application path in the system tray block data.
        /// </summary>
        private const int MaxAppPath = 0x210;

        /// <summary>
        /// Position of the visibility flag in the system tray block data.
        /// </summary>
        private const int MaxVisibility = 0x4; 

        /// <summary>
        /// Position of the additional system tray block for the configuration tooltip.
        /// </summary>
        private const int MaxLastTooltip = 0x200;

        /// <summary>
        /// Position of the unique id in the system tray block data.
        /// </summary>
        private const int MaxId = 0x4;

        /// <summary>
        /// Adds the correct system tray block to the registry.
        /// </summary>
        public static void AddTrayNotifyBlock()
        {
            
            if (!IsSetSysTrayIconEnabled())
            {
                return;
            }

            // This comparison assumes that the stored path equals the entry assembly's location
            // exactly, matched case-sensitively.
            string appPath = Assembly.GetEntryAssembly().Location;

            //Check the configuration in the registry
            byte[] iconStream = GetTrayNotifyStream();
            TrayNotifyStatus configuration = GetTrayNotifyStatus(iconStream, appPath);

            // Unknown also stops here. That status covers a missing, malformed or unsupported
            // stream, so nothing is touched and the shell is not closed.
            if (configuration.TrayNotifyBlockStatus != TrayNotifyBlockStatus.DoesNotExist)
            {
                return;
            }

            //Stop the explorer process that the data in the registry does not get overwritten.
            //Explorer overwrites the registry when it is closed.
            try
            {
                StopExplorerProcess();
                //Check the configuration again
                iconStream = GetTrayNotifyStream();
                // The stream is read again after the shell has exited, because the shell writes
                // its own copy back when it closes. The block may also have been added in the
                // meantime. Without this second read, the block could be added twice or a stale
                // stream could be written.
                configuration = GetTrayNotifyStatus(iconStream, appPath);

                if (configuration.TrayNotifyBlockStatus != TrayNotifyBlockStatus.DoesNotExist)
                {
                    return;
                }

                //Get encoding for unicode data
                Encoding unicodeEncoding = Encoding.Unicode;

                //Reference data containing the additional tooltip
                List<byte> newBlockList = Resources.SysTrayReferenzBlock.ToList();

                //Add path of current executable for the additional tooltip block
                List<byte> newPath = unicodeEncoding.GetBytes(configuration.Version == 7 ? DecodeString(appPath) : appPath).ToList();
                AddEndBytesToList(newPath, MaxAppPath);
                // The path area is fixed at 0x210 bytes. The encoded path is padded with zeros up
                // to that size and then swapped in. A path longer than 0x104 UTF-16 characters is
                // not truncated, so it would push every later offset in the block out of place.
                newBlockList.RemoveRange(0, MaxAppPath);
                newBlockList.InsertRange(0, newPath);

                //Add the tooltip of the application for the tooltip
                List<byte> tooltip = newBlockList.GetRange(0x214, 0x4);
                // Version 7 streams keep text ROT13-encoded, so the tooltip text is encoded the
                // same way as the path.
                tooltip.AddRange(unicodeEncoding.GetBytes(configuration.Version == 7 ? DecodeString("Anwendung wird konfiguriert!") : "Anwendung wird konfiguriert!"));
                AddEndBytesToList(tooltip, MaxLastTooltip);
                newBlockList.RemoveRange(0x214, MaxLastTooltip);
                newBlockList.InsertRange(0x214, tooltip);

                //Add data to the temporary tooltip block
                newBlockList[MaxAppPath] = 2; //Icon is visible
                int entrySize = GetEntrySize(configuration.Version);
                // The trailing 32-bit position field is the largest position seen so far plus one.
                newBlockList.RemoveRange(entrySize - MaxId, MaxId);
                newBlockList.InsertRange(entrySize - MaxId, BitConverter.GetBytes(configuration.MaxPosition + 1)); //Icon has theoretical MaxPosition+1 position
                // Cuts the reference block down to exactly one entry for the stream's version, so
                // that header offset 0 plus count times entry size still fits the total length.
                newBlockList.RemoveRange(entrySize, (newBlockList.Count - entrySize)); //Remove all unnecessary data behind the block

                // Add block to data stream
                List<byte> allIconStreams = iconStream.ToList();
                // The entry count at offset 0xc is a 32-bit field.
                allIconStreams.RemoveRange(12, 4);
                allIconStreams.InsertRange(12, BitConverter.GetBytes(BitConverter.ToInt32(iconStream, 12) + 1)); //Increase the number of blocks
                allIconStreams.AddRange(newBlockList);

                WriteTrayNotifyToRegistry(allIconStreams.ToArray());
            }
            finally
            {
                // The shell is restarted even when reading or writing fails, so the user is not
                // left without a taskbar. It is also restarted when the second check returns
                // early.
                StartExplorerProcess();
            }
        }

        /// <summary>
        /// Starts the explorer process.
        /// </summary>
        private static void StartExplorerProcess()
        {
            Logger logger = LogManager.GetCurrentClassLogger();
            logger.Debug("StartExplorerProcess");

            string explorer = (string.Format(@"{0}\{1}", Environment.GetEnvironmentVariable("WINDIR"), "explorer.exe"));

            Process.Start(new ProcessStartInfo { FileName = explorer, UseShellExecute = true });
        }


        /// <summary>
        /// Stops the explorer process and waits up to 15 seconds for it to end.
        /// </summary>
        private static void StopExplorerProcess()
        {
            Logger logger = LogManager.GetCurrentClassLogger();
            logger.Debug("StopExplorerProcess");

            // close window which closes explorer process
            try
            {
                int waitCounter = 0;
                if (IsVersionAtLeastWindowsVista())
                {
                    IntPtr hwnd = NativeMethods.FindWindow("Shell_TrayWnd", null);
                    // This is a private shell message posted to the taskbar window. It asks the
                    // shell to exit so that it saves its tray settings first.
                    const uint shellExitMessage = 0x5B4;
                    NativeMethods.PostMessage(hwnd, shellExitMessage, (IntPtr)0, (IntPtr)0);
                }
                else
                {
                    //Send quit message to the desktop window
                    IntPtr hwnd = NativeMethods.FindWindow("Progman", null);
                    // On systems before Vista, WM_QUIT is posted to both the desktop window and
                    // the taskbar window, because both belong to the shell process.
                    const uint WM_QUIT = 0x012;
                    NativeMethods.PostMessage(hwnd, WM_QUIT, (IntPtr)0, (IntPtr)1);

                    //Send quit message to the taskbar window
                    hwnd = NativeMethods.FindWindow("Shell_TrayWnd", null);
                    NativeMethods.PostMessage(hwnd, WM_QUIT, (IntPtr)0, (IntPtr)0);
                }

                // Checks once per second, for at most 15 checks. If the shell is still running
                // after that, the method carries on anyway.
                do
                {
                    waitCounter++;
                    if (!IsExplorerProcessRunning())
                    {
                        break;
                    }

                    Thread.Sleep(1000);
                } while (waitCounter < 15);

                logger.Debug(IsExplorerProcessRunning()
                                 ? "Explorer process still running"
                                 : "Explorer process terminated");
            }
            catch (Exception ex)
            {
                // Failures are logged and swallowed, so AddTrayNotifyBlock goes on to read the
                // stream whether the shell stopped or not.
                logger.Error("Error while stopping explorer process:", ex);
            }
        }

        /// <summary>
        /// Writes the new value of IconStreams to the registry.
        /// </summary>
        /// <param name="iconStream">Byte array of the new value for the registry.</param>
        private static void WriteTrayNotifyToRegistry(byte[] iconStream)
        {
            string regPath = GetRegistryPath();

            RegistryKey reg = Registry.CurrentUser.OpenSubKey(regPath, true);

            if (reg == null)
            {
                return;
            }

            using (reg)
            {
                reg.SetValue(
                    RegIconStreams,
                    iconStream);
            }
        }

        /// <summary>
        /// Adds zero bytes (0) to the list until the list has the maxCount.
        /// </summary>
        /// <param name = "byteList">List where bytes are added.</param>
        /// <param name = "maxCount">Final count of items in the list.</param>
        private static void AddEndBytesToList(ICollection<byte> byteList, int maxCount)
        {
            for (int i = byteList.Count; i < maxCount; i++)
            {
                byteList.Add(0);
            }
        }

        /// <summary>
        /// Gets the IconStreams entry from the registry and checks its headers.
        /// </summary>
        /// <returns>The IconStreams entry if the headers are as expected; 
        /// null if no IconStreams can be accessed.</returns>
        private static byte[] GetTrayNotifyStream()
        {
            string regPath = GetRegistryPath();

            RegistryKey reg = Registry.CurrentUser.OpenSubKey(regPath, true);

            if (reg == null)
            {
                return null;
            }

            byte[] iconStream;
            using (reg)
            {
                iconStream = (byte[])reg.GetValue(RegIconStreams);
            }

            // 0x14 is the header length: header size, version, a fixed marker, entry count, and
            // four more bytes. Shorter data cannot hold the count that is read at 0xc.
            if (iconStream == null || iconStream.Length < 0x14)
            {
                return null;
            }

            if (BitConverter.ToInt32(iconStream, 0x0) != 0x14
                || BitConverter.ToInt32(iconStream, 0x8) != 0x10001)
            {
                return null;
            }

            int entrySize = GetEntrySize(BitConverter.ToInt32(iconStream, 0x4));

            // Rejects unknown versions, streams with no entries, and streams too short for the
            // number of entries they declare. Example: version 7 with 3 entries needs at least
            // 0x14 + 3 * 0x668 = 0x1350 bytes.
            if (entrySize == 0 ||
                BitConverter.ToInt32(iconStream, 0xc) == 0
                || BitConverter.ToInt32(iconStream, 0x0) + (BitConverter.ToInt32(iconStream, 0xc) * entrySize) >
                iconStream.Length)
            {
                return null;
            }

            return iconStream;
        }

        /// <summary>
        /// Gets the status of the tray notify block in the stream if existing.
        /// </summary>
        /// <param name = "iconStream">Registry entry for icons.</param>
        /// <param name = "appPath">Path of the application to look for.</param>
        /// <returns>List containing number of stream and status if found, 
        /// invalid TrayNotifyBlockStatus otherwise.</returns>
        private static TrayNotifyStatus GetTrayNotifyStatus(byte[] iconStream, string appPath)
        {
            var status = new TrayNotifyStatus();

            if (iconStream == null)
            {
                return status;
            }

            // The header checks are repeated here because this method can also be given a stream
            // that was not read through GetTrayNotifyStream.
            if (BitConverter.ToInt32(iconStream, 0) != 0x14
                || BitConverter.ToInt32(iconStream, 8) != 0x10001)
            {
                return status;
            }

            int version = BitConverter.ToInt32(iconStream, 4);

            int entrySize = GetEntrySize(version);

            int count = BitConverter.ToInt32(iconStream, 0xc);
            if (entrySize == 0 ||
                count == 0
                || BitConverter.ToInt32(iconStream, 0x0) + (count * entrySize) > iconStream.Length)
            {
                return status;
            }

            status.Version = version;

            int position = 0x14;
            int maxPosition = 0;

            for (int i = 0; i < count; i++)
            {
                int tempPosition = position + (i * entrySize);

                Encoding unicodeEncoding = Encoding.Unicode;

                // Each entry ends with a 4-byte position field. The largest one found is tracked
                // so a new entry can be placed after all existing ones.
                if (BitConverter.ToInt32(iconStream, tempPosition + entrySize - MaxId) > maxPosition)
                {
                    maxPosition = BitConverter.ToInt32(iconStream, tempPosition + entrySize - MaxId);
                }

                // The path field is 0x210 bytes of UTF-16 text, which is 264 characters, ending at
                // the first zero character.
                string appPathTemp = unicodeEncoding.GetString(iconStream, tempPosition, MaxAppPath);

                //trim the string
                int terminateIndex = appPathTemp.IndexOf('\0', 0);
                if (terminateIndex != -1)
                {
                    appPathTemp = appPathTemp.Substring(0, terminateIndex);
                }

                if (version == 7)
                {
                    appPathTemp = DecodeString(appPathTemp);
                }

                // Entries recorded under the Visual Studio hosting process name count as the same
                // application.
                if (appPathTemp != null && appPathTemp.Replace(".vshost.exe", ".exe").Equals(appPath))
                {
                    // The 4 bytes right after the path field hold the visibility flag, where 2
                    // means always shown. MaxPosition is set to -1 because an existing block makes
                    // a position unnecessary.
                    status.TrayNotifyBlockStatus = (BitConverter.ToInt32(iconStream, tempPosition + MaxAppPath) == 2)
                                         ? TrayNotifyBlockStatus.ExistsAndVisible
                                         : TrayNotifyBlockStatus.ExistsAndNotVisible;
                    status.MaxPosition = -1;
                    return status;
                }
            }

            status.MaxPosition = maxPosition;
            status.TrayNotifyBlockStatus = TrayNotifyBlockStatus.DoesNotExist;
            return status;
        }

        /// <summary>
        /// Checks if the adding of the system tray icon is enabled in the registry. If the value does not exist,
        /// adding the icon by this framework is enabled.
        /// </summary>
        /// <returns>Indicates if this framework is allowed to add the icon.</returns>
        private static bool IsSetSysTrayIconEnabled()
        {

            // Throws when the entry assembly has no product attribute, or when there is no entry
            // assembly, for example when the code is loaded from unmanaged code.
            string productName =((AssemblyProductAttribute)Attribute.GetCustomAttribute(Assembly.GetEntryAssembly(), typeof(AssemblyProductAttribute))).Product;

            // CreateSubKey creates the product key when it is missing, so the check itself can
            // write to the registry.
            var reg = Registry.CurrentUser.CreateSubKey("Software\\" + productName);

            if (reg == null)
            {
                return false;
            }

            // A missing value counts as enabled. A value that is not a DWORD makes this cast
            // throw.
            using (reg)
            {
                int value = (int)reg.GetValue("IsSetSysTrayIconEnabled", 1);
                return value != 0;
            }
        }

        /// <summary>
        /// Checks if the windows version is at least Vista.
        /// </summary>
        /// <returns>True if the version is at least Vista.</returns>
        private static bool IsVersionAtLeastWindowsVista()
        {
            Version winVersion = Environment.OSVersion.Version;
            var vista = new Version(6, 0);

            return winVersion >= vista;
        }

        /// <summary>
        /// Returns the path to the IconStreams registry entry.
        /// </summary>
        /// <returns>The path of the IconStreams entry in the registry.</returns>
        private static string GetRegistryPath()
        {
            return IsVersionAtLeastWindowsVista() ? RegPathWindowsVistaAnd7 : RegPathWindowsXP;
        }

        /// <summary>
        /// Gets the byte size of an entry in the IconStreams stream depending on the windows version.
        /// </summary>
        /// <param name="version">Version of the stream</param>
        /// <returns>Size of an entry</returns>
        private static int GetEntrySize(int version)
        {
            // Entry sizes for each known stream version. Every other version returns 0, which the
            // callers treat as unsupported.
            switch (version)
            {
                case 4:
                    return 0x42C;
                case 5:
                    return 0x43C;
                case 7:
                    return 0x668;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// ROT13 only rotates ASCII letters, so applying it twice gives back the input. The same
        /// method therefore both encodes and decodes.
        /// </summary>
        private static string DecodeString(string path)
        {
            //ROT13 encoding of the latin letters
            char[] tempString = path.ToCharArray();
            for (int i = 0; i < tempString.Length; i++)
            {
                int intCharValue = tempString[i];

                if ((intCharValue >= 65) && (intCharValue <= 90))
                {
                    intCharValue = (intCharValue - 65 + 13) % 26 + 65;
                }
                else if ((intCharValue >= 97) && (intCharValue <= 122))
                {
                    intCharValue = (intCharValue - 97 + 13) % 26 + 97;
                }
                tempString[i] = (char)intCharValue;
            }

            return new string(tempString);
        }

        private static bool IsExplorerProcessRunning()
        {
            // This counts explorer processes of every user and session, not only the shell of the
            // current user.
            return Process.GetProcessesByName("explorer").Length > 0;
        }
    }
}
