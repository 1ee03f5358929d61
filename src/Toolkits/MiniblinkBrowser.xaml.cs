/*
 * Wraps a Miniblink web view as a WPF UserControl: it hosts a MiniblinkCore instance and forwards
 * the public browsing, editing, cookie and script calls to it, while static helpers call
 * MiniblinkApi directly for global setup and for network jobs. The constructor hides the core and
 * hooks its Loaded and Disposed events. The control's first Loaded pass then, at background
 * dispatcher priority, shows the core, subscribes to its page events and applies Path. Core page
 * events become WPF routed events and updates to the Title and IsDocumentReady properties.
 * JavaScript alert, confirm and prompt boxes go to one static dialog helper shared by every
 * instance. Closing the owner window disposes the core, and the core's Disposed event disposes
 * this control.
 */
using Microsoft.Win32.SafeHandles;
using NortaRix.Lib.WPF.Helpers;
using NortaRix.Lib.WPF.Toolkits.MB;
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Size = System.Drawing.Size;

namespace NortaRix.Lib.WPF.Toolkits
{
    /// <summary>
    /// MiniblinkBrowser.xaml 的交互逻辑
    /// </summary>
    public partial class MiniblinkBrowser : UserControl, IJsHandler, IDisposable
    {
        /// <summary>
        /// One helper serves every MiniblinkBrowser, because the field is static. It stays null
        /// until SetJsDialogHelper is called. While it is null, confirm and prompt handlers leave
        /// their event args untouched, and alerts are dropped.
        /// </summary>
        private static IJsDialogHelper m_JsDialogHelper;
        /// <summary>
        /// Set when the waiter is shown by Core_OnLoadUrlBegin and cleared in Core_OnLoadingFinish
        /// on a failed load. While it is set, later LoadUrlBegin events do not call
        /// ShowWaiter(true) again.
        /// </summary>
        private bool m_IsShownWaiting;

        /// <summary>
        /// 检查是否连接互联网
        /// </summary>
        [DllImport("wininet.dll")]
        private static extern bool InternetGetConnectedState(out int description, int reservedValue);

        #region 静态方法
        /// <summary>
        /// 全局初始
        /// </summary>
        public static void wkeInitialize(wkeSettings settings)
        {
            // The guard makes repeated calls harmless: wkeInitializeEx runs only while
            // wkeIsInitialize reports 0, so the settings from the first successful call stay in
            // effect and later settings are ignored.
            if (MiniblinkApi.wkeIsInitialize() == 0)
                MiniblinkApi.wkeInitializeEx(settings);
        }

        /// <summary>
        /// 反初始化
        /// </summary>
        public static void wkeFinalize()
        {
            // Mirrors wkeInitialize: wkeFinalize is called only when the engine reports it is
            // initialized, so calling this twice, or before any initialization, does nothing.
            if (MiniblinkApi.wkeIsInitialize() != 0)
                MiniblinkApi.wkeFinalize();
        }

        /// <summary>
        /// 版本号
        /// </summary>
        public static uint Version { get { return MiniblinkApi.wkeGetVersion(); } }

        /// <summary>
        /// 版本号
        /// </summary>
        public static string VersionString
        {
            get
            {
                // The engine returns a pointer to a native narrow string. It is read as ANSI, and
                // a zero pointer gives null instead of throwing inside Marshal.
                var ptr = MiniblinkApi.wkeGetVersionString();
                if (ptr != IntPtr.Zero)
                {
                    return Marshal.PtrToStringAnsi(ptr);
                }
                return null;
            }
        }

        /// <summary>
        /// 设置代理
        /// </summary>
        public static void SetProxy(wkeProxy proxy)
        {
            // The proxy struct is passed by reference to the native setter; the copy in this
            // parameter is what the engine receives, not the caller's variable.
            MiniblinkApi.wkeSetProxy(ref proxy);
        }

        /// <summary>
        /// 判断是不是主框架，当加载的内容里面有frameset或者iframe标签里面再嵌入
        /// 子加载的框架的时候会被判断is mainframe
        /// </summary>
        /// <param name="WebFrame">in(输入)的参数无需得到返回值，可为空字串，标识主框架</param>
        public static bool FrameIsMainFrame(IntPtr WebFrame)
        {
            // The native call returns an integer flag, so any non-zero value counts as true.
            return MiniblinkApi.wkeIsMainFrame(WebFrame) != 0;
        }

        /// <summary>
        /// 判断是不是远程框架
        /// </summary>
        /// <param name="WebFrame">in(输入)的参数，标识主框架</param>
        public static bool FrameIsRemoteFrame(IntPtr WebFrame)
        {
            // Same integer-to-bool conversion as FrameIsMainFrame: non-zero means the frame is
            // remote.
            return MiniblinkApi.wkeIsWebRemoteFrame(WebFrame) != 0;
        }

        /// <summary>
        /// ‌获得frame嵌入的html内容的JS环境
        /// </summary>
        /// <param name="WebFrame">in 标识wkeWebFrameHandle主框架</param>
        public static IntPtr FrameGetMainWorldScriptContext(IntPtr WebFrame)
        {
            // The context starts as zero and is filled by the native call through the ref
            // parameter. The value is returned exactly as the engine left it.
            IntPtr ctx = IntPtr.Zero;
            MiniblinkApi.wkeWebFrameGetMainWorldScriptContext(WebFrame, ref ctx);
            return ctx;
        }

        /// <summary>
        /// 获取主线程的blink isolate指针
        /// </summary>
        public static IntPtr GetBlinkMainThreadIsolate()
        {
            // Returns the raw isolate pointer from the engine without checking it.
            return MiniblinkApi.wkeGetBlinkMainThreadIsolate();
        }

        /// <summary>
        /// 设置网络请求返回内容mime
        /// </summary>
        /// <param name="job">指针来自OnLoadUrlHeadersReceivedCallback回调里的job参数</param>
        public static void NetSetMIMEType(IntPtr job, string MIMEType)
        {
            // The job pointer must come from a headers-received callback, as the summary says. The
            // MIME string is passed straight through.
            MiniblinkApi.wkeNetSetMIMEType(job, MIMEType);
        }

