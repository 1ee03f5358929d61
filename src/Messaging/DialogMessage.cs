using GalaSoft.MvvmLight.Messaging;
using System;
using System.Windows;

namespace NortaRix.Lib.WPF.Messaging
{
    /// <summary>
    /// This class represents a message that can be sent to request a dialog box
    /// display. <para>Use the <see cref="DialogService"/> class to display a
    /// dialog box.</para>
    /// </summary>
    [Obsolete("This class is not recommended because it uses MessageBoxResult which is not good in VMs. See http://www.galasoft.ch/s/dialogmessage.")]
    public class DialogMessage : GenericMessage<string>
    {
        /// <summary>
        /// Gets or sets the button that the user clicked in
        /// the dialog box.
        /// </summary>
        /// <value>The button.</value>
        public MessageBoxButton Button { get; set; }

        /// <summary>
        /// Gets the callback called after that the user selects a button in the
        /// dialog box.
        /// </summary>
        /// <value>The callback called after that the user selects a button in the
        /// dialog box.</value>
        public Action<MessageBoxResult> Callback { get; private set; }

        /// <summary>
        /// Gets or sets the caption of the dialog box.
        /// </summary>
        /// <value>The caption of the dialog box.</value>
        public string Caption { get; set; }

        /// <summary>
        /// Gets or sets the default result. This is the result that the dialog
        /// service will return if the <see cref="DialogService"/> cannot show
        /// a dialog.
        /// </summary>
        /// <value>The default result.</value>
        public MessageBoxResult DefaultResult { get; set; }

        /// <summary>
        /// Gets or sets the icon of the dialog box.
        /// </summary>
        /// <value>The icon of the dialog box.</value>
        public MessageBoxImage Icon { get; set; }

        /// <summary>
        /// Gets or sets the options of the dialog box.
        /// </summary>
        /// <value>The options of the dialog box.</value>
        public MessageBoxOptions Options { get; set; }

        /// <summary>
        /// Initializes a new instance of the DialogMessage class.
        /// </summary>
        /// <param name="content">The content of the message, which may usually
        /// be the text of a dialog box.</param>
        /// <param name="callback">A callback called after that the user selects a
        /// button in the dialog box.</param>
        public DialogMessage(string content, Action<MessageBoxResult> callback)
            : base(content)
        {
            // The callback may be null. ProcessCallback then does nothing.
            Callback = callback;
        }

        /// <summary>
        /// Initializes a new instance of the DialogMessage class.
        /// </summary>
        /// <param name="sender">The message's sender.</param>
        /// <param name="content">The content of the message, which may usually
        /// be the text of a dialog box.</param>
        /// <param name="callback">A callback called after that the user selects a
        /// button in the dialog box.</param>
        public DialogMessage(
            object sender,
            string content,
            Action<MessageBoxResult> callback)
            : base(sender, content)
        {
            // The sender goes to the base message. The callback is stored as given, with no null
            // check.
            Callback = callback;
        }

        /// <summary>
        /// Initializes a new instance of the DialogMessage class.
        /// </summary>
        /// <param name="sender">The message's sender.</param>
        /// <param name="target">The message's intended target. This parameter can be used
        /// to give an indication as to whose code is intended to receive the message.</param>
        /// <param name="content">The content of the message, which may usually
        /// be the text of a dialog box.</param>
        /// <param name="callback">A callback called after that the user selects a
        /// button in the dialog box.</param>
        public DialogMessage(
            object sender,
            object target,
            string content,
            Action<MessageBoxResult> callback)
            : base(sender, target, content)
        {
            // The target is only passed on to the base message. This class does not use it to
            // choose receivers.
            Callback = callback;
        }

        /// <summary>
        /// Sends the callback with a result.
        /// </summary>
        /// <param name="result">The result.</param>
        public void ProcessCallback(MessageBoxResult result)
        {
            // Because of this check, a handler may call ProcessCallback whether or not a callback
            // was supplied.
            if (Callback != null)
            {
                // The callback runs synchronously on the caller's thread, so any exception it
                // throws reaches the caller of ProcessCallback.
                Callback(result);
            }
        }
    }
}
