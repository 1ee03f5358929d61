/*
 * Turns zero-terminated UTF-8 text owned by native code into a .NET string by measuring up to the
 * terminator, copying those bytes and decoding them.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace NortaRix.Lib.WPF.Toolkits.MB
{
    /// <summary>
    /// 引擎字符串的辅助方法
    /// </summary>
    public static class Help
    {
        /// <summary>
        /// 读取指针处以0结尾的UTF-8字符串，IntPtr.Zero时为null
        /// </summary>
        public static string PtrToStringUTF8(IntPtr ptr)
        {
            if (ptr == IntPtr.Zero)
            {
                return null;
            }
            int length = 0;
            // Counts bytes until the first 0: bytes 0x68 0x69 0x00 give length 2 and "hi"; a first
            // byte of 0 gives an empty string, not null.
            while (Marshal.ReadByte(ptr, length) != 0)
            {
                length++;
            }
            byte[] bytes = new byte[length];
            Marshal.Copy(ptr, bytes, 0, length);
            return Encoding.UTF8.GetString(bytes);
        }
    }
}