        /// <summary>
        /// 获取网络请求mime
        /// </summary>
        /// <param name="job">指针来自OnLoadUrlHeadersReceivedCallback回调里的job参数</param>
        public static string NetGetMIMEType(IntPtr job)
        {
            // Reading the MIME type takes three steps. First an empty native wke string is created
            // as an out buffer. The engine then fills it, and the text is read back as UTF-8. If
            // the buffer cannot be created, the result is an empty string and the job is not
            // queried.
            var value = MiniblinkApi.wkeCreateStringW(null, 0);
            if (value == IntPtr.Zero)
            {
                return string.Empty;
            }
            MiniblinkApi.wkeNetGetMIMEType(job, value);
            // The text is copied into a managed string before the native string is deleted, so the
            // returned value does not depend on native memory.
            var str = MB.Help.PtrToStringUTF8(MiniblinkApi.wkeGetString(value));
            // Every wke string created above is released here, after its contents are read, so
            // that no native buffer is left behind per call.
            MiniblinkApi.wkeDeleteString(value);
            return str;
        }

        /// <summary>
        /// 设置请求返回内容的http头，比如"Set-Cookie: BLAH=BLAH; path=/; domain=baidu.com"
        /// </summary>
        /// <param name="job">指针来自OnLoadUrlHeadersReceivedCallback回调里的job参数</param>
        public static void NetSetHTTPHeaderField(IntPtr job, string key, string value, bool response)
        {
            // The response flag picks whether the header is set on the response or the request
            // side of the job. The key and value are passed through as given.
            MiniblinkApi.wkeNetSetHTTPHeaderField(job, key, value, response);
        }

        /// <summary>
        ///设置网络请求的数据， 必须在OnLoadUrlHeadersReceivedCallback回调里调用
        /// </summary>
        /// <param name="job">指针来自OnLoadUrlHeadersReceivedCallback回调里的job参数</param>
        public static void NetSetURL(IntPtr job, string URL)
        {
            // Rewrites the URL of the pending job; like the other Net setters it is meant only for
            // the headers-received callback.
            MiniblinkApi.wkeNetSetURL(job, URL);
        }

        /// <summary>
        /// 设置网络请求的数据， 必须在OnLoadUrlHeadersReceivedCallback回调里调用
        /// </summary>
        /// <param name="job">指针来自OnLoadUrlHeadersReceivedCallback回调里的job参数</param>
        public static void NetSetData(IntPtr job, byte[] data)
        {
            // The length comes from the array itself, so the whole array is sent. A null array
            // throws NullReferenceException before any native call.
            MiniblinkApi.wkeNetSetData(job, data, data.Length);
        }

        /// <summary>
        /// 设置网络请求的数据， 必须在OnLoadUrlHeadersReceivedCallback回调里调用
        /// </summary>
        /// <param name="job">指针来自OnLoadUrlHeadersReceivedCallback回调里的job参数</param>
        public static void NetSetData(IntPtr job, string str)
        {
            // The text is sent as UTF-8 bytes, so the length is a byte count, not a character
            // count: "abc" sends 3 bytes, while a single CJK character such as "中" sends 3.
            var data = Encoding.UTF8.GetBytes(str);
            MiniblinkApi.wkeNetSetData(job, data, data.Length);
        }

        /// <summary>
        /// 设置网络请求的数据， 必须在OnLoadUrlHeadersReceivedCallback回调里调用
        /// </summary>
        /// <param name="job">指针来自OnLoadUrlHeadersReceivedCallback回调里的job参数</param>
        public static void NetSetData(IntPtr job, System.Drawing.Image png)
        {
            // Whatever the source image format, it is encoded as PNG into memory and the bytes are
            // sent as the response body. The MIME type is not changed here; NetSetMIMEType sets it
            // separately.
            byte[] data = null;
            using (var ms = new MemoryStream())
            {
                png.Save(ms, ImageFormat.Png);
                data = ms.ToArray();
            }
            MiniblinkApi.wkeNetSetData(job, data, data.Length);
        }

        /// <summary>
        /// 设置网络请求的数据， 必须在OnLoadUrlHeadersReceivedCallback回调里调用
        /// </summary>
        /// <param name="job">指针来自OnLoadUrlHeadersReceivedCallback回调里的job参数</param>
        public static void NetSetData(IntPtr job, System.Drawing.Image img, ImageFormat fmt)
        {
            // Same as the PNG overload, but the caller picks the encoder. The stream is disposed
            // before the native call because ToArray has already copied the bytes.
            byte[] data = null;
            using (var ms = new MemoryStream())
            {
                img.Save(ms, fmt);
                data = ms.ToArray();
            }
            MiniblinkApi.wkeNetSetData(job, data, data.Length);
        }

        /// <summary>
        /// 通知mb此job需要异步后续处理，mb内核的网络层就会挂起这个请求，内核不会继续后面的步骤，
        /// 比如cookie也不会设置，request事件也不会触发，只能等之后调用wkeNetContinueJob，
        /// 内核才能继续后续的事情。从wkeNetHookRequest到wkeNetContinueJob能拿到这个pending的
        /// job指针来更改http请求的头信息即wkeNetSetHTTPHeaderField方法。
        /// 比如将客户端的UserAgent传到内网请求资源的时候。
        /// </summary>
        /// <param name="job">指针来自OnLoadUrlHeadersReceivedCallback回调里的job参数</param>
        public static void NetHookRequest(IntPtr job)
        {
            // After this call the engine holds the request until it is continued elsewhere. Header
            // changes made through NetSetHTTPHeaderField while the job is pending take effect when
            // it resumes.
            MiniblinkApi.wkeNetHookRequest(job);
        }

