using System;
using garbeRex.Patient.Business.Models;
using garbeRex.Patient.Extensions;
using garbeRex.Patient.Resx;
using garbeRex.Patient.Sections.Appointments.Delegates;
using garbeRex.Patient.Sections.Appointments.Models;
using garbeRex.Patient.Sections.Appointments.Pages.AppointmentPub;
using garbeRex.Patient.Tools;
using garbeRex.Patient.Tools.HelperObjects;
using Syncfusion.XForms.TabView;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using AppointmentStatuses = garbeRex.Patient.Business.Models.ViewPojos.AppointmentStatuses;

namespace garbeRex.Patient.Sections.Appointments.ContentViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AppointmentItemView : ContentView
    {
        /// <summary>
        /// Parameterless form for XAML and the designer; it leaves the comparer and tap handler
        /// null.
        /// </summary>
        public AppointmentItemView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Chains to the parameterless constructor so InitializeComponent runs before the comparer
        /// and tap handler are stored; dropping this() would leave the XAML elements unbuilt.
        /// </summary>
        public AppointmentItemView(DatesComparer comparer,
            EventHandler<SelectionChangedEventArgs> itemTapped) : this() {
            _Comparer = comparer;
            _ItemTapped = itemTapped;
        }

        #region PRIVATE
        /// <summary>
        /// Set only by the two-argument constructor and never reassigned here.
        /// </summary>
        private DatesComparer _Comparer;
        private EventHandler<SelectionChangedEventArgs> _ItemTapped;
        #endregion
    }
}
