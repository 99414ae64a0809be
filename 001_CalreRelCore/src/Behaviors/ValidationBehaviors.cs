/*
 * Xamarin.Forms behaviors for entries and pages. The validation ones share a base that recolours
 * the text on each change; each subclass supplies only the test. The mask behavior rewrites the
 * text. The focus behavior acts when the page appears. An attached property animates progress
 * bars.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Xamarin.Forms;

namespace CalreRel.Core.Behaviors
{
    /// <summary>
    /// Base of the entry checks: the entry's text turns red while the check fails.
    /// </summary>
    public abstract class EntryValidationBehavior : Behavior<Entry>
    {
        protected override void OnAttachedTo(Entry entry)
        {
            // The handler is added on attach and removed on detach, so the behavior stops acting
            // on an entry it has left.
            entry.TextChanged += OnTextChanged;
            base.OnAttachedTo(entry);
        }

        protected override void OnDetachingFrom(Entry entry)
        {
            entry.TextChanged -= OnTextChanged;
            base.OnDetachingFrom(entry);
        }

        /// <summary>
        /// The check runs only on text changes, so text that is already in place is not coloured
        /// until the first edit. Color.Default puts back the platform colour, not any TextColor the
        /// entry had before.
        /// </summary>
        private void OnTextChanged(object sender, TextChangedEventArgs e) =>
            ((Entry)sender).TextColor = IsValid(e.NewTextValue) ? Color.Default : Color.Red;

        protected abstract bool IsValid(string text);
    }

    public class RequiredValidatorBehavior : EntryValidationBehavior
    {
        /// <summary>
        /// Null, empty and whitespace-only text all fail.
        /// </summary>
        protected override bool IsValid(string text) => !string.IsNullOrWhiteSpace(text);
    }

    public class EmailValidatorBehavior : EntryValidationBehavior
    {
        protected override bool IsValid(string text) =>
            text != null && Regex.IsMatch(text, @"^[^@\s]+@[^@\s]+\.[^@\s]+$");
    }

    /// <summary>
    /// The entry must repeat Text (bound to the other entry's text, as for a password confirmation).
    /// </summary>
    public class CompareValidationBehavior : EntryValidationBehavior
    {
        /// <summary>
        /// Bindable, so it can be bound to the other entry's Text.
        /// </summary>
        public static readonly BindableProperty TextProperty =
            BindableProperty.Create(nameof(Text), typeof(string), typeof(CompareValidationBehavior), null);

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        /// <summary>
        /// Ordinal string equality, so null and "" differ. The check runs only when this entry's
        /// text changes; editing the other entry does not recolour this one.
        /// </summary>
        protected override bool IsValid(string text) => text == Text;
    }

    /// <summary>
    /// Keeps the digits typed in the places of the mask's X's, e.g. "(XXX) XXX-XXXX".
    /// </summary>
    public class MaskedBehavior : Behavior<Entry>
    {
        public string Mask { get; set; }

        protected override void OnAttachedTo(Entry entry)
        {
            entry.TextChanged += OnTextChanged;
            base.OnAttachedTo(entry);
        }

        protected override void OnDetachingFrom(Entry entry)
        {
            entry.TextChanged -= OnTextChanged;
            base.OnDetachingFrom(entry);
        }

        private void OnTextChanged(object sender, TextChangedEventArgs e)
        {
            // Empty text returns early so the field can be cleared.
            if (string.IsNullOrEmpty(Mask) || string.IsNullOrEmpty(e.NewTextValue))
                return;
            // Only digits are kept. Text with none, such as "abc", builds an empty result and the
            // entry is cleared.
            var digits = new string(e.NewTextValue.Where(char.IsDigit).ToArray());
            var masked = "";
            var next = 0;
            // Mask "(XXX) XXX-XXXX" with digits "5551234" gives "(555) 123-4". Literals are copied
            // only while digits remain, and digits beyond the mask's X count are dropped.
            foreach (var c in Mask)
            {
                if (next >= digits.Length)
                    break;
                masked += c == 'X' ? digits[next++] : c;
            }
            // Setting Text raises TextChanged again. The second pass builds the same string, and
            // this comparison stops it there.
            if (masked != e.NewTextValue)
                ((Entry)sender).Text = masked;
        }
    }

    /// <summary>
    /// Gives FocusElement the focus when the page appears, while IsEnabled.
    /// </summary>
    public class InitialFocusBehavior : Behavior<Page>
    {
        public static readonly BindableProperty FocusElementProperty =
            BindableProperty.Create(nameof(FocusElement), typeof(VisualElement), typeof(InitialFocusBehavior), null);

        public static readonly BindableProperty IsEnabledProperty =
            BindableProperty.Create(nameof(IsEnabled), typeof(bool), typeof(InitialFocusBehavior), true);

        public VisualElement FocusElement
        {
            get => (VisualElement)GetValue(FocusElementProperty);
            set => SetValue(FocusElementProperty, value);
        }

        public bool IsEnabled
        {
            get => (bool)GetValue(IsEnabledProperty);
            set => SetValue(IsEnabledProperty, value);
        }

        protected override void OnAttachedTo(Page page)
        {
            page.Appearing += OnAppearing;
            // Behaviors do not inherit the page's binding context. Copying it here, and again on
            // each change, lets FocusElement and IsEnabled bind to the page's view model.
            BindingContext = page.BindingContext;
            page.BindingContextChanged += (s, e) => BindingContext = page.BindingContext;
            base.OnAttachedTo(page);
        }

        protected override void OnDetachingFrom(Page page)
        {
            page.Appearing -= OnAppearing;
            base.OnDetachingFrom(page);
        }

        private void OnAppearing(object sender, EventArgs e)
        {
            // Checked on every Appearing, so focus is given each time the page shows while
            // enabled, not only the first time.
            if (IsEnabled)
                FocusElement?.Focus();
        }
    }

    public static class AttachedProperties
    {
        /// <summary>
        /// A progress bar's value, moved there with a short animation.
        /// </summary>
        public static readonly BindableProperty AnimatedProgressProperty =
            BindableProperty.CreateAttached("AnimatedProgress", typeof(double), typeof(AttachedProperties), 0d,
                propertyChanged: (b, o, n) => (b as ProgressBar)?.ProgressTo((double)n, 250, Easing.Linear));

        /// <summary>
        /// Reads the stored value. That value changes at once, while the bar's Progress catches up
        /// over 250 ms. Views that are not ProgressBars store the value without animating.
        /// </summary>
        public static double GetAnimatedProgress(BindableObject view) => (double)view.GetValue(AnimatedProgressProperty);

        public static void SetAnimatedProgress(BindableObject view, double value) => view.SetValue(AnimatedProgressProperty, value);
    }
}
