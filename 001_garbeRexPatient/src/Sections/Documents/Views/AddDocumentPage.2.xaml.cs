namespace garbeRex.Patient.Sections.Documents.Views
{
    using garbeRex.Patient.Sections.Documents.ViewModels;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddDocumentPage : ContentPage
    {
        public AddDocumentPage()
        {
            this.InitializeComponent();

            // Each page instance creates its own view model, set after the XAML controls are
            // built.
            this.BindingContext = new AddDocumentPageViewModel();
        }
    }
}
