/*
 * Lets a derived value converter be used straight from XAML as a markup extension: ProvideValue
 * returns the extension instance itself, which then acts as the converter.
 */
using System;
using System.Windows.Markup;

namespace NortaRix.Lib.WPF.Converters
{
    /// <summary>
    /// 自定义值转换器的抽象类
    /// </summary>
    public abstract class BaseConverter : MarkupExtension
    {
        /// <summary>
        /// 返回对象自身的引用
        /// </summary>
        ///<param name="serviceProvider">提供值服务对象</param>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }
    }
}
