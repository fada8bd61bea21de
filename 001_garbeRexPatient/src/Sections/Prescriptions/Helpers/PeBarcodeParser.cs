/*
 * Builds a PEBarcode Online object from a physician drug response. It copies header fields from
 * the response and its nested prescription, then maps each prescribed drug through
 * ParsePrescriptionDrug into the barcode's drug array. Parse is the only public entry point and
 * keeps no state, and ParsePrescriptionDrug converts one drug per call, in source order. Several
 * values change shape on the way: enums become numeric strings, a nullable date falls back to
 * DateTime.MinValue, and the drug position text becomes an int.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using garbeRex.Patient.Business.Models.Prescription.XsdModels;
using static garbeRex.Patient.Business.Models.Prescription.XsdModels.CommonReportingTypesPE;
using static garbeRex.Patient.Business.Models.Prescription.XsdModels.PEBarcode;
using PePrescriptionDrug = garbeRex.Patient.Business.Models.Prescription.XsdModels.PEBarcode.PrescriptionDrug;

namespace garbeRex.Patient.Sections.Prescriptions.Helpers
{
    public static class PeBarcodeParser
    {
        /// <summary>
        /// Expects response.Prescription and its PrescriptionDrugs to be non-null, since both are
        /// dereferenced without checks.
        /// </summary>
        public static Online Parse(PhysicianDrugPeResponse response)
        {
            var prescriptionType = response.Prescription;

            var barCode = new Online();
            barCode.PrescriptionDate = prescriptionType.PrescriptionDate;
            barCode.PhysicianTaxCode = response.ProviderCode;
            barCode.PhysicianStencilNo     = prescriptionType.PhysicianStencilNo;
            barCode.PhysicianContract      = response.ContractNo;
            barCode.PhysicianContractType  = response.ContractType;
            barCode.InsuranceHouse         = response.InsuranceHouse;
            barCode.Series                 = prescriptionType.Series;
            barCode.No                     = prescriptionType.No;

            barCode.Pharmacy = new Pharmacy();
            // The pharmacy tax code reuses response.ProviderCode, the same value given to
            // PhysicianTaxCode above.
            barCode.Pharmacy.TaxCode = response.ProviderCode;

            barCode.Prescription = new PrescriptionDetail();
            barCode.Prescription.ReportedOnline = prescriptionType.ReportedOnline;
            barCode.Prescription.IssuedType     = prescriptionType.IssuedType;
            barCode.Prescription.Source         = prescriptionType.Source;

            // The TryParse result is ignored, so an unmatched PrescriptionTypeBase leaves
            // ppdtyType at the enum's default value instead of failing.
            Enum.TryParse(prescriptionType.PrescriptionTypeBase, out Ppdty ppdtyType);
            barCode.Prescription.PrescriptionType = ppdtyType;

            barCode.Prescription.ApprovedByComission = prescriptionType.ApprovedByComission;
            // A missing DecisionDate becomes DateTime.MinValue, and ApprovalDateSpecified is taken
            // from DecisionDateSpecified, not from HasValue.
            barCode.Prescription.ApprovalDate        = prescriptionType.DecisionDate.HasValue ? prescriptionType.DecisionDate.Value : DateTime.MinValue;
            barCode.Prescription.ApprovalDateSpecified = prescriptionType.DecisionDateSpecified;
            barCode.Prescription.DecisionNo            = prescriptionType.DecisionNo;
            barCode.Prescription.SpecialLawNo          = prescriptionType.SpecialLowNo;
            barCode.Prescription.DecisionDisease       = prescriptionType.DecisionDisease;
            barCode.Prescription.MerNo                 = prescriptionType.MerNo;
            barCode.Prescription.NoDaysTreatment            = prescriptionType.NoDaysTreatment;
            barCode.Prescription.NoDaysTreatmentAsTextSpecified = prescriptionType.NoDaysTreatmentSpecified;
            barCode.Prescription.Birthdate            = prescriptionType.Birthdate;
            barCode.Prescription.Citizenship          = prescriptionType.Citizenship;
            barCode.Prescription.EuropeanCardNo       = prescriptionType.EuropeanCardNo;
            // These three fields are fixed values, not read from the response.
            barCode.Prescription.FirstName            = "Test prenume";
            barCode.Prescription.LastName             = "Test nume";
            barCode.Prescription.ISForeignPerson      = false;
            barCode.Prescription.PacientType          = prescriptionType.PacientType;
            barCode.Prescription.PersonCid            = prescriptionType.PersonCid;
            // Sex is sent as its enum's underlying number in text, so a member with value 1
            // becomes "1".
            barCode.Prescription.Sex                  = ((int)prescriptionType.Sex).ToString();
            barCode.Prescription.PhysicianEmail       = prescriptionType.PhysicianEmail;
            barCode.Prescription.PhysicianPhone       = prescriptionType.PhysicianPhone;

            List<PePrescriptionDrug> prescriptionDrugs = new List<PePrescriptionDrug>();
            foreach (Business.Models.Prescription.XsdModels.PrescriptionDrug prescriptionDrug in prescriptionType.PrescriptionDrugs)
            {
                PePrescriptionDrug pePrescriptionDrug = ParsePrescriptionDrug(prescriptionDrug);
                prescriptionDrugs.Add(pePrescriptionDrug);
            }

            barCode.PrescriptionDrugs = prescriptionDrugs.ToArray();
            return barCode;
        }

        /// <summary>
        /// Maps one drug field by field and sets both Specified flags to true in every case.
        /// int.Parse on Pos throws when Pos is null or not an integer, which aborts the whole Parse
        /// call. DiagnosticType becomes its numeric value as a string, and CopaymentListPercent is
        /// cast to double.
        /// </summary>
        private static PePrescriptionDrug ParsePrescriptionDrug(
            Business.Models.Prescription.XsdModels.PrescriptionDrug prescriptionDrug)
            => new PePrescriptionDrug
            {
                ActiveSubstance = prescriptionDrug.ActiveSubstance,
                Concentration = prescriptionDrug.Concentration,
                CopaymentList = prescriptionDrug.CopaymentListTypeCode,
                CopaymentListPercentage = (double) prescriptionDrug.CopaymentListPercent,
                CopaymentListPercentageSpecified = true,
                Diagnostic = prescriptionDrug.DiseaseCode,
                DiagnosticCategory = prescriptionDrug.DiseaseCategoryCode,
                DiagnosticType = ((int) prescriptionDrug.DiagnosticType).ToString(),
                Dose = prescriptionDrug.Dose,
                Drug = prescriptionDrug.DrugCode,
                IsByProtocol = prescriptionDrug.ByProtocol,
                IssuedType = prescriptionDrug.IssuedType,
                NoDaysTreatment = prescriptionDrug.NoDaysTreatment,
                NoDaysTreatmentSpecified = true,
                PharmaceuticalForm = prescriptionDrug.PharmaceuticalForm,
                PrescribedQty = prescriptionDrug.PrescriptedQuantity,
                RecomendedDrugReason = prescriptionDrug.MedicalMotivation,
                SupplyType = prescriptionDrug.SupplyType,
                TallySheetPos = int.Parse(prescriptionDrug.Pos)
            };
    }
}
