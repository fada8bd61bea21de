/*
 * Local appointment model whose PhoneNo, InOffice, Status and IsExpanded setters raise change
 * notifications through BaseModel, so bound views refresh when those change; its other properties
 * are plain auto-properties that raise nothing. IsExpanded and Physician are marked JsonIgnore, so
 * Newtonsoft.Json leaves them out of serialized output.
 */
using System;
using Newtonsoft.Json;

namespace garbeRex.Patient.Business.Models
{
    public class Appointment : BaseModel
    {
        public string ConsultReason { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Observations { get; set; }
        private string _phoneNo;
        public string PhoneNo
        {
            get => _phoneNo;
            set
            {
                _phoneNo = value;
                RaisePropertyChanged(nameof(PhoneNo));
            }
        }

        public string SpecialityName { get; set; }
        public bool Uploaded { get; set; }
        public long ServerId { get; set; }
        public long PatientId { get; set; }
        public long PhysicianId { get; set; }
        public long OfficeId { get; set; }
        public long SubOfficeId { get; set; }
        public DateTime From { get; set; }
        public DateTime To { get; set; }

        /// <summary>
        /// Computed on each read and raises no notification of its own, so a view bound to Name
        /// does not refresh when FirstName or LastName changes; with both names null it yields a
        /// single space.
        /// </summary>
        public string Name => $"{FirstName} {LastName}";
        private bool _inOffice;
        public bool InOffice
        {
            get => _inOffice;
            set
            {
                _inOffice = value;
                RaisePropertyChanged(nameof(InOffice));
            }
        }
        private int _status;
        public int Status
        {
            get => _status;
            set
            {
                _status = value;
                RaisePropertyChanged(nameof(Status));
            }

        }

        private bool _isExpanded;
        [JsonIgnore]
        public bool IsExpanded
        {
            get => _isExpanded;
            set
            {
                _isExpanded = value;
                RaisePropertyChanged(nameof(IsExpanded));
            }
        }


        [JsonIgnore]
        public Physician Physician { get; set; }
    }
}
