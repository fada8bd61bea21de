/*
 * Wires the login entries two-way to the page's binding context, so typed text and context values
 * stay in sync.
 */
using Xamarin.Forms;

namespace garbeRex.Patient.Views
{
 public partial class LoginPage
 {
  private void ApplyBindings()
  {
   UsernameEntry.SetBinding(Entry.TextProperty, "Username", BindingMode.TwoWay);
   PasswordEntry.SetBinding(Entry.TextProperty, "Password", BindingMode.TwoWay);
   // No mode is given, so the switch's visibility only follows the context value.
   showPasswordSwitch.SetBinding(VisualElement.IsVisibleProperty, "SecurityGridVisible");
  }
 }
}
