using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Collections.Specialized;
using NortaRix.Lib.WPF;
using NortaRix.Lib.WPF.Licensing;

namespace NortaRix.Lib.WPF.Toolkits
{
    /// <summary>
    /// Represents a WPF ListBox control.
    /// The <see cref="ListBoxEx" /> extends functions of the standard ListBox:
    /// 1. Allows the creation of a waiting template using the WaitingTemplate property
    /// 2. Checks if the items count and enalbes the Load More feature when scrolling to the end of list
    /// </summary>
    [TemplatePart(Name = "Part_ScrollViewer", Type = typeof(ScrollViewer))]
    public class ListBoxEx : ListBox
    {
        #region 依赖属性和CLR包装器
        /// <summary>
        /// 如果当前是等待状态，则使用此模板
        /// </summary>
        public static readonly DependencyProperty WaitingTemplateProperty = DependencyProperty.Register("WaitingTemplate", typeof(DataTemplate), typeof(ListBoxEx), new FrameworkPropertyMetadata());
        /// <summary>
        /// 如果ListBox为空，则使用此模板
        /// </summary>
        public static readonly DependencyProperty EmptyTemplateProperty = DependencyProperty.Register("EmptyTemplate", typeof(DataTemplate), typeof(ListBoxEx), new FrameworkPropertyMetadata());
        /// <summary>
        /// 如果已经加载了所有 ListBox 项目，则使用此模板
        /// </summary>
        public static readonly DependencyProperty NoMoreItemTemplateProperty = DependencyProperty.Register("NoMoreItemTemplate", typeof(DataTemplate), typeof(ListBoxEx), new FrameworkPropertyMetadata());
        /// <summary>
        /// 如果ListBox为空，只显示此提示信息
        /// </summary>
        public static readonly DependencyProperty EmptyTipProperty = DependencyProperty.Register("EmptyTip", typeof(string), typeof(ListBoxEx), new FrameworkPropertyMetadata(""));
        /// <summary>
        /// 如果已经加载了所有 ListBox 项目，则使用此提示信息
        /// </summary>
        public static readonly DependencyProperty NoMoreItemTipProperty = DependencyProperty.Register("NoMoreItemTip", typeof(string), typeof(ListBoxEx), new FrameworkPropertyMetadata(""));
        /// <summary>
        /// 表头模板
        /// </summary>
        public static readonly DependencyProperty HeaderProperty = DependencyProperty.Register("Header", typeof(object), typeof(ListBoxEx), new FrameworkPropertyMetadata());
        /// <summary>
        /// 加载下页模板
        /// </summary>
        public static readonly DependencyProperty LoadMoreProperty = DependencyProperty.Register("LoadMore", typeof(object), typeof(ListBoxEx), new FrameworkPropertyMetadata());
        /// <summary>
        /// 设置正在加载状态
        /// </summary>
        public static readonly DependencyProperty IsWaitingProperty = DependencyProperty.Register("IsWaiting", typeof(bool), typeof(ListBoxEx), new FrameworkPropertyMetadata(false));
        /// <summary>
        /// 设置正在加载的提示信息
        /// </summary>
        public static readonly DependencyProperty WaitingTipProperty = DependencyProperty.Register("WaitingTip", typeof(string), typeof(ListBoxEx), new FrameworkPropertyMetadata(""));
        /// <summary>
        /// 垂直滚动条滚动到底部时执行命令
        /// </summary>
        public static readonly DependencyProperty ScrollToVEndCommandProperty = DependencyProperty.Register("ScrollToVEndCommand", typeof(ICommand), typeof(ListBoxEx), new FrameworkPropertyMetadata());
        /// <summary>
        /// 水平滚动条滚动到底部时执行命令
        /// </summary>
        public static readonly DependencyProperty ScrollToHEndCommandProperty = DependencyProperty.Register("ScrollToHEndCommand", typeof(ICommand), typeof(ListBoxEx), new FrameworkPropertyMetadata());
        /// <summary>
        /// 总记录数的属性，用于当有记录数时判断是否假已加载了所有记录。如果总记录数不大于已加载的记录数，则认为已加载了所有记录。
        /// </summary>
        public static readonly DependencyProperty TotalRecordCountProperty = DependencyProperty.Register("TotalRecordCount", typeof(int), typeof(ListBoxEx), new FrameworkPropertyMetadata(0, FrameworkPropertyMetadataOptions.None, (DependencyObject dd, DependencyPropertyChangedEventArgs ee) =>
        {
            // Runs on every change of TotalRecordCount, so the flag follows the total as well as
            // the item count.
            var listBox = dd as ListBoxEx;
            // An empty list never counts as fully loaded. With the default total of 0, any
            // non-empty list does. For example, 10 items and a total of 0 give true, and 10 items
            // and a total of 25 give false.
            listBox.IsNoMoreItem = listBox.HasItems && (int)ee.NewValue <= listBox.Items.Count;
        }));
        /// <summary>
        /// 表示是否已加载全部记录的属性
        /// </summary>
        public static readonly DependencyProperty IsNoMoreItemProperty = DependencyProperty.Register("IsNoMoreItem", typeof(bool), typeof(ListBoxEx), new FrameworkPropertyMetadata(false));

