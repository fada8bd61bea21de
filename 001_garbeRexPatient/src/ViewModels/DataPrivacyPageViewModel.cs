/*
 * Offers a command that opens the device mail composer with an empty subject and body, addressed
 * to one fixed recipient.
 */
using System;
using garbeRex.Shared.Commands;
using Xamarin.Essentials;

namespace garbeRex.Patient.ViewModels
{
    public class DataPrivacyPageViewModel : ViewModelBase
    {
		public TapCommand OpenEmailCommand => _openEmailCommand ?? (_openEmailCommand = new TapCommand(async () =>
		{
			await Email.ComposeAsync("", "", "dpo@privacy.example");
		}, delayMilliseconds: 1000));
		TapCommand _openEmailCommand;
	}
}
