/*
 * Holds the command that PositionInScreenEffect runs on a touch as an attached property, set on
 * the element in XAML and read back through GetCommand.
 */
using Xamarin.Forms;

namespace garbeRex.Patient.Effects
{
    /// <summary>
    /// Attached command that PositionInScreenEffect executes on a touch.
    /// </summary>
    public static class BindablePositionInScreenEffect
    {
        public static readonly BindableProperty CommandProperty =
            BindableProperty.CreateAttached("Command", typeof(Command), typeof(BindablePositionInScreenEffect), null);

        public static Command GetCommand(BindableObject view)
        {
            return (Command)view.GetValue(CommandProperty);
        }
    }
}
