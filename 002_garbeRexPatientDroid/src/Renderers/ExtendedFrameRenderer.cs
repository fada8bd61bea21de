/*
 * Draws ExtendedFrame on Android with a custom background drawable that paints a blurred shadow, a
 * flat or gradient fill, a rounded outline and an optional semicircle arc. The renderer installs a
 * FrameDrawable as the view background when an element arrives and disposes it on element change
 * or on disposal. FrameDrawable listens to the frame's PropertyChanged and invalidates itself for
 * appearance properties. Each Draw paints into an offscreen bitmap enlarged by four shadow radii
 * and blits it shifted by two radii, which gives the shadow room to blur around the shape.
 */
using System;
using System.ComponentModel;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using garbeRex.Patient.Controls;
using garbeRex.Patient.Droid.Renderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Color = Android.Graphics.Color;

[assembly: ExportRenderer(typeof(ExtendedFrame), typeof(ExtendedFrameRenderer))]
namespace garbeRex.Patient.Droid.Renderers
{
    public class ExtendedFrameRenderer : VisualElementRenderer<Frame>
    {
        #region Constructors

        public ExtendedFrameRenderer(Context context) : base(context)
        {
            _context = context;
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// The frame's look is painted by a FrameDrawable installed as this view's background.
        /// </summary>
        protected override void OnElementChanged(ElementChangedEventArgs<Frame> e)
        {
            base.OnElementChanged(e);

            // Disposing the previous drawable also removes its PropertyChanged handler from the
            // old frame.
            if (e.OldElement != null)
                Background?.Dispose();

            // The cast requires the element to be an ExtendedFrame; sizes are converted through
            // the context's ToPixels.
            if (e.NewElement != null)
                Background = new FrameDrawable((ExtendedFrame)e.NewElement, _context.ToPixels);
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Returning before the base call keeps the base renderer from acting on this property,
            // so the FrameDrawable stays as the background.
            if (e.PropertyName == VisualElement.BackgroundColorProperty.PropertyName)
            {
                //Lets take care of background to Drawable
                return;
            }

            //Set native clipping
            ClipToOutline = Element.IsClippedToBounds;

            //Call base
            base.OnElementPropertyChanged(sender, e);
        }
        /// <summary>
        /// Background is disposed before the base disposal releases the view; the flag keeps a
        /// second call from disposing Background again.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && !_disposed)
            {
                Background?.Dispose();
                _disposed = true;
            }

            base.Dispose(disposing);
        }

        #endregion Methods

        #region Others

        /// <summary>
        /// Supplies ToPixels, the unit-to-pixel conversion handed to each FrameDrawable.
        /// </summary>
        private readonly Context _context;
        private bool _disposed;

        /// <summary>
        /// Reads the frame's current property values on every Draw; the frame is held only for
        /// those reads and for the PropertyChanged subscription released in Dispose.
        /// </summary>
        private class FrameDrawable : Drawable
        {
            #region Fields

            /// <summary>
            /// Converts Xamarin.Forms units to pixels; every size read from the frame goes through
            /// it.
            /// </summary>
            private readonly Func<double, float> _convertToPixels;
            /// <summary>
            /// Set to null on dispose after unsubscribing, so this drawable must not draw once
            /// disposed.
            /// </summary>
            private ExtendedFrame _frame;
            private bool _isDisposed;

            #endregion Fields

            #region Constructors

            public FrameDrawable(ExtendedFrame frame, Func<double, float> convertToPixels)
            {
                _frame = frame;
                _convertToPixels = convertToPixels;

                //Add onPropertyChanged
                _frame.PropertyChanged += FrameOnPropertyChanged;
            }

            #endregion Constructors

            #region Properties

            public override bool IsStateful => false;

            public override int Opacity => 0;

            #endregion Properties

            #region Methods

