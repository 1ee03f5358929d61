/*
 * Hosts pages in a Frame driven by the bindable PageSource address. A new address is normalized
 * and looked up first in the back stack, then in the forward stack; a match is reached by stepping
 * through the journal, otherwise Source is set, and PageSourceChanged bubbles up afterwards. The
 * frame owns its journal and hides the navigation bar. Pages that are not KeepAlive are disposed
 * as they are left, and closing the host window queues a cleanup that empties the back stack.
 */
using NortaRix.Lib.WPF.Helpers;
using System;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;
using System.Windows.Navigation;
using System.Windows.Threading;

namespace NortaRix.Lib.WPF.Toolkits
{
    public class HostFrame : Frame
    {
        /// <summary>
        /// The first value, when the old one is null, is handled later at Background priority on
        /// the dispatcher; every later change is handled during the property change itself.
        /// </summary>
        public static readonly DependencyProperty PageSourceProperty = DependencyProperty.Register("PageSource", typeof(Uri), typeof(HostFrame), new PropertyMetadata((dd, ee) =>
        {
            var self = dd as HostFrame;
            if (ee.OldValue == null)
            {
                dd.Dispatcher.BeginInvoke(new Action(() =>
                {
                    self.OnPageSourceChanged(ee.OldValue as Uri, ee.NewValue as Uri);
                }), DispatcherPriority.Background);
            }
            else
            {
                self.OnPageSourceChanged(ee.OldValue as Uri, ee.NewValue as Uri);
            }
        }));

