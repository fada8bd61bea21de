// Stand-in for Android.Graphics (+ .Drawables): colours, geometry, paints, paths, bitmaps and
// drawables keep their state; canvas drawing calls draw nothing. BitmapFactory reads the real
// size of PNG, JPEG, GIF and BMP files from their headers.
using System;
using System.IO;
using System.Threading.Tasks;

namespace Android.Graphics
{
    public struct Color
    {
        readonly int _argb;

        public Color(int argb) => _argb = argb;

        public static Color Transparent => new Color(0);

        public static Color Black => new Color(unchecked((int)0xFF000000));

        public static Color White => new Color(unchecked((int)0xFFFFFFFF));

        public byte A => (byte)(_argb >> 24);

        public byte R => (byte)(_argb >> 16);

        public byte G => (byte)(_argb >> 8);

        public byte B => (byte)_argb;

        public static Color Argb(int alpha, int red, int green, int blue) => new Color((alpha << 24) | (red << 16) | (green << 8) | blue);

        public int ToArgb() => _argb;

        public static implicit operator int(Color color) => color._argb;

        public override string ToString() => $"#{(uint)_argb:X8}";
    }

    public class Rect : Java.Lang.Object
    {
        public Rect() { }

        public Rect(int left, int top, int right, int bottom) => Set(left, top, right, bottom);

        public int Left { get; set; }

        public int Top { get; set; }

        public int Right { get; set; }

        public int Bottom { get; set; }

        public int Width() => Right - Left;

        public int Height() => Bottom - Top;

        public void Set(int left, int top, int right, int bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }
    }

    public class RectF : Java.Lang.Object
    {
        public RectF(float left, float top, float right, float bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }

        public float Left { get; set; }

        public float Top { get; set; }

        public float Right { get; set; }

        public float Bottom { get; set; }

        public float Width() => Right - Left;

        public float Height() => Bottom - Top;
    }

    public class ColorFilter : Java.Lang.Object
    {
    }

    public class MaskFilter : Java.Lang.Object
    {
    }

    public class BlurMaskFilter : MaskFilter
    {
        public BlurMaskFilter(float radius, Blur style)
        {
            Radius = radius;
            Style = style;
        }

        public float Radius { get; }

        public Blur Style { get; }

        public sealed class Blur : Java.Lang.Object
        {
            public static readonly Blur Normal = new Blur();
        }
    }

    public class Shader : Java.Lang.Object
    {
        public sealed class TileMode : Java.Lang.Object
        {
            public static readonly TileMode Clamp = new TileMode();
        }
    }

    public class LinearGradient : Shader
    {
        public LinearGradient(float x0, float y0, float x1, float y1, Color color0, Color color1, TileMode tile)
        {
            // Only the two colours are kept; the coordinates and tile mode are dropped, where
            // Android's gradient keeps them for drawing.
            Colors = new[] { color0, color1 };
        }

        public Color[] Colors { get; }
    }

    public static class PorterDuff
    {
        public sealed class Mode : Java.Lang.Object
        {
            public static readonly Mode Clear = new Mode();
        }
    }

    public class Typeface : Java.Lang.Object
    {
        /// <summary>Loads a font from the app's assets; the app ships none, so this throws as Android does.</summary>
        public static Typeface CreateFromAsset(Android.Content.Res.AssetManager mgr, string path)
        {
            try
            {
                mgr.Open(path).Dispose();
            }
            catch (FileNotFoundException)
            {
                throw new Java.Lang.RuntimeException("Font asset not found " + path);
            }
            return new Typeface();
        }
    }

    public class Paint : Java.Lang.Object
    {
        public bool AntiAlias { get; set; }

        public float StrokeWidth { get; set; }

        public Color Color { get; set; }

        /// <summary>The default text size, 14sp at the device's scaled density.</summary>
        public float TextSize { get; set; } = 14 * Android.Content.Res.Resources.System.DisplayMetrics.ScaledDensity;

        public Style CurrentStyle { get; private set; } = Style.Fill;

        public MaskFilter MaskFilter { get; private set; }

        public Shader Shader { get; private set; }

        public void SetStyle(Style style) => CurrentStyle = style;

        public MaskFilter SetMaskFilter(MaskFilter maskfilter) => MaskFilter = maskfilter;

        public Shader SetShader(Shader shader) => Shader = shader;

        /// <summary>The bounds of the text at this paint's size: each character half the text size wide,
        /// the text size high (there is no font renderer on the device).</summary>
        public void GetTextBounds(string text, int start, int end, Rect bounds)
        {
            var width = (int)Math.Ceiling((end - start) * TextSize * 0.5f);
            bounds.Set(0, -(int)TextSize, end > start ? width : 0, 0);
        }

        public sealed class Style : Java.Lang.Object
        {
            public static readonly Style Fill = new Style();
            public static readonly Style Stroke = new Style();
        }
    }

    public class Path : Java.Lang.Object
    {
        public int Contours { get; private set; }

