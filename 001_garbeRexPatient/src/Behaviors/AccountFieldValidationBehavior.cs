/*
 * Colors an account Entry and toggles a hint depending on whether its text equals the bound Field
 * value. Once attached, the behavior copies the Entry's BindingContext whenever it changes, so
 * bindings on Field and the output properties resolve against the same source. It re-checks on
 * every text change. It does not check when attached, so IsValidColor keeps its turquoise default
 * until the first edit.
 */
using Xamarin.Forms;

namespace garbeRex.Patient.Behaviors
{
    public class AccountFieldValidationBehavior : Behavior<Entry>
    {
        /// <summary>
        /// The default is read from application resources when the type initializes, so a
        /// TurquoiseColorFade entry must already exist by then.
        /// </summary>
        public static readonly BindableProperty IsValidColorProperty =
            BindableProperty.Create(
                "IsValidColor",
                typeof(Color),
                typeof(AccountFieldValidationBehavior),
                (Color)Application.Current.Resources["TurquoiseColorFade"],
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
                typeof(AccountFieldValidationBehavior),
                false,
                BindingMode.OneWay);

        public bool HintVisible
        {
            get => (bool)GetValue(HintVisibleProperty);
            set => SetValue(HintVisibleProperty, value);
        }

        public static readonly BindableProperty FieldProperty =
            BindableProperty.Create(
                "Field",
                typeof(string),
                typeof(AccountFieldValidationBehavior),
                null,
                BindingMode.OneWay);

        public string Field
        {
            get => (string)GetValue(FieldProperty);
            set => SetValue(FieldProperty, value);
        }

        protected override void OnAttachedTo(Entry entry)
        {
            base.OnAttachedTo(entry);
            entry.BindingContextChanged += Entry_BindingContextChanged;
            entry.TextChanged += OnEntryTextChanged;
        }

        protected override void OnDetachingFrom(Entry entry)
        {
            base.OnDetachingFrom(entry);
            entry.BindingContextChanged -= Entry_BindingContextChanged;
            entry.TextChanged -= OnEntryTextChanged;
        }

        /// <summary>
        /// Behaviors don't inherit the attached view's binding context; copying it lets bindings
        /// declared on this behavior resolve.
        /// </summary>
        private void Entry_BindingContextChanged(object sender, System.EventArgs e)
        {
            BindingContext = ((Entry)sender).BindingContext;
        }

        private void OnEntryTextChanged(object sender, TextChangedEventArgs args)
        {
            Validate(args.NewTextValue);
        }

        private void Validate(string text)
        {
            // This needs an exact, case-sensitive match, or both values blank. With Field "Ana",
            // "Ana" passes while "ana" and "" fail; with Field null, "  " passes.
            if (text == Field || (string.IsNullOrWhiteSpace(text) && string.IsNullOrWhiteSpace(Field)))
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