        /// <summary>
        /// 异步获取favicon。
        /// </summary>
        public static int NetGetFavicon(IntPtr WebView, wkeNetResponseCallback Callback, IntPtr param)
        {
            // The callback and param are handed to the engine for an asynchronous call. The
            // callback delegate has to stay referenced by the caller until it fires, or the
            // garbage collector may reclaim it. The return value is passed back unchanged.
            return MiniblinkApi.wkeNetGetFavicon(WebView, Callback, param);
        }

        /// <summary>
        /// Cookie操作
        /// </summary>
        /// <param name="command">wkeCookieCommand</param>
        public static void PerformCookieCommand(wkeCookieCommand command)
        {
            // Applies a cookie operation globally, not per view, since it takes no web view
            // handle.
            MiniblinkApi.wkePerformCookieCommand(command);
        }

        /// <summary>
        /// 设置文件系统
        /// </summary>
        public static void SetFileSystem(MB.FileSystem fs)
        {
            // A FileSystem object supplies all five hooks (open, close, size, read, seek)
            // together. Null clears all five. The delegates live in fs, so fs must stay referenced
            // while the engine may call them.
            if (fs != null)
                MiniblinkApi.wkeSetFileSystem(fs.m_fileOpen, fs.m_fileClose, fs.m_fileSize, fs.m_fileRead, fs.m_fileSeek);
            else
                MiniblinkApi.wkeSetFileSystem(null, null, null, null, null);
        }
        #endregion

        #region 公共方法

        /// <summary>
        /// 加载URL
        /// </summary>
        public void LoadUrl(String url)
        {
            // Every instance method in this region forwards to the hosted core. Unlike RunJS, most
            // of them do not check IsDisposed first.
            core.LoadUrl(url);
        }
        /// <summary>
        /// 加载文件，可以是本地文件，也可以是压缩包文件
        /// </summary>
        public void LoadFile(String fileName)
        {
            core.LoadFile(fileName);
        }

        /// <summary>
        /// 加载Html文本
        /// </summary>
        public void LoadHTML(String html)
        {
            core.LoadHTML(html);
        }

        /// <summary>
        /// 通过POST形式加载URL_使用msdk_pay
        /// </summary>
        public void PostUrl(String url, byte[] postData)
        {
            // Sends postData as the body of a POST to url through the core.
            core.PostUrl(url, postData);
        }

        /// <summary>
        /// 提前设置一个baseUrl后加载HTML
        /// </summary>
        public void LoadHtmlWithBaseUrl(String html, String baseURL)
        {
            core.LoadHtmlWithBaseUrl(html, baseURL);
        }

        /// <summary>
        /// 停止当前加载
        /// </summary>
        public void StopLoading()
        {
            core.StopLoading();
        }

        /// <summary>
        /// 重新加载URL
        /// </summary>
        public void Reload()
        {
            core.Reload();
        }

        /// <summary>
        /// 浏览历史射击：offset正数前进
        /// </summary>
        /// <param name="offset">偏移量，正数向前，负数向后</param>
        public void GoToOffset(Int32 offset)
        {
            // Moves through history by a relative step: for example, -1 is one entry back and 2 is
            // two entries forward.
            core.GoToOffset(offset);
        }

        /// <summary>
        /// 将浏览(历史)记录指向某个index
        /// </summary>
        public void GoToIndex(Int32 index)
        {
            core.GoToIndex(index);
        }

        /// <summary>
        /// 获取ID
        /// </summary>
        public Int32 GetId()
        {
            // The id returned here is the value to pass to IsWebviewAlive later.
            return core.GetId();
        }

        /// <summary>
        /// 当前ID是否还未销毁，值为非0时有效
        /// </summary>
        public Boolean IsWebviewAlive(Int32 webViewId)
            => core.IsWebviewAlive(webViewId);

        /// <summary>
        /// 获得文档完整的URL
        /// </summary>
        public String GetDocumentCompleteURL(IntPtr frameId, String partialURL)
        {
            // Resolves partialURL against the document of the given frame, through the core.
            return core.GetDocumentCompleteURL(frameId, partialURL);
        }

        /// <summary>
        /// 获取当前Url
        /// </summary>
        public String GetURL()
        {
            return core.GetURL();
        }

        /// <summary>
        /// 获取框架内的当前Url
        /// </summary>
        public string GetFrameURL(IntPtr FrameId)
        {
            return core.GetFrameURL(FrameId);
        }

        /// <summary>
        /// Forwards the delay in milliseconds to the core's GC call. This is not System.GC, which
        /// Dispose names in full for that reason.
        /// </summary>
        public void GC(Int32 delayMs)
        {
            core.GC(delayMs);
        }

        /// <summary>
        /// 设置代理
        /// </summary>
        public void SetViewProxy(wkeProxy proxy)
        { core.SetViewProxy(proxy); }

        /// <summary>
        /// 暂停微线程
        /// </summary>
        public void Sleep()
        {
            // Sleep and Wake are a pair: after Sleep the core stays paused until Wake is called.
            core.Sleep();
        }

        /// <summary>
        /// 唤醒微线程
        /// </summary>
        public void Wake()
        {
            core.Wake();
        }

        /// <summary>
        /// 设置UserAgent
        /// </summary>
        public void SetUserAgent(String userAgent)
        {
            core.SetUserAgent(userAgent);
        }

        /// <summary>
        /// 获取userAgent
        /// </summary>
        public String GetUserAgent()
        {
            return core.GetUserAgent();
        }

        /// <summary>
        /// 判断是否能后退
        /// </summary>
        public Boolean CanGoBack()
        {
            return core.CanGoBack();
        }

        /// <summary>
        /// 后退
        /// </summary>
        public bool GoBack()
        {
            return core.GoBack();
        }

        /// <summary>
        /// 判断是否能前进
        /// </summary>
        public Boolean CanGoForward()
        {
            return core.CanGoForward();
        }

        /// <summary>
        /// 前进
        /// </summary>
        public Boolean GoForward()
        {
            return core.GoForward();
        }