        /// <summary>
        /// Raised after each non-null PageSource has been handled; a null address clears Source
        /// without raising it.
        /// </summary>
        public static readonly RoutedEvent PageSourceChangedEvent = EventManager.RegisterRoutedEvent("PageSourceChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(HostFrame));

        public Uri PageSource
        {
            get => (Uri) GetValue(PageSourceProperty);
            set => SetValue(PageSourceProperty, value);
        }

        public event RoutedEventHandler PageSourceChanged
        {
            add => AddHandler(PageSourceChangedEvent, value);
            remove => RemoveHandler(PageSourceChangedEvent, value);
        }

        /// <summary>
        /// Lets any element on the route, not only a HostFrame, listen for the bubbling event.
        /// </summary>
        public static void AddPageSourceChangedHandler(UIElement element, RoutedEventHandler handler)
        {
            element.AddHandler(PageSourceChangedEvent, handler);
        }

        public static void RemovePageSourceChangedHandler(UIElement element, RoutedEventHandler handler)
        {
            element.RemoveHandler(PageSourceChangedEvent, handler);
        }

        public HostFrame()
        {
            NavigationUIVisibility = NavigationUIVisibility.Hidden;

            // Executing any of these six commands runs CommandsHandle, which only marks the
            // command handled, so its routing stops at this frame.
            CommandBindings.Add(new CommandBinding(NavigationCommands.BrowseBack, CommandsHandle));
            CommandBindings.Add(new CommandBinding(NavigationCommands.BrowseForward, CommandsHandle));
            CommandBindings.Add(new CommandBinding(NavigationCommands.BrowseStop, CommandsHandle));
            CommandBindings.Add(new CommandBinding(NavigationCommands.IncreaseZoom, CommandsHandle));
            CommandBindings.Add(new CommandBinding(NavigationCommands.DecreaseZoom, CommandsHandle));
            CommandBindings.Add(new CommandBinding(NavigationCommands.BrowseHome, CommandsHandle));

            // The handler unhooks itself, so the window's Closed event is subscribed at most once
            // per frame.
            Loaded += HostFrame_Loaded;

            // With its own journal, the back and forward stacks searched in OnPageSourceChanged
            // belong to this frame alone.
            JournalOwnership = JournalOwnership.OwnsJournal;
        }

        void HostFrame_Loaded(object sender, RoutedEventArgs e)
        {
            Loaded -= HostFrame_Loaded;
            var win = Window.GetWindow(this);
            if (win != null)
            {
                win.Closed += Win_Closed;
            }
        }

        private void Win_Closed(object sender, System.EventArgs e)
        {
            (sender as Window).Closed -= Win_Closed;

            // Cleanup is queued at Normal priority through UIHelper.BeginInvokeOnUI: command
            // bindings and attached behaviors are dropped, the content goes to LibHelper.Dispose,
            // and the back stack is drained.
            UIHelper.BeginInvokeOnUI(() =>
            {
                CommandBindings.Clear();
                Interaction.GetBehaviors(this)?.Detach();
                Interaction.GetBehaviors(this)?.Clear();
                LibHelper.Dispose(Content);
                if (BackStack != null)
                {
                    // RemoveBackEntry returns null once the back stack is empty, which ends the
                    // loop.
                    while (RemoveBackEntry() != null)
                    {
                    }
                }
            }, DispatcherPriority.Normal);
        }

        static void CommandsHandle(object sender, ExecutedRoutedEventArgs args)
        {
            args.Handled = true;
        }

        protected virtual void OnPageSourceChanged(Uri oldUri, Uri newUri)
        {
            if (newUri == null)
            {
                Source = newUri;
                return;
            }

            // The part before the first "?" is lowercased, the query from "?" on is URL-decoded
            // with its case kept, and a leading "/" is then dropped; with no "?" or only a
            // trailing one the whole string is lowercased. Example: "/Pages/Home.xaml?id=A%20B"
            // becomes "pages/home.xaml?id=A B".
            var tsource = newUri.OriginalString?.Trim();
            var i = tsource.IndexOf("?");
            if (i > -1 && i < tsource.Length - 1)
            {
                var _part = tsource.Substring(i, tsource.Length - i);
                _part = System.Web.HttpUtility.UrlDecode(_part);
                tsource = tsource.Substring(0, i).ToLower() + _part;
            }
            else
            {
                tsource = tsource.ToLower();
            }

            if (tsource.StartsWith("/"))
            {
                tsource = tsource.Remove(0, 1);
            }

            // The back stack is enumerated newest first. Its entries are URL-decoded like the
            // address, lose a leading "/" and are compared case-insensitively with it.
            if (BackStack != null)
            {
                // 注意：存在 BackStack 使用默认 Back 不能触发页面更新的问题
                int i_source_back = -1;
                // i_bd ends as the match index plus one, the number of GoBack steps made; a match
                // at index 1 gives two steps.
                int i_bd = 0;
                string backSource = "";

                foreach (JournalEntry v in BackStack)
                {
                    backSource = System.Web.HttpUtility.UrlDecode(v.Source.OriginalString);
                    if (backSource.StartsWith("/"))
                    {
                        backSource = backSource.Remove(0, 1);
                    }

                    if (i_source_back == -1 && string.Equals(backSource, tsource, StringComparison.OrdinalIgnoreCase))
                    {
                        i_source_back = i_bd;
                        i_bd++;
                        break;
                    }

                    i_bd++;
                }

                if (i_source_back > -1)
                {
                    // Each step checks CanGoBack, so the walk stops early if the journal runs out;
                    // Source is not assigned on this path.
                    for (int i_bd_ = 0; i_bd_ < i_bd; i_bd_++)
                    {
                        if (CanGoBack)
                        {
                            GoBack();
                        }
                    }

                    RaiseEvent(new RoutedEventArgs(PageSourceChangedEvent, this));
                    return;
                }
            }

            if (ForwardStack != null)
            {
                // Unlike the back search this loop does not stop at a match: i_source_frward keeps
                // the first matching index while i_fd counts every entry. Forward entries are also
                // trimmed before decoding.
                int i_source_frward = -1;
                int i_fd = 0;
                string forwardSource = "";

                foreach (JournalEntry v in ForwardStack)
                {
                    forwardSource = System.Web.HttpUtility.UrlDecode(v.Source.OriginalString.Trim());
                    if (forwardSource.StartsWith("/"))
                    {
                        forwardSource = forwardSource.Remove(0, 1);
                    }

                    if (i_source_frward == -1 && string.Equals(forwardSource, tsource, StringComparison.OrdinalIgnoreCase))
                    {
                        i_source_frward = i_fd;
                    }

                    i_fd++;
                }

                if (i_source_frward > -1)
                {
                    // The loop starts at -1, so it makes the match index plus one GoForward calls:
                    // index 0 gives one, index 2 gives three.
                    for (int i_fd_ = -1; i_fd_ < i_source_frward; i_fd_++)
                    {
                        if (CanGoForward)
                        {
                            GoForward();
                        }
                    }

                    RaiseEvent(new RoutedEventArgs(PageSourceChangedEvent, this));
                    return;
                }
            }

            // Without a journal match the original newUri, not the normalized string, is assigned
            // to Source.
            Source = newUri;
            RaiseEvent(new RoutedEventArgs(PageSourceChangedEvent, this));
        }


        protected override void OnContentChanged(object oldContent, object newContent)
        {
            base.OnContentChanged(oldContent, newContent);

            // base.OnContentChanged runs first. Leaving a page that is not KeepAlive removes the
            // newest back entry, passes the page to LibHelper.Dispose and clears its PageAttach
            // requests value.
            if (oldContent is Page page && !page.KeepAlive)
            {
                // oldContent 是非缓存的 Page
                RemoveBackEntry();
                LibHelper.Dispose(page);
                PageAttach.SetRequestsProperty(page, null);
            }

            if (newContent is Page && Source != null)
            {
                // newContent 是 Page
                // Source 保存的是请求的路径
                var self = newContent as Page;
                string source = Source.OriginalString;
                // A KeepAlive page can come back as the same instance, so it is given a requests
                // value only when it has none and later visits keep the first value; any other
                // page is always given the value for the current Source.
                if (self.KeepAlive)
                {
                    // KeepAlive 属性为 true
                    if (PageAttach.GetRequestsProperty(self) == null)
                    {
                        PageAttach.SetRequestsProperty(self, LibHelper.GetUriRequests(source));
                    }
                }
                else
                {
                    PageAttach.SetRequestsProperty(self, LibHelper.GetUriRequests(source));
                }
            }
        }
    }
}
