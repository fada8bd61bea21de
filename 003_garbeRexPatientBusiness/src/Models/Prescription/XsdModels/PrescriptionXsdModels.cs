/*
 * Defines the XML shapes used to exchange prescription claims, prescribed drugs, contract requests
 * and error replies through XmlSerializer. Every data property becomes an XML attribute, and
 * nested enums map members to fixed text codes through XmlEnum. Each DateTime is hidden from the
 * serializer and exposed as a yyyy-MM-dd string wrapper. Optional value-type attributes follow the
 * serializer's XSpecified convention: X is written only when XSpecified is true, and the
 * serializer sets that flag when it reads X. CommonReportingTypesPE inherits CommonTypes, so
 * shared enums such as GenderType and DiagnosticType resolve inside it without qualification.
 */
namespace garbeRex.Patient.Business.Models.Prescription.XsdModels
{
    using System;
    using System.Collections.Generic;
    using System.Xml.Serialization;

    public class CommonReportingTypesPE : CommonTypes
    {
        /// <summary>
        /// Has no XmlEnum attributes, so the serializer writes and reads these members by their
        /// names, M and F.
        /// </summary>
        public enum SenderType
        {
            M,

            F,
        }

        /// <summary>
        /// XmlInclude registers the derived PrescriptionType. A member declared as ClaimItemType
        /// can then hold a prescription, and the serializer writes it with an xsi:type marker and
        /// reads it back as the derived type.
        /// </summary>
        [System.Xml.Serialization.XmlIncludeAttribute(typeof(PrescriptionType))]
        public class ClaimItemType
        {
            [System.Xml.Serialization.XmlAttributeAttribute("AppID")]
            public string AppId { get; set; }

            [System.Xml.Serialization.XmlAttributeAttribute("deleted")]
            public bool Deleted { get; set; }

            /// <summary>
            /// Controls whether the deleted attribute is written. When it is false, Deleted is left
            /// out of the output whatever its value.
            /// </summary>
            [System.Xml.Serialization.XmlIgnoreAttribute()]
            public bool DeletedSpecified { get; set; }
        }

        /// <summary>
        /// The numeric values match the text codes, so casting an int from these codes gives the
        /// same member the serializer would read. The default value 0 is Inexistent.
        /// </summary>
        public enum InsuredState
        {
            [System.Xml.Serialization.XmlEnumAttribute("-1")]
            Eroare=-1,

            [System.Xml.Serialization.XmlEnumAttribute("0")]
            Inexistent=0,

            [System.Xml.Serialization.XmlEnumAttribute("1")]
            Asigurat=1,

            [System.Xml.Serialization.XmlEnumAttribute("2")]
            Neasigurat=2,

            [System.Xml.Serialization.XmlEnumAttribute("3")]
            Decedat=3,

        }

        /// <summary>
        /// The text codes equal the member names, including the two-letter EV and ER.
        /// </summary>
        public enum Ppdty
        {
            [System.Xml.Serialization.XmlEnumAttribute("E")]
            E,

            [System.Xml.Serialization.XmlEnumAttribute("U")]
            U,

            [System.Xml.Serialization.XmlEnumAttribute("S")]
            S,

            [System.Xml.Serialization.XmlEnumAttribute("P")]
            P,

            [System.Xml.Serialization.XmlEnumAttribute("EV")]
            EV,

            [System.Xml.Serialization.XmlEnumAttribute("ER")]
            ER,
        }

        public enum PrescriptionTypeReportedOnline
        {
            [System.Xml.Serialization.XmlEnumAttribute("0")]
            Offline,

            [System.Xml.Serialization.XmlEnumAttribute("1")]
            Online,
        }

        /// <summary>
        /// Codes run from 0 to 4. Any other text in issuedType makes deserialization fail, because
        /// the serializer accepts only mapped codes.
        /// </summary>
        public enum PrescriptionTypeIssuedType
        {
            [System.Xml.Serialization.XmlEnumAttribute("0")]
            PrescribedAndUnissued,

            [System.Xml.Serialization.XmlEnumAttribute("1")]
            IssuedInWhole,

            [System.Xml.Serialization.XmlEnumAttribute("2")]
            IssuedPartially,