        /// <summary>
        /// 编辑框全选--带可编辑标签的编辑框时可用
        /// </summary>
        public void EditorSelectAll()
        {
            core.EditorSelectAll();
        }

        /// <summary>
        /// 编辑框撤销选择--带可编辑标签的编辑框时可用
        /// </summary>
        public void EditorUnSelect()
        {
            core.EditorUnSelect();
        }

        /// <summary>
        /// 编辑框复制--带可编辑标签的编辑框时可用
        /// </summary>
        public void EditorCopy()
        {
            core.EditorCopy();
        }

        /// <summary>
        /// 编辑框剪切--带可编辑标签的编辑框时可用
        /// </summary>
        public void EditorCut()
        {
            core.EditorCut();
        }

        /// <summary>
        /// 编辑框粘贴--带可编辑标签的编辑框时可用
        /// </summary>
        public void EditorPaste()
        {
            core.EditorPaste();
        }

        /// <summary>
        /// 编辑框删除--带可编辑标签的编辑框时可用
        /// </summary>
        public void EditorDelete()
        {
            core.EditorDelete();
        }

        /// <summary>
        /// 编辑框撤回--带可编辑标签的编辑框时可用
        /// </summary>
        public void EditorUndo()
        {
            core.EditorUndo();
        }

        /// <summary>
        /// 编辑框恢复--带可编辑标签的编辑框时可用
        /// </summary>
        public void EditorRedo()
        {
            core.EditorRedo();
        }

        /// <summary>
        /// 获取cookie
        /// </summary>
        public String GetCookie()
        {
            return core.GetCookie();
        }

        /// <summary>
        /// 设置cookie
        /// </summary>
        public void SetCookie(String url, String cookie)
        {
            core.SetCookie(url, cookie);
        }

        /// <summary>
        /// 设置cookier存储的目录
        /// </summary>
        public void SetCookieJarPath(String path)
        {
            core.SetCookieJarPath(path);
        }

        /// <summary>
        /// 设置cookier存储的完整路径
        /// </summary>
        public void SetCookieJarFullPath(String fileName)
        {
            core.SetCookieJarFullPath(fileName);
        }

        /// <summary>
        /// 设置localstorage数据的存放路径。
        /// </summary>
        public void SetLocalStorageFullPath(String path)
        {
            core.SetLocalStorageFullPath(path);
        }

        /// <summary>
        /// 添加可识别的插件路径。
        /// </summary>
        public void AddPluginDirectory(String path)
        {
            core.AddPluginDirectory(path);
        }

        /// <summary>
        /// 将键盘焦点设到此webview
        /// </summary>
        public void SetFocus()
        {
            core.SetFocus();
        }

        /// <summary>
        /// 移除键盘焦点
        /// </summary>
        public void KillFocus()
        {
            core.KillFocus();
        }

        /// <summary>
        /// Once the control is disposed, script is not run at all and an undefined JS value comes
        /// back. Callers get a value of the normal type rather than an exception from a disposed
        /// core.
        /// </summary>
        public JsValue RunJS(String javaScript)
        {
            if (IsDisposed)
            {
                return JsValue.UndefinedValue();
            }
            return core.RunJS(javaScript);
        }

        /// <summary>
        /// Same disposed guard as RunJS. isInClosure is passed through to the core, and the default
        /// is false.
        /// </summary>
        public JsValue RunJsByFrame(IntPtr frameId, string javaScript, bool isInClosure = false)
        {
            if (IsDisposed)
            {
                return JsValue.UndefinedValue();
            }
            return core.RunJsByFrame(frameId, javaScript, isInClosure);
        }

        /// <summary>
        /// 设置媒体声音音量
        /// </summary>
        public void SetMediaVolume(float volume)
        {
            // Forwards the volume to the core without range checking.
            core.SetMediaVolume(volume);
        }

        /// <summary>
        /// 获取媒体声音音量
        /// </summary>
        public float GetMediaVolume(float volume)
        {
            // The volume argument is passed to the core as given, and the core's value is
            // returned.
            return core.GetMediaVolume(volume);
        }

        #region 获取JS的Global对象
        /// <summary>
        /// Returns the core's JS global exec state for the main frame; GetGlobalExecByFrame does
        /// the same for a given frame.
        /// </summary>
        public IntPtr GlobalExec()
        {
            return core.GlobalExec();
        }

        public IntPtr GetGlobalExecByFrame(IntPtr frameId)
        {
            return core.GetGlobalExecByFrame(frameId);
        }
        #endregion 获取JS的Global对象

        /// <summary>
        /// 设置内容是否可编辑。作用于整个数据
        /// </summary>
        public void SetEditable(Boolean editable)
        {
            // Applies to the whole document, unlike the Editor methods, which act on the focused
            // editable element.
            core.SetEditable(editable);
        }

        /// <summary>
        /// 设置是否检查csp。默认检查。
        /// </summary>
        public void SetCspCheckEnable(Boolean enable)
        {
            core.SetCspCheckEnable(enable);
        }

        /// <summary>
        /// 指定要使用的网络设备名称。临时解决方案。
        /// </summary>
        public void SetNetInterface(String netInterface)
        {
            core.SetNetInterface(netInterface);
        }

        /// <summary>
        /// 设置语言
        /// </summary>
        public void SetLanguage(String language)
        {
            core.SetLanguage(language);
        }

        /// <summary>
        /// 设置NPAPI插件是否开启
        /// </summary>
        public void SetNpapiPluginsEnabled(Boolean isEnabled)
        {
            core.SetNpapiPluginsEnabled(isEnabled);
        }
        #endregion 公共方法

        #region IDispose 实现
        /// <summary>
        /// Reflects the disposed flag. Page-event handlers, RunJS and RunJsByFrame check it so they
        /// do nothing once the control is disposed.
        /// </summary>
        public bool IsDisposed
        {
            get
            {
                return disposed;
            }
        }
        #endregion IDispose 实现

