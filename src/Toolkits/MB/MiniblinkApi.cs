/*
 * Static P/Invoke bindings to the engine's C exports, all cdecl. They cover global setup, engine
 * strings, network jobs, view lifetime and input, event registration, navigation, editing, cookies
 * and storage, and script. A view is an opaque IntPtr from wkeCreateWebView, passed first to every
 * per-view call. String marshalling follows each declaration: CharSet.Unicode sends UTF-16 to the
 * W exports, LPUTF8Str sends UTF-8, and a string with neither goes as narrow ANSI text. Each
 * delegate handed to a wkeOn* call or to wkeSetFileSystem must stay referenced for as long as the
 * engine may call it.
 */
using System;
using System.Runtime.InteropServices;

namespace NortaRix.Lib.WPF.Toolkits.MB
{
    /// <summary>
    /// The exports of the miniblink engine (wke.h) that MiniblinkBrowser and MiniblinkCore call.
    /// The engine is a native Windows DLL that the app puts beside itself; it is not shipped here.
    /// A bool returned as byte is compared with 0 by its caller.
    /// </summary>
    public static class MiniblinkApi
    {
        /// <summary>
        /// 引擎DLL的文件名
        /// </summary>
        public const string DllName = "node.dll";

        /// <summary>
        /// Nonzero once the engine has been set up, so a caller can check it before calling
        /// wkeInitializeEx again.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern byte wkeIsInitialize();

        /// <summary>
        /// wkeSettings is a class, so the call receives a pointer to its sequential layout; Mask
        /// selects which of its fields apply.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern void wkeInitializeEx(wkeSettings settings);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern void wkeFinalize();

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern uint wkeGetVersion();

        /// <summary>
        /// Returns a raw pointer to text, so the caller has to convert it into a managed string.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr wkeGetVersionString();

        /// <summary>
        /// Passed by reference, so the fixed-size wkeProxy block with its inline string buffers is
        /// marshalled into native memory for the call.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern void wkeSetProxy(ref wkeProxy proxy);

        /// <summary>
        /// Frame calls take a frame handle, such as the frameId that wkeDocumentReady2Callback
        /// receives or the result of wkeWebFrameGetMainFrame.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern byte wkeIsMainFrame(IntPtr webFrame);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern byte wkeIsWebRemoteFrame(IntPtr webFrame);

        /// <summary>
        /// The context is written through contextOut; ref lets the call overwrite the caller's
        /// variable.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern void wkeWebFrameGetMainWorldScriptContext(IntPtr webFrame, ref IntPtr contextOut);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr wkeGetBlinkMainThreadIsolate();

        /// <summary>
        /// No CharSet is given, so the MIME type goes as a narrow ANSI string.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern void wkeNetSetMIMEType(IntPtr job, string type);

        /// <summary>
        /// Returns a pointer rather than a string, so the caller chooses how to decode it; mime is
        /// passed through as an opaque pointer.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr wkeNetGetMIMEType(IntPtr job, IntPtr mime);

        /// <summary>
        /// Key and value go as UTF-16; response is sent as a one-byte value (I1), matching a C++
        /// bool rather than a four-byte Win32 BOOL.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern void wkeNetSetHTTPHeaderField(IntPtr job, string key, string value, [MarshalAs(UnmanagedType.I1)] bool response);

        /// <summary>
        /// LPUTF8Str converts the URL to zero-terminated UTF-8 for the duration of the call.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern void wkeNetSetURL(IntPtr job, [MarshalAs(UnmanagedType.LPUTF8Str)] string url);

        /// <summary>
        /// len is the number of bytes of buf to use, e.g. buf.Length for the whole array.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern void wkeNetSetData(IntPtr job, byte[] buf, int len);

        /// <summary>
        /// Job handles reach managed code as the job argument of wkeLoadUrlBeginCallback and
        /// wkeLoadUrlEndCallback, and these wkeNet calls take them back.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern void wkeNetHookRequest(IntPtr job);

        /// <summary>
        /// The callback delegate has to stay referenced until the engine has called it.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int wkeNetGetFavicon(IntPtr webView, wkeNetResponseCallback callback, IntPtr param);

        /// <summary>
        /// The command is passed as its int value, counting from 0 in wkeCookieCommand's
        /// declaration order.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern void wkePerformCookieCommand(wkeCookieCommand command);

        /// <summary>
        /// The five parameters match the five readonly delegate fields of FileSystem, so that
        /// object has to outlive the engine's use of them.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern void wkeSetFileSystem(WKE_FILE_OPEN pfnOpen, WKE_FILE_CLOSE pfnClose, WKE_FILE_SIZE pfnSize, WKE_FILE_READ pfnRead, WKE_FILE_SEEK pfnSeek);

        /// <summary>
        /// len counts UTF-16 characters, e.g. str.Length; the result is an engine string handle for
        /// the other wke*String calls.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern IntPtr wkeCreateStringW(string str, int len);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern void wkeDeleteString(IntPtr str);