            [System.Xml.Serialization.XmlEnumAttribute("3")]
            IssuedFractionated,
            
            [System.Xml.Serialization.XmlEnumAttribute("4")]
            IssuedPartiallyAndFractionated,

        }

        /// <summary>
        /// Da, Nu and Na take the implicit values 0, 1 and 2, matching their text codes.
        /// </summary>
        public enum PrescriptionTypePhysicianValidated
        {
            [System.Xml.Serialization.XmlEnumAttribute("0")]
            Da,

            [System.Xml.Serialization.XmlEnumAttribute("1")]
            Nu,

            [System.Xml.Serialization.XmlEnumAttribute("2")]
            Na,

        }

        public enum ErrorTypeAlertLevel
        {
            E,

            I,

            W,

        }

        /// <summary>
        /// Codes 1 and 3 have no member, so a supplyType of "1" or "3" cannot be deserialized. The
        /// explicit numbers keep each int cast equal to its text code.
        /// </summary>
        public enum PrescriptionDrugTypeSupplyType
        {
            [System.Xml.Serialization.XmlEnumAttribute("0")]
            Good = 0,

            [System.Xml.Serialization.XmlEnumAttribute("2")]
            Drug = 2,

            [System.Xml.Serialization.XmlEnumAttribute("4")]
            Test = 4,

            [System.Xml.Serialization.XmlEnumAttribute("5")]
            MedicalInstrument = 5,
        }

        /// <summary>
        /// The codes here differ from PrescriptionTypeIssuedType: "2" means Cancelled here but
        /// IssuedPartially there. Map a drug line's issuedType and a prescription's issuedType
        /// through their own enums.
        /// </summary>
        public enum PrescriptionDrugTypeIssuedType
        {
            [System.Xml.Serialization.XmlEnumAttribute("0")]
            PrescribedAndUnissued,

            [System.Xml.Serialization.XmlEnumAttribute("1")]
            IssuedInWhole,

            [System.Xml.Serialization.XmlEnumAttribute("2")]
            Cancelled,

            [System.Xml.Serialization.XmlEnumAttribute("3")]
            IssuedFractioned,
        }

        public class PrescriptionType : ClaimItemType
        {
            [System.Xml.Serialization.XmlAttributeAttribute("series")]
            public string Series { get; set; }

            [System.Xml.Serialization.XmlAttributeAttribute("no")]
            public string No { get; set; }

            [System.Xml.Serialization.XmlAttributeAttribute("physicianStencilNo")]
            public string PhysicianStencilNo { get; set; }

            [System.Xml.Serialization.XmlAttributeAttribute("physicianContract")]
            public string PhysicianContract { get; set; }

            [System.Xml.Serialization.XmlAttributeAttribute("physicianContractType")]
            public string PhysicianContractType { get; set; }

            [System.Xml.Serialization.XmlAttributeAttribute("physicianUIC")]
            public string PhysicianUic { get; set; }

            /// <summary>
            /// Has no Specified flag, so it is always written. If left unset it serializes as
            /// FamilyPhysician, code "0".
            /// </summary>
            [System.Xml.Serialization.XmlAttributeAttribute("source")]
            public PrescriptionTypeSource Source { get; set; }

            [System.Xml.Serialization.XmlAttributeAttribute("pacientType")]
            public string PacientType { get; set; }

            [System.Xml.Serialization.XmlAttributeAttribute("nhpNo")]
            public string NhpNo { get; set; }

            [System.Xml.Serialization.XmlAttributeAttribute("diagnostic")]
            public string Diagnostic { get; set; }

            /// <summary>
            /// The serializer never touches this property directly. All XML traffic goes through
            /// FormatedPrescriptionDate below.
            /// </summary>
            [System.Xml.Serialization.XmlIgnoreAttribute()]
            public System.DateTime PrescriptionDate { get; set; }
            
            /// <summary>
            /// The getter drops the time part and zero-pads month and day to two digits, so day 5
            /// of month 3 comes out as "-03-05" after the four-digit year. An unset date writes
            /// "0001-01-01". The setter uses DateTime.Parse with the current culture and throws on
            /// text it cannot parse.
            /// </summary>
            [System.Xml.Serialization.XmlAttributeAttribute("prescriptionDate")]
            public string FormatedPrescriptionDate
            {
                get => PrescriptionDate.ToString("yyyy-MM-dd");
                set => PrescriptionDate = DateTime.Parse(value);
            }

