/*
 * XmlSerializer model of a barcode payload written as compact XML with one- to three-letter names.
 * An Offline barcode is a root O carrying header attributes only. Online derives from Offline, so
 * its root P repeats those attributes and adds an ID date plus PD, FD and repeated D child
 * elements, and each D holds repeated E elements. Every other nested class derives from
 * allowAnyAttribute, so unmapped attributes are kept in AnyAttr and written back. Each
 * XxxSpecified flag gates its attribute: it is written only when the flag is true, and reading
 * sets the flag when the attribute is present.
 */
namespace garbeRex.Patient.Business.Models.Prescription.XsdModels
{
    public class PEBarcode
    {
        // Main class for online barcode
        // Holds DataMatrix information
        [System.Xml.Serialization.XmlRootAttribute("P")]
        public class Online : Offline
        {
            /// <summary>
            /// The Offline header fields stay attributes on the P root, while the detail, pharmacy
            /// and drug data become child elements.
            /// </summary>
            [System.Xml.Serialization.XmlElementAttribute("PD")]
            public PrescriptionDetail Prescription { get; set; }

            /// <summary>
            /// A null Pharmacy writes no FD element.
            /// </summary>
            [System.Xml.Serialization.XmlElementAttribute("FD")]
            public Pharmacy Pharmacy { get; set; }

            /// <summary>
            /// XmlElement on an array writes one D element per drug directly under the root, with
            /// no wrapping element; a null array writes none.
            /// </summary>
            [System.Xml.Serialization.XmlElementAttribute("D")]
            public PrescriptionDrug[] PrescriptionDrugs { get; set; }

            /// <summary>
            /// DataType date writes only the calendar date, so any time of day is dropped on write
            /// and comes back as midnight on read.
            /// </summary>
            [System.Xml.Serialization.XmlAttributeAttribute("ID", DataType = "date")]
            public System.DateTime PrescriptionDate { get; set; }
        }

        /// <summary>
        /// This root name applies only when the class is serialized on its own; inside Online, the
        /// PD name comes from the Prescription property.
        /// </summary>
        [System.Xml.Serialization.XmlRootAttribute("PD")]
        public class PrescriptionDetail : allowAnyAttribute
        {
            [System.Xml.Serialization.XmlAttributeAttribute("S")]
            public CommonTypes.PrescriptionTypeSource Source { get; set; }

            [System.Xml.Serialization.XmlAttributeAttribute("PT")]
            public string PacientType { get; set; }

            [System.Xml.Serialization.XmlAttributeAttribute("N")]
            public string Nhp { get; set; }

            /// <summary>
            /// This is distinct from the PS attribute on the root, which has the same property
            /// name. An Online barcode carries both, and nothing here keeps them equal.
            /// </summary>
            [System.Xml.Serialization.XmlAttributeAttribute("ON")]
            public string PhysicianStencilNo { get; set; }

            [System.Xml.Serialization.XmlAttributeAttribute("PP")]
            public string PhysicianPhone { get; set; }

            [System.Xml.Serialization.XmlAttributeAttribute("PE")]
            public string PhysicianEmail { get; set; }

            [System.Xml.Serialization.XmlAttributeAttribute("PA")]
            public string PhysicianPostalCode { get; set; }

            [System.Xml.Serialization.XmlAttributeAttribute("TY")]
            public CommonReportingTypesPE.Ppdty PrescriptionType { get; set; }

            [System.Xml.Serialization.XmlAttributeAttribute("CD")]
            public string PersonCid { get; set; }

            [System.Xml.Serialization.XmlAttributeAttribute("FN")]
            public string FirstName { get; set; }

            [System.Xml.Serialization.XmlAttributeAttribute("LN")]
            public string LastName { get; set; }

            [System.Xml.Serialization.XmlAttributeAttribute("FA")]
            public string Address { get; set; }

            [System.Xml.Serialization.XmlAttributeAttribute("CT")]
            public string Citizenship { get; set; }

            /// <summary>
            /// A bool without a Specified partner is always written, so AC appears as false when
            /// never set; the same holds for FP below.
            /// </summary>
            [System.Xml.Serialization.XmlAttributeAttribute("AC")]
            public bool ApprovedByComission { get; set; }

            [System.Xml.Serialization.XmlAttributeAttribute("DD")]
            public string DecisionDisease { get; set; }

            [System.Xml.Serialization.XmlAttributeAttribute("DN")]
            public string DecisionNo { get; set; }

            /// <summary>
            /// No DataType is given, so unlike BD and ID this is written as a full dateTime with
            /// time of day, and only when ApprovalDateSpecified is true.
            /// </summary>
            [System.Xml.Serialization.XmlAttributeAttribute("DA")]
            public System.DateTime ApprovalDate { get; set; }

