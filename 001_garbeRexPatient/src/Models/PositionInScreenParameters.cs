using Xamarin.Forms;

namespace garbeRex.Patient.Models
{
    /// <summary>
    /// What PositionInScreenEffect hands its command: the touch point and the touched element's
    /// rectangle, both in screen units.
    /// </summary>
    public class PositionInScreenParameters
    {
        public Point TouchPoint { get; set; }

        public Rectangle TouchRectangle { get; set; }

        public Element Element { get; set; }
    }
}