        /// <summary>
        /// 设置Js对话框代理
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public static void SetJsDialogHelper(IJsDialogHelper jsDialogHelper)
        {
            // The static synchronized attribute locks on the MiniblinkBrowser type while the
            // helper is swapped. The change is seen by every instance, including those already
            // created.
            m_JsDialogHelper = jsDialogHelper;
        }

        #region ImitateIDisposablePattern

        /// <summary>
        /// Set by Dispose(bool) on its first pass, so later calls, including the finalizer, skip
        /// all disposal work.
        /// </summary>
        protected bool disposed;

        /// <summary>
        /// 对象释放方法
        /// </summary>
        public void Dispose()
        {
            // Disposes with disposing set to true, so the core is released too. The finalizer is
            // then suppressed, because nothing is left for it to do.
            Dispose(true);
            disposed = true;
            System.GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The core is disposed only from Dispose(): it belongs to the UI thread, and the
        /// finalizer runs on another. The rest is guarded by the thread check below.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            // Only the first call does any work, whichever path reached it first: Dispose, the
            // core's Disposed event or the finalizer.
            if (!disposed)
            {
                // The hosted core is disposed only when disposing is true, so the finalizer path
                // leaves it alone.
                if (disposing)
                    core.Dispose();
                try
                {
                    // VerifyAccess throws InvalidOperationException when called off the dispatcher
                    // thread. In that case IsDocumentReady, a dependency property, is left
                    // unchanged rather than set from the wrong thread.
                    this.Dispatcher.VerifyAccess();
                    IsDocumentReady = false;
                }
                catch (InvalidOperationException)
                { }

                // Marked disposed even when the property reset was skipped, so a second call
                // cannot dispose the core again.
                disposed = true;
            }
        }

        /// <summary>
        /// Runs only when Dispose was never called, because Dispose suppresses finalization; it
        /// skips the core.
        /// </summary>
        ~MiniblinkBrowser()
        {
            Dispose(false);
        }

        #endregion ImitateIDisposablePattern

        #region 依赖属性
        /// <summary>
        /// 是否有强制透明，在切换控件的时候有个闪屏问题。做了透明底图后临时关闭这个通知
        /// </summary>
        public static readonly DependencyProperty IsObligedTransparencyProperty =
                DependencyProperty.Register("IsObligedTransparency", typeof(Boolean), typeof(MiniblinkBrowser), new PropertyMetadata(true));

        /// <summary>
        /// url或文件路径
        /// </summary>
        public static readonly DependencyProperty PathProperty =
            DependencyProperty.Register("Path", typeof(string), typeof(MiniblinkBrowser), new PropertyMetadata(null,
                new PropertyChangedCallback((ss, ee) => (ss as MiniblinkBrowser).OnPathChanged(ee.NewValue as string))));

        /// <summary>
        /// 是否关闭输入法
        /// </summary>
        public static readonly DependencyProperty IsImeOffProperty =
            DependencyProperty.Register("IsImeOff", typeof(bool), typeof(MiniblinkBrowser), new PropertyMetadata(false,
                new PropertyChangedCallback((ss, ee) => (ss as MiniblinkBrowser).host.IsImeOff = (Boolean)ee.NewValue)));

        /// <summary>
        /// 是否已加载好
        /// </summary>
        public static readonly DependencyProperty IsDocumentReadyProperty =
            DependencyProperty.Register("IsDocumentReady", typeof(bool), typeof(MiniblinkBrowser), new PropertyMetadata(false));

        /// <summary>
        /// 会自动成为主窗口的标题的依赖属性
        /// </summary>
        public static readonly DependencyProperty TitleProperty =
            DependencyProperty.Register("Title", typeof(string), typeof(MiniblinkBrowser), null);
        #endregion 依赖属性

        /// <summary>
        /// 是否有强制透明
        /// </summary>
        public Boolean IsObligedTransparency
        {
            // Defaults to true through the property metadata. This class only stores the value,
            // and reads of it happen elsewhere.
            get
            {
                return (Boolean)GetValue(IsObligedTransparencyProperty);
            }
            set
            {
                SetValue(IsObligedTransparencyProperty, value);
            }
        }

        /// <summary>
        /// Url或文件路径
        /// </summary>
        public String Path
        {
            // Setting Path goes through PathProperty's callback to OnPathChanged, which clears
            // IsDocumentReady and hands the new path to the core.
            get
            {
                return (String)GetValue(PathProperty);
            }
            set
            {
                SetValue(PathProperty, value);
            }
        }
        /// <summary>
        /// 是否关闭输入法
        /// </summary>
        public Boolean IsImeOff
        {
            // The registered callback copies each new value onto host.IsImeOff, so changes made
            // through this property reach the hosted window. The default is false.
            get
            {
                return (Boolean)GetValue(IsImeOffProperty);
            }
            set
            {
                SetValue(IsImeOffProperty, value);
            }
        }

        /// <summary>
        /// 是否已加载好
        /// </summary>
        public bool IsDocumentReady
        {
            // The private setter keeps it read-only outside the class. It becomes true in
            // Core_OnDocumentReady and false on a path change or on disposal.
            get
            {
                return (bool)GetValue(IsDocumentReadyProperty);
            }
            private set
            {
                SetValue(IsDocumentReadyProperty, value);
            }
        }

        /// <summary>
        /// 文档主对象的名称。
        /// </summary>
        public string JsObjectName { get; set; } = null;

        /// <summary>
        /// 网页标题
        /// </summary>
        public string Title
        {
            // Updated from the core's title-change events; outside code can only read or bind to
            // it.
            get
            {
                return (string)GetValue(TitleProperty);
            }
            private set
            {
                SetValue(TitleProperty, value);
            }
        }

        /// <summary>
        /// 主FrameId
        /// </summary>
        public IntPtr MainFrameId { get { return core.GetMainFrameId(); } }

        /// <summary>
        /// URL就绪
        /// </summary>
        private void OnPathChanged(String path)
        {
            // Cleared before the core starts loading, so bindings see false for the whole new load
            // until the next DocumentReady.
            IsDocumentReady = false;
            core.Path = path;
        }

