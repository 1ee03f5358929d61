/*
 * Typed wrappers around MvvmLight's NotificationMessageWithCallback: the constructors accept only
 * an Action or an Action<T>, and each Execute forwards to the base Execute, which invokes the
 * stored callback with the given arguments, so receivers call Execute with exactly what the
 * callback expects.
 */
using GalaSoft.MvvmLight.Messaging;
using System;

namespace NortaRix.Lib.WPF.Messaging
{
    public class NotificationMessageAction : NotificationMessageWithCallback
    {
        public NotificationMessageAction(string notification, Action callback)
            : base(notification, callback) { }

        public NotificationMessageAction(object sender, string notification, Action callback)
            : base(sender, notification, callback) { }

        public NotificationMessageAction(object sender, object target, string notification, Action callback)
            : base(sender, target, notification, callback) { }

        public void Execute()
        {
            // The empty call passes no arguments, matching the parameterless Action the
            // constructors take.
            base.Execute();
        }
    }

    public class NotificationMessageAction<TCallbackParameter> : NotificationMessageWithCallback
    {
        public NotificationMessageAction(string notification, Action<TCallbackParameter> callback)
            : base(notification, callback) { }

        public NotificationMessageAction(object sender, string notification, Action<TCallbackParameter> callback)
            : base(sender, notification, callback) { }

        public NotificationMessageAction(object sender, object target, string notification, Action<TCallbackParameter> callback)
            : base(sender, target, notification, callback) { }

        public void Execute(TCallbackParameter parameter)
        {
            // A generic parameter isn't an object[], so it always goes through as one argument.
            base.Execute(parameter);
        }
    }
}
