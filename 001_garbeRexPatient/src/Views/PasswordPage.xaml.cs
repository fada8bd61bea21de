/*
 * Shows the password page without a navigation bar, binds it to a new PasswordPageViewModel, and
 * clears the behaviors of both password entries once the page is detached from its parent.
 */
using garbeRex.Patient.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace garbeRex.Patient.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PasswordPage : ContentPage
    {
        public PasswordPage()
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
            BindingContext = new PasswordPageViewModel();
        }

        protected override void OnParentSet()
        {
            base.OnParentSet();

            // A null Parent means the page has just been removed, so this is where the entry
            // behaviors get detached.
            if (Parent == null)
            {
                RemoveAttachedBehaviors();
            }
        }

        private void RemoveAttachedBehaviors()
        {
            EntryPassword.Behaviors.Clear();
            EntryConfirmPassword.Behaviors.Clear();
        }
    }
}
