using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using garbeRex.Patient.Business;
using garbeRex.Patient.Business.Models;

namespace garbeRex.Patient.Sections.Appointments.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FilterPage : ContentPage
    {
        public FilterPage()
        {
            // Must run first; lsSpecialities stays null until the XAML loads.
            InitializeComponent();
            // Deferred query: items are read when the list enumerates it.
            lsSpecialities.ItemsSource = SpecialitiesService.SpecialitiesAndFavourites.Select<GroupedSpecialities, object>(a=>a);
        }
    }
}
