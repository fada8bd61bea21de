using Xamarin.Forms.Maps;

namespace garbeRex.Patient.Sections.Appointments.Models
{
    /// <summary>
    /// One pin of the physicians map: the user's own position is a Place, each physician a
    /// SearchResult.
    /// </summary>
    public class MapLocation
    {
        public Position Position { get; set; }
        public string Address { get; set; }
        public string Description { get; set; }
        public PinType LocationType { get; set; }
    }
}