        #region 事件实现

        /// <summary>
        /// Every event accessor in this region maps a CLR event onto its routed event. Subscribing
        /// here is the same as AddHandler with the matching RoutedEvent, and the handlers bubble
        /// with the routing strategy given at registration.
        /// </summary>
        public event EventHandler<DocumentReadyRoutedEventArgs> DocumentReady
        {
            add { this.AddHandler(DocumentReadyEvent, value); }
            remove { this.RemoveHandler(DocumentReadyEvent, value); }
        }

        /// <summary>
        /// The core's MouseDown is hooked in Core_Loaded, but its handler is empty, so this event
        /// is not raised anywhere in this file.
        /// </summary>
        public event EventHandler<MouseButtonEventArgs> MBMouseDown
        {
            add { this.AddHandler(MBMouseDownEvent, value); }
            remove { this.RemoveHandler(MBMouseDownEvent, value); }
        }

        public event EventHandler<MouseButtonEventArgs> MBMouseUp
        {
            add { this.AddHandler(MBMouseUpEvent, value); }
            remove { this.RemoveHandler(MBMouseUpEvent, value); }
        }

        public event EventHandler<MouseButtonEventArgs> MBMouseMove
        {
            add { this.AddHandler(MBMouseMoveEvent, value); }
            remove { this.RemoveHandler(MBMouseMoveEvent, value); }
        }

        public event EventHandler<UrlChangedRoutedEventArgs> UrlChanged
        {
            add { this.AddHandler(UrlChangedEvent, value); }
            remove { this.RemoveHandler(UrlChangedEvent, value); }
        }

        public event EventHandler<LoadUrlBeginRoutedEventArgs> LoadUrlBegin
        {
            add { this.AddHandler(LoadUrlBeginEvent, value); }
            remove { this.RemoveHandler(LoadUrlBeginEvent, value); }
        }

        public event EventHandler<LoadUrlEndRoutedEventArgs> LoadUrlEnd
        {
            add { this.AddHandler(LoadUrlEndEvent, value); }
            remove { this.RemoveHandler(LoadUrlEndEvent, value); }
        }

        /// <summary>
        /// Raised once, from Core_Loaded, after the core's click and mouse handlers are attached.
        /// </summary>
        public event EventHandler<BrowserLoadedRoutedEventArgs> BrowserLoaded
        {
            add { this.AddHandler(BrowserLoadedEvent, value); }
            remove { this.RemoveHandler(BrowserLoadedEvent, value); }
        }

        /// <summary>
        /// Raised only for failed loads, after the built-in English-to-Chinese rewrite of the
        /// reason and before ShowTip reads e.FailedReason.
        /// </summary>
        public event EventHandler<FailedReasonTranslateEventArgs> FailedReasonTranslate
        {
            add { this.AddHandler(FailedReasonTranslateEvent, value); }
            remove { this.RemoveHandler(FailedReasonTranslateEvent, value); }
        }

        #endregion 事件实现

        /// <summary>
        /// 文档已完成加载
        /// </summary>
        public static readonly RoutedEvent DocumentReadyEvent =
            EventManager.RegisterRoutedEvent("DocumentReady", RoutingStrategy.Bubble, typeof(EventHandler<DocumentReadyRoutedEventArgs>), typeof(MiniblinkBrowser));

        /// <summary>
        /// 鼠标按下的事件
        /// </summary>
        public static readonly RoutedEvent MBMouseDownEvent =
            EventManager.RegisterRoutedEvent("MBMouseDown", RoutingStrategy.Bubble, typeof(EventHandler<MouseButtonEventArgs>), typeof(MiniblinkBrowser));

        /// <summary>
        /// 鼠标抬起的事件
        /// </summary>
        public static readonly RoutedEvent MBMouseUpEvent =
            EventManager.RegisterRoutedEvent("MBMouseUp", RoutingStrategy.Bubble, typeof(EventHandler<MouseButtonEventArgs>), typeof(MiniblinkBrowser));

        /// <summary>
        /// 鼠标移动的事件
        /// </summary>
        public static readonly RoutedEvent MBMouseMoveEvent =
            EventManager.RegisterRoutedEvent("MBMouseMove", RoutingStrategy.Bubble, typeof(EventHandler<MouseButtonEventArgs>), typeof(MiniblinkBrowser));

        /// <summary>
        /// Url已变
        /// </summary>
        public static readonly RoutedEvent UrlChangedEvent =
            EventManager.RegisterRoutedEvent("UrlChanged", RoutingStrategy.Bubble, typeof(EventHandler<UrlChangedRoutedEventArgs>), typeof(MiniblinkBrowser));

        /// <summary>
        /// 加载Url开始
        /// </summary>
        public static readonly RoutedEvent LoadUrlBeginEvent =
            EventManager.RegisterRoutedEvent("LoadUrlBegin", RoutingStrategy.Bubble, typeof(EventHandler<LoadUrlBeginRoutedEventArgs>), typeof(MiniblinkBrowser));

        /// <summary>
        /// 加载Url结束
        /// </summary>
        public static readonly RoutedEvent LoadUrlEndEvent =
            EventManager.RegisterRoutedEvent("LoadUrlEnd", RoutingStrategy.Bubble, typeof(EventHandler<LoadUrlEndRoutedEventArgs>), typeof(MiniblinkBrowser));

        /// <summary>
        /// 浏览器创建完成
        /// </summary>
        public static readonly RoutedEvent BrowserLoadedEvent =
            EventManager.RegisterRoutedEvent("BrowserLoaded", RoutingStrategy.Bubble, typeof(EventHandler<BrowserLoadedRoutedEventArgs>), typeof(MiniblinkBrowser));

        /// <summary>
        /// Registered as Direct, unlike the bubbling events above, so only handlers attached to
        /// this control itself receive it.
        /// </summary>
        public static readonly RoutedEvent FailedReasonTranslateEvent =
            EventManager.RegisterRoutedEvent("FailedReasonTranslate", RoutingStrategy.Direct, typeof(EventHandler<FailedReasonTranslateEventArgs>), typeof(MiniblinkBrowser));


