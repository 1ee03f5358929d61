/*
 * Attached property for Freezable objects that freezes the object when set to true at run time. A
 * frozen object can no longer be modified and can be shared across threads. Setting the property
 * back to false has no effect afterwards.
 */
using System.Windows;
using System.Windows.Controls;
using NortaRix.Lib.WPF.Helpers;

namespace NortaRix.Lib.WPF.Toolkits
{
    public class PresentationOptionsAttach
    {
        public static readonly DependencyProperty FreezeProperty = DependencyProperty.RegisterAttached("Freeze", typeof(bool), typeof(PresentationOptionsAttach),
            new PropertyMetadata(false, OnFreezeChanged));

        /// <summary>
        /// The attribute limits where designers offer this property to Freezable targets. The
        /// accessors accept only Freezable as well.
        /// </summary>
        [AttachedPropertyBrowsableForType(typeof(Freezable))]
        public static bool GetFreeze(Freezable freezable)
        {
            return (bool)freezable.GetValue(FreezeProperty);
        }
        public static void SetFreeze(Freezable freezable, bool value)
        {
            freezable.SetValue(FreezeProperty, value);
        }

        private static void OnFreezeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Nothing is frozen while UIHelper reports design mode.
            if (UIHelper.IsInDesignMode) return;
            if (!(bool)e.NewValue) return;
            var freezable = d as Freezable;
            if (freezable == null) return;

            // Objects that can't be frozen are left as they are, without an exception. This
            // includes objects that hold data-bound or animated values.
            if (freezable.CanFreeze)
                freezable.Freeze();
        }
    }
}
