/*
 * Registers a plain ViewRenderer for ScrollViewContainer, so the control renders through the
 * default Xamarin.Forms Android view path and this class adds no behavior of its own.
 */
using Android.Content;
using Android.Graphics;
using garbeRex.Patient.Controls;
using garbeRex.Patient.Droid.Renderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(ScrollViewContainer), typeof(ScrollViewContainerRenderer))]
namespace garbeRex.Patient.Droid.Renderers
{
    public class ScrollViewContainerRenderer : ViewRenderer
    {
        private Thickness _margin;

        public ScrollViewContainerRenderer(Context context) : base(context)
        {
        }
    }
}
