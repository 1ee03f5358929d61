/*
 * Managed mirrors of the engine's enums, structs and callback signatures used by MiniblinkApi and
 * FileSystem. The enums are int-sized and numbered from 0 in declaration order. wkeProxy uses
 * sequential layout with fixed-size inline ANSI buffers. Every delegate is cdecl, receives engine
 * strings as raw IntPtr and returns bools as one byte.
 */
using System;
using System.Runtime.InteropServices;

namespace NortaRix.Lib.WPF.Toolkits.MB
{
    // The engine's types, laid out as its header wke.h defines them.

    public enum wkeProxyType
    {
        /// <summary>
        /// Values run from 0 to 5 in declaration order, e.g. SOCKS5 is 4.
        /// </summary>
        NONE,
        HTTP,
        SOCKS4,
        SOCKS4A,
        SOCKS5,
        SOCKS5HOSTNAME,
    }

    /// <summary>
    /// 代理设置（wkeProxy）
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct wkeProxy
    {
        public wkeProxyType Type;
        /// <summary>
        /// ByValTStr with CharSet.Ansi embeds a 100-byte zero-terminated buffer in the struct, so a
        /// host name keeps at most 99 characters.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 100)]
        public string HostName;
        /// <summary>
        /// A two-byte port, e.g. 8080, that follows the 100-byte host buffer in the layout.
        /// </summary>
        public ushort Port;
        /// <summary>
        /// Each of these two buffers is 50 bytes, so user name and password keep at most 49
        /// characters.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 50)]
        public string UserName;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 50)]
        public string Password;
    }

    /// <summary>
    /// 全局设置（wkeSettings），作为类传递时按指针封送
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public class wkeSettings
    {
        /// <summary>
        /// Embedded by value, so the whole proxy block lies inside the settings layout, ahead of
        /// Mask.
        /// </summary>
        public wkeProxy Proxy;
        /// <summary>
        /// wkeSettingMask：1 使用Proxy，4 在其它线程回调绘制
        /// </summary>
        public uint Mask;
    }

    public enum wkeCookieCommand
    {
        /// <summary>
        /// Values 0 to 3 in declaration order, passed to wkePerformCookieCommand.
        /// </summary>
        ClearAllCookies,
        ClearSessionCookies,
        FlushCookiesToFile,
        ReloadCookiesFromFile,
    }

    public enum wkeLoadingResult
    {
        /// <summary>
        /// Succeeded is 0, Failed 1 and Canceled 2; wkeLoadingFinishCallback receives one of them.
        /// </summary>
        Succeeded,
        Failed,
        Canceled,
    }

    /// <summary>
    /// The one-byte bool return goes back to the engine; url and job arrive as raw pointers.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    [return: MarshalAs(UnmanagedType.I1)]
    public delegate bool wkeNetResponseCallback(IntPtr webView, IntPtr param, IntPtr url, IntPtr job);

    /// <summary>
    /// hdc is a device context handle; x, y, cx and cy are plain ints.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void wkePaintUpdatedCallback(IntPtr webView, IntPtr param, IntPtr hdc, int x, int y, int cx, int cy);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void wkeDocumentReady2Callback(IntPtr webView, IntPtr param, IntPtr frameId);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void wkeLoadingFinishCallback(IntPtr webView, IntPtr param, IntPtr url, wkeLoadingResult result, IntPtr failedReason);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void wkeTitleChangedCallback(IntPtr webView, IntPtr param, IntPtr title);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void wkeURLChangedCallback(IntPtr webView, IntPtr param, IntPtr url);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    [return: MarshalAs(UnmanagedType.I1)]
    public delegate bool wkeLoadUrlBeginCallback(IntPtr webView, IntPtr param, IntPtr url, IntPtr job);

    /// <summary>
    /// buf and len give a raw pointer and a byte count, so the data can be copied with Marshal.Copy
    /// into a byte array of length len.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void wkeLoadUrlEndCallback(IntPtr webView, IntPtr param, IntPtr url, IntPtr job, IntPtr buf, int len);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void wkeAlertBoxCallback(IntPtr webView, IntPtr param, IntPtr msg);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    [return: MarshalAs(UnmanagedType.I1)]
    public delegate bool wkeConfirmBoxCallback(IntPtr webView, IntPtr param, IntPtr msg);

    /// <summary>
    /// msg, defaultResult and result all arrive as raw pointers; the answer goes back as a one-byte
    /// bool.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    [return: MarshalAs(UnmanagedType.I1)]
    public delegate bool wkePromptBoxCallback(IntPtr webView, IntPtr param, IntPtr msg, IntPtr defaultResult, IntPtr result);

    // The file hooks of wkeSetFileSystem (WKE_FILE_OPEN, _CLOSE, _SIZE, _READ, _SEEK).

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate IntPtr WKE_FILE_OPEN([MarshalAs(UnmanagedType.LPUTF8Str)] string path);

    /// <summary>
    /// handle is whatever WKE_FILE_OPEN returned, which in FileSystem is a GCHandle pointer to a
    /// stream.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void WKE_FILE_CLOSE(IntPtr handle);

    /// <summary>
    /// UIntPtr is pointer-sized and unsigned, 8 bytes in a 64-bit process.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate UIntPtr WKE_FILE_SIZE(IntPtr handle);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate int WKE_FILE_READ(IntPtr handle, IntPtr buffer, UIntPtr size);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate int WKE_FILE_SEEK(IntPtr handle, int offset, int origin);
}
