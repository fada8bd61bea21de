using garbeRex.Patient.Sections.Appointments.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace garbeRex.Patient.Sections.Appointments.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PhysiciansPage : ContentPage
    {
        PhysiciansPageViewModel _viewModel;

        public PhysiciansPage()
        {
            InitializeComponent();

            BindingContext = _viewModel = new PhysiciansPageViewModel();
        }

        protected override void OnAppearing()
        {
            // Skip reloading while IsRefreshing is set, so appearing during a refresh does not
            // start another.
            if (!_viewModel.IsRefreshing) Refresh();

            base.OnAppearing();
        }

        void Refresh()
        {
            _viewModel.IsRefreshing = true;

            // Assign a new list instead of clearing the bound one.
            _viewModel.ListViewPhysicians = new System.Collections.Generic.List<Models.PhysiciansListItem>();

            _viewModel.NoResultsFrameVisible = false;

            _viewModel.IsRefreshing = false;
        }
    }
}
