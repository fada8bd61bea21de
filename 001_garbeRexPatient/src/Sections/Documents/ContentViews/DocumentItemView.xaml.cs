/*
 * Toggles the bound item's document expanded flag on tap, then makes the parent ViewCell remeasure
 * so the row height matches.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace garbeRex.Patient.Sections.Documents.ContentViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DocumentItemView : ContentView
    {
        public DocumentItemView()
        {
            InitializeComponent();
        }

        void ExpandFrame_Tapped(object sender, EventArgs e)
        {
            // Expects a CommunicationItem with a Document as binding context and a ViewCell
            // parent.
            var item = BindingContext as Models.CommunicationItem;
            item.Document.IsExpanded = !item.Document.IsExpanded;
            ((ViewCell)Parent).ForceUpdateSize();
        }
    }
}