            public override void Draw(Canvas canvas)
            {
                // Truncated to whole pixels because it sizes and offsets the bitmap.
                var shadowRadius = (int) _convertToPixels.Invoke(_frame.ShadowRadius);

                var width = Bounds.Width();
                var height = Bounds.Height();

                // E.g. bounds of 200x100 with a 10 px radius give a 240x140 bitmap drawn at
                // (-20,-20); the shape inset by 20 px inside it lands exactly on the 200x100
                // bounds.
                using (var bitmap = CreateBitmap(width + (shadowRadius * 4), height + (shadowRadius * 4)))
                using (var paint = new Paint())
                {
                    // A new bitmap is built on every Draw and recycled right after it is blitted.
                    canvas.DrawBitmap(bitmap, -shadowRadius * 2, -shadowRadius * 2, paint);

                    //Explicit disposing
                    bitmap.Recycle();
                }
            }

            /// <summary>
            /// Alpha and color filters are ignored; the colors come only from the frame's
            /// properties.
            /// </summary>
            public override void SetAlpha(int alpha)
            {
                //Not supported
            }

            public override void SetColorFilter(ColorFilter cf)
            {
                //Not supported
            }

            /// <summary>
            /// Unsubscribing releases the frame's reference to this drawable; the flag makes that
            /// step run once, while base disposal runs on every call.
            /// </summary>
            protected override void Dispose(bool disposing)
            {
                if (disposing)
                {
                    if (!_isDisposed)
                    {
                        if (_frame != null)
                        {
                            _frame.PropertyChanged -= FrameOnPropertyChanged;
                            _frame = null;
                        }
                        _isDisposed = true;
                    }
                }
                base.Dispose(disposing);
            }

            /// <summary>
            /// Together with IsStateful returning false, this tells Android that pressed or focused
            /// states need no redraw.
            /// </summary>
            protected override bool OnStateChange(int[] state)
            {
                return false;
            }

            /// <summary>
            /// CreateBitmap receives the enlarged size and passes it on to DrawCanvas, so every
            /// inset below is measured inside the bitmap; the caller owns the bitmap and recycles
            /// it.
            /// </summary>
            private Bitmap CreateBitmap(int width, int height)
            {
                Bitmap bitmap;
                
                using (var bitmapConfig = Bitmap.Config.Argb8888)
                {
                    bitmap = Bitmap.CreateBitmap(width, height, bitmapConfig);
                }

                using (var canvas = new Canvas(bitmap))
                {
                    DrawCanvas(canvas, width, height);
                }

                return bitmap;
            }

            /// <summary>
            /// Only the six appearance properties listed below lead to a repaint; any other change
            /// returns early.
            /// </summary>
            private void FrameOnPropertyChanged(object sender, PropertyChangedEventArgs e)
            {
                var shadowRadius = (int)_convertToPixels.Invoke(_frame.ShadowRadius);
                var width = Bounds.Width();
                var height = Bounds.Height();

                if (e.PropertyName != VisualElement.BackgroundColorProperty.PropertyName
                    && e.PropertyName != Frame.BorderColorProperty.PropertyName
                    && e.PropertyName != Frame.CornerRadiusProperty.PropertyName
                    && e.PropertyName != ExtendedFrame.ShadowColorProperty.PropertyName
                    && e.PropertyName != ExtendedFrame.ShadowOpacityProperty.PropertyName
                    && e.PropertyName != ExtendedFrame.ShadowRadiusProperty.PropertyName)
                    return;

                using (var bitmap = CreateBitmap(width + (shadowRadius * 4), height + (shadowRadius * 4)))
                using (var canvas = new Canvas(bitmap))
                {
                    canvas.DrawColor(Color.Black, PorterDuff.Mode.Clear);
                    DrawCanvas(canvas, width, height);
                    //Explicit disposing
                    bitmap.Recycle();
                }
                // Invalidation makes the hosting view call Draw again, which repaints from the new
                // property values.
                InvalidateSelf();
            }

            private void DrawCanvas(Canvas canvas, int width, int height)
            {
                var cornerRadius = _frame.CornerRadius;

                // -1 is Frame's unset corner radius, and it is drawn as 5 units.
                if (cornerRadius == -1)
                    cornerRadius = 5;

                // The shadow is drawn first so that the fill and outline paint over it; it needs
                // HasShadow and a positive radius.
                if (_frame.HasShadow && _frame.ShadowRadius > 0)
                {
                    DrawShadow(canvas, width, height, cornerRadius);
                }

                DrawBackground(canvas, width, height, cornerRadius);
                DrawOutline(canvas, width, height, cornerRadius);
            }

