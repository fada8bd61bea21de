/*
 * Hosts an editor element declared in XAML and calls Rotate on it at each button click.
 */
using System;
using FFImageLoading.Forms;
using Syncfusion.SfImageEditor.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace garbeRex.Patient.Sections.Messages.ContentViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)] 
    public partial class ImageView : ContentView
    {
        public ImageView()
        {
            // Must run first so that imageEditor exists before the click handler uses it.
            InitializeComponent();
        }
        
        void ImageButton_Clicked(object sender, System.EventArgs e)
        {
           this.imageEditor.Rotate();
        }
    }
}