            /// <summary>
            /// Set this together with ApprovalDate when writing. After reading, it tells whether DA
            /// was present, since a missing DA leaves the date at its default.
            /// </summary>
            [System.Xml.Serialization.XmlIgnoreAttribute()]
            public bool ApprovalDateSpecified { get; set; }

            [System.Xml.Serialization.XmlAttributeAttribute("SL")]
            public string SpecialLawNo { get; set; }

            [System.Xml.Serialization.XmlAttributeAttribute("MR")]
            public string MerNo { get; set; }

            /// <summary>
            /// Text form of NoDaysTreatment, exposed because the serializer cannot map a nullable
            /// int to an attribute. A null count returns null, and a null string attribute is left
            /// out of the XML.
            /// </summary>
            [System.Xml.Serialization.XmlAttributeAttribute("DT")]
            public string NoDaysTreatmentAsText
            {
                get
                {
                    if(NoDaysTreatment == null)
                    {
                        return null;
                    }

                    return NoDaysTreatment.ToString();
                }

                set
                {
                    // Empty or missing text maps to null. Otherwise the text must be an integer,
                    // so "30" gives 30, while "abc" makes int.Parse throw during deserialization.
                    NoDaysTreatment = string.IsNullOrEmpty(value) ?
                                      (int?) null : int.Parse(value);
                }
            }

            [System.Xml.Serialization.XmlIgnoreAttribute()]
            public int? NoDaysTreatment { get; set; }

            /// <summary>
            /// DT is written only when this flag is true and NoDaysTreatment is non-null, so
            /// setting the count alone is not enough.
            /// </summary>
            [System.Xml.Serialization.XmlIgnoreAttribute()]
            public bool NoDaysTreatmentAsTextSpecified { get; set; }

            [System.Xml.Serialization.XmlAttributeAttribute("RO")]
            public CommonReportingTypesPE.PrescriptionTypeReportedOnline ReportedOnline { get; set; }

            [System.Xml.Serialization.XmlAttributeAttribute("IT")]
            public CommonReportingTypesPE.PrescriptionTypeIssuedType IssuedType { get; set; }

            // Sex
            [System.Xml.Serialization.XmlAttributeAttribute("SX")]
            public string Sex { get; set; }

            /// <summary>
            /// No Specified partner, so BD is always written, with DateTime.MinValue's date if
            /// never set.
            /// </summary>
            [System.Xml.Serialization.XmlAttributeAttribute("BD", DataType = "date")]
            public System.DateTime Birthdate { get; set; }

            [System.Xml.Serialization.XmlAttributeAttribute("FP")]
            public bool ISForeignPerson { get; set; }

            [System.Xml.Serialization.XmlAttributeAttribute("EF")]
            public string EuropeanCardNo { get; set; }
        }

        /// <summary>
        /// XmlInclude registers Offline and Online as derived types, so a member typed as
        /// allowAnyAttribute can hold either one and is written with an xsi:type attribute.
        /// </summary>
        [System.Xml.Serialization.XmlIncludeAttribute(typeof(PEBarcode.Offline))]
        [System.Xml.Serialization.XmlIncludeAttribute(typeof(PEBarcode.Online))]
        public class allowAnyAttribute
        {
            private System.Xml.XmlAttribute[] anyAttrField;

            /// <summary>
            /// Catches every attribute on the element that no property maps, so unknown attributes
            /// survive a read and are written back; null means none.
            /// </summary>
            [System.Xml.Serialization.XmlAnyAttributeAttribute()]
            public System.Xml.XmlAttribute[] AnyAttr
            {
                get
                {
                    return this.anyAttrField;
                }
                set
                {
                    this.anyAttrField = value;
                }
            }
        }

        /// <summary>
        /// Written as the FD element under Online. Only ApprovedForDrug has a Specified flag, so
        /// the RD date is always written, date-only, even when unset.
        /// </summary>
        public class Pharmacy : allowAnyAttribute
        {
            [System.Xml.Serialization.XmlAttributeAttribute("CC")]
            public string TaxCode { get; set; }

            [System.Xml.Serialization.XmlAttributeAttribute("OU")]
            public string InsuranceHouse { get; set; }

            [System.Xml.Serialization.XmlAttributeAttribute("CN")]
            public string ContractNo { get; set; }

            [System.Xml.Serialization.XmlAttributeAttribute("AC")]
            public string AuthorizedPersonCid { get; set; }

            [System.Xml.Serialization.XmlAttributeAttribute("RD", DataType = "date")]
            public System.DateTime IssuedDate { get; set; }

            [System.Xml.Serialization.XmlAttributeAttribute("R")]
            public string FiscalNoteNo { get; set; }

