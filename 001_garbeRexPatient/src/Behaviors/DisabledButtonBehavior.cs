/*
 * Gives a Button a CommonStates visual state group whose Normal and Disabled states set the text
 * color, so the color follows IsEnabled through the visual state manager. The group is built once,
 * when the behavior is attached.
 */
using Xamarin.Forms;

namespace garbeRex.Patient.Behaviors
{
    public class DisabledButtonBehavior : Behavior<Button>
    {
        private const string COMMON_STATE_GROUP = "CommonStates";
        private const string DISABLED_STATE = "Disabled";
        private const string NORMAL_STATE = "Normal";

        public static readonly BindableProperty NormalTextColorProperty =
            BindableProperty.Create(
                "NormalTextColor",
                typeof(Color),
                typeof(DisabledButtonBehavior),
                Color.Default,
                BindingMode.OneWay);

        public Color NormalTextColor
        {
            get => (Color)GetValue(NormalTextColorProperty);
            set => SetValue(NormalTextColorProperty, value);
        }

        public static readonly BindableProperty DisabledTextColorProperty =
            BindableProperty.Create(
                "DisabledTextColor",
                typeof(Color),
                typeof(DisabledButtonBehavior),
                Color.Default,
                BindingMode.OneWay);

        public Color DisabledTextColor
        {
            get => (Color)GetValue(DisabledTextColorProperty);
            set => SetValue(DisabledTextColorProperty, value);
        }

        protected override void OnAttachedTo(Button bindable)
        {
            base.OnAttachedTo(bindable);

            // NormalTextColor is read here, once; setting it after attachment doesn't change the
            // setter's value.
            VisualState normalState = new VisualState
            {
                Name = NORMAL_STATE
            };
            normalState.Setters.Add(Button.TextColorProperty, NormalTextColor);

            VisualState disabledState = new VisualState
            {
                Name = DISABLED_STATE

            };
            disabledState.Setters.Add(Button.TextColorProperty, DisabledTextColor);

            // Group and state names must match the ones the visual state manager uses for enabled
            // and disabled buttons, or no state change applies.
            VisualStateGroup controlStateGroup = new VisualStateGroup
            {
                Name = COMMON_STATE_GROUP,
                States = { normalState, disabledState }
            };

            VisualStateGroupList groupList = new VisualStateGroupList
            {
                controlStateGroup
            };

            // This replaces, rather than merges, any visual state groups the button already has.
            VisualStateManager.SetVisualStateGroups(bindable, groupList);
        }
    }
}