            [System.Xml.Serialization.XmlAttributeAttribute("recomendedByStencilNo")]
            public string RecomendedByStencilNo { get; set; }

            [System.Xml.Serialization.XmlAttributeAttribute("prescriptionType")]
            public string PrescriptionTypeBase { get; set; }

            [System.Xml.Serialization.XmlAttributeAttribute("personCID")]
            public string PersonCid { get; set; }

            [System.Xml.Serialization.XmlAttributeAttribute("europeanCardNo")]
            public string EuropeanCardNo { get; set; }

            [System.Xml.Serialization.XmlAttributeAttribute("passportNo")]
            public string PassportNo { get; set; }

            [System.Xml.Serialization.XmlAttributeAttribute("cardNo")]
            public string CardNo { get; set; }

            /// <summary>
            /// Always written. Unset, it holds 0, which is not a GenderType member and has no text
            /// code. Assign Sex before serializing.
            /// </summary>
            [System.Xml.Serialization.XmlAttributeAttribute("sex")]
            public GenderType Sex { get; set; }

            [System.Xml.Serialization.XmlIgnoreAttribute()]
            public System.DateTime Birthdate { get; set; }
            
            [System.Xml.Serialization.XmlAttributeAttribute("birthdate")]
            public string FormatedBirthdate
            {
                get => Birthdate.ToString("yyyy-MM-dd");
                set => Birthdate = DateTime.Parse(value);
            }

            [System.Xml.Serialization.XmlAttributeAttribute("citizenship")]
            public string Citizenship { get; set; }

            [System.Xml.Serialization.XmlAttributeAttribute("approvedByComission")]
            public bool ApprovedByComission { get; set; }

            /// <summary>
            /// Must be set to true for approvedByComission to appear in the output. Leaving it
            /// false omits the attribute even when ApprovedByComission is true.
            /// </summary>
            [System.Xml.Serialization.XmlIgnoreAttribute()]
            public bool ApprovedByComissionSpecified { get; set; }

            [System.Xml.Serialization.XmlAttributeAttribute("decisionDisease")]
            public string DecisionDisease { get; set; }

            [System.Xml.Serialization.XmlAttributeAttribute("decisionNo")]
            public string DecisionNo { get; set; }

            [System.Xml.Serialization.XmlIgnoreAttribute()]
            public System.DateTime? DecisionDate { get; set; }

            /// <summary>
            /// A null DecisionDate yields a null string, and the serializer omits null string
            /// attributes. The setter skips null, so a missing attribute leaves DecisionDate
            /// unchanged (null on a fresh object).
            /// </summary>
            [System.Xml.Serialization.XmlAttributeAttribute("decisionDate")]
            public string FormatedDecisionDate
            {
                get => DecisionDate == null ? null : DecisionDate.Value.ToString("yyyy-MM-dd");
                set
                {
                    if (value != null)
                    {
                        DecisionDate = DateTime.Parse(value);
                    }
                }
            }

            [System.Xml.Serialization.XmlIgnoreAttribute()]
            public bool DecisionDateSpecified { get; set; }
            
            [System.Xml.Serialization.XmlAttributeAttribute("specialLowNo")]
            public string SpecialLowNo { get; set; }

            [System.Xml.Serialization.XmlAttributeAttribute("merNo")]
            public string MerNo { get; set; }

            /// <summary>
            /// An int attribute that is written only while NoDaysTreatmentSpecified is true. A
            /// reader can use that flag to tell "absent" from an actual 0.
            /// </summary>
            [System.Xml.Serialization.XmlAttributeAttribute("noDaysTreatment")]
            public int NoDaysTreatment { get; set; }

            [System.Xml.Serialization.XmlIgnoreAttribute()]
            public bool NoDaysTreatmentSpecified { get; set; }

