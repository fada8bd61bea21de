/*
 * Records one video call between a patient and a physician: session id, date, duration as a
 * TimeSpan, and a float price.
 */
using System;

namespace garbeRex.Patient.Business.Models
{
    public class VideoCall
    {
        public long Id { get; set; }
        public long PatientId { get; set; }
        public Physician Physician { get; set; }
        public string SessionId { get; set; }
        public DateTime Date { get; set; }
        public TimeSpan Duration { get; set; }
        public float Price { get; set; }
    }
}
