/*
 * Generic routed event arguments that carry one, two or three typed values alongside the routed
 * event and the optional source passed to the WPF RoutedEventArgs base. The values are plain
 * settable properties, so whoever raises the event creates the args, fills the values and then
 * raises it.
 */
using System;
using System.Windows;

namespace NortaRix.Lib.WPF.Models
{
    /// <summary>
    /// 一般类型的路由事件参数，携带参数，只携带一个参数
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class CommonRoutedEventArgs<T>: RoutedEventArgs
    {
        /// <summary>
        /// Left at default(T) until the raiser assigns it, because neither constructor sets it.
        /// </summary>
        public T Value { get; set; }
        public CommonRoutedEventArgs(RoutedEvent routedEvent) : base(routedEvent) {}
        public CommonRoutedEventArgs(RoutedEvent routedEvent, Object source) : base(routedEvent, source) { }
    }

    /// <summary>
    /// 一般类型的路由事件参数，携带参数，携带两个个参数
    /// </summary>
    /// <typeparam name="T1"></typeparam>
    /// <typeparam name="T2"></typeparam>
    public class CommonRoutedEventArgs<T1,T2> : RoutedEventArgs
    {
        public T1 Value1 { get; set; }
        public T2 Value2 { get; set; }
        public CommonRoutedEventArgs(RoutedEvent routedEvent) : base(routedEvent) { }
        public CommonRoutedEventArgs(RoutedEvent routedEvent, Object source) : base(routedEvent, source) { }
    }


    /// <summary>
    /// 一般类型的路由事件参数，携带参数，携带三个个参数
    /// </summary>
    /// <typeparam name="T1"></typeparam>
    /// <typeparam name="T2"></typeparam>
    /// <typeparam name="T3"></typeparam>
    public class CommonRoutedEventArgs<T1, T2, T3> : RoutedEventArgs
    {
        /// <summary>
        /// Three independent slots, with no order or relation enforced between them.
        /// </summary>
        public T1 Value1 { get; set; }
        public T2 Value2 { get; set; }
        public T3 Value3 { get; set; }
        public CommonRoutedEventArgs(RoutedEvent routedEvent) : base(routedEvent) { }
        public CommonRoutedEventArgs(RoutedEvent routedEvent, Object source) : base(routedEvent, source) { }
    }
}
