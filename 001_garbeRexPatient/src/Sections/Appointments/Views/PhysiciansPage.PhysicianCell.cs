/*
 * Builds one list cell for a physician: a white, rounded frame with a grid that shows the initials
 * and name on top, the address below, and a fixed-height strip of three appointment slots. Each
 * child binds its BindingContext to a property of the cell's own context, so the bound item must
 * expose Physician, Appointment1, Appointment2 and Appointment3. The physician parts get their
 * look from templates looked up by key, while the three slots share one template built here.
 */
using garbeRex.Patient.Business.Models;
using garbeRex.Patient.Sections.Appointments.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace garbeRex.Patient.Sections.Appointments.Views
{
    public partial class PhysiciansPage : ContentPage
    {
        /// <summary>
        /// Each call builds a new view tree, so no views are shared between cells.
        /// </summary>
        private ViewCell CreatePhysicianCell()
        {
            // ControlTemplate calls CreateAppointmentView each time it is applied, so each slot
            // gets its own view tree from this single template.
            var appointmentTemplate = new ControlTemplate(CreateAppointmentView);
            var appointmentsResources = new ResourceDictionary();
            appointmentsResources.Add("appointmentTemplate", appointmentTemplate);

            // Bottom margin 13 plus the next cell's top margin 3 leaves a 16-unit gap between
            // cells.
            var frame = new Frame
            {
                Margin = new Thickness(0, 3, 0, 13),
                Padding = new Thickness(10),
                BackgroundColor = Color.White,
                CornerRadius = 20f
            };

            var physicianGrid = new Grid
            {
                ColumnSpacing = 10,
                RowSpacing = 2
            };
            physicianGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            physicianGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            // Row 2 is fixed at 50, so the appointment strip keeps the same height whatever its
            // slots contain.
            physicianGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(50) });
            physicianGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(50) });
            physicianGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            var initialsView = new TemplatedView();
            // No row is set, so this view stays in row 0 beside the name.
            Grid.SetColumn(initialsView, 0);
            initialsView.SetBinding(BindableObject.BindingContextProperty, "Physician");
            // A dynamic resource is found through the ancestors' resources and follows later
            // changes to that entry.
            initialsView.SetDynamicResource(TemplatedView.ControlTemplateProperty, "PhysicianInitialsTemplate");
            physicianGrid.Children.Add(initialsView);

            var nameView = new TemplatedView();
            Grid.SetColumn(nameView, 1);
            nameView.SetBinding(BindableObject.BindingContextProperty, "Physician");
            nameView.SetDynamicResource(TemplatedView.ControlTemplateProperty, "PhysicianNameTemplate");
            physicianGrid.Children.Add(nameView);

            var addressView = new TemplatedView();
            Grid.SetRow(addressView, 1);
            Grid.SetColumnSpan(addressView, 2);
            addressView.SetBinding(BindableObject.BindingContextProperty, "Physician");
            addressView.SetDynamicResource(TemplatedView.ControlTemplateProperty, "PhysicianAddressTemplate");
            physicianGrid.Children.Add(addressView);

            var appointmentsGrid = new Grid
            {
                ColumnSpacing = 10,
                Resources = appointmentsResources
            };
            Grid.SetRow(appointmentsGrid, 2);
            Grid.SetColumnSpan(appointmentsGrid, 2);
            // A ColumnDefinition defaults to star width, so the three slots split the width into
            // equal thirds.
            appointmentsGrid.ColumnDefinitions.Add(new ColumnDefinition());
            appointmentsGrid.ColumnDefinitions.Add(new ColumnDefinition());
            appointmentsGrid.ColumnDefinitions.Add(new ColumnDefinition());

            var firstAppointmentView = new TemplatedView();
            Grid.SetColumn(firstAppointmentView, 0);
            firstAppointmentView.SetBinding(BindableObject.BindingContextProperty, "Appointment1");
            firstAppointmentView.ControlTemplate = appointmentTemplate;
            appointmentsGrid.Children.Add(firstAppointmentView);

            var secondAppointmentView = new TemplatedView();
            Grid.SetColumn(secondAppointmentView, 1);
            secondAppointmentView.SetBinding(BindableObject.BindingContextProperty, "Appointment2");
            secondAppointmentView.ControlTemplate = appointmentTemplate;
            appointmentsGrid.Children.Add(secondAppointmentView);

            var thirdAppointmentView = new TemplatedView();
            Grid.SetColumn(thirdAppointmentView, 2);
            thirdAppointmentView.SetBinding(BindableObject.BindingContextProperty, "Appointment3");
            thirdAppointmentView.ControlTemplate = appointmentTemplate;
            appointmentsGrid.Children.Add(thirdAppointmentView);

            physicianGrid.Children.Add(appointmentsGrid);
            frame.Content = physicianGrid;

            return new ViewCell { View = frame };
        }
    }
}
