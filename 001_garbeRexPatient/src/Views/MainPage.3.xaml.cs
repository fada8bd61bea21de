using garbeRex.Patient.ViewModels;
using garbeRex.Shared;
using garbeRex.Shared.Commands;
using Newtonsoft.Json;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace garbeRex.Patient.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainPage : ContentPage
    {
        /// <summary>
        /// Bindings use property names only; they resolve against the page's BindingContext,
        /// expected to be MainPageViewModel.
        /// </summary>
        private void InitializeComponent()
        {
            var menuTap = new TapGestureRecognizer();
            menuTap.SetBinding(TapGestureRecognizer.CommandProperty, nameof(MainPageViewModel.NavigateToMenuPageCommand));
            var menuIcon = new Image();
            menuIcon.GestureRecognizers.Add(menuTap);

            var nameLabel = new Label();
            nameLabel.SetBinding(Label.TextProperty, nameof(MainPageViewModel.PatientFullName));

            var accountTap = new TapGestureRecognizer();
            accountTap.SetBinding(TapGestureRecognizer.CommandProperty, nameof(MainPageViewModel.NavigateToLoginPageCommand));

            var photoBackground = new Image();
            photoBackground.SetBinding(Image.SourceProperty, nameof(MainPageViewModel.PatientPhoto));

            var photo = new Image();
            photo.SetBinding(Image.SourceProperty, nameof(MainPageViewModel.PatientPhoto));
            photo.GestureRecognizers.Add(accountTap);

            var feedList = new ListView();
            feedList.SetBinding(ListView.ItemsSourceProperty, nameof(MainPageViewModel.FeedItems), BindingMode.TwoWay);

            Content = new StackLayout
            {
                Children =
                {
                    menuIcon,
                    nameLabel,
                    new Grid { Children = { photoBackground, photo } },
                    feedList
                }
            };
        }
    }
}
