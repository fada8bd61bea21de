/*
 * Carries the search criteria for physicians. The constructor starts with an empty specialty id
 * list, the current local time as Date and Criteria at zero.
 */
using System;
using System.Collections.Generic;

namespace garbeRex.Patient.Business.Models
{
    public class PhysicianFilter
    {
        public PhysicianFilter()
        {
            SpecialitiesIds = new List<long>();
            Date = DateTime.Now;
            Criteria = 0;
        }
        public string Name { get; set; }
        public List<long> SpecialitiesIds { get; set; }
        public bool CasContract { get; set; }
        public DateTime Date { get; set; }
        public Geolocation Geolocation { get; set; }

        public int Criteria { get; set; }
        public bool InOffice { get; set; }
    }
}
