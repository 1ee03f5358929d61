/*
 * Pages a tab strip by collapsing the tab items that don't fit and keeping a visible window of
 * consecutive tabs that previous and next commands, or a drop-down list of all headers, move along
 * the items. The window is bounded by _scrollIndex and _lastVisibleTabIndex, and each layout pass
 * grows or trims it at its right or bottom end to fit the scroll viewer found in the template.
 * Layout passes are posted to the dispatcher after loading, a new items source or a new template,
 * so that containers exist and have been measured. A nested manager keeps one ContentControl per
 * tab alive and swaps the selected one into a templated Decorator.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Collections;
using System.Windows.Threading;

namespace NortaRix.Lib.WPF.Toolkits
{
    /// <summary>
    /// Extended TabControl that provides tabs pagination.
    /// <para>
    /// 1.Supports drop-down list of all tabs
    /// </para>
    /// <para>
    /// 2.Allows partial buttons and drop-down button visibility through <see cref="ExtendedTabControl.ShowPrevNextButtons"/> and
    /// <see cref="ExtendedTabControl.ShowDropListButton"/> properties 
    /// </para>
    /// <para>
    /// 3.Provides a way to cache unselected tabs content (contrary to default behaviour)
    /// </para>
    /// </summary>
    [TemplatePart(Name = PART_SelectedContentHost, Type = typeof(ContentPresenter))]
    [TemplatePart(Name = PART_ScrollViewerPanel, Type = typeof(ScrollViewer))]
    [TemplatePart(Name = PART_TabPanel, Type = typeof(TabPanel))]
    [TemplatePart(Name = PART_TabList, Type = typeof(ComboBox))]
    public class ExtendedTabControl : TabControl
    {
        // Templated parts names
        private const string PART_SelectedContentHost = "PART_SelectedContentHost";
        /// <summary>
        /// These names must match the element names in the control template; a part that isn't
        /// found leaves its field null, and the layout methods then return without doing anything.
        /// </summary>
        private const string PART_ScrollViewerPanel = "PART_ScrollViewerPanel";
        private const string PART_TabPanel = "PART_TabPanel";
        private const string PART_TabList = "PART_TabList";

        // Template parts
        private ComboBox _tabListComboBox;
        private ScrollViewer _scrollViewer;
        private TabPanel _tabPanel;

        // Init properties
        private int _scrollIndex;
        /// <summary>
        /// Set when the header list is rebuilt, so that the next drop-down opening rebinds the
        /// combo box to the new collection.
        /// </summary>
        private bool _newTabList;
        /// <summary>
        /// Index of the last tab in the visible window; tabs after it are collapsed. It starts at
        /// Items.Count - 1 so that the first layout pass can trim from the full set.
        /// </summary>
        private int _lastVisibleTabIndex;
        private double _tabPanelAllocatedWidth;
        private double _tabPanelAllocatedHeight;
        /// <summary>
        /// Header strings in item order, so a combo box index is also an index into Items.
        /// </summary>
        private ObservableCollection<string> _tabListValues;

        public static readonly DependencyProperty CachedContentTemplateProperty =
            DependencyProperty.Register("CachedContentTemplate", typeof(DataTemplate), typeof(ExtendedTabControl),
            new UIPropertyMetadata(null));

        /// <summary>
        /// Attached to a Decorator in the template; setting it creates or rewires the cache manager
        /// that fills that Decorator with the selected tab's cached content.
        /// </summary>
        public static readonly DependencyProperty CacheTabControlProperty =
            DependencyProperty.RegisterAttached("CacheTabControl", typeof(ExtendedTabControl), typeof(ExtendedTabControl),
            new UIPropertyMetadata(null, OnCacheTabControlPropertyChanged));

        public static readonly DependencyProperty CacheTabItemsProperty =
            DependencyProperty.Register("CacheTabItems", typeof(bool), typeof(ExtendedTabControl),
            new PropertyMetadata(false));

        public static readonly DependencyProperty ShowPrevNextButtonsProperty =
            DependencyProperty.Register("ShowPrevNextButtons", typeof(bool), typeof(ExtendedTabControl),
            new PropertyMetadata(true));

        public static readonly DependencyProperty ShowDropListButtonProperty =
            DependencyProperty.Register("ShowDropListButton", typeof(bool), typeof(ExtendedTabControl),
            new PropertyMetadata(true));

        /// <summary>
        /// Stored on each tab container, pointing to the ContentControl made for it, so a tab's
        /// content host is built only once.
        /// </summary>
        internal static readonly DependencyProperty TabItemCachedContentProperty =
            DependencyProperty.RegisterAttached("TabItemCachedContent", typeof(ContentControl), typeof(ExtendedTabControl),
            new UIPropertyMetadata(null));

        public DataTemplate CachedContentTemplate
        {
            get { return (DataTemplate)GetValue(CachedContentTemplateProperty); }
            set { SetValue(CachedContentTemplateProperty, value); }
        }

        public bool CacheTabItems
        {
            get { return (bool)GetValue(CacheTabItemsProperty); }
            set { SetValue(CacheTabItemsProperty, value); }
        }

        public bool ShowPrevNextButtons
        {
            get { return (bool)GetValue(ShowPrevNextButtonsProperty); }
            set { SetValue(ShowPrevNextButtonsProperty, value); }
        }

        public bool ShowDropListButton
        {
            get { return (bool)GetValue(ShowDropListButtonProperty); }
            set { SetValue(ShowDropListButtonProperty, value); }
        }

        /// <summary>
        /// Holds the ExtendedTabControlCacheContentManager once a Decorator has been attached; it
        /// is typed as object and cast back where used.
        /// </summary>
        internal object CacheContentManager { get; set; }

        public static ExtendedTabControl GetCacheTabControl(DependencyObject obj)
        {
            return (ExtendedTabControl)obj.GetValue(CacheTabControlProperty);
        }

        public static void SetCacheTabControl(DependencyObject obj, ExtendedTabControl value)
        {
            obj.SetValue(CacheTabControlProperty, value);
        }

        /// <summary>
        /// Does something only when the target is a Decorator and the new value is a control. On
        /// the first attach it creates the manager, which subscribes to SelectionChanged. On later
        /// attaches, such as after a new template, it moves to the new Decorator. Either way it
        /// then shows the current selection at once, so the content doesn't wait for the next
        /// selection change.
        /// </summary>
        private static void OnCacheTabControlPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            Decorator decorator = obj as Decorator;

            if (decorator == null)
                return;

            ExtendedTabControl cacheTabItemsControl = args.NewValue as ExtendedTabControl;

            if (cacheTabItemsControl != null)
            {
                ExtendedTabControlCacheContentManager contentManager =
                    cacheTabItemsControl.CacheContentManager as ExtendedTabControlCacheContentManager;

                if (contentManager == null)
                {
                    contentManager = new ExtendedTabControlCacheContentManager(cacheTabItemsControl, decorator);
                    cacheTabItemsControl.CacheContentManager = contentManager;
                }
                else
                    contentManager.ReplaceDecorator(decorator);

                contentManager.UpdateSelectedTabItemCacheContent(cacheTabItemsControl.SelectedItem);
            }
        }

        internal static ContentControl GetTabItemCachedContent(DependencyObject obj)
        {
            return (ContentControl)obj.GetValue(TabItemCachedContentProperty);
        }

        internal static void SetTabItemCachedContent(DependencyObject obj, ContentControl value)
        {
            obj.SetValue(TabItemCachedContentProperty, value);
        }

        static ExtendedTabControl()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ExtendedTabControl), new FrameworkPropertyMetadata(typeof(ExtendedTabControl)));
        }

        public ExtendedTabControl()
        {
            this.CommandBindings.Add(
                new CommandBinding(ExtendedTabControlCommands.PreviousTab, ExecutePreviousTab, CanExecutePreviousTab));
            this.CommandBindings.Add(
                new CommandBinding(ExtendedTabControlCommands.NextTab, ExecuteNextTab, CanExecuteNextTab));
            Loaded += new RoutedEventHandler(ExtendedTabControl_Loaded);
            SizeChanged += new SizeChangedEventHandler(ExtendedTabControl_SizeChanged);
        }

        /// <summary>
        /// Size changes before loading are ignored; the Loaded handler runs the first layout itself
        /// through InitDropList.
        /// </summary>
        void ExtendedTabControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (!IsLoaded)
                return;

            UpdateTabPanelLayout();
        }

        protected override void OnItemsSourceChanged(IEnumerable oldValue, IEnumerable newValue)
        {
            base.OnItemsSourceChanged(oldValue, newValue);
            InitDropList();
        }

        /// <summary>
        /// Initializes drop-down list and required data.
        /// </summary>
        void InitDropList()
        {
            // initialize all tab pages as drop-down list items
            ObservableCollection<string> tabListValues = new ObservableCollection<string>();
            // Items that aren't TabItems get a throwaway TabItem whose Header is the item itself,
            // so the list entry is the item's ToString text.
            foreach (var item in Items)
            {
                TabItem tabItem = item as TabItem;
                if (tabItem == null)
                {
                    tabItem = new TabItem();
                    tabItem.Content = item;
                    tabItem.Header = item;
                }

                tabListValues.Add(tabItem.Header.ToString());
                // Tabs collapsed by an earlier scroll are shown again, as the reset below assumes.
                if (ItemContainerGenerator.ContainerFromItem(item) is TabItem container)
                    container.Visibility = Visibility.Visible;
            }

            // The window is reset to start at the first tab and to include all tabs; the layout
            // pass then collapses the ones at the end that don't fit.
            _tabListValues = tabListValues;
            _newTabList = true;
            _scrollIndex = 0;
            _lastVisibleTabIndex = Items.Count - 1;

            if (Items.Count > 0)
            {
                // Posted at Input priority rather than run now, so that item containers have been
                // generated and measured before widths are read.
                Dispatcher.BeginInvoke(DispatcherPriority.Input, new Action(delegate
                {
                    UpdateTabPanelLayout();
                }));
            }
        }

        void ExtendedTabControl_Loaded(object sender, RoutedEventArgs e)
        {
            InitDropList();
        }

        /// <summary>
        /// Calculates the number of tabs to display. Tab items are collapsed if they don't fit into tab panel.
        /// </summary>
        void UpdateTabPanelLayout()
        {
            // Top and bottom strips page by width; left and right strips page by height.
            if (TabStripPlacement == Dock.Top || TabStripPlacement == Dock.Bottom)
            {
                UpdateTabPanelHorizontalLayout();
            }
            else
            {
                UpdateTabPanelVerticalLayout();
            }
        }

        void UpdateTabPanelHorizontalLayout()
        {
            if (Items.Count < 1 || _scrollViewer == null)
                return;

            // tab panel width is equal to scroller's viewport width
            _tabPanelAllocatedWidth = _scrollViewer.ActualWidth;

            // Lazily evaluated query; it is summed once, before either loop changes any
            // visibility.
            var visibleTabs = Items.Cast<object>().Select(x => ItemContainerGenerator.ContainerFromItem(x) as TabItem)
                .Where(x => x != null && x.Visibility == Visibility.Visible);

            // The design-time width is zero, so the first loop reveals tabs until it reaches the
            // end of the items.
            double width = !DesignerProperties.GetIsInDesignMode(this) ? visibleTabs.Sum(x => x.ActualWidth) : 0d;

            // fill the tab panel with visible tabs from left to right
            while (width < _tabPanelAllocatedWidth)
            {
                if (_lastVisibleTabIndex == Items.Count - 1)
                    break;

                _lastVisibleTabIndex++;
                TabItem tabItem = ItemContainerGenerator.ContainerFromItem(Items[_lastVisibleTabIndex]) as TabItem;
                tabItem.Visibility = Visibility.Visible;
                width += tabItem.ActualWidth;
            }
            // remove tabs that didn't fit into tab panel, from right to left
            while (width > _tabPanelAllocatedWidth && _lastVisibleTabIndex != _scrollIndex)
            {
                TabItem tabItem = ItemContainerGenerator.ContainerFromItem(Items[_lastVisibleTabIndex]) as TabItem;
                width -= tabItem.ActualWidth;
                tabItem.Visibility = Visibility.Collapsed;
                _lastVisibleTabIndex--;
            }
        }
        /// <summary>
        /// Vertical strips measure the panel's own ActualHeight instead of summing tab heights, so
        /// each visibility change is followed by UpdateLayout to refresh that height before the
        /// loop condition is tested again.
        /// </summary>
        void UpdateTabPanelVerticalLayout()
        {
            if (Items.Count < 1 || _scrollViewer == null || _tabPanel == null)
                return;

            UpdateLayout();

            _tabPanelAllocatedHeight = _scrollViewer.ActualHeight;

            while (_tabPanel.ActualHeight < _tabPanelAllocatedHeight)
            {
                if (_lastVisibleTabIndex == Items.Count - 1)
                    break;

                _lastVisibleTabIndex++;
                var container = ItemContainerGenerator.ContainerFromItem(Items[_lastVisibleTabIndex]) as TabItem;
                container.Visibility = Visibility.Visible;
                UpdateLayout();
            }
            while (_tabPanel.ActualHeight > _tabPanelAllocatedHeight && _lastVisibleTabIndex != _scrollIndex)
            {
                TabItem tabItem = ItemContainerGenerator.ContainerFromItem(Items[_lastVisibleTabIndex]) as TabItem;
                tabItem.Visibility = Visibility.Collapsed;

                _lastVisibleTabIndex--;
                UpdateLayout();
            }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            _tabPanel = Template.FindName(PART_TabPanel, this) as TabPanel;
            _scrollViewer = Template.FindName(PART_ScrollViewerPanel, this) as ScrollViewer;

            // Handlers are detached from the previous template's combo box, so a reapplied
            // template doesn't leave a second set of subscriptions.
            if (_tabListComboBox != null)
            {
                _tabListComboBox.DropDownOpened -= TabList_DropDownOpened;
                _tabListComboBox.DropDownClosed -= TabList_DropDownClosed;
            }

            _tabListComboBox = Template.FindName(PART_TabList, this) as ComboBox;

            if (_tabListComboBox != null)
            {
                // A null ItemsSource makes the next DropDownOpened bind the current header list.
                _tabListComboBox.ItemsSource = null;
                _tabListComboBox.DropDownOpened += TabList_DropDownOpened;
                _tabListComboBox.DropDownClosed += TabList_DropDownClosed;
            }

            // The new template's parts are measured only after this call returns, so the layout
            // pass is deferred.
            Dispatcher.BeginInvoke(DispatcherPriority.Input, new Action(delegate
            {
                UpdateTabPanelLayout();
            }));
        }

        /// <summary>
        /// The list is bound when the drop-down opens rather than each time it is rebuilt;
        /// _newTabList is the signal to swap in a new collection.
        /// </summary>
        void TabList_DropDownOpened(object sender, EventArgs e)
        {
            if (_tabListComboBox.ItemsSource == null || _newTabList)
            {
                _tabListComboBox.ItemsSource = _tabListValues;
                _newTabList = false;
            }
        }

        /// <summary>
        /// Navigates to a tab page, which was selected from drop-down list.
        /// </summary>
        void TabList_DropDownClosed(object sender, EventArgs e)
        {
            // A SelectedIndex of -1 means the drop-down closed without a choice.
            if (_tabListComboBox.SelectedIndex == -1)
                return;

            int index = _tabListComboBox.SelectedIndex;
            // The combo box is reset so it shows no selection, and picking the same entry again is
            // still seen as a choice.
            _tabListComboBox.SelectedIndex = -1;

            ItemContainerGenerator.ContainerFromItem(Items[index]);
            // The window scrolls one tab at a time, with a layout pass after each step, so the
            // trim or fill at the far end always matches the new start.
            if (_scrollIndex > index)
            {
                // Scrolling left: tabs before the window are revealed one by one, and each layout
                // pass trims tabs from the right.
                while (_scrollIndex > index)
                {
                    _scrollIndex--;
                    TabItem tabItem = ItemContainerGenerator.ContainerFromItem(Items[_scrollIndex]) as TabItem;
                    tabItem.Visibility = Visibility.Visible;
                    UpdateTabPanelLayout();
                }
            }
            else if (_lastVisibleTabIndex < index)
            {
                // Scrolling right: the leftmost tab is collapsed and the layout pass refills on
                // the right, until the chosen tab is inside the window. Example with 100-wide tabs
                // in a 300 viewport: window 0..2 and choice 4 takes two steps, to 1..3 and then
                // 2..4.
                while (_lastVisibleTabIndex < index)
                {
                    TabItem tabItem = ItemContainerGenerator.ContainerFromItem(Items[_scrollIndex]) as TabItem;
                    tabItem.Visibility = Visibility.Collapsed;
                    _scrollIndex++;
                    UpdateTabPanelLayout();
                }
            }
            // Selection is set only after scrolling, so the chosen tab is already visible.
            SelectedIndex = index;
        }

        void CanExecutePreviousTab(object sender, CanExecuteRoutedEventArgs e)
        {
            // The command is enabled only when tabs are collapsed before the window, so the
            // decrement below stays at index 0 or above.
            e.CanExecute = _scrollIndex > 0;
        }

        /// <summary>
        /// Moves the window one tab left: the tab before it is shown and the last tab is hidden,
        /// then layout fills or trims for any difference in widths.
        /// </summary>
        void ExecutePreviousTab(object sender, ExecutedRoutedEventArgs e)
        {
            _scrollIndex--;

            TabItem item1 = ItemContainerGenerator.ContainerFromItem(Items[_scrollIndex]) as TabItem;
            item1.Visibility = Visibility.Visible;

            TabItem item2 = ItemContainerGenerator.ContainerFromItem(Items[_lastVisibleTabIndex]) as TabItem;
            item2.Visibility = Visibility.Collapsed;

            _lastVisibleTabIndex--;

            UpdateTabPanelLayout();
        }

        void CanExecuteNextTab(object sender, CanExecuteRoutedEventArgs e)
        {
            // Enabled while the window's first tab isn't the last item, so at least one tab stays
            // visible after the shift.
            e.CanExecute = _scrollIndex < Items.Count - 1;
        }

        private void ExecuteNextTab(object sender, ExecutedRoutedEventArgs e)
        {
            // Target is the tab just past the window, or the last tab when the window already
            // reaches the end; in that case the loop body runs once and only shrinks the window
            // from the left.
            int indexUntill = _lastVisibleTabIndex;
            if (_lastVisibleTabIndex < Items.Count - 1)
                indexUntill = _lastVisibleTabIndex + 1;
            // The body repeats because the layout pass can collapse the newly revealed tab again
            // when it is wider than the tab hidden on the left; each pass frees more room until
            // the target tab is in the window.
            do
            {
                TabItem item1 = ItemContainerGenerator.ContainerFromItem(Items[_scrollIndex]) as TabItem;
                item1.Visibility = Visibility.Collapsed;

                _scrollIndex++;
                if (_lastVisibleTabIndex < Items.Count - 1)
                {
                    _lastVisibleTabIndex++;
                    TabItem item2 = ItemContainerGenerator.ContainerFromItem(Items[_lastVisibleTabIndex]) as TabItem;
                    item2.Visibility = Visibility.Visible;
                }
                UpdateTabPanelLayout();

            } while (indexUntill > _lastVisibleTabIndex);
        }

        /// <summary>
        /// Keeps a ContentControl for each tab that has been selected, so a tab's visual tree
        /// survives deselection, and shows the selected one as the single child of the attached
        /// Decorator.
        /// </summary>
        class ExtendedTabControlCacheContentManager
        {
            private ExtendedTabControl _extendedTabControl;
            private Decorator _decorator;
            /// <summary>
            /// Holds references to every ContentControl created, so the cached visual trees stay
            /// alive while they are out of the Decorator.
            /// </summary>
            private HashSet<ContentControl> _itemsHolder = new HashSet<ContentControl>();

            internal ExtendedTabControlCacheContentManager(ExtendedTabControl extendedTabControl, Decorator decorator)
            {
                _extendedTabControl = extendedTabControl;
                _decorator = decorator;
                // Subscribed for the manager's lifetime; the manager is created only once per
                // control, so this happens once.
                _extendedTabControl.SelectionChanged += ExtendedTabControl_SelectionChanged;
            }

            internal void ReplaceDecorator(Decorator newDecorator)
            {
                if (_decorator != newDecorator)
                {
                    _decorator.Child = null;
                    _decorator = newDecorator;
                }
            }

            /// <summary>
            /// The host is built lazily: its Content is bound to the container's Content, its
            /// template comes from CachedContentTemplate, and its DataContext holds the container
            /// so it can be matched to its tab later.
            /// </summary>
            internal void UpdateSelectedTabItemCacheContent(object selectedItem)
            {
                DependencyObject container = _extendedTabControl.ItemContainerGenerator.ContainerFromItem(selectedItem);
                // With no selection, or before the selected item has a container, the Decorator is
                // cleared.
                if (selectedItem == null || container == null)
                {
                    _decorator.Child = null;
                    return;
                }

                ContentControl contentControl = GetTabItemCachedContent(container);
                if (contentControl == null)
                {
                    contentControl = new ContentControl() { DataContext = container, ContentTemplate = _extendedTabControl.CachedContentTemplate };
                    contentControl.SetBinding(ContentControl.ContentProperty, new Binding("Content") { Source = container });
                    SetTabItemCachedContent(container, contentControl);
                    _itemsHolder.Add(contentControl);
                }

                // The Decorator's child is chosen by the tab's IsSelected state rather than by the
                // control just looked up; if no cached tab is selected, the Decorator keeps its
                // current child.
                ContentControl selectedContentControl =
                    _itemsHolder.FirstOrDefault(contControl => contControl.DataContext is TabItem && ((TabItem)contControl.DataContext).IsSelected);

                if (selectedContentControl != null)
                {
                    _decorator.Child = selectedContentControl;
                }
            }

            private void ExtendedTabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
            {
                // Selection changes that bubble up from selectors inside the tabs are not ours.
                if (e.OriginalSource != _extendedTabControl)
                    return;
                // Only the first added item is used; an empty AddedItems, as when selection is
                // cleared, clears the Decorator.
                object selectedItem = e.AddedItems != null && e.AddedItems.Count > 0 ? e.AddedItems[0] : null;
                UpdateSelectedTabItemCacheContent(selectedItem);
            }
        }

        /// <summary>
        /// Collection of standard routed commands.
        /// </summary>
        public static class ExtendedTabControlCommands
        {
            /// <summary>
            /// Plain RoutedCommands with no input gestures; each ExtendedTabControl handles them
            /// through the CommandBindings added in its constructor, so they act on the control
            /// they are raised inside.
            /// </summary>
            static RoutedCommand _PreviousTabCommand = new RoutedCommand();
            static RoutedCommand _NextTabCommand = new RoutedCommand();

            public static RoutedCommand PreviousTab { get { return _PreviousTabCommand; } }
            public static RoutedCommand NextTab { get { return _NextTabCommand; } }
        }
    }
}