            [System.Xml.Serialization.XmlAttributeAttribute("A")]
            public bool ApprovedForDrug { get; set; }

            [System.Xml.Serialization.XmlIgnoreAttribute()]
            public bool ApprovedForDrugSpecified { get; set; }
        }

        /// <summary>
        /// Written as one D element per drug. IssuedDrugs becomes zero or more E children directly
        /// inside it, with no wrapper element.
        /// </summary>
        public class PrescriptionDrug : allowAnyAttribute
        {
            [System.Xml.Serialization.XmlElementAttribute("E")]
            public System.Collections.Generic.List<IssuedPrescriptionDrug> IssuedDrugs { get; set; }

            [System.Xml.Serialization.XmlAttributeAttribute("CD")]
            public string Drug { get; set; }

            [System.Xml.Serialization.XmlAttributeAttribute("DC")]
            public string Diagnostic { get; set; }

            [System.Xml.Serialization.XmlAttributeAttribute("CM")]
            public string DiagnosticCim { get; set; }

            [System.Xml.Serialization.XmlAttributeAttribute("DO")]
            public string DiagnosticCategory { get; set; }

            [System.Xml.Serialization.XmlAttributeAttribute("DT")]
            public string DiagnosticType { get; set; }

            [System.Xml.Serialization.XmlAttributeAttribute("LT")]
            public string CopaymentList { get; set; }

            /// <summary>
            /// The Specified flag lets a real 0 percentage be told apart from an absent LP: the
            /// value is written only when the flag is true.
            /// </summary>
            [System.Xml.Serialization.XmlAttributeAttribute("LP")]
            public double CopaymentListPercentage { get; set; }

            [System.Xml.Serialization.XmlIgnoreAttribute()]
            public bool CopaymentListPercentageSpecified { get; set; }

            [System.Xml.Serialization.XmlAttributeAttribute("TM")]
            public string NoMonthsTreatment { get; set; }

            [System.Xml.Serialization.XmlAttributeAttribute("TP")]
            public CommonTypes.PrescriptionDrugTypeTestPatientType PatientType { get; set; }

            [System.Xml.Serialization.XmlIgnoreAttribute()]
            public bool PatientTypeSpecified { get; set; }

            /// <summary>
            /// CN, BP, Q and the TC and IT enums have no Specified partner, so they are always
            /// written; CN, BP and Q appear as 0 or false when unset.
            /// </summary>
            [System.Xml.Serialization.XmlAttributeAttribute("CN")]
            public int TallySheetPos { get; set; }

            [System.Xml.Serialization.XmlAttributeAttribute("BP")]
            public bool IsByProtocol { get; set; }

            [System.Xml.Serialization.XmlAttributeAttribute("AS")]
            public string ActiveSubstance { get; set; }

            [System.Xml.Serialization.XmlAttributeAttribute("C")]
            public string Concentration { get; set; }

            [System.Xml.Serialization.XmlAttributeAttribute("PF")]
            public string PharmaceuticalForm { get; set; }

            [System.Xml.Serialization.XmlAttributeAttribute("D")]
            public string Dose { get; set; }

            [System.Xml.Serialization.XmlAttributeAttribute("Q")]
            public double PrescribedQty { get; set; }

            [System.Xml.Serialization.XmlAttributeAttribute("M")]
            public string RecomendedDrugReason { get; set; }

            [System.Xml.Serialization.XmlAttributeAttribute("TC")]
            public CommonReportingTypesPE.PrescriptionDrugTypeSupplyType SupplyType { get; set; }

            [System.Xml.Serialization.XmlAttributeAttribute("IT")]
            public CommonReportingTypesPE.PrescriptionDrugTypeIssuedType IssuedType { get; set; }

            /// <summary>
            /// Unlike the DT count on PrescriptionDetail, this is a plain int gated by
            /// NoDaysTreatmentSpecified, not a nullable with a text form.
            /// </summary>
            [System.Xml.Serialization.XmlAttributeAttribute("TD")]
            public int NoDaysTreatment { get; set; }

            [System.Xml.Serialization.XmlIgnoreAttribute()]
            public bool NoDaysTreatmentSpecified { get; set; }
        }

        /// <summary>
        /// Written as an E element inside a D drug element. Every numeric attribute here has a
        /// Specified partner, so each price, value and quantity is written only when its flag is
        /// set. A flag left false after reading means the attribute was absent.
        /// </summary>
        public class IssuedPrescriptionDrug : allowAnyAttribute
        {
            [System.Xml.Serialization.XmlAttributeAttribute("D")]
            public string Drug { get; set; }

            [System.Xml.Serialization.XmlAttributeAttribute("RP")]
            public double RetailPrice { get; set; }

