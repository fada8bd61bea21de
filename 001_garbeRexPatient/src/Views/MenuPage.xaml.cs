using garbeRex.Patient.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace garbeRex.Patient.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MenuPage : ContentPage
    {
        #region Constructor

        /// <summary>
        /// Each menu row passes its page type to NavigateToPageCommand; the support button dials
        /// through CallCommand.
        /// </summary>
        public MenuPage()
        {
            InitializeComponent();
            // Hides the navigation bar because the page draws its own back button.
            NavigationPage.SetHasNavigationBar(this, false);
            BindingContext = new MenuPageViewModel();
        }

        #endregion
    }
}
