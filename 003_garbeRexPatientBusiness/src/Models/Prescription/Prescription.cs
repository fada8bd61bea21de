/*
 * Holds one prescription as a flat record: series and number, the prescribing physician's contract
 * and contact fields, the patient's name and insured state, the date, the patient, physician and
 * office ids, and its drug lines. The constructor starts Drugs as an empty list, so lines can be
 * added straight away without a null check.
 */
using System;
using System.Collections.Generic;

namespace garbeRex.Patient.Business.Models.Prescription
{
    public class Prescription
    {
        public Prescription()
        {
            Drugs = new List<PrescriptionDrug>();
        }

        public long Id { get; set; }
        public string Series { get; set; }
        public string No { get; set; }
        public string Source { get; set; }
        public string TypeCode { get; set; }
        public bool IsOnline { get; set; }
        public string MedicalUnit { get; set; }
        public string PhysicianInsuranceHouse { get; set; }
        public string PhysicianContract { get; set; }
        public string PhysicianPhoneNo { get; set; }
        public string PhysicianName { get; set; }
        public string PhysicianStencil { get; set; }
        public string PhysicianTaxCode { get; set; }
        public string Physician { get; set; }

        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string InsuredState { get; set; }

        public DateTime Date { get; set; }

        public long PatientId { get; set; }
        public long PhysicianId { get; set; }
        public long OfficeId { get; set; }

        /// <summary>
        /// Each PrescriptionDrug also has its own PrescriptionId, and nothing here keeps that value
        /// equal to this Id.
        /// </summary>
        public List<PrescriptionDrug> Drugs { get; set; }

        //extra propertie
        public int NoDaysTreatment { get; set; }

        //extra propertie
        public string DrugsSummary { get; set; }
    }
}
