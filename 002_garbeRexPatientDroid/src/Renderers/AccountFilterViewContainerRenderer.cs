/*
 * Registers a plain ViewRenderer for FilterViewContainer, so the control renders through the
 * default Xamarin.Forms view path and this class adds no behavior of its own.
 */
using Android.Content;
using Android.Graphics;
using garbeRex.Patient.Controls;
using garbeRex.Patient.Droid.Renderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(FilterViewContainer), typeof(AccountFilterViewContainerRenderer))]
namespace garbeRex.Patient.Droid.Renderers
{
    public class AccountFilterViewContainerRenderer : ViewRenderer
    {
        private Thickness _margin;

        public AccountFilterViewContainerRenderer(Context context) : base(context)
        {
        }
    }
}
