/*
 * Serves the engine's five file hooks from .NET FileStreams. The handle the engine holds is a
 * GCHandle pointer to the stream: FileOpen creates it, FileSize, FileRead and FileSeek resolve it
 * through GetStream, and FileClose disposes the stream and frees the handle. The constructor binds
 * each virtual method once into a readonly field, so overrides in derived classes are what those
 * fields call.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace NortaRix.Lib.WPF.Toolkits.MB
{
    /// <summary>
    /// 引擎的文件钩子（wkeSetFileSystem），默认从本地磁盘读取；其它读取方式可重写这些方法。
    /// 委托保存在字段中，与对象同生命周期，引擎不会调用已回收的委托。
    /// </summary>
    public class FileSystem
    {
        public readonly WKE_FILE_OPEN m_fileOpen;
        public readonly WKE_FILE_CLOSE m_fileClose;
        public readonly WKE_FILE_SIZE m_fileSize;
        public readonly WKE_FILE_READ m_fileRead;
        public readonly WKE_FILE_SEEK m_fileSeek;

        public FileSystem()
        {
            m_fileOpen = FileOpen;
            m_fileClose = FileClose;
            m_fileSize = FileSize;
            m_fileRead = FileRead;
            m_fileSeek = FileSeek;
        }

        /// <summary>
        /// 打开文件，返回句柄；失败时为IntPtr.Zero
        /// </summary>
        protected virtual IntPtr FileOpen(string path)
        {
            try
            {
                // Read-only access that still lets others read; a missing or locked file throws,
                // and the catch below turns that into IntPtr.Zero.
                var stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read);
                // A normal GCHandle keeps the stream reachable from the opaque pointer until
                // FileClose frees it.
                return GCHandle.ToIntPtr(GCHandle.Alloc(stream));
            }
            catch (Exception)
            {
                return IntPtr.Zero;
            }
        }

        protected virtual void FileClose(IntPtr handle)
        {
            GCHandle gcHandle = GCHandle.FromIntPtr(handle);
            (gcHandle.Target as Stream).Dispose();
            // After Free the pointer is invalid, so the engine must not pass this handle again.
            gcHandle.Free();
        }

        protected virtual UIntPtr FileSize(IntPtr handle)
        {
            return new UIntPtr((ulong)GetStream(handle).Length);
        }

        /// <summary>
        /// 读取至多size字节到buffer，返回读取的字节数
        /// </summary>
        protected virtual int FileRead(IntPtr handle, IntPtr buffer, UIntPtr size)
        {
            // Reads into a managed buffer of the requested size, then copies only the bytes
            // actually read: size 4096 with 100 bytes left copies and returns 100, and at end of
            // file it returns 0.
            byte[] bytes = new byte[(int)size.ToUInt64()];
            int read = GetStream(handle).Read(bytes, 0, bytes.Length);
            Marshal.Copy(bytes, 0, buffer, read);
            return read;
        }

        /// <summary>
        /// 与fseek相同：origin为0（开头）、1（当前）、2（末尾），成功返回0，失败返回-1
        /// </summary>
        protected virtual int FileSeek(IntPtr handle, int offset, int origin)
        {
            try
            {
                // Seeking to a position before the start throws and yields -1, while FileStream
                // allows seeking past the end.
                GetStream(handle).Seek(offset, (SeekOrigin)origin);
                return 0;
            }
            catch (Exception)
            {
                return -1;
            }
        }

        private static Stream GetStream(IntPtr handle)
        {
            return (Stream)GCHandle.FromIntPtr(handle).Target;
        }
    }
}
