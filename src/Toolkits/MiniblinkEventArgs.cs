/*
 * MiniblinkCore builds these objects from engine callback data and passes them to its event
 * handlers; MiniblinkBrowser then wraps the same objects in WPF routed args. Most are read-only
 * records. The confirm and prompt args hold writable answers that MiniblinkCore reads back after
 * the event is raised, and FailedReason is writable so a handler can reword it. Routed args keep a
 * reference to the core args as Value instead of copying fields, so a change made through Value
 * shows on the original object.
 */
using NortaRix.Lib.WPF.Models;
using NortaRix.Lib.WPF.Toolkits.MB;
using System;
using System.Windows;

namespace NortaRix.Lib.WPF.Toolkits
{
    // The events of MiniblinkCore, each raised from the engine's callback of that purpose.

    public class DocumentReadyEventArgs : EventArgs
    {
        /// <summary>
        /// Frame is the engine's handle for the frame that became ready; comparing it with
        /// GetMainFrameId tells the main frame apart from sub-frames.
        /// </summary>
        public DocumentReadyEventArgs(IntPtr frame) { Frame = frame; }
        public IntPtr Frame { get; }
    }

    public class LoadingFinishEventArgs : EventArgs
    {
        /// <summary>
        /// url and failedReason may be null, because MiniblinkCore converts zero engine handles to
        /// null.
        /// </summary>
        public LoadingFinishEventArgs(string url, wkeLoadingResult loadingResult, string failedReason)
        {
            Url = url;
            LoadingResult = loadingResult;
            FailedReason = failedReason;
        }
        public string Url { get; }
        public wkeLoadingResult LoadingResult { get; }
        /// <summary>
        /// Settable so that a FailedReasonTranslate handler can replace the reason text.
        /// </summary>
        public string FailedReason { get; set; }
    }

    public class TitleChangeEventArgs : EventArgs
    {
        public TitleChangeEventArgs(string title) { Title = title; }
        public string Title { get; }
    }

    public class UrlChangeEventArgs : EventArgs
    {
        public UrlChangeEventArgs(string url) { Url = url; }
        public string Url { get; }
    }

    public class LoadUrlBeginEventArgs : EventArgs
    {
        /// <summary>
        /// Job is the engine's raw handle for this request, passed on unchanged.
        /// </summary>
        public LoadUrlBeginEventArgs(string url, IntPtr job) { Url = url; Job = job; }
        public string Url { get; }
        public IntPtr Job { get; }
    }

    public class LoadUrlEndEventArgs : EventArgs
    {
        public LoadUrlEndEventArgs(string url, IntPtr job) { Url = url; Job = job; }
        public string Url { get; }
        public IntPtr Job { get; }
    }

    public class AlertBoxEventArgs : EventArgs
    {
        public AlertBoxEventArgs(string msg) { Msg = msg; }
        public string Msg { get; }
    }

    /// <summary>
    /// Result is what the engine gets back.
    /// </summary>
    public class ConfirmBoxEventArgs : EventArgs
    {
        public ConfirmBoxEventArgs(string msg) { Msg = msg; }
        public string Msg { get; }
        /// <summary>
        /// Defaults to false, so a handler that leaves it alone declines the box.
        /// </summary>
        public bool Result { get; set; }
    }

    /// <summary>
    /// Result, and ResultString when Result is true, are what the engine gets back.
    /// </summary>
    public class PromptBoxEventArgs : EventArgs
    {
        public PromptBoxEventArgs(string msg, string defaultResultString)
        {
            Msg = msg;
            DefaultResultString = defaultResultString;
        }
        public string Msg { get; }
        public string DefaultResultString { get; }
        /// <summary>
        /// Written back to the engine only when Result is true and this is not null.
        /// </summary>
        public string ResultString { get; set; }
        public bool Result { get; set; }
    }

    // The routed events of MiniblinkBrowser: the core's args are the Value.

    public class DocumentReadyRoutedEventArgs : CommonRoutedEventArgs<DocumentReadyEventArgs>
    {
        /// <summary>
        /// Stores the same core args instance, not a copy.
        /// </summary>
        public DocumentReadyRoutedEventArgs(RoutedEvent routedEvent, object source, DocumentReadyEventArgs e) : base(routedEvent, source) { Value = e; }
    }

    public class UrlChangedRoutedEventArgs : CommonRoutedEventArgs<UrlChangeEventArgs>
    {
        public UrlChangedRoutedEventArgs(RoutedEvent routedEvent, object source, UrlChangeEventArgs e) : base(routedEvent, source) { Value = e; }
    }

    public class LoadUrlBeginRoutedEventArgs : CommonRoutedEventArgs<LoadUrlBeginEventArgs>
    {
        public LoadUrlBeginRoutedEventArgs(RoutedEvent routedEvent, object source, LoadUrlBeginEventArgs e) : base(routedEvent, source) { Value = e; }
    }

    public class LoadUrlEndRoutedEventArgs : CommonRoutedEventArgs<LoadUrlEndEventArgs>
    {
        public LoadUrlEndRoutedEventArgs(RoutedEvent routedEvent, object source, LoadUrlEndEventArgs e) : base(routedEvent, source) { Value = e; }
    }

    public class BrowserLoadedRoutedEventArgs : RoutedEventArgs
    {
        /// <summary>
        /// Carries no data beyond the routed event and its source.
        /// </summary>
        public BrowserLoadedRoutedEventArgs(RoutedEvent routedEvent, object source) : base(routedEvent, source) { }
    }

    /// <summary>
    /// A handler that changes Value.FailedReason changes the tip that MiniblinkBrowser shows.
    /// </summary>
    public class FailedReasonTranslateEventArgs : CommonRoutedEventArgs<LoadingFinishEventArgs>
    {
        public FailedReasonTranslateEventArgs(RoutedEvent routedEvent, object source, LoadingFinishEventArgs e) : base(routedEvent, source) { Value = e; }
    }
}
