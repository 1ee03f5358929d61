/*
 * Creating the window handle builds the engine view, binds it to this control, registers the held
 * callback delegates and then loads any Path set earlier. After that, the engine's paint callback
 * marks the changed rectangle invalid, and OnPaint copies that part of the view's device context
 * onto the control. Engine callbacks become .NET events, and for confirm and prompt boxes the
 * handler's answer goes back to the engine through the event args. Paint, input and focus handlers
 * check m_WebView and do nothing while it is zero. The public engine methods at the end pass
 * m_WebView as it is, so they need the handle to exist first.
 */
using NortaRix.Lib.WPF.Toolkits.MB;
using System;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace NortaRix.Lib.WPF.Toolkits
{
    /// <summary>
    /// 承载一个miniblink引擎网页视图的WinForms控件：引擎离屏绘制，控件把画面复制到自身，
    /// 并把鼠标、键盘、焦点和尺寸交给引擎
    /// </summary>
    public class MiniblinkCore : Control
    {
        /// <summary>
        /// Win32 mouse message codes, passed as the message argument of wkeFireMouseEvent;
        /// FireMouse picks the down or up code that matches the button.
        /// </summary>
        private const uint WM_MOUSEMOVE = 0x0200;
        private const uint WM_LBUTTONDOWN = 0x0201;
        private const uint WM_LBUTTONUP = 0x0202;
        private const uint WM_RBUTTONDOWN = 0x0204;
        private const uint WM_RBUTTONUP = 0x0205;
        private const uint WM_MBUTTONDOWN = 0x0207;
        private const uint WM_MBUTTONUP = 0x0208;
        /// <summary>
        /// Bit flags that MouseFlags ORs together to tell the engine which buttons and modifier
        /// keys are held; for example, left button with Shift gives 0x01 | 0x04 = 0x05.
        /// </summary>
        private const uint WKE_LBUTTON = 0x01;
        private const uint WKE_RBUTTON = 0x02;
        private const uint WKE_SHIFT = 0x04;
        private const uint WKE_CONTROL = 0x08;
        private const uint WKE_MBUTTON = 0x10;
        /// <summary>
        /// GDI raster operation that copies source pixels straight to the destination, with no
        /// blending; used by the BitBlt in OnPaint.
        /// </summary>
        private const int SRCCOPY = 0x00CC0020;

        /// <summary>
        /// Copies a width-by-height block of pixels from one device context to another; OnPaint
        /// uses it to move the engine's rendered pixels onto the control's surface.
        /// </summary>
        [DllImport("gdi32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool BitBlt(IntPtr hdcDest, int xDest, int yDest, int width, int height, IntPtr hdcSrc, int xSrc, int ySrc, int rop);

        /// <summary>
        /// Engine view handle: zero until OnHandleCreated creates it and zero again after Dispose
        /// destroys it, which is the state the paint, input and focus handlers test before touching
        /// the engine.
        /// </summary>
        private IntPtr m_WebView;
        /// <summary>
        /// Last value given to Path, kept so that a value assigned before the view exists can still
        /// be loaded in OnHandleCreated.
        /// </summary>
        private string m_Path;
        /// <summary>
        /// Child label that OnSizeChanged and ShowWaiter keep centred; it is hidden until
        /// ShowWaiter(true).
        /// </summary>
        private readonly Label m_Waiter;
        /// <summary>
        /// Child label docked along the bottom edge; ShowTip sets its text, colour and visibility.
        /// </summary>
        private readonly Label m_Tip;

        // The engine keeps these callbacks for the life of the view, so they are held here.
        private readonly wkePaintUpdatedCallback m_PaintUpdated;
        private readonly wkeDocumentReady2Callback m_DocumentReady;
        private readonly wkeLoadingFinishCallback m_LoadingFinish;
        private readonly wkeTitleChangedCallback m_TitleChanged;
        private readonly wkeURLChangedCallback m_URLChanged;
        private readonly wkeLoadUrlBeginCallback m_LoadUrlBegin;
        private readonly wkeLoadUrlEndCallback m_LoadUrlEnd;
        private readonly wkeAlertBoxCallback m_AlertBox;
        private readonly wkeConfirmBoxCallback m_ConfirmBox;
        private readonly wkePromptBoxCallback m_PromptBox;

        /// <summary>
        /// Loaded is raised at the end of engine setup, just before a pending Path is loaded;
        /// Unloaded is raised when the window handle is destroyed.
        /// </summary>
        public event EventHandler Loaded;
        public event EventHandler Unloaded;
        /// <summary>
        /// Raised from the callback delegates built in the constructor; ConfirmBox and PromptBox
        /// handlers answer the engine by setting fields on their args.
        /// </summary>
        public event EventHandler<DocumentReadyEventArgs> OnDocumentReady;
        public event EventHandler<LoadingFinishEventArgs> OnLoadingFinish;
        public event EventHandler<TitleChangeEventArgs> OnTitleChange;
        public event EventHandler<UrlChangeEventArgs> OnURLChange;
        public event EventHandler<LoadUrlBeginEventArgs> OnLoadUrlBegin;
        public event EventHandler<LoadUrlEndEventArgs> OnLoadUrlEnd;
        public event EventHandler<AlertBoxEventArgs> OnAlertBox;
        public event EventHandler<ConfirmBoxEventArgs> OnConfirmBox;
        public event EventHandler<PromptBoxEventArgs> OnPromptBox;

        /// <summary>
        /// Sets up painting and the two child labels and builds the callback delegates, but creates
        /// no engine view; that waits for the window handle.
        /// </summary>
        public MiniblinkCore()
        {
            // UserPaint with AllPaintingInWmPaint keeps all drawing in OnPaint, so the copied page
            // is not painted over by a separate background erase; Selectable lets the control take
            // focus, so key events reach it.
            SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.Selectable, true);
            m_Waiter = new Label { AutoSize = true, Text = "加载中...", Visible = false };
            m_Tip = new Label { Dock = DockStyle.Bottom, TextAlign = ContentAlignment.MiddleCenter, Visible = false };
            Controls.Add(m_Waiter);
            Controls.Add(m_Tip);

            // The engine reports the rectangle it has just redrawn; invalidating only that area
            // makes OnPaint copy only that area. The hdc argument is ignored because OnPaint reads
            // the view DC itself.
            m_PaintUpdated = (view, param, hdc, x, y, cx, cy) => Invalidate(new Rectangle(x, y, cx, cy));
            m_DocumentReady = (view, param, frameId) => OnDocumentReady?.Invoke(this, new DocumentReadyEventArgs(frameId));
            // url and failedReason pass through WkeString, so either may reach handlers as null
            // when the engine gives a zero handle.
            m_LoadingFinish = (view, param, url, result, failedReason) =>
                OnLoadingFinish?.Invoke(this, new LoadingFinishEventArgs(WkeString(url), result, WkeString(failedReason)));
            m_TitleChanged = (view, param, title) => OnTitleChange?.Invoke(this, new TitleChangeEventArgs(WkeString(title)));
            m_URLChanged = (view, param, url) => OnURLChange?.Invoke(this, new UrlChangeEventArgs(WkeString(url)));
            m_LoadUrlBegin = (view, param, url, job) =>
            {
                // This URL is read directly as UTF-8 text instead of through WkeString.
                OnLoadUrlBegin?.Invoke(this, new LoadUrlBeginEventArgs(MB.Help.PtrToStringUTF8(url), job));
                // false lets the engine go on with the request.
                return false;
            };
            // The response buffer and its length are not passed on; handlers get only the URL and
            // the engine's job handle.
            m_LoadUrlEnd = (view, param, url, job, buf, len) => OnLoadUrlEnd?.Invoke(this, new LoadUrlEndEventArgs(MB.Help.PtrToStringUTF8(url), job));
            m_AlertBox = (view, param, msg) => OnAlertBox?.Invoke(this, new AlertBoxEventArgs(WkeString(msg)));
            m_ConfirmBox = (view, param, msg) =>
            {
                // Result starts false, so with no handler attached the engine is told the box was
                // declined.
                var e = new ConfirmBoxEventArgs(WkeString(msg));
                OnConfirmBox?.Invoke(this, e);
                return e.Result;
            };
            m_PromptBox = (view, param, msg, defaultResult, result) =>
            {
                var e = new PromptBoxEventArgs(WkeString(msg), WkeString(defaultResult));
                OnPromptBox?.Invoke(this, e);
                // With no handler, Result stays false and the engine's result string is left
                // untouched; a true Result with a null ResultString still returns true but writes
                // no text.
                if (e.Result && e.ResultString != null)
                {
                    // Writes the handler's text into the engine's result string; the length given
                    // is the .NET string length in UTF-16 characters.
                    MiniblinkApi.wkeSetStringW(result, e.ResultString, e.ResultString.Length);
                }
                return e.Result;
            };
        }

        /// <summary>
        /// Turns an engine string handle into a .NET string by reading its UTF-16 buffer; a zero
        /// handle gives null without calling the engine.
        /// </summary>
        private static string WkeString(IntPtr str)
        {
            return str == IntPtr.Zero ? null : Marshal.PtrToStringUni(MiniblinkApi.wkeGetStringW(str));
        }

        /// <summary>
        /// Url或本地文件路径：设置即加载，存在的本地文件按文件加载，其它按Url；空值不加载
        /// </summary>
        public string Path
        {
            get { return m_Path; }
            set
            {
                // The value is stored first and loaded only when a view exists, so Path can be set
                // before the handle is created and OnHandleCreated loads it then.
                m_Path = value;
                if (m_WebView != IntPtr.Zero)
                {
                    LoadPath();
                }
            }
        }

        private void LoadPath()
        {
            // Null, empty or whitespace-only paths load nothing and leave the current page as it
            // is.
            if (string.IsNullOrWhiteSpace(m_Path))
            {
                return;
            }
            // A path that names an existing file goes to LoadFile; anything else goes to LoadUrl,
            // including a relative name that File.Exists cannot find from the current directory.
            if (File.Exists(m_Path))
            {
                LoadFile(m_Path);
            }
            else
            {
                LoadUrl(m_Path);
            }
        }

        #region 生命周期

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            // In the designer the control stays a plain control; if a view already exists, a
            // recreated handle keeps it instead of building a second one.
            if (DesignMode || m_WebView != IntPtr.Zero)
            {
                return;
            }
            // Engine initialization runs before wkeCreateWebView, every time a control creates its
            // view.
            MiniblinkBrowser.wkeInitialize(null);
            m_WebView = MiniblinkApi.wkeCreateWebView();
            // Binds the view to this control's window, then gives it the control's current size so
            // its first rendering matches.
            MiniblinkApi.wkeSetHandle(m_WebView, Handle);
            MiniblinkApi.wkeResize(m_WebView, Width, Height);
            // Each callback is registered from a held delegate field with a zero user parameter,
            // which is why every lambda ignores its param argument.
            MiniblinkApi.wkeOnPaintUpdated(m_WebView, m_PaintUpdated, IntPtr.Zero);
            MiniblinkApi.wkeOnDocumentReady2(m_WebView, m_DocumentReady, IntPtr.Zero);
            MiniblinkApi.wkeOnLoadingFinish(m_WebView, m_LoadingFinish, IntPtr.Zero);
            MiniblinkApi.wkeOnTitleChanged(m_WebView, m_TitleChanged, IntPtr.Zero);
            MiniblinkApi.wkeOnURLChanged(m_WebView, m_URLChanged, IntPtr.Zero);
            MiniblinkApi.wkeOnLoadUrlBegin(m_WebView, m_LoadUrlBegin, IntPtr.Zero);
            MiniblinkApi.wkeOnLoadUrlEnd(m_WebView, m_LoadUrlEnd, IntPtr.Zero);
            MiniblinkApi.wkeOnAlertBox(m_WebView, m_AlertBox, IntPtr.Zero);
            MiniblinkApi.wkeOnConfirmBox(m_WebView, m_ConfirmBox, IntPtr.Zero);
            MiniblinkApi.wkeOnPromptBox(m_WebView, m_PromptBox, IntPtr.Zero);
            // Loaded fires only after all callbacks are registered, so handlers can call engine
            // methods and will receive the events of any load they start.
            Loaded?.Invoke(this, EventArgs.Empty);
            // A Path set before the view existed is loaded now.
            LoadPath();
        }

        protected override void OnHandleDestroyed(EventArgs e)
        {
            // Raised before the base handling, while the handle still exists; the engine view
            // itself is destroyed only in Dispose.
            Unloaded?.Invoke(this, EventArgs.Empty);
            base.OnHandleDestroyed(e);
        }

        protected override void Dispose(bool disposing)
        {
            // Not from the finalizer: the view belongs to the UI thread.
            if (disposing && m_WebView != IntPtr.Zero)
            {
                MiniblinkApi.wkeDestroyWebView(m_WebView);
                // Zeroing the handle sends later paint calls to default painting, stops input from
                // reaching the engine, and makes a repeated Dispose skip the destroy.
                m_WebView = IntPtr.Zero;
            }
            base.Dispose(disposing);
        }

        #endregion

        #region 绘制与输入

        protected override void OnPaint(PaintEventArgs e)
        {
            if (m_WebView == IntPtr.Zero)
            {
                // Without a view (in the designer or before the handle exists), the default
                // painting shows only the background.
                base.OnPaint(e);
                return;
            }
            // Only the clip rectangle is copied, at the same coordinates in both DCs; for example,
            // if only (10,20,100,50) is invalid, that 100x50 block is copied from (10,20) in the
            // view to (10,20) on the control.
            Rectangle r = e.ClipRectangle;
            IntPtr hdc = e.Graphics.GetHdc();
            BitBlt(hdc, r.X, r.Y, r.Width, r.Height, MiniblinkApi.wkeGetViewDC(m_WebView), r.X, r.Y, SRCCOPY);
            // The HDC taken from Graphics must be released before that Graphics is used again, so
            // it is released right after the copy.
            e.Graphics.ReleaseHdc(hdc);
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            // A minimized or collapsed control has zero width or height; such a size is not passed
            // to the engine, so the view keeps its last real size.
            if (m_WebView != IntPtr.Zero && Width > 0 && Height > 0)
            {
                MiniblinkApi.wkeResize(m_WebView, Width, Height);
            }
            // The waiter is re-centred on every resize, even while hidden; for example, an 800x600
            // control with an 80x20 label places it at (360, 290).
            m_Waiter.Location = new Point((Width - m_Waiter.Width) / 2, (Height - m_Waiter.Height) / 2);
        }

        /// <summary>
        /// Combines the given buttons with the keyboard modifiers held right now, read from
        /// ModifierKeys; for example, left and middle buttons with Ctrl give 0x01 | 0x10 | 0x08 =
        /// 0x19.
        /// </summary>
        private static uint MouseFlags(MouseButtons buttons)
        {
            uint flags = 0;
            if ((buttons & MouseButtons.Left) != 0) flags |= WKE_LBUTTON;
            if ((buttons & MouseButtons.Right) != 0) flags |= WKE_RBUTTON;
            if ((buttons & MouseButtons.Middle) != 0) flags |= WKE_MBUTTON;
            if ((ModifierKeys & Keys.Shift) != 0) flags |= WKE_SHIFT;
            if ((ModifierKeys & Keys.Control) != 0) flags |= WKE_CONTROL;
            return flags;
        }

        private void FireMouse(MouseEventArgs e, uint left, uint right, uint middle)
        {
            // Picks the message for the button that changed; XButton1, XButton2 or None give 0,
            // and then nothing is sent. The flags come from MouseButtons, the buttons held at call
            // time.
            uint message = e.Button == MouseButtons.Left ? left : e.Button == MouseButtons.Right ? right : e.Button == MouseButtons.Middle ? middle : 0;
            if (m_WebView != IntPtr.Zero && message != 0)
            {
                MiniblinkApi.wkeFireMouseEvent(m_WebView, message, e.X, e.Y, MouseFlags(MouseButtons));
            }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            // Focusing first makes OnGotFocus call wkeSetFocus before the press reaches the page,
            // so a clicked input field can receive keys.
            Focus();
            FireMouse(e, WM_LBUTTONDOWN, WM_RBUTTONDOWN, WM_MBUTTONDOWN);
            base.OnMouseDown(e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            FireMouse(e, WM_LBUTTONUP, WM_RBUTTONUP, WM_MBUTTONUP);
            base.OnMouseUp(e);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (m_WebView != IntPtr.Zero)
            {
                MiniblinkApi.wkeFireMouseEvent(m_WebView, WM_MOUSEMOVE, e.X, e.Y, MouseFlags(e.Button));
                // After each move, the engine's cursor type for the point under the mouse is
                // turned into a WinForms cursor, so the pointer follows the page.
                Cursor = ViewCursor(MiniblinkApi.wkeGetCursorInfoType(m_WebView));
            }
            base.OnMouseMove(e);
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            if (m_WebView != IntPtr.Zero)
            {
                // Delta is passed as WinForms reports it, which is 120 per wheel notch, positive
                // when the wheel turns away from the user.
                MiniblinkApi.wkeFireMouseWheelEvent(m_WebView, e.X, e.Y, e.Delta, MouseFlags(MouseButtons));
            }
            base.OnMouseWheel(e);
        }

        /// <summary>
        /// The engine's WkeCursorInfoType: 1 cross, 2 hand, 3 I-beam, 4 wait, 5 help, 6-19 the
        /// resize cursors, 29 move; the others show the arrow.
        /// </summary>
        private static Cursor ViewCursor(int type)
        {
            switch (type)
            {
                case 1: return Cursors.Cross;
                case 2: return Cursors.Hand;
                case 3: return Cursors.IBeam;
                case 4: return Cursors.WaitCursor;
                case 5: return Cursors.Help;
                case 6: case 13: case 15: return Cursors.SizeWE;
                case 7: case 10: case 14: return Cursors.SizeNS;
                case 8: case 12: case 16: return Cursors.SizeNESW;
                case 9: case 11: case 17: return Cursors.SizeNWSE;
                case 18: return Cursors.VSplit;
                case 19: return Cursors.HSplit;
                case 29: return Cursors.SizeAll;
                default: return Cursors.Default;
            }
        }

        protected override bool IsInputKey(Keys keyData)
        {
            // Arrows, Tab and Enter go to the page instead of moving the focus.
            return true;
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (m_WebView != IntPtr.Zero)
            {
                // KeyValue is the virtual-key code; extra flags are sent as 0 and the system-key
                // argument as false. Handled takes the engine's answer, so a key the page uses
                // counts as handled for later listeners.
                e.Handled = MiniblinkApi.wkeFireKeyDownEvent(m_WebView, (uint)e.KeyValue, 0, false);
            }
            base.OnKeyDown(e);
        }

        protected override void OnKeyUp(KeyEventArgs e)
        {
            if (m_WebView != IntPtr.Zero)
            {
                e.Handled = MiniblinkApi.wkeFireKeyUpEvent(m_WebView, (uint)e.KeyValue, 0, false);
            }
            base.OnKeyUp(e);
        }

        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            if (m_WebView != IntPtr.Zero)
            {
                // KeyPress carries the typed character, which the page uses for text input;
                // KeyDown and KeyUp carry only key codes.
                e.Handled = MiniblinkApi.wkeFireKeyPressEvent(m_WebView, e.KeyChar, 0, false);
            }
            base.OnKeyPress(e);
        }

        protected override void OnGotFocus(EventArgs e)
        {
            if (m_WebView != IntPtr.Zero)
            {
                // Keeps the engine's focus state in step with the control's focus, so the page
                // shows its caret and takes typing only while the control is focused.
                MiniblinkApi.wkeSetFocus(m_WebView);
            }
            base.OnGotFocus(e);
        }

        protected override void OnLostFocus(EventArgs e)
        {
            if (m_WebView != IntPtr.Zero)
            {
                MiniblinkApi.wkeKillFocus(m_WebView);
            }
            base.OnLostFocus(e);
        }

        #endregion

        #region 提示

        /// <summary>
        /// 显示或隐藏加载提示
        /// </summary>
        public void ShowWaiter(bool show)
        {
            // Re-centred here as well, because the label's size or the control's size may have
            // changed since the last resize.
            m_Waiter.Location = new Point((Width - m_Waiter.Width) / 2, (Height - m_Waiter.Height) / 2);
            m_Waiter.Visible = show;
        }

        /// <summary>
        /// 显示或隐藏一行提示文字，isError时以红色显示
        /// </summary>
        public void ShowTip(bool show, string text, bool isError)
        {
            m_Tip.Text = text;
            // A tip that is not an error takes the control's own ForeColor at the time of the
            // call.
            m_Tip.ForeColor = isError ? Color.Red : ForeColor;
            m_Tip.Visible = show;
        }

        #endregion

        #region 引擎方法

        public void LoadUrl(string url) => MiniblinkApi.wkeLoadURLW(m_WebView, url);

        public void LoadFile(string fileName) => MiniblinkApi.wkeLoadFileW(m_WebView, fileName);

        public void LoadHTML(string html) => MiniblinkApi.wkeLoadHTMLW(m_WebView, html);

        /// <summary>
        /// postData.Length is read before the engine is called, so a null array throws
        /// NullReferenceException and nothing is posted.
        /// </summary>
        public void PostUrl(string url, byte[] postData) => MiniblinkApi.wkePostURLW(m_WebView, url, postData, postData.Length);

        public void LoadHtmlWithBaseUrl(string html, string baseURL) => MiniblinkApi.wkeLoadHtmlWithBaseUrl(m_WebView, html, baseURL);

        public void StopLoading() => MiniblinkApi.wkeStopLoading(m_WebView);

        public void Reload() => MiniblinkApi.wkeReload(m_WebView);

        public void GoToOffset(int offset) => MiniblinkApi.wkeGoToOffset(m_WebView, offset);

        public void GoToIndex(int index) => MiniblinkApi.wkeGoToIndex(m_WebView, index);

        public int GetId() => MiniblinkApi.wkeGetWebviewId(m_WebView);

        /// <summary>
        /// Takes an id, not m_WebView, so it can check any view whose id came from GetId.
        /// </summary>
        public bool IsWebviewAlive(int webViewId) => MiniblinkApi.wkeIsWebviewAlive(webViewId);

        /// <summary>
        /// URL strings from the engine are read as UTF-8, the same as GetURL, GetFrameURL and
        /// GetUserAgent.
        /// </summary>
        public string GetDocumentCompleteURL(IntPtr frameId, string partialURL) => MB.Help.PtrToStringUTF8(MiniblinkApi.wkeGetDocumentCompleteURL(m_WebView, frameId, partialURL));

        public string GetURL() => MB.Help.PtrToStringUTF8(MiniblinkApi.wkeGetURL(m_WebView));

        public string GetFrameURL(IntPtr frameId) => MB.Help.PtrToStringUTF8(MiniblinkApi.wkeGetFrameUrl(m_WebView, frameId));

        public void GC(int delayMs) => MiniblinkApi.wkeGC(m_WebView, delayMs);

        public void SetViewProxy(wkeProxy proxy) => MiniblinkApi.wkeSetViewProxy(m_WebView, ref proxy);

        public void Sleep() => MiniblinkApi.wkeSleep(m_WebView);

        public void Wake() => MiniblinkApi.wkeWake(m_WebView);

        public void SetUserAgent(string userAgent) => MiniblinkApi.wkeSetUserAgentW(m_WebView, userAgent);

        public string GetUserAgent() => MB.Help.PtrToStringUTF8(MiniblinkApi.wkeGetUserAgent(m_WebView));

        public bool CanGoBack() => MiniblinkApi.wkeCanGoBack(m_WebView);

        public bool GoBack() => MiniblinkApi.wkeGoBack(m_WebView);

        public bool CanGoForward() => MiniblinkApi.wkeCanGoForward(m_WebView);

        public bool GoForward() => MiniblinkApi.wkeGoForward(m_WebView);

        public void EditorSelectAll() => MiniblinkApi.wkeEditorSelectAll(m_WebView);

        public void EditorUnSelect() => MiniblinkApi.wkeEditorUnSelect(m_WebView);

        public void EditorCopy() => MiniblinkApi.wkeEditorCopy(m_WebView);

        public void EditorCut() => MiniblinkApi.wkeEditorCut(m_WebView);

        public void EditorPaste() => MiniblinkApi.wkeEditorPaste(m_WebView);

        public void EditorDelete() => MiniblinkApi.wkeEditorDelete(m_WebView);

        public void EditorUndo() => MiniblinkApi.wkeEditorUndo(m_WebView);

        public void EditorRedo() => MiniblinkApi.wkeEditorRedo(m_WebView);

        /// <summary>
        /// Cookie text is read as UTF-16, unlike the UTF-8 URL getters.
        /// </summary>
        public string GetCookie() => Marshal.PtrToStringUni(MiniblinkApi.wkeGetCookieW(m_WebView));

        public void SetCookie(string url, string cookie) => MiniblinkApi.wkeSetCookie(m_WebView, url, cookie);

        public void SetCookieJarPath(string path) => MiniblinkApi.wkeSetCookieJarPath(m_WebView, path);

        public void SetCookieJarFullPath(string fileName) => MiniblinkApi.wkeSetCookieJarFullPath(m_WebView, fileName);

        public void SetLocalStorageFullPath(string path) => MiniblinkApi.wkeSetLocalStorageFullPath(m_WebView, path);

        public void AddPluginDirectory(string path) => MiniblinkApi.wkeAddPluginDirectory(m_WebView, path);

        public void SetFocus() => MiniblinkApi.wkeSetFocus(m_WebView);

        public void KillFocus() => MiniblinkApi.wkeKillFocus(m_WebView);

        public JsValue RunJS(string javaScript) => new JsValue(MiniblinkApi.wkeRunJSW(m_WebView, javaScript));

        /// <summary>
        /// frameId can come from GetMainFrameId or from DocumentReadyEventArgs.Frame.
        /// </summary>
        public JsValue RunJsByFrame(IntPtr frameId, string javaScript, bool isInClosure) => new JsValue(MiniblinkApi.wkeRunJsByFrame(m_WebView, frameId, javaScript, isInClosure));

        public void SetMediaVolume(float volume) => MiniblinkApi.wkeSetMediaVolume(m_WebView, volume);

        /// <summary>
        /// The argument is not used: the engine reports the view's volume.
        /// </summary>
        public float GetMediaVolume(float volume) => MiniblinkApi.wkeGetMediaVolume(m_WebView);

        public IntPtr GlobalExec() => MiniblinkApi.wkeGlobalExec(m_WebView);

        public IntPtr GetGlobalExecByFrame(IntPtr frameId) => MiniblinkApi.wkeGetGlobalExecByFrame(m_WebView, frameId);

        public void SetEditable(bool editable) => MiniblinkApi.wkeSetEditable(m_WebView, editable);

        public void SetCspCheckEnable(bool enable) => MiniblinkApi.wkeSetCspCheckEnable(m_WebView, enable);

        public void SetNetInterface(string netInterface) => MiniblinkApi.wkeSetViewNetInterface(m_WebView, netInterface);

        public void SetLanguage(string language) => MiniblinkApi.wkeSetLanguage(m_WebView, language);

        public void SetNpapiPluginsEnabled(bool isEnabled) => MiniblinkApi.wkeSetNpapiPluginsEnabled(m_WebView, isEnabled);

        /// <summary>
        /// The returned handle can be used as frameId in RunJsByFrame, GetFrameURL and
        /// GetGlobalExecByFrame.
        /// </summary>
        public IntPtr GetMainFrameId() => MiniblinkApi.wkeWebFrameGetMainFrame(m_WebView);

        #endregion
    }
}
