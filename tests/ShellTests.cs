using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml.Linq;
using Hardcodet.Wpf.TaskbarNotification.Interop;
using Microsoft.Win32;
using Xunit;

namespace Hardcodet.Wpf.TaskbarNotification.Tests
{
    public class ShellTests
    {
        private const string TrayNotifyKey = @"Software\Classes\Local Settings\Software\Microsoft\Windows\CurrentVersion\TrayNotify";
        private const int HeaderSize = 0x14;
        private const int EntrySize = 0x668;

        private static readonly string ProductKey = @"Software\" + Assembly.GetEntryAssembly().GetCustomAttribute<AssemblyProductAttribute>().Product;

        [Fact]
        public void AddTrayNotifyBlockAddsOneVisibleEntry()
        {
            // Version 7, with two entries and the last one at position 5.
            byte[] stream = Stream(7, 2, 5);

            byte[] added = AddTrayNotifyBlock(stream);

            Assert.Equal(3, BitConverter.ToInt32(added, 0xc));
            Assert.Equal(HeaderSize + 3 * EntrySize, added.Length);
            // The new entry comes third, right after the two existing ones.
            int entry = HeaderSize + 2 * EntrySize;
            // The path is stored ROT13-encoded as UTF-16 and padded with NULs within 0x210 bytes.
            Assert.Equal(Rot13(Assembly.GetEntryAssembly().Location), Encoding.Unicode.GetString(added, entry, 0x210).TrimEnd('\0'));
            Assert.Equal(2, BitConverter.ToInt32(added, entry + 0x210));
            // The new position is one past the highest existing one: 5 + 1 = 6.
            Assert.Equal(6, BitConverter.ToInt32(added, entry + EntrySize - 4));
            // Once the entry exists, running again must leave the stream unchanged.
            Assert.Equal(added, AddTrayNotifyBlock(added));
        }

        [Fact]
        public void AddTrayNotifyBlockLeavesUnknownVersionsAndDisabledProductsAlone()
        {
            byte[] unknownVersion = Stream(6, 2, 5);
            // Version 6 is not handled, so the stream must pass through untouched.
            Assert.Equal(unknownVersion, AddTrayNotifyBlock(unknownVersion));

            byte[] stream = Stream(7, 2, 5);
            using (RegistryKey product = Registry.CurrentUser.CreateSubKey(ProductKey))
            {
                // A value of 0 turns the addition off for this product.
                product.SetValue("IsSetSysTrayIconEnabled", 0);
            }
            try
            {
                Assert.Equal(stream, AddTrayNotifyBlock(stream));
            }
            finally
            {
                // Remove the key even on failure, so other tests see the product enabled.
                Registry.CurrentUser.DeleteSubKeyTree(ProductKey);
            }
        }

        [Fact]
        public void AddTrayNotifyBlockWritesCountAndPositionAsInt32()
        {
            // A count of 255 and a last position of 255 push both to 256, which needs more than
            // one byte.
            byte[] added = AddTrayNotifyBlock(Stream(7, 255, 255));

            Assert.Equal(256, BitConverter.ToInt32(added, 0xc));
            Assert.Equal(256, BitConverter.ToInt32(added, HeaderSize + 256 * EntrySize - 4));
        }

        [Fact]
        public void GetNotifyIconRectReturnsTheIconsSlot()
        {
            RECT rect = NotifyIconPosition.GetNotifyIconRect(new NotifyIconData { TaskbarIconId = 3 });

            // A 16-pixel square whose left edge is 3 * 16 = 48.
            Assert.Equal(new[] { 48, 0, 64, 16 }, new[] { rect.left, rect.top, rect.right, rect.bottom });
        }

        /// <summary>
        /// Builds an IconStreams value of other programs' entries, the last one at the given position.
        /// </summary>
        private static byte[] Stream(int version, int count, int lastPosition)
        {
            var stream = new byte[HeaderSize + count * EntrySize];
            BitConverter.GetBytes(HeaderSize).CopyTo(stream, 0);
            BitConverter.GetBytes(version).CopyTo(stream, 4);
            BitConverter.GetBytes(0x10001).CopyTo(stream, 8);
            BitConverter.GetBytes(count).CopyTo(stream, 0xc);
            for (int i = 0; i < count; i++)
            {
                int entry = HeaderSize + i * EntrySize;
                Encoding.Unicode.GetBytes(Rot13(@"C:\Programs\Other" + i + ".exe")).CopyTo(stream, entry);
                // Earlier entries take positions 0, 1, and so on; only the last uses lastPosition,
                // so it must be the highest.
                BitConverter.GetBytes(i == count - 1 ? lastPosition : i).CopyTo(stream, entry + EntrySize - 4);
            }
            return stream;
        }

        /// <summary>
        /// Stores the stream as the shell's IconStreams, runs AddTrayNotifyBlock and returns the
        /// stream it leaves as the shell started again, another process, reads it: from Mono's
        /// registry files, which a key's value reaches when the key is closed. The key is removed
        /// afterwards.
        /// </summary>
        private static byte[] AddTrayNotifyBlock(byte[] stream)
        {
            try
            {
                using (RegistryKey key = Registry.CurrentUser.CreateSubKey(TrayNotifyKey))
                {
                    // Closing the key writes the value out before SysTrayHelper runs.
                    key.SetValue("IconStreams", stream);
                }
                SysTrayHelper.AddTrayNotifyBlock();
                // Read Mono's file copy instead of the live key, as a freshly started shell would.
                string values = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".mono", "registry", "CurrentUser",
                    TrayNotifyKey.ToLowerInvariant().Replace('\\', Path.DirectorySeparatorChar), "values.xml");
                return Convert.FromBase64String(XElement.Load(values).Elements("value").Single(value => (string)value.Attribute("name") == "IconStreams").Value);
            }
            finally
            {
                // Delete the key so that every call starts from only the stream it is given.
                Registry.CurrentUser.DeleteSubKeyTree(TrayNotifyKey);
            }
        }

        private static string Rot13(string text)
        {
            return new string(text.Select(c =>
                c >= 'a' && c <= 'z' ? (char)('a' + (c - 'a' + 13) % 26) :
                c >= 'A' && c <= 'Z' ? (char)('A' + (c - 'A' + 13) % 26) : c).ToArray());
        }
    }
}
