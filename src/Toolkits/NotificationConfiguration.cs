/*
 * Holds where a notification window is placed and which template draws it. NotifyBox uses Left and
 * Top when they are set, falls back to the bottom-right corner of the work area when they are
 * null, and uses Template as the window's ContentTemplate. The default instance is built on first
 * read from a library resource dictionary and then reused.
 */
using NortaRix.Lib.WPF.Helpers;
using System.Windows;

namespace NortaRix.Lib.WPF.Toolkits
{
    /// <summary>
    /// NotifyBox的显示配置
    /// </summary>
    public class NotificationConfiguration
    {
        private static NotificationConfiguration m_DefaultConfiguration;

        /// <summary>
        /// 默认配置：右下角显示，使用库的默认模板（图标、标题、消息）
        /// </summary>
        public static NotificationConfiguration DefaultConfiguration
        {
            get
            {
                // Built on first read and cached, so later reads return the same instance and the
                // same template object.
                if (m_DefaultConfiguration == null)
                {
                    var resources = new ResourceDictionary { Source = LibHelper.MakePackUri("Themes/NotifyBox.xaml") };
                    // Null Left and Top make NotifyBox place the window in the bottom-right
                    // corner.
                    m_DefaultConfiguration = new NotificationConfiguration(null, null, (DataTemplate)resources["NotifyBoxTemplate"]);
                }
                return m_DefaultConfiguration;
            }
        }

        /// <summary>
        /// 窗口左边位置，null时靠工作区右边
        /// </summary>
        public double? Left { get; }

        /// <summary>
        /// 窗口上边位置，null时靠工作区底边
        /// </summary>
        public double? Top { get; }

        /// <summary>
        /// 显示UINotifyBoxInfo的模板
        /// </summary>
        public DataTemplate Template { get; }

        public NotificationConfiguration(double? left, double? top, DataTemplate template)
        {
            Left = left;
            Top = top;
            Template = template;
        }
    }
}
