/*
 * Colors a password Entry and toggles a hint according to PasswordUtils.IsValid. It checks on
 * attach and again on each text change. Blank text is treated as neutral, turquoise with the hint
 * hidden, rather than as invalid.
 */
using garbeRex.Patient.Utils;
using Xamarin.Forms;

namespace garbeRex.Patient.Behaviors
{
    public class PasswordValidationBehavior : Behavior<Entry>
    {
        public static readonly BindableProperty IsValidColorProperty =
            BindableProperty.Create(
                "IsValidColor",
                typeof(Color),
                typeof(PasswordValidationBehavior),
                Color.Default,
                BindingMode.OneWay);

        public Color IsValidColor
        {
            get => (Color)GetValue(IsValidColorProperty);
            set => SetValue(IsValidColorProperty, value);
        }

        public static readonly BindableProperty HintVisibleProperty =
            BindableProperty.Create(
                "HintVisible",
                typeof(bool),
                typeof(PasswordValidationBehavior),
                false,
                BindingMode.OneWay);

        public bool HintVisible
        {
            get => (bool)GetValue(HintVisibleProperty);
            set => SetValue(HintVisibleProperty, value);
        }

        protected override void OnAttachedTo(Entry entry)
        {
            base.OnAttachedTo(entry);
            entry.TextChanged += OnEntryTextChanged;
            // This initial check covers text already present when attached; without it the color
            // stays Color.Default until the first edit.
            Validate(entry.Text);
        }

        protected override void OnDetachingFrom(Entry entry)
        {
            base.OnDetachingFrom(entry);
            entry.TextChanged -= OnEntryTextChanged;
        }

        private void OnEntryTextChanged(object sender, TextChangedEventArgs args)
        {
            Validate(args.NewTextValue);
        }

        private void Validate(string text)
        {
            // Blank or whitespace-only input skips the rule check, so an empty field never shows
            // the hint.
            if (string.IsNullOrWhiteSpace(text))
            {
                IsValidColor = (Color)Application.Current.Resources["TurquoiseColorFade"];
                HintVisible = false;
            }
            else
            {
                // Only non-blank text reaches the password rules, and their result alone picks red
                // or turquoise.
                if (PasswordUtils.IsValid(text))
                {
                    IsValidColor = (Color)Application.Current.Resources["TurquoiseColorFade"];
                    HintVisible = false;
                }
                else
                {
                    IsValidColor = (Color)Application.Current.Resources["RedColorLight"];
                    HintVisible = true;
                }
            }
        }
    }
}
