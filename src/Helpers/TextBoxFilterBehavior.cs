/*
 * Keeps a TextBox limited to a whitelist of characters by attaching to its TextChanged event and
 * undoing insertions that break it. Each text change goes to the filter, which picks out the
 * inserted spans holding any character outside the whitelist. It rebuilds the text without those
 * whole spans and posts the new text and caret position to the dispatcher. A flag set before that
 * post makes the filter skip the TextChanged event raised by its own rewrite.
 */
namespace NortaRix.Lib.WPF.Helpers
{
    using System.Text;
    using System.Windows;
    using System.Windows.Controls;
    using System.Collections.Generic;
    using System.Windows.Interactivity;

    using System.Linq;

    public class TextBoxFilterBehavior : Behavior<TextBox>
    {
        /// <summary>
        /// Attached property holding the whitelist; the default allows space, apostrophe, ASCII
        /// digits and ASCII letters.
        /// </summary>
        public static readonly DependencyProperty LegalCharsProperty =
      DependencyProperty.RegisterAttached("LegalChars",
                                          typeof(string),
                                          typeof(TextBoxFilterBehavior),
                                          new UIPropertyMetadata(" '1234567890" +
                                                                 "abcdefghijklmnopqrstuvwxyz" +
                                                                 "ABCDEFGHIJKLMNOPQRSTUVWXYZ"));

        /// <summary>
        /// Sets the white list of allowed characters.
        /// </summary>
        public static void SetLegalChars(DependencyObject element, string value)
        {
            element.SetValue(LegalCharsProperty, value);
        }

        /// <summary>
        /// Gets the white list of allowed characters.
        /// </summary>
        public static string GetLegalChars(DependencyObject element)
        {
            return (string)element.GetValue(LegalCharsProperty);
        }

        /// <summary>
        /// Set when a rewrite is posted and cleared by the posted action, so the TextChanged raised
        /// by that rewrite is not filtered again.
        /// </summary>
        private bool m_IsChangingText;

        protected override void OnAttached()
        {
            base.OnAttached();

            // Removing before adding keeps the handler from being subscribed twice if OnAttached
            // runs again.
            this.AssociatedObject.TextChanged -= AssociatedObject_TextChanged;
            this.AssociatedObject.TextChanged += AssociatedObject_TextChanged;
        }

        private void AssociatedObject_TextChanged(
          object sender,
          TextChangedEventArgs e)
        {
            // With no recorded changes there is nothing to inspect, and the event is left
            // unhandled.
            if (e.Changes == null ||
              e.Changes.Count < 1) return;

            if (FilterLegalChars(
                  this.AssociatedObject.Text,
                  e.Changes))
            {
                e.Handled = true;
            }
        }

        protected override void OnDetaching()
        {
            this.AssociatedObject.TextChanged -= AssociatedObject_TextChanged;
            base.OnDetaching();
        }

        /// <summary>
        /// Returns true when any character inserted by this change is missing from the whitelist;
        /// the inserted characters are read from the current text, starting at the change's offset
        /// and running for its added length.
        /// </summary>
        private bool FilterLegalChars(
          string text,
          string legalChars,
          TextChange textChange)
        {
            foreach (var c in text.Skip(textChange.Offset)
                                  .Take(textChange.AddedLength))
            {
                if (!legalChars.Contains(c)) return true;
            }
            return false;
        }

        private bool FilterLegalChars(
          string text,
          IEnumerable<TextChange> changes)
        {
            if (m_IsChangingText ||
              text == null) return true;

            // The whitelist is read from the behavior instance itself, not from the TextBox.
            var legalChars = GetLegalChars(this);

            if (string.IsNullOrEmpty(legalChars)) return true;

            // Only insertions can add illegal characters, and sorting them by offset lets the
            // rebuild below walk the text once from left to right.
            changes = changes.Where(
              w => w.AddedLength > 0)
                             .OrderBy(
                               o => o.Offset);

            var filteredChanges = new List<TextChange>(1);

            foreach (var ch in changes)
            {
                if (FilterLegalChars(text,
                                    legalChars,
                                    ch)) filteredChanges.Add(ch);
            }

            // No insertion was rejected, so the caller leaves the event unhandled.
            if (filteredChanges.Count < 1) return false;

            // After the rewrite, the caret returns to where the first rejected insertion began.
            var cursorLocation = filteredChanges.First()
                                                .Offset;

            var sb = new StringBuilder(text.Length -
                                       filteredChanges.Count);

            TextChange textChange = null;
            bool isRejected = false;

            // Text before the first rejected span is copied unchanged.
            if (filteredChanges.First().Offset > 0)
            {
                sb.Append(
                  text.Substring(
                    0, filteredChanges.First().Offset));
            }

            // Each remaining character is dropped if it falls inside a rejected span, and a span
            // the cursor has passed is removed from the list. For example, pasting ab# at offset 2
            // into xy gives xyab# with one change of offset 2 and length 3. Because # is illegal
            // the whole span is dropped, leaving xy with the caret at 2.
            for (int cursor = filteredChanges.First().Offset;
              cursor < text.Length; cursor++)
            {
                isRejected = false;

                for (int index = 0; index < filteredChanges.Count; index++)
                {
                    textChange = filteredChanges[index];

                    if (cursor >= textChange.Offset + textChange.AddedLength)
                    {
                        filteredChanges.Remove(textChange);
                        break;
                    }

                    if (cursor >= textChange.Offset &&
                      cursor < textChange.Offset + textChange.AddedLength)
                    {
                        isRejected = true;
                        break;
                    }
                }

                if (isRejected == false) sb.Append(text[cursor]);
            }

            // Set before the post so that the TextChanged raised by the deferred assignment
            // returns early.
            m_IsChangingText = true;

            var filtered = sb.ToString();

            if (filtered != this.AssociatedObject.Text)
            {
                // The Text assignment is deferred through the dispatcher instead of being made
                // inside the running TextChanged handler, and the flag is cleared once it has run.
                this.AssociatedObject.Dispatcher.BeginInvoke(
                  new System.Action(
                    () =>
                    {
                        this.AssociatedObject.Text = filtered;
                        this.AssociatedObject.SelectionStart = cursorLocation;
                        m_IsChangingText = false;
                    }));
            }

            return true;
        }
    }
}
