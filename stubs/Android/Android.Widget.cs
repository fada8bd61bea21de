// Stand-in for Android.Widget: the native controls as plain views holding their properties.
using Android.Content;
using Android.Graphics.Drawables;
using Android.Views;

namespace Android.Widget
{
    public class TextView : View
    {
        public TextView(Context context) : base(context) { }

        public string Text { get; set; }

        public Android.Graphics.Paint Paint { get; } = new Android.Graphics.Paint();

        public Android.Graphics.Typeface Typeface { get; set; }

        public GravityFlags Gravity { get; set; } = GravityFlags.Top | GravityFlags.Start;
    }

    public class EditText : TextView
    {
        public EditText(Context context) : base(context) { }
    }

    public class Button : TextView
    {
        public Button(Context context) : base(context) => Gravity = GravityFlags.Center;
    }

    public class LinearLayout : ViewGroup
    {
        public LinearLayout(Context context) : base(context) { }
    }

    public class ProgressBar : View
    {
        /// <summary>A horizontal bar: its drawable is a track shape and scaled progress and secondary-progress shapes.</summary>
        public ProgressBar(Context context) : base(context)
        {
            ProgressDrawable = new LayerDrawable(new Drawable[]
            {
                new GradientDrawable(),
                new ScaleDrawable(new GradientDrawable(), 3, 1, -1),
                new ScaleDrawable(new GradientDrawable(), 3, 1, -1)
            });
        }

        public Drawable ProgressDrawable { get; set; }

        public int Max { get; set; } = 100;

        /// <summary>
        /// Progress and Max are stored unchecked, while Android clamps Progress to the range 0 to
        /// Max.
        /// </summary>
        public int Progress { get; set; }
    }

    public class SeekBar : ProgressBar
    {
        /// <summary>The thumb is 20dp wide.</summary>
        public SeekBar(Context context) : base(context)
        {
            var thumb = new GradientDrawable();
            var size = (int)(20 * context.Resources.DisplayMetrics.Density);
            thumb.SetSize(size, size);
            Thumb = thumb;
        }

        public Drawable Thumb { get; set; }
    }

    public class ListView : ViewGroup
    {
        public ListView(Context context) : base(context) { }

        public int SelectorResource { get; private set; }

        public Android.Graphics.Color CacheColorHint { get; set; }

        public void SetSelector(int resID) => SelectorResource = resID;
    }
}
