using System.Collections.Generic;
using garbeRex.Patient.Models;
using garbeRex.Patient.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace garbeRex.Patient.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class HelpPage : ContentPage
	{
		/// <summary>
		/// Each entry pairs a header resource with its HTML answer, wrapped in an HtmlWebViewSource
		/// so a WebView can render it. The resource strings are read when the page is constructed,
		/// so they follow the UI culture current at that moment.
		/// </summary>
		private List<HelpItem> faqList = new List<HelpItem>
		{
			new HelpItem
			{
				Title = AppResources.QuestionHowRequestReceptHeader,
				Source = new HtmlWebViewSource {Html = AppResources.QuestionHtmlHowRequestReceptBody},
				Description = AppResources.QuestionHowRequestReceptHeader
			},
			new HelpItem
			{
				Title = AppResources.QuestionHowRequestMedicineReferenceHeader,
				Source = new HtmlWebViewSource {Html = AppResources.QuestionHowRequestMedicineReferenceHeaderBody},
				Description = AppResources.QuestionHowRequestMedicineReferenceHeader
			},
			new HelpItem
			{
				Title = AppResources.QuestionHowFeedbackHeader,
				Source = new HtmlWebViewSource {Html = AppResources.QuestionHowFeedbackHeaderBody},
				Description = AppResources.QuestionHowFeedbackHeader
			},
			new HelpItem
			{
				Title = AppResources.QuestionHowRegisterPatientHeader,
				Source = new HtmlWebViewSource {Html = AppResources.QuestionHowRegisterPatientHeaderBody},
				Description = AppResources.QuestionHowRegisterPatientHeader
			},
			new HelpItem
			{
				Title = AppResources.QuestionWhyMediaIsNotAllowedHeader,
				Source = new HtmlWebViewSource {Html = AppResources.QuestionWhyMediaIsNotAllowedHeaderBody},
				Description = AppResources.QuestionWhyMediaIsNotAllowedHeader
			},
			new HelpItem
			{
				Title = AppResources.QuestionHowOpenGarberex,
				Source = new HtmlWebViewSource {Html = AppResources.QuestionHowOpenGarberexBody},
				Description = AppResources.QuestionHowOpenGarberexBody
			}
		};
		public HelpPage ()
		{
			// Field initializers run before this body, so the question list is already filled when
			// the XAML is loaded.
			InitializeComponent ();
		}
	}
}
