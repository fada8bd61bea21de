/*
 * Code-behind for a Xamarin.Forms page that loads its compiled XAML, hides the navigation bar and
 * binds the page to a data privacy view model.
 */
using garbeRex.Patient.ViewModels;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace garbeRex.Patient.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DataPrivacyPage : ContentPage
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="DataPrivacyPage"/> class.
        /// </summary>
        public DataPrivacyPage()
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
            // Each page instance gets its own new view model.
            BindingContext = new DataPrivacyPageViewModel();
        }
        #endregion
    }
}