            [System.Xml.Serialization.XmlIgnoreAttribute()]
            public bool RetailPriceSpecified { get; set; }

            [System.Xml.Serialization.XmlAttributeAttribute("PR")]
            public double RefPrice { get; set; }

            [System.Xml.Serialization.XmlIgnoreAttribute()]
            public bool RefPriceSpecified { get; set; }

            [System.Xml.Serialization.XmlAttributeAttribute("RV")]
            public double RetailValue { get; set; }

            [System.Xml.Serialization.XmlIgnoreAttribute()]
            public bool RetailValueSpecified { get; set; }

            [System.Xml.Serialization.XmlAttributeAttribute("CV")]
            public double CopaymentValue { get; set; }

            [System.Xml.Serialization.XmlIgnoreAttribute()]
            public bool CopaymentValueSpecified { get; set; }

            [System.Xml.Serialization.XmlAttributeAttribute("CV4")]
            public double CopaymentValue40 { get; set; }

            [System.Xml.Serialization.XmlIgnoreAttribute()]
            public bool CopaymentValue40Specified { get; set; }

            [System.Xml.Serialization.XmlAttributeAttribute("CV5")]
            public double CopaymentValue50 { get; set; }

            [System.Xml.Serialization.XmlIgnoreAttribute()]
            public bool CopaymentValue50Specified { get; set; }

            [System.Xml.Serialization.XmlAttributeAttribute("VP")]
            public double VatPercent { get; set; }

            [System.Xml.Serialization.XmlIgnoreAttribute()]
            public bool VatPercentSpecified { get; set; }

            [System.Xml.Serialization.XmlAttributeAttribute("PV")]
            public double ProtocolValue { get; set; }

            [System.Xml.Serialization.XmlIgnoreAttribute()]
            public bool ProtocolValueSpecified { get; set; }

            [System.Xml.Serialization.XmlAttributeAttribute("QP")]
            public double QuantityPerPackage { get; set; }

            [System.Xml.Serialization.XmlIgnoreAttribute()]
            public bool QuantityPerPackageSpecified { get; set; }

            [System.Xml.Serialization.XmlAttributeAttribute("PP")]
            public double PricePerPackage { get; set; }

            [System.Xml.Serialization.XmlIgnoreAttribute()]
            public bool PricePerPackageSpecified { get; set; }

            [System.Xml.Serialization.XmlAttributeAttribute("V")]
            public double PersonValue { get; set; }

            [System.Xml.Serialization.XmlIgnoreAttribute()]
            public bool PersonValueSpecified { get; set; }

            [System.Xml.Serialization.XmlAttributeAttribute("IQ")]
            public double IssuedQuantity { get; set; }

            [System.Xml.Serialization.XmlIgnoreAttribute()]
            public bool IssuedQuantitySpecified { get; set; }

            /// <summary>
            /// TD here counts days administered. It shares its attribute name with
            /// PrescriptionDrug's TD, which works because attribute names only need to be unique
            /// per element.
            /// </summary>
            [System.Xml.Serialization.XmlAttributeAttribute("TD")]
            public int NoDaysAdministered { get; set; }

            [System.Xml.Serialization.XmlIgnoreAttribute()]
            public bool NoDaysAdministeredSpecified { get; set; }
        }

        // Main class for offline barcode
        // Holds DataMatrix information
        [System.Xml.Serialization.XmlIncludeAttribute(typeof(PEBarcode.Online))]
        [System.Xml.Serialization.XmlRootAttribute("O")]
        public class Offline : allowAnyAttribute
        {
            /// <summary>
            /// Header attributes of the O root. Because Online derives from Offline and Offline
            /// includes Online, a serializer built for Offline can also write and read an Online
            /// instance, and an Online barcode carries these attributes too.
            /// </summary>
            [System.Xml.Serialization.XmlAttributeAttribute("SC")]
            public string Series { get; set; }

            [System.Xml.Serialization.XmlAttributeAttribute("SN")]
            public string No { get; set; }

            [System.Xml.Serialization.XmlAttributeAttribute("PS")]
            public string PhysicianStencilNo { get; set; }

            [System.Xml.Serialization.XmlAttributeAttribute("CC")]
            public string PhysicianTaxCode { get; set; }

            [System.Xml.Serialization.XmlAttributeAttribute("CN")]
            public string PhysicianContract { get; set; }

            [System.Xml.Serialization.XmlAttributeAttribute("CT")]
            public string PhysicianContractType { get; set; }

            [System.Xml.Serialization.XmlAttributeAttribute("OU")]
            public string InsuranceHouse { get; set; }

            [System.Xml.Serialization.XmlAttributeAttribute("AK")]
            public string AppId { get; set; }
        }
    }
}
