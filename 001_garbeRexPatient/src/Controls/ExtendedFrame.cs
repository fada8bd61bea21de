using Xamarin.Forms;

namespace garbeRex.Patient.Controls
{
    /// <summary>
    /// Frame whose shadow, border and two-colour background are painted by the platform renderer
    /// from the bindable properties below.
    /// </summary>
    public class ExtendedFrame : Frame
    {
        public static readonly BindableProperty ShadowColorProperty =
            BindableProperty.Create(nameof(ShadowColor), typeof(Color), typeof(ExtendedFrame), Color.Black);

        public Color ShadowColor
        {
            get => (Color)GetValue(ShadowColorProperty);
            set => SetValue(ShadowColorProperty, value);
        }

        /// <summary>
        /// From 0 to 1; the renderer multiplies the shadow colour's alpha by it.
        /// </summary>
        public static readonly BindableProperty ShadowOpacityProperty =
            BindableProperty.Create(nameof(ShadowOpacity), typeof(double), typeof(ExtendedFrame), 1.0);

        public double ShadowOpacity
        {
            get => (double)GetValue(ShadowOpacityProperty);
            set => SetValue(ShadowOpacityProperty, value);
        }

        /// <summary>
        /// No shadow is painted while the radius is 0.
        /// </summary>
        public static readonly BindableProperty ShadowRadiusProperty =
            BindableProperty.Create(nameof(ShadowRadius), typeof(double), typeof(ExtendedFrame), 0.0);

        public double ShadowRadius
        {
            get => (double)GetValue(ShadowRadiusProperty);
            set => SetValue(ShadowRadiusProperty, value);
        }

        public static readonly BindableProperty OffsetXProperty =
            BindableProperty.Create(nameof(OffsetX), typeof(double), typeof(ExtendedFrame), 0.0);

        public double OffsetX
        {
            get => (double)GetValue(OffsetXProperty);
            set => SetValue(OffsetXProperty, value);
        }

        public static readonly BindableProperty OffsetYProperty =
            BindableProperty.Create(nameof(OffsetY), typeof(double), typeof(ExtendedFrame), 0.0);

        public double OffsetY
        {
            get => (double)GetValue(OffsetYProperty);
            set => SetValue(OffsetYProperty, value);
        }

        public static readonly BindableProperty BorderThicknessProperty =
            BindableProperty.Create(nameof(BorderThickness), typeof(double), typeof(ExtendedFrame), 0.0);

        public double BorderThickness
        {
            get => (double)GetValue(BorderThicknessProperty);
            set => SetValue(BorderThicknessProperty, value);
        }

        /// <summary>
        /// Left at Color.Default the background is the plain BackgroundColor; otherwise it is a
        /// gradient from BackgroundColor to this colour along GradientDirection.
        /// </summary>
        public static readonly BindableProperty SecondaryColorProperty =
            BindableProperty.Create(nameof(SecondaryColor), typeof(Color), typeof(ExtendedFrame), Color.Default);

        public Color SecondaryColor
        {
            get => (Color)GetValue(SecondaryColorProperty);
            set => SetValue(SecondaryColorProperty, value);
        }

        public static readonly BindableProperty GradientDirectionProperty =
            BindableProperty.Create(nameof(GradientDirection), typeof(GradientDirection), typeof(ExtendedFrame), GradientDirection.LeftToRightDiagonal);

        public GradientDirection GradientDirection
        {
            get => (GradientDirection)GetValue(GradientDirectionProperty);
            set => SetValue(GradientDirectionProperty, value);
        }

        /// <summary>
        /// Adds a half circle to the right end of the outline.
        /// </summary>
        public static readonly BindableProperty HasSemiCircleProperty =
            BindableProperty.Create(nameof(HasSemiCircle), typeof(bool), typeof(ExtendedFrame), false);

        public bool HasSemiCircle
        {
            get => (bool)GetValue(HasSemiCircleProperty);
            set => SetValue(HasSemiCircleProperty, value);
        }
    }
}
