/*
 * A wheel gesture for input bindings that matches on scroll direction and the current keyboard
 * modifiers. The base is built with MouseAction.WheelClick, but Matches is overridden to accept
 * only MouseWheelEventArgs and then compare the sign of Delta with Direction.
 */
using System.Windows.Input;

namespace NortaRix.Lib.WPF.Models
{
    /// <summary>
    /// 鼠标滚轮包括的手势，在对应的MouseBinding中可以直接配置
    /// </summary>
    public class MouseWheelGesture: MouseGesture
    {
        public MouseWheelGesture(): base(MouseAction.WheelClick) { }
        public MouseWheelGesture(ModifierKeys modifierKeys) : base(MouseAction.WheelClick, modifierKeys) { }
        public WheelDirection Direction { get; set; }
        /// <summary>
        /// Each read builds a new instance, so the returned gestures are never shared.
        /// </summary>
        public static MouseWheelGesture CtrlUp 
        { 
            get{ return new MouseWheelGesture(ModifierKeys.Control) { Direction = WheelDirection.Up}; }
        }
        public static MouseWheelGesture CtrlDown
        {
            get { return new MouseWheelGesture(ModifierKeys.Control) { Direction = WheelDirection.Down }; }
        }

        /// <summary>
        /// Any input that is not a wheel event, or that comes with other modifier keys than
        /// Modifiers, is rejected before Direction is checked.
        /// </summary>
        public override bool Matches(object targetElement, InputEventArgs inputEventArgs)
        {
            if (inputEventArgs is MouseWheelEventArgs == false || Keyboard.Modifiers != Modifiers)
            {
                return false;
            }

            MouseWheelEventArgs e = inputEventArgs as MouseWheelEventArgs;
            // With Direction set to Up and Control held, a Delta of 120 matches and a Delta of
            // -120 does not. None matches only a zero delta.
            switch (Direction)
            {
                case WheelDirection.None:
                    return e.Delta == 0;
                case WheelDirection.Up:
                    return e.Delta > 0;
                case WheelDirection.Down:
                    return e.Delta < 0;
                default:
                    return false;
            }
        }
    }
}
