/*
 * Sets up the app: the constructor turns on the experimental shapes and brushes flags, loads the
 * XAML and shows a loading page first. The lifecycle hooks store the device safe-area insets as an
 * app resource and pass sleep and resume on to the VoIP manager, while the static Patient and
 * Token properties hold state that any page can read.
 */
using System.CodeDom.Compiler;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using garbeRex.Patient.Business.Models;
using garbeRex.Patient.DependencyServices;
using garbeRex.Patient.Services;

namespace garbeRex.Patient 
{
    public partial class App : Application
    {
        public static garbeRex.Patient.Business.Models.Patient Patient { get; set; }
        public static Token Token { get; set; }

        public App()
        {
            Device.SetFlags(new string[] { "Shapes_Experimental", "Brush_Experimental" });

            InitializeComponent();

            MainPage = new Views.LoadingPage();
        }

        protected override void OnStart()
        {
            Application.Current.Resources["SafeAreaInsets"] = DependencyService.Get<ISafeArea>().Get();
        }

        protected override void OnSleep()
        {
            CrossVoipManager.OnSleep();
        }

        protected override void OnResume()
        {
            CrossVoipManager.OnResume();
        }
    }
}