        /// <summary>
        /// wkeGetString and wkeGetStringW return raw pointers into a string handle's narrow and
        /// wide text respectively.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr wkeGetString(IntPtr str);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr wkeGetStringW(IntPtr str);

        /// <summary>
        /// Overwrites the text of an existing string handle with len UTF-16 characters of value.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern void wkeSetStringW(IntPtr str, string value, int len);

        /// <summary>
        /// The raw 64-bit value that JsValue.UndefinedValue wraps.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern long jsUndefined();

        /// <summary>
        /// Returns the view handle that every per-view import in this class takes as its first
        /// argument.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr wkeCreateWebView();

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern void wkeDestroyWebView(IntPtr webView);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern void wkeSetHandle(IntPtr webView, IntPtr hWnd);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern void wkeResize(IntPtr webView, int w, int h);

        /// <summary>
        /// Returns a GDI device context handle; wkePaintUpdatedCallback also delivers one as hdc.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr wkeGetViewDC(IntPtr webView);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int wkeGetCursorInfoType(IntPtr webView);

        /// <summary>
        /// The input calls below read their return as a one-byte bool (I1), and the key calls send
        /// systemKey the same way.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        public static extern bool wkeFireMouseEvent(IntPtr webView, uint message, int x, int y, uint flags);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        public static extern bool wkeFireMouseWheelEvent(IntPtr webView, int x, int y, int delta, uint flags);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        public static extern bool wkeFireKeyDownEvent(IntPtr webView, uint virtualKeyCode, uint flags, [MarshalAs(UnmanagedType.I1)] bool systemKey);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        public static extern bool wkeFireKeyUpEvent(IntPtr webView, uint virtualKeyCode, uint flags, [MarshalAs(UnmanagedType.I1)] bool systemKey);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        public static extern bool wkeFireKeyPressEvent(IntPtr webView, uint charCode, uint flags, [MarshalAs(UnmanagedType.I1)] bool systemKey);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern void wkeSetFocus(IntPtr webView);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern void wkeKillFocus(IntPtr webView);

        /// <summary>
        /// Each wkeOn* call hands the engine a function pointer for the delegate, so the caller
        /// keeps the delegate in a field; param is an opaque pointer that each callback signature
        /// also carries.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern void wkeOnPaintUpdated(IntPtr webView, wkePaintUpdatedCallback callback, IntPtr param);

        /// <summary>
        /// The callback's frameId is a frame handle usable with the frame imports above and with
        /// wkeRunJsByFrame.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern void wkeOnDocumentReady2(IntPtr webView, wkeDocumentReady2Callback callback, IntPtr param);

        /// <summary>
        /// The callback receives a wkeLoadingResult and, as failedReason, a raw pointer to engine
        /// data.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern void wkeOnLoadingFinish(IntPtr webView, wkeLoadingFinishCallback callback, IntPtr param);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern void wkeOnTitleChanged(IntPtr webView, wkeTitleChangedCallback callback, IntPtr param);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern void wkeOnURLChanged(IntPtr webView, wkeURLChangedCallback callback, IntPtr param);

        /// <summary>
        /// The callback returns a one-byte bool, and its job argument feeds the wkeNet job calls.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern void wkeOnLoadUrlBegin(IntPtr webView, wkeLoadUrlBeginCallback callback, IntPtr param);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern void wkeOnLoadUrlEnd(IntPtr webView, wkeLoadUrlEndCallback callback, IntPtr param);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern void wkeOnAlertBox(IntPtr webView, wkeAlertBoxCallback callback, IntPtr param);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern void wkeOnConfirmBox(IntPtr webView, wkeConfirmBoxCallback callback, IntPtr param);

        /// <summary>
        /// In the prompt callback, msg, defaultResult and result all arrive as raw pointers.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern void wkeOnPromptBox(IntPtr webView, wkePromptBoxCallback callback, IntPtr param);

        /// <summary>
        /// CharSet.Unicode sends the URL as UTF-16 to the W export; wkeLoadFileW and wkeLoadHTMLW
        /// do the same with their strings.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern void wkeLoadURLW(IntPtr webView, string url);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern void wkeLoadFileW(IntPtr webView, string filename);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern void wkeLoadHTMLW(IntPtr webView, string html);

        /// <summary>
        /// postLen is the byte count of postData, e.g. 11 for an 11-byte form body.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern void wkePostURLW(IntPtr webView, string url, byte[] postData, int postLen);

        /// <summary>
        /// Both strings go as UTF-8, unlike the UTF-16 HTML of wkeLoadHTMLW.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern void wkeLoadHtmlWithBaseUrl(IntPtr webView, [MarshalAs(UnmanagedType.LPUTF8Str)] string html, [MarshalAs(UnmanagedType.LPUTF8Str)] string baseUrl);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern void wkeStopLoading(IntPtr webView);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern void wkeReload(IntPtr webView);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern void wkeGoToOffset(IntPtr webView, int offset);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern void wkeGoToIndex(IntPtr webView, int index);

