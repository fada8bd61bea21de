/*
 * A Xamarin.Forms page shows a message through its view model, passing it the message and the
 * image and PDF viewer controls each time the page appears. Back presses close an open viewer
 * before leaving, and detaching the page disposes the PDF viewer and notifies the view model.
 */
using System.Runtime.CompilerServices;
using garbeRex.Patient;
using garbeRex.Patient.Business.Models;
using garbeRex.Patient.Models;
using garbeRex.Patient.Sections.Messages.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace garbeRex.Patient.Sections.Messages.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MessagesPage : ContentPage
    {
        #region Private

        private MessagesPageViewModel _vm;
        private Message _message;

        #endregion

        #region Constructors

        public MessagesPage ()
		{
            InitializeComponent();

            NavigationPage.SetHasNavigationBar(this, false);

            // The same instance is kept in _vm so the overrides can call the view model directly.
            BindingContext = _vm = new MessagesPageViewModel();            
        }

        /// <summary>
        /// Chains to the parameterless constructor so the view model exists before the message is
        /// stored.
        /// </summary>
        public MessagesPage(Message message) : this()
        {
            _message = message;
        }

        #endregion

        #region Overriden

        protected override void OnAppearing()
        {
            base.OnAppearing();                  

            // Rebuilt on every appearance; the message is null when the parameterless constructor
            // was used.
            var navigationParameters = new NavigationParameters();
            navigationParameters.Add("message", _message);
            navigationParameters.Add(nameof(imageView), this.imageView);
            navigationParameters.Add(nameof(pdfView), this.pdfView);            

            _vm.OnNavigatedTo(navigationParameters);            
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true consumes the press, so each press closes one viewer, image first, and
            // the page stays open.
            if(imageView.IsVisible == true)
            {
                imageView.IsVisible = false;
                return true;
            }
            else if(pdfView.IsVisible == true)
            {                
                pdfView.IsVisible = false;
                return true;
            }
                        
            return false;
        }

        protected override void OnPropertyChanged([CallerMemberName]string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            // A Parent change to null means the page was detached, which is used as the cleanup
            // point.
            if (propertyName == "Parent" && Parent == null)
            {
                if (pdfView != null)
                    pdfView.Dispose();

                _vm.OnDisposed();
            }            
        }

        #endregion
    }
}
