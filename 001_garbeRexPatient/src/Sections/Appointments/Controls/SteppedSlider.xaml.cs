/*
 * Turns a slider into a stepped picker: the slider's position is read as an index into a fixed
 * table of values, and the value at that index is published through CustomValue. After the slider
 * reports its tick positions from layout, the control draws a marker and a label at each position
 * and moves to the starting index. Each value change snaps the slider to the nearest whole index,
 * maps it to its value and recolours the markers. ResetValue sends the slider back to the starting
 * index.
 */
using System;
using garbeRex.Patient.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace garbeRex.Patient.Sections.Appointments.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SteppedSlider : ContentView
    {
        /// <summary>
        /// Holds the mapped value, not the slider position; TwoWay lets bindings receive it even
        /// though the setter is private.
        /// </summary>
        public static readonly BindableProperty CustomValueProperty = BindableProperty.Create(nameof(CustomValue),
            typeof(int), typeof(SteppedSlider), default(int), BindingMode.TwoWay, null, null, null, null);

        public int CustomValue
        {
            get => (int)GetValue(CustomValueProperty);
            private set => SetValue(CustomValueProperty, value);
        }

        public static readonly BindableProperty ResetValueProperty = BindableProperty.Create(nameof(ResetValue),
            typeof(bool), typeof(SteppedSlider), default(bool), BindingMode.OneWay, null,
            ResetValuePropertyChanged);

        public bool ResetValue
        {
            get => (bool)GetValue(ResetValueProperty);
            set => SetValue(ResetValueProperty, value);
        }

        /// <summary>
        /// The reset runs only when the value changes to true, so a binding must set it back to
        /// false before a later true can trigger another reset.
        /// </summary>
        private static void ResetValuePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if ((bool)newValue)
            {
                (bindable as SteppedSlider).ResetSlider();
            }
        }

        private void ResetSlider()
        {
            // Before the first layout no markers exist, so a reset is skipped; the layout handler
            // moves to the same starting index anyway.
            if (IsInitialized)
            {
                slider.Value = INITIAL_SLIDER_VALUE;
            }
        }

        private const int INITIAL_SLIDER_VALUE = 3;
        /// <summary>
        /// Maps slider index to published value; the starting index 3 maps to 5.
        /// </summary>
        private int[] _customValues = { 0, 1, 2, 5, 10, 20, 50, 100, 200, 500 };
        private BoxView[] _tickMarkers = new BoxView[8];

        public SteppedSlider()
        {
            InitializeComponent();
            slider.OnLayoutCompleted += Slider_OnLayoutCompleted;
        }

        /// <summary>
        /// True once a layout pass has filled the marker array.
        /// </summary>
        private bool IsInitialized
        {
            get
            {
                return _tickMarkers[0] != null;
            }
        }

        void Slider_OnLayoutCompleted(object sender, int[] positionsX)
        {
            InitializeChildren(positionsX);
            slider.Value = INITIAL_SLIDER_VALUE;
            UpdateMarkersColor(INITIAL_SLIDER_VALUE);
        }

        private void InitializeChildren(int[] positionsX)
        {
            AbsoluteLayoutMarkers.Children.Clear();
            AbsoluteLayoutLabels.Children.Clear();
            int markerSize = 10;

            // Tick i is labelled with _customValues[i + 1], so the first tick reads "1";
            // positionsX must hold at most eight entries to fit _tickMarkers.
            for (int i = 0; i < positionsX.Length; i++)
            {
                var marker = CreateTickMarker(positionsX[i], markerSize);
                AbsoluteLayoutMarkers.Children.Add(marker);
                _tickMarkers[i] = marker;
                var label = CreateTickLabel(positionsX[i], _customValues[i + 1].ToString());
                AbsoluteLayoutLabels.Children.Add(label);
            }
        }

        private BoxView CreateTickMarker(int x, int markerSize)
        {
            var marker = new BoxView
            {
                CornerRadius = markerSize / 2,
            };

            // Centres the marker on x, in units; the 0.5 is a proportional Y, centring it vertically.
            AbsoluteLayout.SetLayoutBounds(marker, new Rectangle(x - (markerSize / 2), 0.5, markerSize, markerSize));
            AbsoluteLayout.SetLayoutFlags(marker, AbsoluteLayoutFlags.YProportional);

            return marker;
        }

        private Label CreateTickLabel(int x, string text)
        {
            Label label = new Label()
            {
                HorizontalTextAlignment = TextAlignment.Center,
                FontFamily = (OnPlatform<string>)Application.Current.Resources["LightFont"],
                FontSize = 10,
                Text = text
            };

            // The 30-wide box starts 15 units left of x, which centres the label text on its tick.
            AbsoluteLayout.SetLayoutBounds(label, new Rectangle(x - 15, 0.5, 30, 15));
            AbsoluteLayout.SetLayoutFlags(label, AbsoluteLayoutFlags.YProportional);

            return label;
        }

        private void Slider_ValueChanged(object sender, ValueChangedEventArgs e)
        {
            int newValueIndex = RoundValueToNearestCustomValuesIndex(e.NewValue);
            // Snapping sets a whole number and raises ValueChanged again; the comparison below
            // makes that second pass change nothing.
            slider.Value = newValueIndex;

            if (CustomValue != _customValues[newValueIndex])
            {
                CustomValue = _customValues[newValueIndex];
                UpdateMarkersColor(newValueIndex);
            }
        }

        private int RoundValueToNearestCustomValuesIndex(double value)
        {
            // Math.Round uses banker's rounding by default, so 2.5 gives index 2 and 3.5 gives
            // index 4.
            return (int)Math.Round(value);
        }

        /// <summary>
        /// Markers before the index are drawn in full colour and the rest faded; for index 3,
        /// markers 0 to 2 are full and markers 3 to 7 are faded.
        /// </summary>
        private void UpdateMarkersColor(int index)
        {
            for (int i = 0; i < index && i < _tickMarkers.Length; i++)
            {
                _tickMarkers[i].Color = (Color)Application.Current.Resources["PurpleColor"];
            }
            for (int i = index; i < _tickMarkers.Length; i++)
            {
                _tickMarkers[i].Color = (Color)Application.Current.Resources["PurpleColorFade"];
            }
        }
    }
}
