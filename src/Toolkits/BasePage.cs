/*
 * A Page base that is its own DataContext and gives derived pages change notification,
 * attribute-driven validation, a busy flag and messenger registration. The Loaded handler unhooks
 * itself each time; only with KeepAlive does Unloaded re-hook it and collapse the page, and Loaded
 * then shows it again. Each Loaded hooks the host window's Closed event, which disposes the page.
 * Loaded also assigns the busy state saved by Dispose back to IsBusy, so before any Dispose the
 * first load resets IsBusy to false.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;
using System.Windows.Markup;
using GalaSoft.MvvmLight.Messaging;
using NortaRix.Lib.WPF.Helpers;
using NortaRix.Lib.WPF.Messaging;

namespace NortaRix.Lib.WPF.Toolkits
{
    /// <summary>
    /// 基础页面
    /// </summary>
    [ContentProperty("Content")]
    [Localizability(LocalizationCategory.None, Readability = Readability.Unreadable)]
    [DefaultProperty(nameof(Content))]
    public class BasePage : Page, IDataErrorInfo, INotifyPropertyChanged, INotifyPropertyChanging, IDisposable
    {
        /// <summary>
        /// 是否首次负载加载成功
        /// </summary>
        private bool m_IsFirstLoaded;

        /// <summary>
        /// 指示是否已经处理
        /// </summary>
        private bool m_disposed;

        /// <summary>
        /// 旧忙状态
        /// </summary>
        private bool m_oldIsBusy;

        /// <summary>
        /// 是否区域忙状态
        /// </summary>
        private bool _isBusy;

        /// <summary>
        /// 错误
        /// </summary>
        private string _error;

        /// <summary>
        /// 静态构造
        /// </summary>
        static BasePage()
        {
            //授权验证
            var license = new Licensing.LicenseProvider().GetLicense(LicenseManager.CurrentContext, typeof(BasePage), null, true);
            // The license is only obtained and released here, once per type; an exception here
            // makes later uses of BasePage fail with a TypeInitializationException.
            license?.Dispose();
        }

        /// <summary>
        /// 指示是否已经处理
        /// </summary>
        public bool IsDisposed => m_disposed;

        /// <summary>
        /// 是否区域忙状态
        /// </summary>
        public bool IsBusy
        {
            get => _isBusy;
            set => Set(ref _isBusy, value);
        }

        private string _busyText = string.Empty;

        /// <summary>
        /// 获取或设置忙碌文本
        /// </summary>
        public string BusyText
        {
            get => _busyText;
            set => Set(ref _busyText, value);
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        public BasePage()
        {
            // Bindings in the page's XAML resolve against the page's own properties, which is why
            // it raises change notifications.
            DataContext = this;
            Loaded += BasePage_Loaded;
        }

        /// <summary>
        /// 首次加载
        /// </summary>
        protected virtual void OnFirstLoaded()
        {

        }

        /// <summary>
        /// 负载加载成功
        /// </summary>
        private void BasePage_Loaded(object sender, RoutedEventArgs e)
        {
            // The handler unhooks itself, so it runs once per subscription; only BasePage_Unloaded
            // with KeepAlive subscribes it again.
            Loaded -= BasePage_Loaded;
            // In the designer it stops after unhooking, so OnFirstLoaded never runs there.
            if (UIHelper.IsInDesignMode) return;
            if (KeepAlive)//保持存活
            {
                Visibility = Visibility.Visible;
                Unloaded -= BasePage_Unloaded;
                // Removing before adding keeps a single subscription across KeepAlive reloads.
                Unloaded += BasePage_Unloaded;
            }
            //设置忙状态
            IsBusy = m_oldIsBusy;
            var win = Window.GetWindow(this);
            // GetWindow gives null when the page isn't in a window yet; then no window close will
            // dispose it.
            if (win != null)
            {
                win.Closed -= Win_Closed;
                win.Closed += Win_Closed;
            }
            if (!m_IsFirstLoaded)
            {
                // The flag is set before OnFirstLoaded and never cleared, so KeepAlive reloads
                // don't call it again.
                m_IsFirstLoaded = true;
                OnFirstLoaded();//首次加载
            }
        }

        /// <summary>
        /// 卸载开启存活
        /// </summary>
        private void BasePage_Unloaded(object sender, RoutedEventArgs e)
        {
            Unloaded -= BasePage_Unloaded;
            if (KeepAlive)//保持存活
            {
                // Re-arming Loaded lets the handler make the page visible when it is shown once
                // more.
                Loaded -= BasePage_Loaded;
                Loaded += BasePage_Loaded;
                Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// 窗口关闭
        /// </summary>
        private void Win_Closed(object sender, EventArgs e)
        {
            if (sender is Window win)
                win.Closed -= Win_Closed;
            // The page is disposed whenever its host window closes; repeat Dispose calls skip the
            // cleanup.
            Dispose();
        }

        /// <summary>
        /// 注册消息
        /// </summary>
        /// <param name="token">令牌名称</param>
        /// <param name="action">回调委托</param>
        /// <param name="keepTargetAlive">当设置true时，在BasePage释放时不会释放Messenger</param>
        protected void RegisterMessenger<T>(object token, Action<T> action, bool keepTargetAlive = false)
        {
            // A null token or action is ignored without registering anything.
            if (action == null || token == null) return;
            // The page is the recipient, so the Unregister(this) in Dispose removes every
            // registration made here.
            Messenger.Default.Register(this, token, action, keepTargetAlive);
        }

        #region 释放资源

        /// <summary>
        /// 执行与释放或重置非托管资源关联的应用程序定义的任务。
        /// </summary>
        public void Dispose()
        {
            // The cleanup block runs only on the first call; Dispose(true) and SuppressFinalize
            // still run on every call.
            if (!m_disposed)
            {
                Unloaded -= BasePage_Unloaded;
                Loaded -= BasePage_Loaded;
                KeepAlive = false;
                //销毁消息服务
                Messenger.Default.Unregister(this);
                PageAttach.SetRequestsProperty(this, null);
                Interaction.GetBehaviors(this)?.Detach();
                Interaction.GetBehaviors(this)?.Clear();
                //设置忙状态
                m_oldIsBusy = IsBusy;
                // The current busy state is kept in m_oldIsBusy, which BasePage_Loaded assigns
                // back to IsBusy.
                IsBusy = false;
                var window = Window.GetWindow(this);
                // If the page has already left its window this is null and the Closed handler
                // stays; its later Dispose call then skips the cleanup.
                if (window != null)
                {
                    window.Closed -= Win_Closed;
                }
            }
            //释放
            Dispose(true);
            // Set here too, so the page counts as disposed even if an override of Dispose(bool)
            // doesn't call the base.
            m_disposed = true;
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// 执行与释放或重置非托管资源关联的应用程序定义的任务。
        /// </summary>
        /// <param name="disposing">释放托管状态(托管对象)</param>
        protected virtual void Dispose(bool disposing)
        {
            // On the first public Dispose this still sees false, since the caller sets m_disposed
            // only afterwards.
            if (!m_disposed)
            {
                //资源释放
                m_disposed = true;
            }
        }

        /// <summary>
        /// 析构
        /// </summary>
        ~BasePage()
        {
            Dispose(false);
        }

        #endregion

        #region 数据验证回调

        /// <summary>
        /// 当属性更改时的回调
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                // columnName must name a public instance property of the runtime type; otherwise
                // property is null and the next line throws.
                var property = GetType().GetProperty(columnName);
                var value = property.GetValue(this, null);
                var attributes = property.GetCustomAttributes(false);

                if (attributes != null && attributes.Length > 0)
                {
                    foreach (var attribute in attributes)
                    {
                        // The first ValidationAttribute that rejects the value decides the
                        // message; for example [Range(1, 10)] on a property holding 0 makes
                        // IsValid false and returns that attribute's ErrorMessage.
                        if (attribute is ValidationAttribute)
                        {
                            var validationAttribute = attribute as ValidationAttribute;

                            if (!validationAttribute.IsValid(value))
                                return validationAttribute.ErrorMessage;
                        }
                    }
                }
                // Null tells WPF validation the property has no error.
                return null;
            }
        }

        /// <summary>
        /// 错误
        /// </summary>
        public string Error
        {
            get => _error;
            // The indexer never writes Error, so it holds only what a derived page sets.
            protected set => Set(ref _error, value);
        }

        #endregion

        #region 属性改变通知

        /// <summary>
        /// 当属性值更改时发生。
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary> 在更改属性值时发生。 </summary>
        public event PropertyChangingEventHandler PropertyChanging;

        /// <summary>
        /// 升级属性改变消息通知
        /// </summary>
        /// <param name="propertyName">属性名</param>
        protected virtual void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// 升级属性值改变前消息通知
        /// </summary>
        /// <param name="propertyName">属性名</param>
        protected virtual void RaisePropertyChanging(string propertyName)
        {
            PropertyChanging?.Invoke(this, new PropertyChangingEventArgs(propertyName));
        }

        /// <summary>
        /// 设置字段的值并调用 <see cref="RaisePropertyChanged(System.String)"/> 方法。
        /// </summary>
        /// <typeparam name="T">字段类型泛型</typeparam>
        /// <param name="field">字段引用</param>
        /// <param name="newValue">新值</param>
        /// <param name="propertyName">属性名</param>
        /// <returns>True: 如果设置了字段值 False: 如果字段值没有改变</returns>
        protected bool Set<T>(ref T field, T newValue, [CallerMemberName] string propertyName = null)
        {
            //如果值相同则不调用
            if (EqualityComparer<T>.Default.Equals(field, newValue)) return false;
            //改变前消息通知
            RaisePropertyChanging(propertyName);
            // With CallerMemberName a call from the IsBusy setter passes "IsBusy"; Changing is
            // raised before the field is written and Changed after, so handlers see the old value
            // first and then the new one.
            field = newValue;
            //改变消息通知
            RaisePropertyChanged(propertyName);
            return true;
        }

        #endregion
    }
}
