/*
 * Code-behind for a frame-based view whose content is declared in its XAML, compiled at build
 * time.
 */
using garbeRex.Patient.Business.Translations;
using garbeRex.Shared.Commands;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace garbeRex.Patient.ContentViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DocumentsMenuItem : Controls.ExtendedFrame
    {
        public DocumentsMenuItem()
        {
            // Builds the element tree from the paired XAML; named elements stay null until this
            // runs.
            InitializeComponent();
        }
    }
}
