using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using garbeRex.Patient.ViewModels;
using garbeRex.Patient.Business.Translations;

namespace garbeRex.Patient.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FeedbackPage : ContentPage
	{
        public FeedbackPage()
		{
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
            // Set after InitializeComponent so OnBindingContextChanged finds BtnSuggestion,
            // BtnProblem and BtnOthers already created; reversing the order would hand the view
            // model nulls.
            this.BindingContext = new FeedbackPageViewModel();
		}

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // A binding context of any other type never receives the buttons.
            if (BindingContext is FeedbackPageViewModel vm)
                vm.FeedbackButtons = new List<Button> { BtnSuggestion, BtnProblem, BtnOthers };
        }
    }
}
