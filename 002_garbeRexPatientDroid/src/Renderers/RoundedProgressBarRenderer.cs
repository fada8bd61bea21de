/*
 * Rounds the corners of every Xamarin.Forms ProgressBar on Android by setting a 30-pixel corner
 * radius on the layers of the native progress drawable. It runs once when a new element is
 * attached. It expects a LayerDrawable whose layer 0 is a GradientDrawable and whose layers 1 and
 * 2 are ScaleDrawables wrapping GradientDrawables.
 */
using Android.Content;
using Android.Graphics.Drawables;
using garbeRex.Patient.Droid.Renderers;
using Java.Interop;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(ProgressBar), typeof(RoundedProgressBarRenderer))]
namespace garbeRex.Patient.Droid.Renderers
{
    public class RoundedProgressBarRenderer : ProgressBarRenderer
    {
        public RoundedProgressBarRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<ProgressBar> e)
        {
            base.OnElementChanged(e);

            if (e.NewElement == null)
            {
                return;
            }

            // The native drawable must be a LayerDrawable for this cast to succeed.
            LayerDrawable progressDrawable = (LayerDrawable)Control.ProgressDrawable;

            if (progressDrawable == null)
            {
                return;
            }

            // A layer of an unexpected type makes its cast throw; the empty catch then skips that
            // layer and all later ones, which keep square corners.
            try
            {
                int layers = progressDrawable.NumberOfLayers;

                if (layers > 0)
                {
                    GradientDrawable progressBackgroundShape = (GradientDrawable)progressDrawable.GetDrawable(0);
                    if (progressBackgroundShape != null)
                    {
                        // SetCornerRadius takes pixels, so the rounding is the same number of
                        // pixels on every display density.
                        progressBackgroundShape.SetCornerRadius(30.0f);
                    }
                }

                if (layers > 1)
                {
                    ScaleDrawable progressShape = (ScaleDrawable)progressDrawable.GetDrawable(1);
                    if (progressShape != null)
                    {
                        // Only a ScaleDrawable that wraps a GradientDrawable is rounded; other
                        // wrapped drawables are left unchanged.
                        if (progressShape.Drawable is GradientDrawable progressLayer)
                        {
                            progressLayer.SetCornerRadius(30.0f);
                        }
                    }
                }

                if (layers > 2)
                {
                    // Layer 2 holds the secondary progress and gets the same radius.
                    ScaleDrawable progressShape = (ScaleDrawable)progressDrawable.GetDrawable(2);
                    if (progressShape != null)
                    {
                        if (progressShape.Drawable is GradientDrawable secondaryProgressLayer)
                        {
                            secondaryProgressLayer.SetCornerRadius(30.0f);
                        }
                    }
                }
            }
            catch
            {
            }
        }
    }
}
