/*
 * Measures the drawn width of a string in the default TextView font. GetTextBounds gives the tight
 * pixel box of the glyphs, and its width is divided by the scaled density; for example, 84 px at
 * 2.8 gives 30. The text must not be null.
 */
using Android.Graphics;
using garbeRex.Patient.DependencyServices;
using garbeRex.Patient.Droid.Services;
using Xamarin.Forms;

[assembly: Dependency(typeof(TextWidth))]

namespace garbeRex.Patient.Droid.Services
{
    public class TextWidth : ITextWidth
    {
        public double Measure(string text)
        {
            var rect = new Android.Graphics.Rect();
            var textView = new Android.Widget.TextView(Android.App.Application.Context);
            var paint = textView.Paint;
            paint.GetTextBounds(text, 0, text.Length, rect);

            return rect.Width() / Android.Content.Res.Resources.System.DisplayMetrics.ScaledDensity;
        }
    }
}