            /// <summary>
            /// This attribute and the next two have no Specified flag, so they are always emitted.
            /// An unset value writes the first member's code, "0".
            /// </summary>
            [System.Xml.Serialization.XmlAttributeAttribute("reportedOnline")]
            public PrescriptionTypeReportedOnline ReportedOnline { get; set; }

            [System.Xml.Serialization.XmlAttributeAttribute("issuedType")]
            public PrescriptionTypeIssuedType IssuedType { get; set; }

            /// <summary>
            /// Written as "true" or "false" on every serialization, because no
            /// HouseCallPrescriptionSpecified exists.
            /// </summary>
            [System.Xml.Serialization.XmlAttributeAttribute("houseCallPrescription")]
            public bool HouseCallPrescription { get; set; }

            [System.Xml.Serialization.XmlAttributeAttribute("isReplacement")]
            public bool IsReplacement { get; set; }

            [System.Xml.Serialization.XmlIgnoreAttribute()]
            public bool IsReplacementSpecified { get; set; }

            [System.Xml.Serialization.XmlAttributeAttribute("physicianValidated")]
            public PrescriptionTypePhysicianValidated PhysicianValidated { get; set; }

            [System.Xml.Serialization.XmlAttributeAttribute("validationReason")]
            public string ValidationReason { get; set; }

            [System.Xml.Serialization.XmlAttributeAttribute("formEu")]
            public string FormEu { get; set; }

            [System.Xml.Serialization.XmlAttributeAttribute("approvedForDrug")]
            public bool ApprovedForDrug { get; set; }

            [System.Xml.Serialization.XmlIgnoreAttribute()]
            public bool ApprovedForDrugSpecified { get; set; }

            [System.Xml.Serialization.XmlIgnoreAttribute()]
            public DateTime? CertificateDate { get; set; }

            /// <summary>
            /// Follows the same pattern as FormatedDecisionDate. A null CertificateDate omits the
            /// attribute, and a null incoming value leaves the property untouched.
            /// </summary>
            [System.Xml.Serialization.XmlAttributeAttribute("certificateDate")]
            public string FormatedCertificateDate
            {
                get => CertificateDate == null ? null : CertificateDate.Value.ToString("yyyy-MM-dd");
                set 
                {
                    if (value != null)
                    {
                        CertificateDate = DateTime.Parse(value);
                    }
                }
            }
            [System.Xml.Serialization.XmlIgnoreAttribute()]
            public bool CertificateDateSpecified { get; set; }
        }

        /// <summary>
        /// The class is abstract, so it is never instantiated on its own. XmlInclude lets a member
        /// typed as RequestType carry a RequestContractType, which is marked with xsi:type in the
        /// XML.
        /// </summary>
        [System.Xml.Serialization.XmlIncludeAttribute(typeof(RequestContractType))]
        public abstract class RequestType
        {
            [System.Xml.Serialization.XmlAttributeAttribute("AppKey")]
            public string AppKey { get; set; }

            [System.Xml.Serialization.XmlAttributeAttribute("providerCode")]
            public string ProviderCode { get; set; }

            [System.Xml.Serialization.XmlAttributeAttribute("providerName")]
            public string ProviderName { get; set; }

            [System.Xml.Serialization.XmlAttributeAttribute("workPlace")]
            public string WorkPlace { get; set; }

            [System.Xml.Serialization.XmlAttributeAttribute("insuranceHouse")]
            public string InsuranceHouse { get; set; }
        }

        public class RequestContractType : RequestType
        {
            [System.Xml.Serialization.XmlAttributeAttribute("contractNo")]
            public string ContractNo { get; set; }

            [System.Xml.Serialization.XmlAttributeAttribute("contractType")]
            public string ContractType { get; set; }

            [System.Xml.Serialization.XmlIgnoreAttribute()]
            public System.DateTime ReportDate { get; set; }

            /// <summary>
            /// Converts ReportDate to and from the reportDate attribute in yyyy-MM-dd form. Parsing
            /// follows the current culture, and an unset ReportDate writes "0001-01-01".
            /// </summary>
            [System.Xml.Serialization.XmlAttributeAttribute("reportDate")]
            public string FormatedReportDate
            {
                get => ReportDate.ToString("yyyy-MM-dd");
                set => ReportDate = DateTime.Parse(value);
            }
        }
        