        /// <summary>
        /// 初始化静态变量
        /// </summary>
        static ListBoxEx()
        {
            // The static constructor runs once, before the type is first used. The license object
            // is not kept, so it is disposed at once.
            var license = new Licensing.LicenseProvider().GetLicense(LicenseManager.CurrentContext, typeof(ListBoxEx), null, true);
            if (license != null)
                license.Dispose();
            // Makes WPF look up the theme style keyed to ListBoxEx instead of ListBox. That
            // template is where Part_ScrollViewer comes from.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(ListBoxEx), new FrameworkPropertyMetadata(typeof(ListBoxEx)));
        }

        /// <summary>
        /// 如果当前是等待状态，则使用此模板
        /// </summary>
        public DataTemplate WaitingTemplate
        {
            get { return (DataTemplate)GetValue(WaitingTemplateProperty); }
            set { SetValue(WaitingTemplateProperty, value); }
        }
        /// <summary>
        /// 如果ListBox为空，则使用此模板
        /// </summary>
        public DataTemplate EmptyTemplate
        {
            get { return (DataTemplate)GetValue(EmptyTemplateProperty); }
            set { SetValue(EmptyTemplateProperty, value); }
        }
        /// <summary>
        /// 如果已经加载了所有 ListBox 项目，则使用此模板
        /// </summary>
        public DataTemplate NoMoreItemTemplate
        {
            get { return (DataTemplate)GetValue(NoMoreItemTemplateProperty); }
            set { SetValue(NoMoreItemTemplateProperty, value); }
        }
        /// <summary>
        /// 如果ListBox为空，只显示此提示信息
        /// </summary>
        public string EmptyTip
        {
            get { return (string)GetValue(EmptyTipProperty); }
            set { SetValue(EmptyTipProperty, value); }
        }
        /// <summary>
        /// 如果已经加载了所有 ListBox 项目，则使用此提示信息
        /// </summary>
        public string NoMoreItemTip
        {
            get { return (string)GetValue(NoMoreItemTipProperty); }
            set { SetValue(NoMoreItemTipProperty, value); }
        }
        /// <summary>
        /// 表头模板
        /// </summary>
        public object Header
        {
            get { return GetValue(HeaderProperty); }
            set { SetValue(HeaderProperty, value); }
        }
        /// <summary>
        /// 加载下页模板
        /// </summary>
        public object LoadMore
        {
            get { return GetValue(LoadMoreProperty); }
            set { SetValue(LoadMoreProperty, value); }
        }
        /// <summary>
        /// 设置正在加载状态
        /// </summary>
        public bool IsWaiting
        {
            get { return (bool)GetValue(IsWaitingProperty); }
            set { SetValue(IsWaitingProperty, value); }
        }
        /// <summary>
        /// 设置正在加载的提示信息
        /// </summary>
        public string WaitingTip
        {
            get { return (string)GetValue(WaitingTipProperty); }
            set { SetValue(WaitingTipProperty, value); }
        }

        /// <summary>
        /// 垂直滚动条滚动到底部时执行命令
        /// </summary>
        public ICommand ScrollToVEndCommand
        {
            get { return (ICommand)GetValue(ScrollToVEndCommandProperty); }
            set { SetValue(ScrollToVEndCommandProperty, value); }
        }

        /// <summary>
        /// 水平滚动条滚动到底部时执行命令
        /// </summary>
        public ICommand ScrollToHEndCommand
        {
            get { return (ICommand)GetValue(ScrollToHEndCommandProperty); }
            set { SetValue(ScrollToHEndCommandProperty, value); }
        }

        /// <summary>
        /// 总记录数的属性，用于当有记录数时判断是否假已加载了所有记录。如果总记录数不大于已加载的记录数，则认为已加载了所有记录。
        /// </summary>
        public int TotalRecordCount
        {
            get { return (int)GetValue(TotalRecordCountProperty); }
            set { SetValue(TotalRecordCountProperty, value); }
        }

        /// <summary>
        /// 表示是否已加载全部记录的属性
        /// </summary>
        public bool IsNoMoreItem
        {
            get { return (bool)GetValue(IsNoMoreItemProperty); }
            // The setter is private because the value is only derived from TotalRecordCount and
            // the item count.
            private set { SetValue(IsNoMoreItemProperty, value); }
        }
        #endregion

        /// <summary>
        /// Get the ScrollViewer that generate by default control template.
        /// </summary>
        private ScrollViewer m_ScrollViewer;
        /// <summary>
        /// Set while the end-of-scroll commands run, so a ScrollChanged raised during that time
        /// does not run them again.
        /// </summary>
        private bool m_IsScrolling = false;

