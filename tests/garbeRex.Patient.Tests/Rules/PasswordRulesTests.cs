/*
 * First checks `PasswordUtils.IsValid` on boundary strings. Then, for each case, the test sets
 * `OldPassword` on the view model, and types the new password and its confirmation into the named
 * entries on the main thread. It reads the visibility of both hint labels and
 * `SendCommand.CanExecute`.
 */
using System.Linq;
using System.Windows.Input;
using garbeRex.Patient.Business.Translations;
using garbeRex.Patient.Utils;
using Xamarin.Forms;
using Xunit;

namespace garbeRex.Patient.Tests.Rules
{
    /// <summary>
    /// The rules S7 (change password) rests on: a new password has at least 6 characters and no four
    /// identical ones in a row; the page hints at a bad password or a confirmation that differs, and
    /// sends only with an old password, a valid new one and its exact confirmation.
    /// </summary>
    public class PasswordRulesTests
    {
        /// <summary>
        /// "abc12" fails with five characters, while "abc123" passes with six. Three identical
        /// characters are allowed, but four fail whether they come at the start or the end.
        /// "1aaa2aaa" passes because its runs of three are split, and whitespace alone fails.
        /// </summary>
        [Theory]
        [InlineData(null, false)]
        [InlineData("      ", false)]
        [InlineData("abc12", false)]
        [InlineData("abc123", true)]
        [InlineData("aaab12", true)]
        [InlineData("aaaa12", false)]
        [InlineData("12aaaa", false)]
        [InlineData("1aaa2aaa", true)]
        public void NewPassword_NeedsSixCharactersAndNoFourAlike(string password, bool valid)
        {
            Assert.Equal(valid, PasswordUtils.IsValid(password));
        }

        [Fact]
        public void PasswordPage_HintsAndSendsOnlyWhatTheRulesAllow()
        {
            if (Isolation.Run(this)) return;
            using var phone = Phone.StartAtHome();
            phone.Execute("NavigateToMenuPageCommand");
            phone.Shown<Views.MenuPage>();
            phone.Execute("NavigateToPageCommand", typeof(Views.PasswordPage));
            phone.Shown<Views.PasswordPage>();
            var newEntry = phone.Named<Entry>("EntryPassword");
            var confirmEntry = phone.Named<Entry>("EntryConfirmPassword");
            var send = (ICommand)phone.Get("SendCommand");
            var cases = new (string Old, string New, string Confirm, bool NewHint, bool ConfirmHint, bool CanSend)[]
            {
                ("", "", "", false, false, false),
                ("Pacient123", "abc12", "abc12", true, false, false),
                ("Pacient123", "Nou1234", "Nou123", false, true, false),
                ("Pacient123", "Nou1234", "nou1234", false, true, false),
                ("", "Nou1234", "Nou1234", false, false, false),
                ("Pacient123", "Nou1234", "Nou1234", false, false, true)
            };

            // The hints are found by their translated text, so exactly one label must carry each
            // resource string.
            var newHint = phone.All<Label>().Single(l => l.Text == TextResource.PasswordValidationHint);
            var confirmHint = phone.All<Label>().Single(l => l.Text == TextResource.ConfirmPasswordValidationHint);
            foreach (var c in cases)
            {
                phone.Set("OldPassword", c.Old);
                var seen = phone.Device.RunOnMain(() =>
                {
                    // Clearing both entries first makes each case start from empty fields, so its
                    // assignments always change `Text`, even when a case repeats the previous
                    // value.
                    newEntry.Text = confirmEntry.Text = "";
                    newEntry.Text = c.New;
                    confirmEntry.Text = c.Confirm;
                    // Comparison is case-sensitive, since a confirmation differing only in case
                    // shows the confirmation hint. A missing old password blocks sending without
                    // showing either hint.
                    return (c.Old, c.New, c.Confirm, newHint.IsVisible, confirmHint.IsVisible, send.CanExecute(null));
                });
                Assert.Equal(c, seen);
            }
        }
    }
}
