using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace garbeRex.Patient.Views
{
    public partial class HelpPage : global::Xamarin.Forms.ContentPage
    {
    }
}
