using garbeRex.Patient.Controls;
using garbeRex.Patient.Sections.Prescriptions.ContentViews;
using garbeRex.Patient.Sections.Prescriptions.ViewModels;
using garbeRex.Shared;
using Xamarin.Forms;

namespace garbeRex.Patient.Sections.Prescriptions.Views
{
    public partial class PrescriptionPage : ContentPage
    {
        public PrescriptionPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Details sit in the list header so they scroll with the drugs; all bindings, tap commands
        /// included, resolve against the inherited BindingContext.
        /// </summary>
        private void InitializeComponent()
        {
            var seriesLabel = CreateBoundLabel("Prescription.Series");
            var numberLabel = CreateBoundLabel("Prescription.No");
            var dateLabel = CreateBoundLabel("Prescription.Date");
            var physicianNameLabel = CreateBoundLabel("Prescription.PhysicianName");

            var callTap = new TapGestureRecognizer();
            callTap.SetBinding(TapGestureRecognizer.CommandProperty, "CallCommand");
            var physicianPhoneLabel = CreateBoundLabel("Prescription.PhysicianPhoneNo");
            physicianPhoneLabel.GestureRecognizers.Add(callTap);

            var insuranceHouseLabel = CreateBoundLabel("Prescription.PhysicianInsuranceHouse");
            var contractLabel = CreateBoundLabel("Prescription.PhysicianContract");
            var taxCodeLabel = CreateBoundLabel("Prescription.PhysicianTaxCode");
            var stencilLabel = CreateBoundLabel("Prescription.PhysicianStencil");

            var pdfTap = new TapGestureRecognizer();
            pdfTap.SetBinding(TapGestureRecognizer.CommandProperty, "NavigateToPdfPageCommand");
            var sourceLabel = CreateBoundLabel("Prescription.Source");
            sourceLabel.GestureRecognizers.Add(pdfTap);

            ImageButtonQr = new ImageButton();

            header = new ExtendedFrame
            {
                Content = new StackLayout
                {
                    Children =
                    {
                        seriesLabel,
                        numberLabel,
                        dateLabel,
                        physicianNameLabel,
                        physicianPhoneLabel,
                        insuranceHouseLabel,
                        contractLabel,
                        taxCodeLabel,
                        stencilLabel,
                        sourceLabel,
                        ImageButtonQr
                    }
                }
            };

            var drugsList = new ListView
            {
                Header = header,
                ItemTemplate = new DataTemplate(() => new ViewCell
                {
                    Height = 165d,
                    View = new PrescriptionDrugItem()
                })
            };
            drugsList.SetBinding(ListView.ItemsSourceProperty, "Prescription.Drugs");

            Content = drugsList;
        }

        private static Label CreateBoundLabel(string path)
        {
            var label = new Label();
            label.SetBinding(Label.TextProperty, path);
            return label;
        }
    }
}
