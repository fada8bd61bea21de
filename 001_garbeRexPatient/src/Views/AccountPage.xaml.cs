/*
 * A Xamarin.Forms page without a navigation bar that builds its view model once, binds to it, and
 * notifies it every time the page appears.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using garbeRex.Patient.ViewModels;
using garbeRex.Patient.Business;
using garbeRex.Patient.Business.Models;
using Plugin.Media.Abstractions;
using Newtonsoft.Json;
using garbeRex.Patient.ContentViews.Account;
using garbeRex.Shared.Commands;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;

namespace garbeRex.Patient.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class AccountPage : ContentPage
    {
        AccountPageViewModel _accountVm;

        public AccountPage()
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
            Init();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Runs again when the photo picker returns; the view model then skips reloading.
            _accountVm.OnNavigatedTo();
        }

        void Init()
        {
            // One instance serves as both binding source and field, so OnAppearing reaches the
            // object the XAML bindings read from.
            BindingContext = _accountVm = new AccountPageViewModel();
        }
    }
}
