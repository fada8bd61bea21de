/*
 * Shows a video call without a navigation bar, handing the VoIP arguments from construction to a
 * view model on each appearance and notifying it on disappearance and on detachment from its
 * parent.
 */
using System.Runtime.CompilerServices;
using garbeRex.Patient.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace garbeRex.Patient.Sections.Appointments.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VideoCallPage : ContentPage
    {
        private ViewModels.VideoCallPageViewModel _vm;
        private CrossVoipEventArgs _args;

        public VideoCallPage(CrossVoipEventArgs args)
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
            _args = args;
            BindingContext = _vm = new ViewModels.VideoCallPageViewModel();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Rebuilt on every appearance, so a returning page re-sends the same stored arguments
            // under the "voip" key.
            var parameters = new NavigationParameters();
            parameters.Add("voip", _args);
            _vm.OnNavigatedTo(parameters);
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            _vm.OnNavigatedFrom();
        }

        protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            // A null Parent means the page has left the tree, so disposal happens only then, not
            // on each disappearance.
            if (propertyName == "Parent" && this.Parent == null)
                _vm.OnDisposed();
        }
    }
}
