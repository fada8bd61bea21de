/*
 * XmlSerializer model of a response document whose response root sits in a fixed XML namespace. It
 * wraps one prescription, an errors element and the sender type, on top of members inherited from
 * CommonReportingTypesPE.RequestContractType. Prescription and PrescriptionDrug extend the shared
 * report types with extra attributes and their own errors element, so errors can be reported for
 * the whole response, the prescription or a single drug. Each bool, int and double attribute has a
 * Specified flag: it is written only when the flag is true, and after reading the flag shows
 * whether the attribute was present.
 */
namespace garbeRex.Patient.Business.Models.Prescription.XsdModels {

    [System.Xml.Serialization.XmlRootAttribute("response", Namespace="http://www.cnas.ro/pel/1.0")]
    public class PhysicianDrugPeResponse : CommonReportingTypesPE.RequestContractType {

        [System.Xml.Serialization.XmlElementAttribute("prescription")]
        public Prescription Prescription { get; set; }

        [System.Xml.Serialization.XmlElementAttribute("errors")]
        public CommonReportingTypesPE.ErrorsCollection Errors { get; set; }

        [System.Xml.Serialization.XmlElementAttribute("senderType")]
        public CommonReportingTypesPE.SenderType SenderType { get; set; }
    }

    public class Prescription : CommonReportingTypesPE.PrescriptionType {

        /// <summary>
        /// Starts with an empty list, so drugs can be added without a null check, and an untouched
        /// prescription writes no prescriptionDrug elements.
        /// </summary>
        public Prescription() {
            PrescriptionDrugs = new System.Collections.Generic.List<PrescriptionDrug>();
        }
        
        /// <summary>
        /// Each drug becomes a repeated prescriptionDrug child element with no wrapping element.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("prescriptionDrug")]
        public System.Collections.Generic.List<PrescriptionDrug> PrescriptionDrugs { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute("isPrinted")]
        public bool IsPrinted { get; set; }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool IsPrintedSpecified { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute("isCancelled")]
        public bool IsCancelled { get; set; }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool IsCancelledSpecified { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute("physicianPhone")]
        public string PhysicianPhone { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute("physicianEmail")]
        public string PhysicianEmail { get; set; }

        /// <summary>
        /// RefID keeps its upper-case spelling, unlike the camelCase names around it; XML names are
        /// case-sensitive, so refID would not match.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute("RefID")]
        public string RefId { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute("fractionNo")]
        public int FractionNo { get; set; }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool FractionNoSpecified { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute("isSigned")]
        public bool IsSigned { get; set; }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool IsSignedSpecified { get; set; }

        [System.Xml.Serialization.XmlElementAttribute("errors")]
        public CommonReportingTypesPE.ErrorsCollection Errors { get; set; }
    }

    /// <summary>
    /// A different type from PEBarcode.PrescriptionDrug, which is nested inside PEBarcode and uses
    /// short attribute names. Code in this namespace that names PrescriptionDrug alone gets this
    /// one.
    /// </summary>
    public class PrescriptionDrug : CommonReportingTypesPE.PrescriptionDrugType {

        [System.Xml.Serialization.XmlElementAttribute("errors")]
        public CommonReportingTypesPE.ErrorsCollection Errors { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute("activeSubstance")]
        public string ActiveSubstance { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute("concentration")]
        public string Concentration { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute("pharmaceuticalForm")]
        public string PharmaceuticalForm { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute("dose")]
        public string Dose { get; set; }

        /// <summary>
        /// The attribute name is spelled prescriptedQuantity and must match the document. Set
        /// PrescriptedQuantitySpecified to send it, even for 0.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute("prescriptedQuantity")]
        public double PrescriptedQuantity { get; set; }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PrescriptedQuantitySpecified { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute("medicalMotivation")]
        public string MedicalMotivation { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute("issuedQuantity")]
        public double IssuedQuantity { get; set; }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool IssuedQuantitySpecified { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute("RefID")]
        public string RefId { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute("fractionNo")]
        public int FractionNo { get; set; }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool FractionNoSpecified { get; set; }
    }
}
