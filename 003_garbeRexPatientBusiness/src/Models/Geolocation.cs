/*
 * Coordinates plus distance in kilometres and in metres, stored separately and not kept in step.
 */
namespace garbeRex.Patient.Business.Models
{
    public class Geolocation
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public double DistanceInKm { get; set; }
        public double DistanceMeters { get; set; }
    }
}
