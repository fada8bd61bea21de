/*
 * Medical unit with an Id, a name and its list of offices.
 */
using System.Collections.Generic;

namespace garbeRex.Patient.Business.Models
{
    public class MedicalUnit
    {
        public long Id { get; set; }
        public string Name { get; set; }
        public List<Office> Offices { get; set; }

    }
}
