/*
 * Bindable data for a notification box, holding a title, a message, a display time in seconds and
 * an image source string. Each property raises a change notification only when its value actually
 * changes.
 */
using GalaSoft.MvvmLight;
using System;

namespace NortaRix.Lib.WPF.Models
{
    /// <summary>
    /// UI提示框时，信息展现的源对象
    /// </summary>
    public class UINotifyBoxInfo: ObservableObject
    {
        /// <summary>
        /// 提示框标题
        /// </summary>
        private String _title;
        public String Title
        {
            get { return _title; }
            set { Set(ref _title, value); } 
        }

        /// <summary>
        /// 提示框中的消息
        /// </summary>
        private String _message;
        public String Message
        {
            get { return _message; }
            set { Set(ref _message, value); }
        }

        /// <summary>
        /// 提示窗口停留的秒数
        /// </summary>
        private Double _displaySecs;
        /// <summary>
        /// Stored as given with no range check, so zero or negative values pass through to whatever
        /// shows the box.
        /// </summary>
        public Double DisplaySecs
        {
            get { return _displaySecs; }
            set { Set(ref _displaySecs, value); }
        }

        private String _imageSource;
        public String ImageSource
        {
            get { return _imageSource; }
            set { Set(ref _imageSource, value); }   
        }

    }
}
