/*
 * Office holding its location and physicians; the constructor creates both, so they are not null
 * until a caller replaces them.
 */
using System.Collections.Generic;

namespace garbeRex.Patient.Business.Models
{
    public class Office
    {
        public Office()
        {
            Geolocation = new Geolocation();
            Physicians = new List<Physician>();
        }
        public long Id { get; set; }
        public string Name { get; set; }
        public Geolocation Geolocation { get; set; }

        public List<Physician> Physicians { get; set; }


    }
}