            private void DrawShadow(Canvas canvas, int width, int height, float cornerRadius)
            {
                // The shadow shape is the inset rectangle shifted by 0.8 of the frame offsets;
                // e.g. an offset of 10 units moves it 8 units.
                var offsetX = _convertToPixels.Invoke(_frame.OffsetX*0.8);
                var offsetY = _convertToPixels.Invoke(_frame.OffsetY*0.8);
                var radius = _convertToPixels.Invoke(_frame.ShadowRadius);
                using (var shadowPaint = new Paint {AntiAlias = true})
                using (var path = new Path())
                using (var direction = Path.Direction.Cw)
                {
                    using (var fillStyle = Paint.Style.Fill)
                    using (var strokeStyle = Paint.Style.Stroke)
                    using (var blurFilter = new BlurMaskFilter(radius * 1.25f, BlurMaskFilter.Blur.Normal))
                    using (var rectF = new RectF(
                        (radius * 2) + offsetX,
                        (radius * 2) + offsetY,
                        width - (radius * 2) + offsetX,
                        height - (radius * 2) + offsetY))
                    {
                        var xRadiusShadow = _convertToPixels.Invoke(cornerRadius);
                        var yRadiusShadow = _convertToPixels.Invoke(cornerRadius);
                        path.AddRoundRect(rectF, xRadiusShadow, yRadiusShadow, direction);

                        // With a transparent background only the outline casts a shadow, so the
                        // path is stroked at the border thickness instead of filled.
                        if (_frame.BackgroundColor == Xamarin.Forms.Color.Transparent)
                        {
                            shadowPaint.StrokeWidth = _convertToPixels.Invoke(_frame.BorderThickness);
                            shadowPaint.SetStyle(strokeStyle);
                        }
                        else
                        {
                            shadowPaint.SetStyle(fillStyle);
                        }
                        // Alpha is the color's own alpha times ShadowOpacity times 0.9; e.g. an
                        // opaque color with opacity 0.5 ends at 0.45.
                        shadowPaint.Color = _frame.ShadowColor.MultiplyAlpha(_frame.ShadowOpacity * 0.9).ToAndroid();
                        shadowPaint.SetMaskFilter(blurFilter);
                        canvas.DrawPath(path, shadowPaint);
                    }
                }
            }

