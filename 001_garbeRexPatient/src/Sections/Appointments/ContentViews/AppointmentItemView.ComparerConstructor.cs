/*
 * Adds a constructor to the appointment item view that first runs the parameterless constructor,
 * then keeps a dates comparer and a selection-changed handler in private fields.
 */
using System;
using garbeRex.Patient.Business.Models;
using garbeRex.Patient.Sections.Appointments.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace garbeRex.Patient.Sections.Appointments.ContentViews
{
    public partial class AppointmentItemView : ContentView
    {
        /// <summary>
        /// Chaining to this() lets the default setup finish before either field is assigned; null
        /// arguments are stored as given, unchecked.
        /// </summary>
        public AppointmentItemView(DatesComparer comparer,
            EventHandler<SelectionChangedEventArgs> itemTapped) : this() {
            _comparer = comparer;
            _itemTapped = itemTapped;
        }

        #region PRIVATE
        private DatesComparer _comparer;
        private EventHandler<SelectionChangedEventArgs> _itemTapped;
        #endregion
    }
}