        /// <summary>
        /// These calls only count a contour; the rectangle, radii, angles and direction are
        /// dropped, where Android records the geometry.
        /// </summary>
        public void AddRoundRect(RectF rect, float rx, float ry, Direction dir) => Contours++;

        public void AddArc(RectF oval, float startAngle, float sweepAngle) => Contours++;

        public sealed class Direction : Java.Lang.Object
        {
            public static readonly Direction Cw = new Direction();
        }
    }

    public class Bitmap : Java.Lang.Object
    {
        internal Bitmap(int width, int height)
        {
            Width = width;
            Height = height;
        }

        public int Width { get; }

        public int Height { get; }

        public bool IsRecycled { get; private set; }

        /// <summary>
        /// The config is ignored and no pixels are allocated; the bitmap holds only its size,
        /// unlike Android's, which owns pixel memory.
        /// </summary>
        public static Bitmap CreateBitmap(int width, int height, Config config) => new Bitmap(width, height);

        /// <summary>
        /// Only sets the flag here; Android also frees the pixel memory.
        /// </summary>
        public void Recycle() => IsRecycled = true;

        public sealed class Config : Java.Lang.Object
        {
            public static Config Argb8888 => new Config();
        }
    }

    /// <summary>Draws nothing: the device has no screen.</summary>
    public class Canvas : Java.Lang.Object
    {
        public Canvas(Bitmap bitmap)
        {
            Width = bitmap.Width;
            Height = bitmap.Height;
        }

        public int Width { get; }

        public int Height { get; }

        public void DrawBitmap(Bitmap bitmap, float left, float top, Paint paint) { }

        public void DrawColor(Color color, PorterDuff.Mode mode) { }

        public void DrawPath(Path path, Paint paint) { }
    }

    public static class BitmapFactory
    {
        public class Options : Java.Lang.Object
        {
            public bool InJustDecodeBounds { get; set; }

            public int OutWidth { get; set; }

            public int OutHeight { get; set; }
        }

        /// <summary>Decodes the file; with InJustDecodeBounds only its size is read (-1 when unreadable).</summary>
        public static Bitmap DecodeFile(string pathName, Options opts)
        {
            int width = -1, height = -1;
            try
            {
                using (var stream = File.OpenRead(pathName))
                    ReadSize(stream, out width, out height);
            }
            catch (IOException)
            {
            }
            catch (UnauthorizedAccessException)
            {
            }

            if (opts != null)
            {
                opts.OutWidth = width;
                opts.OutHeight = height;
                if (opts.InJustDecodeBounds)
                    return null;
            }
            return width > 0 ? new Bitmap(width, height) : null;
        }

        /// <summary>The app's launcher and notification icons are 192px squares.</summary>
        public static Bitmap DecodeResource(Android.Content.Res.Resources res, int id) => new Bitmap(192, 192);

        public static Task<Bitmap> DecodeByteArrayAsync(byte[] data, int offset, int length) => Task.Run(() =>
        {
            using (var stream = new MemoryStream(data, offset, length))
            {
                ReadSize(stream, out var width, out var height);
                return width > 0 ? new Bitmap(width, height) : null;
            }
        });

        static void ReadSize(Stream stream, out int width, out int height)
        {
            width = height = -1;
            var reader = new BinaryReader(stream);
            var head = reader.ReadBytes(26);
            // Only PNG, GIF, BMP and JPEG headers are recognised; any other format, such as WebP,
            // leaves the size at -1 here, where Android decodes it.
            if (head.Length >= 24 && head[0] == 0x89 && head[1] == (byte)'P' && head[2] == (byte)'N' && head[3] == (byte)'G')
            {
                width = BigEndian(head, 16);
                height = BigEndian(head, 20);
            }
            else if (head.Length >= 10 && head[0] == (byte)'G' && head[1] == (byte)'I' && head[2] == (byte)'F')
            {
                width = head[6] | (head[7] << 8);
                height = head[8] | (head[9] << 8);
            }
            else if (head.Length >= 26 && head[0] == (byte)'B' && head[1] == (byte)'M')
            {
                width = BitConverter.ToInt32(head, 18);
                height = Math.Abs(BitConverter.ToInt32(head, 22));
            }
            else if (head.Length >= 4 && head[0] == 0xFF && head[1] == 0xD8)
            {
                ReadJpegSize(stream, out width, out height);
            }
        }

        /// <summary>Walks the JPEG markers up to the frame header (SOFn), which holds the size.</summary>
        static void ReadJpegSize(Stream stream, out int width, out int height)
        {
            width = height = -1;
            stream.Position = 2;
            while (true)
            {
                int b = stream.ReadByte();
                while (b != -1 && b != 0xFF)
                    b = stream.ReadByte();
                while (b == 0xFF)
                    b = stream.ReadByte();
                if (b == -1)
                    return;

                var marker = b;
                if (marker == 0xD8 || marker == 0x01 || (marker >= 0xD0 && marker <= 0xD7))
                    continue;
                var segment = new byte[2];
                if (stream.Read(segment, 0, 2) != 2)
                    return;
                var length = (segment[0] << 8) | segment[1];
                if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
                {
                    var frame = new byte[5];
                    if (stream.Read(frame, 0, 5) != 5)
                        return;
                    height = (frame[1] << 8) | frame[2];
                    width = (frame[3] << 8) | frame[4];
                    return;
                }
                stream.Position += length - 2;
            }
        }

