/*
 * Checks the FileSystem file hooks against a real temp file holding "hello world": open, size,
 * seek, read and close, then opening a missing path.
 */
using NortaRix.Lib.WPF.Toolkits.MB;
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using Xunit;

namespace NortaRix.Lib.WPF.Tests
{
    public class FileSystemTests
    {
        [Fact]
        public void TheEngineFileHooksServeAFileFromDisk()
        {
            string path = Path.GetTempFileName();
            File.WriteAllText(path, "hello world");
            var fs = new FileSystem();
            // Unmanaged 16-byte read buffer, freed in finally together with the temp file.
            IntPtr buffer = Marshal.AllocHGlobal(16);
            try
            {
                IntPtr handle = fs.m_fileOpen(path);
                Assert.NotEqual(IntPtr.Zero, handle);
                // "hello world" is 11 ASCII bytes.
                Assert.Equal(11UL, fs.m_fileSize(handle).ToUInt64());

                // Seeks to offset 6 from the start (origin 0), which is the 'w', and expects 0
                // back.
                Assert.Equal(0, fs.m_fileSeek(handle, 6, 0));
                // Asks for up to 16 bytes, but only 5 remain after offset 6, so read is 5 and the
                // bytes spell "world".
                int read = fs.m_fileRead(handle, buffer, new UIntPtr(16));
                byte[] bytes = new byte[read];
                Marshal.Copy(buffer, bytes, 0, read);
                Assert.Equal("world", Encoding.ASCII.GetString(bytes));

                fs.m_fileClose(handle);
                // A missing file gives a zero handle rather than an exception.
                Assert.Equal(IntPtr.Zero, fs.m_fileOpen(path + ".missing"));
            }
            finally
            {
                Marshal.FreeHGlobal(buffer);
                File.Delete(path);
            }
        }
    }
}
