/*
 * Code-behind whose only work is building the view from its XAML, which is compiled at build time.
 */
using Xamarin.Forms.Xaml;

namespace garbeRex.Patient.Sections.Prescriptions.ContentViews
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class PrescriptionItemView
	{
		public PrescriptionItemView()
		{
			// Creates the controls declared in the paired XAML, so it must run before they are
			// used.
			InitializeComponent();
		}
	}
}
