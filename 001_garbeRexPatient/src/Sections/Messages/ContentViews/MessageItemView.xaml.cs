using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace garbeRex.Patient.Sections.Messages.ContentViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MessageItemView : ContentView
    {
        /// <summary>
        /// Row of one message thread in the communication list; its BindingContext must be a
        /// CommunicationItem holding a GroupedMessage. Tapping it opens the thread.
        /// </summary>
        public MessageItemView()
        {
            InitializeComponent();
        }
    }
}