        /// <summary>
        /// The attributes describe the error. XmlText maps Value to the element's text content, so
        /// &lt;error code=".."&gt;text&lt;/error&gt; puts the text in Value.
        /// </summary>
        public class ErrorType
        {
            [System.Xml.Serialization.XmlAttributeAttribute("code")]
            public string Code { get; set; }

            [System.Xml.Serialization.XmlAttributeAttribute("comments")]
            public string Comments { get; set; }

            [System.Xml.Serialization.XmlAttributeAttribute("alertLevel")]
            public ErrorTypeAlertLevel AlertLevel { get; set; }

            /// <summary>
            /// If this stays false, alertLevel is omitted on output. When reading, the serializer
            /// sets it to true only if the attribute was present, so check it before trusting
            /// AlertLevel, whose default is E.
            /// </summary>
            [System.Xml.Serialization.XmlIgnoreAttribute()]
            public bool AlertLevelSpecified { get; set; }

            [System.Xml.Serialization.XmlAttributeAttribute("alertType")]
            public string AlertType { get; set; }

            [System.Xml.Serialization.XmlTextAttribute()]
            public string Value { get; set; }
        }
        
        /// <summary>
        /// The constructor creates the list so that Error is not null right after construction, and
        /// callers can add items without a null check.
        /// </summary>
        public class ErrorsCollection
        {
            public ErrorsCollection()
            {
                Error = new List<ErrorType>();
            }
            /// <summary>
            /// XmlElement on the list writes each item as a sibling &lt;error&gt; element with no
            /// wrapper element. An empty list produces no &lt;error&gt; elements at all.
            /// </summary>
            [System.Xml.Serialization.XmlElementAttribute("error")]
            public List<ErrorType> Error { get; set; }
        }

        /// <summary>
        /// Unlike PrescriptionType, this is not part of the ClaimItemType hierarchy. It declares
        /// its own AppID attribute.
        /// </summary>
        public class PrescriptionDrugType
        {
            [System.Xml.Serialization.XmlAttributeAttribute("AppID")]
            public string AppId { get; set; }

            [System.Xml.Serialization.XmlAttributeAttribute("pos")]
            public string Pos { get; set; }

            [System.Xml.Serialization.XmlAttributeAttribute("drugCode")]
            public string DrugCode { get; set; }

            [System.Xml.Serialization.XmlAttributeAttribute("diseaseCode")]
            public string DiseaseCode { get; set; }

            [System.Xml.Serialization.XmlAttributeAttribute("diseaseCodeCIM")]
            public string DiseaseCodeCim { get; set; }

            [System.Xml.Serialization.XmlAttributeAttribute("diseaseCategoryCode")]
            public string DiseaseCategoryCode { get; set; }

            [System.Xml.Serialization.XmlAttributeAttribute("diagnosticType")]
            public DiagnosticType DiagnosticType { get; set; }

            [System.Xml.Serialization.XmlAttributeAttribute("copaymentListTypeCode")]
            public string CopaymentListTypeCode { get; set; }

            /// <summary>
            /// Decimal is serialized in invariant form, with a dot as the separator and no
            /// grouping. It appears only when CopaymentListPercentSpecified is true.
            /// </summary>
            [System.Xml.Serialization.XmlAttributeAttribute("copaymentListPercent")]
            public decimal CopaymentListPercent { get; set; }

            [System.Xml.Serialization.XmlIgnoreAttribute()]
            public bool CopaymentListPercentSpecified { get; set; }

            /// <summary>
            /// Declared as a double, so fractional month counts such as 1.5 round-trip. It is
            /// written only while TestMonthNoSpecified is true.
            /// </summary>
            [System.Xml.Serialization.XmlAttributeAttribute("testMonthNo")]
            public double TestMonthNo { get; set; }

            [System.Xml.Serialization.XmlIgnoreAttribute()]
            public bool TestMonthNoSpecified { get; set; }

            [System.Xml.Serialization.XmlAttributeAttribute("testPatientType")]
            public PrescriptionDrugTypeTestPatientType TestPatientType { get; set; }

            [System.Xml.Serialization.XmlIgnoreAttribute()]
            public bool TestPatientTypeSpecified { get; set; }

