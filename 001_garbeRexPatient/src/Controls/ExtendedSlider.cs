using System;
using Xamarin.Forms;

namespace garbeRex.Patient.Controls
{
    /// <summary>
    /// A Slider whose platform renderer reports, after each layout, the x positions of its inner
    /// tick steps in device-independent units.
    /// </summary>
    public class ExtendedSlider : Slider
    {
        public event EventHandler<int[]> OnLayoutCompleted;

        public void OnLayout(int[] stepPositions)
        {
            OnLayoutCompleted?.Invoke(this, stepPositions);
        }
    }
}