        #region 附加事件
        /// <summary>
        /// Setup is one-shot: the handler removes itself, so a Loaded event raised again later does
        /// not repeat it. Design mode stops here, so nothing native starts in the designer.
        /// </summary>
        private void OnLoaded(Object sender, EventArgs e)
        {
            this.Loaded -= OnLoaded;
            if (UIHelper.IsInDesignMode)
                return;

            // Only a SolidColorBrush background is copied to the host; other brush types are
            // ignored and the host keeps its own background.
            var brush = this.Background as System.Windows.Media.SolidColorBrush;

            if (brush != null)
                host.Background = brush;

            // The owner window's Closed event is what disposes the core, through Win_Closed. If
            // the control has no window yet, nothing is hooked and that path never runs.
            Window ownerWindow = Window.GetWindow(this);
            if (ownerWindow != null)
                ownerWindow.Closed += Win_Closed;

            // Deferred at Background priority, so showing the core, subscribing to page events and
            // applying Path run after the dispatcher has handled work at higher priorities.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                core.Visible = true;
                AddEvents();

                // Path may already have been set, for example from XAML, before the core was
                // visible, so it is applied again here once events are attached. A blank path
                // loads nothing.
                if (!string.IsNullOrWhiteSpace(this.Path))
                    core.Path = this.Path;
            }), DispatcherPriority.Background);
        }

        /// <summary>
        /// Unhooks itself from the window and the core's Click, then disposes the core. The core's
        /// Disposed event then reaches Core_Disposed, which disposes this control.
        /// </summary>
        private void Win_Closed(object sender, EventArgs e)
        {
            var window = sender as Window;
            if (window != null)
                window.Closed -= Win_Closed;

            core.Click -= Core_Click;
            core.Dispose();
        }

        /// <summary>
        /// Called from Core_Unloaded and undoes AddEvents, so a core that is unloaded no longer
        /// calls into this control.
        /// </summary>
        private void RemoveEvents()
        {
            core.Unloaded -= Core_Unloaded;
            core.OnDocumentReady -= Core_OnDocumentReady;
            core.OnLoadingFinish -= Core_OnLoadingFinish;
            core.OnTitleChange -= Core_OnTitleChange;
            core.OnURLChange -= Core_OnURLChange;
            core.OnLoadUrlBegin -= Core_OnLoadUrlBegin;
            core.OnLoadUrlEnd -= Core_OnLoadUrlEnd;
            core.OnAlertBox -= Core_OnAlertBox;
            core.OnPromptBox -= Core_OnPromptBox;
            core.OnConfirmBox -= Core_OnConfirmBox;
        }

        private void AddEvents()
        {
            core.Unloaded += Core_Unloaded;
            // Removing before adding keeps a repeated AddEvents call from attaching
            // Core_OnDocumentReady twice. Removing a handler that is not attached does nothing.
            core.OnDocumentReady -= Core_OnDocumentReady;
            core.OnDocumentReady += Core_OnDocumentReady;
            core.OnLoadingFinish += Core_OnLoadingFinish;
            core.OnTitleChange += Core_OnTitleChange;
            core.OnURLChange += Core_OnURLChange;
            core.OnLoadUrlBegin += Core_OnLoadUrlBegin;
            core.OnLoadUrlEnd += Core_OnLoadUrlEnd;
            core.OnAlertBox += Core_OnAlertBox;
            core.OnPromptBox += Core_OnPromptBox;
            core.OnConfirmBox += Core_OnConfirmBox;
        }

        /// <summary>
        /// Synchronized on an instance method locks on this instance. That is a separate lock from
        /// the type-level one taken by SetJsDialogHelper.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        private void Core_OnConfirmBox(object sender, ConfirmBoxEventArgs e)
        {
            // The static field is read once into a local, so the null check and the call use the
            // same helper even if another thread replaces it in between.
            var dialogHelper = m_JsDialogHelper;
            if (dialogHelper == null)
            {
                return;
            }
            // Only a true answer confirms; any other result leaves e.Result false. With no helper,
            // e is returned untouched.
            e.Result = (dialogHelper.Confirm(e.Msg, this.Path) == true);
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        private void Core_OnPromptBox(object sender, PromptBoxEventArgs e)
        {
            if (IsDisposed)
            {
                return;
            }
            var dialogHelper = m_JsDialogHelper;
            if (dialogHelper == null)
            {
                return;
            }

            // The prompt text starts empty and is filled by the helper through ref. It is copied
            // to e only when the helper returns true; otherwise e.Result is set to false and
            // ResultString is left alone.
            var txt = "";
            if (dialogHelper.Prompt(e.Msg, e.DefaultResultString, this.Path, ref txt) == true)
            {
                e.ResultString = txt;
                e.Result = true;
                return;
            }

            e.Result = false;
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        private void Core_OnAlertBox(object sender, AlertBoxEventArgs e)
        {
            if (IsDisposed)
            {
                return;
            }
            // The null-conditional call reads the helper once and skips the alert when no helper
            // is set.
            m_JsDialogHelper?.Alert(e.Msg, this.Path);
        }

        /// <summary>
        /// 检查是否连接互联网
        /// </summary>
        private static bool IsConnectedToInternet()
        {
            // Asks WinINet whether the machine has a connection; the out flags are not used.
            try
            {
                int outValue;
                return InternetGetConnectedState(out outValue, 0);
            }
            catch
            {
                // If the native call itself throws, the machine is assumed to be online. A
                // host-resolution failure is then reported as an unresolvable host rather than as
                // a network problem.
                return true;
            }
        }

        private void Core_OnLoadingFinish(object sender, LoadingFinishEventArgs e)
        {
            if (IsDisposed)
            {
                return;
            }
            // Only failures are handled here. Successful loads finish through
            // Core_OnDocumentReady, which hides the waiter and tip.
            if (e.LoadingResult == wkeLoadingResult.Failed)
            {
                // The flag is cleared so that the next LoadUrlBegin shows the waiter again for the
                // retry.
                m_IsShownWaiting = false;
                core.ShowWaiter(false);

                // Known engine messages are rewritten into Chinese. For example, "Couldn't resolve
                // host name" with no connection becomes the check-network message, and with a
                // connection it becomes the cannot-resolve-host message. A connection failure
                // always becomes the check-network message, and any other reason passes through
                // unchanged.
                if (e.FailedReason.Contains("Couldn't resolve host name", StringComparison.OrdinalIgnoreCase))
                {
                    if (!IsConnectedToInternet())
                    {
                        e.FailedReason = "加载失败，请检查网络后重试";
                    }
                    else
                    {
                        e.FailedReason = "无法解析主机名";
                    }
                }
                else if (e.FailedReason.Contains("Couldn't connect to server", StringComparison.OrdinalIgnoreCase))
                {
                    e.FailedReason = "加载失败，请检查网络后重试";
                }

                // The same e is passed to the event and then read by ShowTip. The tip is shown
                // after the event has been raised.
                this.RaiseEvent(new FailedReasonTranslateEventArgs(FailedReasonTranslateEvent, this, e));
                core.ShowTip(true, e.FailedReason, true);
            }
        }

        private void Core_OnLoadUrlEnd(object sender, LoadUrlEndEventArgs e)
        {
            if (IsDisposed)
            {
                return;
            }
            this.RaiseEvent(new LoadUrlEndRoutedEventArgs(LoadUrlEndEvent, this, e));
        }

        private void Core_OnLoadUrlBegin(object sender, LoadUrlBeginEventArgs e)
        {
            if (IsDisposed)
            {
                return;
            }
            // Calls ShowWaiter(true) only when the waiter flag is not already set, so a page that
            // fires many LoadUrlBegin events does not show the waiter again for each one.
            if (!m_IsShownWaiting)
            {
                m_IsShownWaiting = true;
                core.ShowWaiter(true);
            }

            this.RaiseEvent(new LoadUrlBeginRoutedEventArgs(LoadUrlBeginEvent, this, e));
        }

        private void Core_OnTitleChange(object sender, TitleChangeEventArgs e)
        {
            if (IsDisposed)
            {
                return;
            }
            // Setting Title through the private setter updates TitleProperty, so anything bound to
            // Title sees the new page title.
            this.Title = e.Title;
        }

        private void Core_OnURLChange(object sender, UrlChangeEventArgs e)
        {
            if (IsDisposed)
            {
                return;
            }
            this.RaiseEvent(new UrlChangedRoutedEventArgs(UrlChangedEvent, this, e));
        }

        private void Core_OnDocumentReady(object sender, DocumentReadyEventArgs e)
        {
            if (IsDisposed)
            {
                return;
            }
            // The waiter and any failure tip from earlier loads are hidden before IsDocumentReady
            // turns true.
            core?.ShowWaiter(false);
            core?.ShowTip(false, "", false);

            this.IsDocumentReady = true;

            // Runs in the frame that reported ready, which is not necessarily the main frame, and
            // it runs before DocumentReady is raised. Handlers can therefore already use the
            // alias.
            if (!string.IsNullOrWhiteSpace(JsObjectName))
                this.RunJsByFrame(e.Frame, $"{JsObjectName.Trim()} = window;", false);

            this.RaiseEvent(new DocumentReadyRoutedEventArgs(DocumentReadyEvent, this, e));

            // Repaints the core after the event handlers, which may have changed the page, have
            // run.
            core?.Invalidate();
        }

        private void Core_Unloaded(object sender, EventArgs e)
        {
            // Unloading the core detaches every page-event handler that AddEvents attached.
            RemoveEvents();
        }

        private void Core_Disposed(object sender, EventArgs e)
        {
            // The handler is removed before Dispose, so that the core disposal Dispose(true)
            // starts cannot call back into this handler.
            core.Disposed -= Core_Disposed;
            Dispose();
        }
        #endregion

        /// <summary>
        /// Exposes the hosted core for features this wrapper does not forward. Calls made through
        /// it skip the IsDisposed checks used here.
        /// </summary>
        public MiniblinkCore Core
        {
            get { return core; }
        }

        public MiniblinkBrowser()
        {
            // InitializeComponent creates core and host from the XAML, so the lines below depend
            // on it running first.
            InitializeComponent();

            // The core starts hidden; OnLoaded's deferred step makes it visible once the control
            // is loaded.
            core.Visible = false;
            core.Disposed += Core_Disposed;
            core.Loaded += Core_Loaded;
            this.Loaded += OnLoaded;
        }

        private void Core_Loaded(object sender, EventArgs e)
        {
            // Guards against the core being gone when its Loaded event arrives; in that case
            // BrowserLoaded is never raised.
            if (core == null)
            {
                return;
            }

            // One-shot: unsubscribing first means the handlers below are attached only once, even
            // if the core raises Loaded again.
            core.Loaded -= Core_Loaded;

            #region 处理焦点和鼠标事件
            // Click drives focus and repaint. The three mouse handlers are attached, but their
            // bodies are empty.
            core.Click += Core_Click;
            core.MouseDown += Core_MouseDown;
            core.MouseUp += Core_MouseUp;
            core.MouseMove += Core_MouseMove;

            #endregion

            this.RaiseEvent(new BrowserLoadedRoutedEventArgs(BrowserLoadedEvent, this));
        }

        private void Core_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
        {

        }

        private void Core_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
        {

        }

        private void Core_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {

        }

        private void Core_Click(object sender, EventArgs e)
        {
            if (core != null)
            {
                // Focus and invalidation are queued on the dispatcher rather than run inside the
                // click handler, so they happen after the click has been fully processed.
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    core.Focus();
                    core.Invalidate();
                }));
            }
        }
    }
}