            /// <summary>
            /// Fills the rectangle inset by two shadow radii on each side with BackgroundColor, or
            /// with a gradient from BackgroundColor to SecondaryColor.
            /// </summary>
            private void DrawBackground(Canvas canvas, int width, int height, float cornerRadius)
            {
                var startX = 0f;
                var startY = 0f;
                var endX = 0f;
                var endY = 0f;
                var shadowRadius = _convertToPixels.Invoke(_frame.ShadowRadius);

                var primaryColor = _frame.BackgroundColor.ToAndroid();
                var secondaryColor = _frame.SecondaryColor.ToAndroid();

                var gradientDirection = _frame.GradientDirection;
                // Each case places the gradient line across the inset rectangle; e.g.
                // LeftToRightDiagonal runs from its top-left to its bottom-right corner. Any other
                // value leaves all four points at zero.
                switch (gradientDirection)
                {
                    case GradientDirection.LeftToRightDiagonal:
                        startX = (shadowRadius*2);
                        startY = (shadowRadius*2);
                        endX = width - (shadowRadius*2);
                        endY = height - (shadowRadius*2);
                        break;
                    case GradientDirection.RigthToLeftDiagonal:
                        startX = width - (shadowRadius*2);
                        startY = (shadowRadius*2);
                        endX = (shadowRadius*2);
                        endY = height - (shadowRadius*2);
                        break;
                    case GradientDirection.Horizontal:
                        startX = (shadowRadius*2);
                        startY = (height - (shadowRadius*2))/2;
                        endX = width - (shadowRadius*2);
                        endY = (height - (shadowRadius*2))/2;
                        break;
                    case GradientDirection.Vertical:
                        startX = (height - (shadowRadius*2))/2;
                        startY = (shadowRadius*2);
                        endX = (height - (shadowRadius*2))/2;
                        endY = height - (shadowRadius*2);
                        break;
                }

                using (var backgroundPaint = new Paint {AntiAlias = true})
                using (var path = new Path())
                using (var direction = Path.Direction.Cw)
                using (var style = Paint.Style.Fill)
                using (var shader = new LinearGradient(
                    startX, startY, endX, endY, primaryColor, secondaryColor, Shader.TileMode.Clamp))
                using (var rectF = new RectF(
                    (shadowRadius*2),
                    (shadowRadius*2),
                    width - (shadowRadius*2),
                    height - (shadowRadius*2)))
                {
                    // Color.Default means no secondary color, so a flat fill is used; otherwise
                    // the shader takes the place of the flat color.
                    if (_frame.SecondaryColor == Xamarin.Forms.Color.Default)
                    {
                        backgroundPaint.Color = primaryColor;
                    }
                    else
                    {
                        backgroundPaint.Color = primaryColor;
                        backgroundPaint.SetShader(shader);
                    }

                    ////Draw background
                    var xRadiusBackground = _convertToPixels.Invoke(cornerRadius);
                    var yRadiusBackground = _convertToPixels.Invoke(cornerRadius);
                    path.AddRoundRect(rectF, xRadiusBackground, yRadiusBackground, direction);

                    backgroundPaint.SetStyle(style);

                    canvas.DrawPath(path, backgroundPaint);
                }
            }

            /// <summary>
            /// Strokes the same inset rounded rectangle in BorderColor; the stroke is centered on
            /// the path, so half its width lies outside the rectangle.
            /// </summary>
            private void DrawOutline(Canvas canvas, int width, int height, float cornerRadius)
            {
                var shadowRadius = _convertToPixels.Invoke(_frame.ShadowRadius);
                var borderThickness = _convertToPixels.Invoke(_frame.BorderThickness);

                //Draw outline
                using (var outlinePaint = new Paint {AntiAlias = true})
                using (var path = new Path())
                using (var direction = Path.Direction.Cw)
                using (var style = Paint.Style.Stroke)
                using (var rectF = new RectF(
                    (shadowRadius*2),
                    (shadowRadius*2),
                    width - (shadowRadius*2),
                    height - (shadowRadius*2)))
                {
                    var xRadiusOutline = _convertToPixels.Invoke(cornerRadius);
                    var yRadiusOutline = _convertToPixels.Invoke(cornerRadius);
                    path.AddRoundRect(rectF, xRadiusOutline, yRadiusOutline, direction);
                    // The arc's bounding square is inset arcStartX from the top, bottom and right
                    // of the bitmap; sweeping 180 degrees clockwise from -90 (top) draws its right
                    // half. E.g. a 240x140 bitmap with arcStartX 25 gives diameter 90 and the
                    // square from (125,25) to (215,115).
                    if (_frame.HasSemiCircle)
                    {
                        var pixelBorderThickness = _convertToPixels.Invoke(_frame.BorderThickness*2.5);
                        var arcStartX = pixelBorderThickness + (shadowRadius*2);

                        var semiCircleDiameter = canvas.Height - (arcStartX*2);

                        using (var semiRect = new RectF(canvas.Width - semiCircleDiameter - arcStartX, arcStartX, canvas.Width - arcStartX, canvas.Height - arcStartX))
                        {
                            path.AddArc(semiRect, -90, 180);
                        }
                    }

                    outlinePaint.StrokeWidth = borderThickness;
                    outlinePaint.SetStyle(style);
                    outlinePaint.Color = _frame.BorderColor.ToAndroid();

                    canvas.DrawPath(path, outlinePaint);
                }
            }
            #endregion Methods

        }

        #endregion Others
    }
}