            /// <summary>
            /// Always written, since there is no ByProtocolSpecified. Unset, it serializes as
            /// "false".
            /// </summary>
            [System.Xml.Serialization.XmlAttributeAttribute("byProtocol")]
            public bool ByProtocol { get; set; }

            /// <summary>
            /// Always written. An unset value is Good, code "0", because Good is explicitly 0.
            /// </summary>
            [System.Xml.Serialization.XmlAttributeAttribute("supplyType")]
            public PrescriptionDrugTypeSupplyType SupplyType { get; set; }

            [System.Xml.Serialization.XmlAttributeAttribute("issuedType")]
            public PrescriptionDrugTypeIssuedType IssuedType { get; set; }

            [System.Xml.Serialization.XmlAttributeAttribute("isRecommended")]
            public bool IsRecommended { get; set; }

            [System.Xml.Serialization.XmlIgnoreAttribute()]
            public bool IsRecommendedSpecified { get; set; }

            /// <summary>
            /// This and NoDaysAdministered each have their own Specified flag. Setting the count
            /// alone does not put it in the XML.
            /// </summary>
            [System.Xml.Serialization.XmlAttributeAttribute("noDaysTreatment")]
            public int NoDaysTreatment { get; set; }

            [System.Xml.Serialization.XmlIgnoreAttribute()]
            public bool NoDaysTreatmentSpecified { get; set; }

            [System.Xml.Serialization.XmlAttributeAttribute("noDaysAdministered")]
            public int NoDaysAdministered { get; set; }

            [System.Xml.Serialization.XmlIgnoreAttribute()]
            public bool NoDaysAdministeredSpecified { get; set; }
        }
    }

    /// <summary>
    /// Holds enums shared by the reporting types. CommonReportingTypesPE inherits from this class
    /// only so these nested enums resolve without qualification.
    /// </summary>
    public class CommonTypes
    {
        /// <summary>
        /// Man is set to 1, so the others follow as Woman 2, Bisexual 3 and Unknown 4, matching
        /// their text codes. The value 0, which an unset field holds, has no code.
        /// </summary>
        public enum GenderType
        {
            [System.Xml.Serialization.XmlEnumAttribute("1")]
            Man = 1,

            [System.Xml.Serialization.XmlEnumAttribute("2")]
            Woman,

            [System.Xml.Serialization.XmlEnumAttribute("3")]
            Bisexual,
            
            [System.Xml.Serialization.XmlEnumAttribute("4")]
            Unknown,
        }

        /// <summary>
        /// Ac, Su and Cr take the implicit values 0, 1 and 2, equal to their text codes.
        /// </summary>
        public enum DiagnosticType
        {
            [System.Xml.Serialization.XmlEnumAttribute("0")]
            Ac,

            [System.Xml.Serialization.XmlEnumAttribute("1")]
            Su,

            [System.Xml.Serialization.XmlEnumAttribute("2")]
            Cr,
        }

        public enum PrescriptionDrugTypeTestPatientType
        {
            [System.Xml.Serialization.XmlEnumAttribute("0")]
            Adult,

            [System.Xml.Serialization.XmlEnumAttribute("1")]
            Child,
        }

        /// <summary>
        /// Eight members with codes 0 to 7 in declaration order. Each implicit value equals its
        /// code, so a cast from the code's integer gives the matching member.
        /// </summary>
        public enum PrescriptionTypeSource
        {
            [System.Xml.Serialization.XmlEnumAttribute("0")]
            FamilyPhysician,

            [System.Xml.Serialization.XmlEnumAttribute("1")]
            Policlinic,

            [System.Xml.Serialization.XmlEnumAttribute("2")]
            Hospital,

            [System.Xml.Serialization.XmlEnumAttribute("3")]
            Ambulance,

            [System.Xml.Serialization.XmlEnumAttribute("4")]
            Others,

            [System.Xml.Serialization.XmlEnumAttribute("5")]
            Mfmm,

            [System.Xml.Serialization.XmlEnumAttribute("6")]
            Others1,

            [System.Xml.Serialization.XmlEnumAttribute("7")]
            Others2,
        }
    }
}