        static int BigEndian(byte[] bytes, int index) => (bytes[index] << 24) | (bytes[index + 1] << 16) | (bytes[index + 2] << 8) | bytes[index + 3];
    }
}

namespace Android.Graphics.Drawables
{
    public abstract class Drawable : Java.Lang.Object
    {
        public Rect Bounds { get; } = new Rect();

        public virtual int IntrinsicWidth => -1;

        public virtual int IntrinsicHeight => -1;

        public virtual bool IsStateful => false;

        public abstract int Opacity { get; }

        public abstract void Draw(Canvas canvas);

        public abstract void SetAlpha(int alpha);

        public abstract void SetColorFilter(ColorFilter colorFilter);

        public void SetBounds(int left, int top, int right, int bottom) => Bounds.Set(left, top, right, bottom);

        /// <summary>Asks the view for a redraw; nothing is drawn on the device.</summary>
        public void InvalidateSelf() { }

        protected virtual bool OnStateChange(int[] state) => false;
    }

    public class ColorDrawable : Drawable
    {
        public ColorDrawable(Color color) => Color = color;

        public Color Color { get; set; }

        /// <summary>
        /// Any non-zero alpha reports -1 (opaque) here; Android reports a colour with alpha between
        /// 1 and 254 as -3 (translucent).
        /// </summary>
        public override int Opacity => Color.A == 0 ? -2 : -1;

        public override void Draw(Canvas canvas) { }

        /// <summary>
        /// Replaces the colour's alpha with the value; Android's ColorDrawable instead scales the
        /// base colour's alpha by it.
        /// </summary>
        public override void SetAlpha(int alpha) => Color = Color.Argb(alpha, Color.R, Color.G, Color.B);

        /// <summary>
        /// The filter is ignored here and in every drawable of this stub; Android applies it when
        /// drawing.
        /// </summary>
        public override void SetColorFilter(ColorFilter colorFilter) { }
    }

    public class GradientDrawable : Drawable
    {
        int _width = -1;
        int _height = -1;

        public GradientDrawable() : this(Orientation.TopBottom, null) { }

        public GradientDrawable(Orientation orientation, int[] colors)
        {
            GradientOrientation = orientation;
            Colors = colors;
        }

        public Orientation GradientOrientation { get; }

        public int[] Colors { get; }

        public int Alpha { get; private set; } = 255;

        public float CornerRadius { get; private set; }

        public override int IntrinsicWidth => _width;

        public override int IntrinsicHeight => _height;

        /// <summary>
        /// Always reports -3 (translucent) here; Android reports -1 (opaque) for a fully opaque
        /// fill at alpha 255.
        /// </summary>
        public override int Opacity => -3;

        public override void Draw(Canvas canvas) { }

        public override void SetAlpha(int alpha) => Alpha = alpha;

        public override void SetColorFilter(ColorFilter colorFilter) { }

        public void SetCornerRadius(float radius) => CornerRadius = radius;

        public void SetSize(int width, int height)
        {
            _width = width;
            _height = height;
        }

        public enum Orientation
        {
            TopBottom,
            TrBl,
            RightLeft,
            BrTl,
            BottomTop,
            BlTr,
            LeftRight,
            TlBr
        }
    }

    public class ScaleDrawable : Drawable
    {
        /// <summary>
        /// Gravity and both scale factors are dropped; Android uses them with the drawable's level
        /// to size the inner drawable.
        /// </summary>
        public ScaleDrawable(Drawable drawable, int gravity, float scaleWidth, float scaleHeight) => Drawable = drawable;

        public Drawable Drawable { get; }

        public override int Opacity => Drawable.Opacity;

        public override void Draw(Canvas canvas) { }

        public override void SetAlpha(int alpha) => Drawable.SetAlpha(alpha);

        public override void SetColorFilter(ColorFilter colorFilter) { }
    }

    public class LayerDrawable : Drawable
    {
        readonly Drawable[] _layers;

        public LayerDrawable(Drawable[] layers) => _layers = layers;

        public int NumberOfLayers => _layers.Length;

        public Drawable GetDrawable(int index) => _layers[index];

        /// <summary>
        /// Always reports -3 (translucent) here; Android resolves the opacity from those of its
        /// layers.
        /// </summary>
        public override int Opacity => -3;

        public override void Draw(Canvas canvas) { }

        public override void SetAlpha(int alpha)
        {
            foreach (var layer in _layers)
                layer.SetAlpha(alpha);
        }

        public override void SetColorFilter(ColorFilter colorFilter) { }
    }
}
