/*
 * Collects a feedback subject, message and category, logs them through AppCenter and then
 * navigates back. The category is chosen with buttons that sit inside Frames. SelectCategory
 * resets every button listed in FeedbackButtons to the turquoise look, highlights the tapped one
 * and stores its Text in Category. SendFeedback goes ahead only when all three values are
 * non-blank.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using garbeRex.Patient.Business.Translations;
using garbeRex.Patient.Services;
using garbeRex.Shared.Commands;
using Xamarin.Forms;

namespace garbeRex.Patient.ViewModels
{
    public class FeedbackPageViewModel : ViewModelBase
    {
		/// <summary>
		/// Assigned from outside; while it is null, ClearSelection restores nothing, so an earlier
		/// highlight stays.
		/// </summary>
		public List<Button> FeedbackButtons { get; set; }

        public string Message
        {
            get => _message;
            set 
            {
                _message = value;
                RaisePropertyChanged();
            }
        }
        private string _message;

        public string Subject
        {
            get => _subject;
            set
            {
                _subject = value;
                RaisePropertyChanged();
            }
        }
        private string _subject;

        /// <summary>
        /// Holds the Text of the last selected button; SendFeedback refuses a blank value.
        /// </summary>
        public string Category { get; set; }

        private void ClearSelection()
        {
            if (FeedbackButtons != null)
			{
				foreach (var button in FeedbackButtons)
				{
                    button.TextColor = (Color)Application.Current.Resources["TurquoiseColor"];
                    // A button whose parent is not a Frame makes frame null, and the next line throws.
                    var frame = button.Parent as Frame;
                    frame.BackgroundColor = (Color)Application.Current.Resources["TurquoiseColorFade"];
                    frame.HasShadow = false;
                }
			}
        }

        public Command<object> SelectCommand => _selectCommand ?? (_selectCommand = new Command<object>((parameter) => { SelectCategory(parameter); }));
        private Command<object> _selectCommand;

        /// <summary>
        /// A parameter that is not a Button is ignored. All buttons are reset before the tapped one
        /// is highlighted, so only that one stays highlighted, even when it is in FeedbackButtons
        /// itself.
        /// </summary>
        private void SelectCategory(object parameter)
        {
			if (parameter is Button button)
			{
                var frame = button.Parent as Frame;

                ClearSelection();

                button.TextColor = Color.White;
                frame.BackgroundColor = (Color)Application.Current.Resources["TurquoiseColorDark"];
                frame.HasShadow = true;

                Category = button.Text;
            }
        }

		public TapCommand SendCommand => _sendCommand ?? (_sendCommand = new TapCommand(async () => await SendFeedback() , delayMilliseconds: 1000));
        TapCommand _sendCommand;

        /// <summary>
        /// The checks run in order and stop at the first blank value, so a blank subject and a
        /// blank message show only the subject warning.
        /// </summary>
        private async Task SendFeedback()
        {
            if (string.IsNullOrWhiteSpace(Subject))
			{
                await Shell.Current.DisplayAlert(TextResource.Warning, TextResource.SubjectWarning, TextResource.Close);
                return;
            }

            if (string.IsNullOrWhiteSpace(Message))
            {
                await Shell.Current.DisplayAlert(TextResource.Warning, TextResource.DescriptionWarning, TextResource.Close);
                return;
            }

            if (string.IsNullOrWhiteSpace(Category))
            {
                await Shell.Current.DisplayAlert(TextResource.Warning, TextResource.CategoryWarning, TextResource.Close);
                return;
            }

            AppCenter.Current.LogFeedback(Subject, Message, Category);
            NavigateBackCommand.Execute(null);
        }
    }
}
