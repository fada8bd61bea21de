/*
 * Shows a document's image in a Syncfusion image editor whose toolbar is reduced to a custom
 * clockwise-rotate button. The constructor sets up the toolbar and creates the view model. Each
 * appearance calls the view model's OnNavigatedTo, and detaching from the parent unhooks the
 * toolbar handler.
 */
using System.Runtime.CompilerServices;
using garbeRex.Patient.Business.Models;
using garbeRex.Patient.Sections.Documents.ViewModels;
using Syncfusion.SfImageEditor.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace garbeRex.Patient.Sections.Documents.Views {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ImageViewerPage : ContentPage {
        ImageViewerPageViewModel _vm;

        public ImageViewerPage(Document document) {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
           
            imageEditor.ToolbarSettings.ToolbarItems.Add(new FooterToolbarItem() {
                Name = "rotate_cw",
                Icon = ImageSource.FromFile("rotate_cw.png"),
            });
            imageEditor.ToolbarSettings.ToolbarItemSelected += ToolbarSettings_ToolbarItemSelected;

            // Hides the named built-in tools in one call, while the rotate item added above stays
            // visible.
            imageEditor.SetToolbarItemVisibility("undo, redo, text, path, Shape, Transform, effects", false);
            BindingContext = _vm = new ImageViewerPageViewModel(document);
        }

        protected override void OnAppearing() {
            base.OnAppearing();

            // Runs on every appearance, not only the first; _vm is set in the constructor, so it
            // is never null here.
            _vm.OnNavigatedTo();
        }
        private void ToolbarSettings_ToolbarItemSelected(object sender, ToolbarItemSelectedEventArgs e) {
            // This fires for any toolbar item; only rotate_cw rotates the image.
            if (e.ToolbarItem.Name == "rotate_cw")
                imageEditor.Rotate();
        }

        protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            // A null Parent means the page was removed, so unhooking here stops the editor's event
            // from holding a reference to this page.
            if (propertyName == nameof(Parent) && Parent == null)
            {
                imageEditor.ToolbarSettings.ToolbarItemSelected -= ToolbarSettings_ToolbarItemSelected;
            }
        }
    }
}
