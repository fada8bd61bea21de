/*
 * Marks a confirmation Entry red and shows a hint when its text differs from the bound Password,
 * and turquoise with no hint otherwise. It checks once on attach with the current text and again
 * on each text change. A change to Password alone does not trigger a check. Before attaching,
 * IsValidColor holds Color.Default.
 */
using Xamarin.Forms;

namespace garbeRex.Patient.Behaviors
{
    public class ConfirmPasswordValidationBehavior : Behavior<Entry>
    {
        public static readonly BindableProperty IsValidColorProperty =
            BindableProperty.Create(
                "IsValidColor",
                typeof(Color),
                typeof(ConfirmPasswordValidationBehavior),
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
                typeof(ConfirmPasswordValidationBehavior),
                false,
                BindingMode.OneWay);

        public bool HintVisible
        {
            get => (bool) GetValue(HintVisibleProperty);
            set => SetValue(HintVisibleProperty, value);
        }

        public static readonly BindableProperty PasswordProperty =
            BindableProperty.Create(
                "Password",
                typeof(string),
                typeof(ConfirmPasswordValidationBehavior),
                null,
                BindingMode.OneWay);

        public string Password
        {
            get => (string)GetValue(PasswordProperty);
            set => SetValue(PasswordProperty, value);
        }

        protected override void OnAttachedTo(Entry entry)
        {
            base.OnAttachedTo(entry);
            entry.TextChanged += OnEntryTextChanged;
            // This initial check lets a pre-filled field show its state at once; an empty field
            // gets turquoise with the hint hidden.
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
            // Blank input counts as neutral, so an untouched field shows no error.
            if (string.IsNullOrWhiteSpace(text))
            {
                IsValidColor = (Color)Application.Current.Resources["TurquoiseColorFade"];
                HintVisible = false;
            }
            else
            {
                // This is an ordinal, case-sensitive comparison. With Password "Abc1", "Abc1"
                // passes and "abc1" shows the hint; a null Password fails any non-blank text.
                if (text == Password)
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