        /// <summary>
        /// wkeIsWebviewAlive takes this int id rather than the IntPtr view handle.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int wkeGetWebviewId(IntPtr webView);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        public static extern bool wkeIsWebviewAlive(int id);

        /// <summary>
        /// partialURL goes in as UTF-8, while the result comes back as a raw pointer that needs its
        /// own conversion.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr wkeGetDocumentCompleteURL(IntPtr webView, IntPtr frameId, [MarshalAs(UnmanagedType.LPUTF8Str)] string partialURL);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr wkeGetURL(IntPtr webView);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr wkeGetFrameUrl(IntPtr webView, IntPtr frameId);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern void wkeGC(IntPtr webView, int intervalSec);

        /// <summary>
        /// Sets a proxy for one view, passed by reference in the same way as wkeSetProxy.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern void wkeSetViewProxy(IntPtr webView, ref wkeProxy proxy);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern void wkeSleep(IntPtr webView);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern void wkeWake(IntPtr webView);

        /// <summary>
        /// The setter sends UTF-16, while wkeGetUserAgent returns a raw pointer, so the two are
        /// marshalled differently.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern void wkeSetUserAgentW(IntPtr webView, string userAgent);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr wkeGetUserAgent(IntPtr webView);

        /// <summary>
        /// Navigation queries and moves return one-byte bools (I1).
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        public static extern bool wkeCanGoBack(IntPtr webView);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        public static extern bool wkeGoBack(IntPtr webView);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        public static extern bool wkeCanGoForward(IntPtr webView);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        public static extern bool wkeGoForward(IntPtr webView);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern void wkeEditorSelectAll(IntPtr webView);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern void wkeEditorUnSelect(IntPtr webView);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern void wkeEditorCopy(IntPtr webView);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern void wkeEditorCut(IntPtr webView);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern void wkeEditorPaste(IntPtr webView);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern void wkeEditorDelete(IntPtr webView);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern void wkeEditorUndo(IntPtr webView);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern void wkeEditorRedo(IntPtr webView);

        /// <summary>
        /// Returns a raw pointer to cookie text; the W suffix marks it as wide UTF-16 text.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr wkeGetCookieW(IntPtr webView);

        /// <summary>
        /// URL and cookie both go as UTF-8.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern void wkeSetCookie(IntPtr webView, [MarshalAs(UnmanagedType.LPUTF8Str)] string url, [MarshalAs(UnmanagedType.LPUTF8Str)] string cookie);

        /// <summary>
        /// Paths for the cookie jar, local storage and plugin directories all go as UTF-16.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern void wkeSetCookieJarPath(IntPtr webView, string path);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern void wkeSetCookieJarFullPath(IntPtr webView, string path);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern void wkeSetLocalStorageFullPath(IntPtr webView, string path);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern void wkeAddPluginDirectory(IntPtr webView, string path);

        /// <summary>
        /// Returns the raw 64-bit engine value, the long that JsValue wraps.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern long wkeRunJSW(IntPtr webView, string script);

        /// <summary>
        /// The script goes as UTF-8, while wkeRunJSW sends UTF-16; isInClosure is a one-byte bool.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern long wkeRunJsByFrame(IntPtr webView, IntPtr frameId, [MarshalAs(UnmanagedType.LPUTF8Str)] string script, [MarshalAs(UnmanagedType.I1)] bool isInClosure);

        /// <summary>
        /// Volume is marshalled as a 32-bit float in both directions.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern void wkeSetMediaVolume(IntPtr webView, float volume);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern float wkeGetMediaVolume(IntPtr webView);

        /// <summary>
        /// Returns the page-level global execution state; wkeGetGlobalExecByFrame returns the one
        /// for a given frame.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr wkeGlobalExec(IntPtr webView);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr wkeGetGlobalExecByFrame(IntPtr webView, IntPtr frameId);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern void wkeSetEditable(IntPtr webView, [MarshalAs(UnmanagedType.I1)] bool editable);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern void wkeSetCspCheckEnable(IntPtr webView, [MarshalAs(UnmanagedType.I1)] bool b);

        /// <summary>
        /// No CharSet is given, so netInterface here and language below go as narrow ANSI strings.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern void wkeSetViewNetInterface(IntPtr webView, string netInterface);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern void wkeSetLanguage(IntPtr webView, string language);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern void wkeSetNpapiPluginsEnabled(IntPtr webView, [MarshalAs(UnmanagedType.I1)] bool b);

        /// <summary>
        /// Returns the main frame's handle, usable wherever a frameId is taken.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr wkeWebFrameGetMainFrame(IntPtr webView);
    }
}
