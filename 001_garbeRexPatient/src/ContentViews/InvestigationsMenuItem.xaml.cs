/*
 * XAML-compiled view extending ExtendedFrame, with its content defined entirely in markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace garbeRex.Patient.ContentViews
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class InvestigationsMenuItem : Controls.ExtendedFrame
    {
		public InvestigationsMenuItem ()
		{
			// Builds the elements declared in the XAML; without this call the frame stays empty.
			InitializeComponent ();
		}
	}
}
