/*
 * Converts prescriptions and their drugs between stored table rows and business models through the
 * inherited DatabaseConnection. The read methods filter by patient and order by Date, newest
 * first. GetAllAsync loads the drug rows once and matches them to prescriptions in memory. It also
 * derives per-drug remaining days and progress from today's date. SaveAllAsync writes only
 * prescriptions whose Id is not stored yet, together with their drugs, inserting prescriptions
 * before drugs.
 */
using garbeRex.Patient.Business.Models.Prescription;
using garbeRex.Patient.Data;
using garbeRex.Patient.Data.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace garbeRex.Patient.Business.Repositories
{
    public abstract class PrescriptionsRepository : BaseDatabase
    {
        /// <summary>
        /// The count runs in the database, so no rows are loaded.
        /// </summary>
        public static Task<int> CountAsync(int patientId) => DatabaseConnection.Table<DbPrescription>()
                .CountAsync(d => d.PatientId == patientId);

        /// <summary>
        /// Yields null when the patient has no prescriptions. Unlike GetAllAsync, the result
        /// carries no drugs and leaves PatientId, FirstName, LastName and InsuredState unset.
        /// </summary>
        public static async Task<Models.Prescription.Prescription> GetLastPrescriptionAsync(int patientId)
        {
            var dbPrescription = await DatabaseConnection.Table<DbPrescription>()
                .Where(d => d.PatientId == patientId)
                .OrderByDescending(p => p.Date)
                .FirstOrDefaultAsync();

            return dbPrescription == null ? null : new Models.Prescription.Prescription
            {
                Id = dbPrescription.Id,
                Series = dbPrescription.Series,
                No = dbPrescription.No,
                Date = dbPrescription.Date,
                Source = dbPrescription.Source,
                IsOnline = dbPrescription.IsOnline,
                TypeCode = dbPrescription.TypeCode,
                OfficeId = dbPrescription.OfficeId,
                MedicalUnit = dbPrescription.MedicalUnit,
                PhysicianStencil = dbPrescription.PhysicianStencil,
                PhysicianTaxCode = dbPrescription.PhysicianTaxCode,
                PhysicianContract = dbPrescription.PhysicianContract,
                PhysicianInsuranceHouse = dbPrescription.PhysicianInsuranceHouse,
                PhysicianPhoneNo = dbPrescription.PhysicianPhoneNo,
                PhysicianName = dbPrescription.PhysicianName,
                PhysicianId = dbPrescription.PhysicianId
            };
        }

        /// <summary>
        /// An unknown patient yields an empty list, not null.
        /// </summary>
        public static async Task<List<Models.Prescription.Prescription>> GetAllAsync(int patientId)
        {
            var prescriptions = new List<Models.Prescription.Prescription>();
            var dbPrescriptions = await DatabaseConnection.Table<DbPrescription>()
                .Where(p => p.PatientId == patientId)
                .OrderByDescending(p => p.Date).ToListAsync();
            // Drug rows of every prescription are read in one query and filtered per prescription
            // in memory, instead of one query per prescription.
            var dbDrugs = await DatabaseConnection.Table<DbPrescriptionDrug>().ToListAsync();

            foreach (var dbPrescription in dbPrescriptions)
            {
                Models.Prescription.Prescription prescription = new Models.Prescription.Prescription
                {
                    Id = dbPrescription.Id,
                    Series = dbPrescription.Series,
                    No = dbPrescription.No,
                    Date = dbPrescription.Date,
                    Source = dbPrescription.Source,
                    IsOnline = dbPrescription.IsOnline,
                    TypeCode = dbPrescription.TypeCode,
                    OfficeId = dbPrescription.OfficeId,
                    MedicalUnit = dbPrescription.MedicalUnit,
                    PhysicianStencil = dbPrescription.PhysicianStencil,
                    PhysicianTaxCode = dbPrescription.PhysicianTaxCode,
                    PhysicianContract = dbPrescription.PhysicianContract,
                    PhysicianInsuranceHouse = dbPrescription.PhysicianInsuranceHouse,
                    PhysicianPhoneNo = dbPrescription.PhysicianPhoneNo,
                    PhysicianName = dbPrescription.PhysicianName,
                    PhysicianId = dbPrescription.PhysicianId,
                    PatientId = dbPrescription.PatientId,
                    FirstName = dbPrescription.FirstName,
                    LastName = dbPrescription.LastName,
                    InsuredState = dbPrescription.InsuredState
                };
                // Drugs keep the order the table returned them in; they are not sorted by the
                // stored Pos.
                var dbPrescriptionDrugs = dbDrugs.Where(pd => pd.PrescriptionId == dbPrescription.Id).ToList();

                // Crt is a 1-based position recomputed on every read, not the stored Pos value.
                var count = 1;
                foreach (var dbDrug in dbPrescriptionDrugs)
                {
                    var drug = new PrescriptionDrug
                    {
                        Id = dbDrug.Id,
                        Crt = count,
                        ActiveSubstance = dbDrug.ActiveSubstance,
                        ComercialName = dbDrug.ComercialName,
                        AdministrationForm = dbDrug.AdministrationForm,
                        Concentration = dbDrug.Concentration,
                        Compensation = dbDrug.Compensation,
                        CompensationList = dbDrug.CompensationList,
                        Diagnostic = dbDrug.Diagnostic,
                        DiagnosticType = dbDrug.DiagnosticType,
                        Dose = dbDrug.Dose,
                        NoDaysTreatment = dbDrug.NoDaysTreatment,
                        PrescibedType = dbDrug.PrescibedType,
                        PrescriptionId = dbDrug.PrescriptionId,
                        Quantity = dbDrug.Quantity
                    };
                    // This is the whole-day distance from today to the end of treatment. For
                    // example, Date 1 March with NoDaysTreatment 10, read on 6 March, ends 11
                    // March, so daysLeft is 5. If Date carries a time of day, .Days truncates
                    // toward zero.
                    var daysLeft = prescription.Date.AddDays(drug.NoDaysTreatment)
                        .Subtract(DateTime.Today).Days;

                    // Progress is the share of treatment still ahead, e.g. 5 / 10 = 0.5. Once
                    // treatment has ended, TreatmentProgress keeps whatever value the model starts
                    // with.
                    if (daysLeft > 0)
                    {
                        drug.TreatmentProgress = (float) daysLeft / drug.NoDaysTreatment;
                    }

                    // Finished treatments report 0 rather than a negative count.
                    drug.DaysRemaining = daysLeft > 0 ? daysLeft : 0;

                    prescription.Drugs.Add(drug);
                    // Names are joined as "A, B, C". No separator follows the last drug, because
                    // its count equals the list size.
                    prescription.DrugsSummary += drug.ComercialName + (count == dbPrescriptionDrugs.Count ? "" : ", ");
                    count++;
                }

                // The prescription's length is its longest drug treatment. The guard is needed
                // because Max throws on an empty sequence.
                prescription.NoDaysTreatment = prescription.Drugs.Count > 0 ? prescription.Drugs.Max(d => d.NoDaysTreatment) : 0;
                prescriptions.Add(prescription);
            }


            return prescriptions;
        }
        
        /// <summary>
        /// Every path shown returns true, and database exceptions propagate to the caller.
        /// </summary>
        public static async ValueTask<bool> SaveAllAsync(List<Models.Prescription.Prescription> prescriptions, int patientId)
        {
            // Null or empty input means there is nothing to write.
            if (prescriptions == null || prescriptions.Count == 0)
            {
                return true;
            }
            
            // Rows of all patients are loaded, so an Id already stored under another patient also
            // counts as existing and is skipped.
            var dbPrescriptions = await DatabaseConnection.Table<DbPrescription>().ToListAsync();
            var dbPrescriptionsIds = dbPrescriptions.Select(p => p.Id);
            // The query is lazy and runs again for each incoming prescription against
            // dbPrescriptionsIds, which is itself a deferred projection over dbPrescriptions.
            // Duplicates inside the incoming list are not filtered out.
            var newPrescriptions = prescriptions.Where(n => !dbPrescriptionsIds.Contains(n.Id));

            var prescriptionToInsert = new List<DbPrescription>();
            var prescriptionDrugsToInsert = new List<DbPrescriptionDrug>();

            foreach (var prescription in newPrescriptions)
            {
                // PatientId comes from the parameter rather than the model, so every inserted row
                // belongs to that patient.
                var dbPrescription = new DbPrescription
                {
                    Id = prescription.Id,
                    Series = prescription.Series,
                    No = prescription.No,
                    Date = prescription.Date,
                    Source = prescription.Source,
                    IsOnline = prescription.IsOnline,
                    TypeCode = prescription.TypeCode,
                    OfficeId = prescription.OfficeId,
                    MedicalUnit = prescription.MedicalUnit,
                    PhysicianStencil = prescription.PhysicianStencil,
                    PhysicianTaxCode = prescription.PhysicianTaxCode,
                    PhysicianContract = prescription.PhysicianContract,
                    PhysicianInsuranceHouse = prescription.PhysicianInsuranceHouse,
                    PhysicianPhoneNo = prescription.PhysicianPhoneNo,
                    PhysicianName = prescription.PhysicianName,
                    PhysicianId = prescription.PhysicianId,
                    PatientId = patientId,
                    FirstName = prescription.FirstName,
                    LastName = prescription.LastName,
                    InsuredState = prescription.InsuredState
                };

                prescriptionToInsert.Add(dbPrescription);
                
                // Drugs are written only for new prescriptions, so drugs of an already stored
                // prescription are not added or changed here. Each drug's PrescriptionId comes
                // from the drug model, not from prescription.Id.
                foreach (var prescriptionDrug in prescription.Drugs)
                {
                    var dbDrug = new DbPrescriptionDrug
                    {
                        Id = prescriptionDrug.Id,
                        Pos = prescriptionDrug.Crt,
                        ActiveSubstance = prescriptionDrug.ActiveSubstance,
                        ComercialName = prescriptionDrug.ComercialName,
                        AdministrationForm = prescriptionDrug.AdministrationForm,
                        Concentration = prescriptionDrug.Concentration,
                        Compensation = prescriptionDrug.Compensation,
                        CompensationList = prescriptionDrug.CompensationList,
                        Diagnostic = prescriptionDrug.Diagnostic,
                        DiagnosticType = prescriptionDrug.DiagnosticType,
                        Dose = prescriptionDrug.Dose,
                        NoDaysTreatment = prescriptionDrug.NoDaysTreatment,
                        PrescibedType = prescriptionDrug.PrescibedType,
                        PrescriptionId = prescriptionDrug.PrescriptionId,
                        Quantity = prescriptionDrug.Quantity
                    };
                    prescriptionDrugsToInsert.Add(dbDrug);
                }
            }


            // The true argument runs each batch in its own transaction. A failure in the drug
            // batch therefore leaves the prescriptions already written.
            await DatabaseConnection.InsertAllAsync(prescriptionToInsert, true);
            await DatabaseConnection.InsertAllAsync(prescriptionDrugsToInsert, true);
            
            return true;
        }

    }
}
