/*
 * Code-behind for a XAML-defined Xamarin.Forms content view whose markup is compiled at build
 * time.
 */
using garbeRex.Patient.Sections.Messages.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace garbeRex.Patient.Sections.Messages.ContentViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class PhysiciansFilterView : ContentView
	{
		public PhysiciansFilterView ()
		{
			// Builds the elements declared in the XAML; they do not exist before this call.
			InitializeComponent ();
		}
	}
}