        /// <summary>
        /// Called when an internal process or an application calls <see cref="M:System.Windows.Controls.Control.ApplyTemplate" />, which is used to build the current template's visual tree.
        /// </summary>
        public override void OnApplyTemplate()
        {
            // A template without a ScrollViewer named Part_ScrollViewer leaves the field null.
            // Both end checks then return false and no command ever runs.
            m_ScrollViewer = (GetTemplateChild("Part_ScrollViewer") as ScrollViewer);
            if (m_ScrollViewer != null)
            {
                // Removing before adding keeps one subscription when the template is applied again
                // to the same ScrollViewer.
                m_ScrollViewer.ScrollChanged -= M_ScrollViewer_ScrollChanged;
                m_ScrollViewer.ScrollChanged += M_ScrollViewer_ScrollChanged;
            }
        }

        /// <summary>
        /// ListBox项目发生变化时，判断是否已经加载了所有记录
        /// </summary>
        /// <param name="e">Item's Change Event args</param>
        protected override void OnItemsChanged(NotifyCollectionChangedEventArgs e)
        {
            base.OnItemsChanged(e);
            // Add and Remove recompute the flag. With no items left, it becomes false.
            if (e.Action == NotifyCollectionChangedAction.Add || e.Action == NotifyCollectionChangedAction.Remove)
            {
                IsNoMoreItem = ((this.HasItems) && this.TotalRecordCount <= this.Items.Count);
                return;
            }
            // After Reset, an emptied list is never flagged as fully loaded. Replace and Move
            // leave the flag unchanged.
            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                if (this.Items.Count > 0)
                {
                    IsNoMoreItem = this.TotalRecordCount <= this.Items.Count;
                    return;
                }
                IsNoMoreItem = false;
            }
        }

        private void M_ScrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // No paging request is made while one is pending, while the list is empty, or once
            // everything is loaded.
            if (m_IsScrolling || IsWaiting || !this.HasItems || IsNoMoreItem)
                return;

            m_IsScrolling = true;
            try
            {
                ICommand cmd = this.ScrollToVEndCommand;
                if (cmd != null && this.IsVerticalScrollBarAtButtom)
                {
                    // Steps back 5 units from the end so the bar no longer sits exactly at the end.
                    // The user must reach the end again to request the next page. Units are pixels,
                    // or items when the content scrolls by item.
                    m_ScrollViewer.ScrollToVerticalOffset(Math.Max(0, m_ScrollViewer.VerticalOffset - 5));
                    // The command always receives null as its parameter.
                    cmd.Execute(null);
                }
                cmd = this.ScrollToHEndCommand;
                if (cmd != null && this.IsHorizontalScrollBarAtButtom)
                {
                    m_ScrollViewer.ScrollToHorizontalOffset(Math.Max(0, m_ScrollViewer.HorizontalOffset - 5));
                    cmd.Execute(null);
                }
            }
            finally
            {
                // Reset even when a command throws, so later scrolling still pages.
                m_IsScrolling = false;
            }
        }
        /// <summary>
        /// 水平滚动条是否已经滚动到最底部
        /// </summary>
        public bool IsHorizontalScrollBarAtButtom
        {
            get 
            {
                if (m_ScrollViewer == null)
                    return false;
                // A disabled or hidden bar never counts as at the end, so no horizontal command
                // runs in that case.
                if(m_ScrollViewer.HorizontalScrollBarVisibility==ScrollBarVisibility.Disabled||m_ScrollViewer.HorizontalScrollBarVisibility==ScrollBarVisibility.Hidden) return false;
                bool r = false;
                var offset = this.m_ScrollViewer.HorizontalOffset;
                var viewport = this.m_ScrollViewer.ViewportWidth;
                var extent = this.m_ScrollViewer.ExtentWidth;

                // An offset of 0 never counts as at the end, so content that fits without
                // scrolling does not trigger a load. The end is matched to within one unit, so a
                // rounding error still counts, e.g. offset 300 + viewport 199.99 against extent 500.
                if (offset != 0)
                {
                    if (extent - (offset + viewport) < 1)
                    {
                        r = true;
                    }
                    else
                    {
                        r = false;
                    }
                }
                else
                {
                    r = false;
                }
                return r;
            }
        }
        /// <summary>
        /// 垂直滚动条是否已经滚动到最底部
        /// </summary>
        public bool IsVerticalScrollBarAtButtom
        {
            get
            {
                if (m_ScrollViewer == null) return false;
                // A disabled or hidden bar never counts as at the end, so no vertical command runs
                // in that case.
                if (m_ScrollViewer.VerticalScrollBarVisibility==ScrollBarVisibility.Disabled||m_ScrollViewer.VerticalScrollBarVisibility==ScrollBarVisibility.Hidden) return false;
                bool r = false;
                var offset = this.m_ScrollViewer.VerticalOffset;
                var viewport = this.m_ScrollViewer.ViewportHeight;
                var extent = this.m_ScrollViewer.ExtentHeight;

                // As with the horizontal check, an offset of 0 never counts as at the end, and
                // offset + viewport must reach extent to within one unit, e.g. 300 + 200 == 500.
                if (offset != 0)
                {
                    if (extent - (offset + viewport) < 1)
                    {
                        r = true;
                    }
                    else
                    {
                        r = false;
                    }
                }
                else
                {
                    r = false;
                }
                return r;
            }
        }
    }
}
