/*
 * Defines the XmlSerializer shapes for common reporting messages as nested types. They cover
 * foreign person and document records, claim items with a referred variant, request headers with
 * convention and contract variants, responses and feedback with error lists, and a patient type
 * enum. Nearly every scalar is an XML attribute, and lists become error child elements. Optional
 * value-type attributes use the XxxSpecified pattern, and the polymorphic bases carry XmlInclude
 * so derived instances round-trip through a base-typed member.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace garbeRex.Patient.Business.Models.Prescription.XsdModels
{
    public class CommonReportingTypes : CommonTypes
    {


        /// <summary>
        /// Identity and card data of one person, all written as attributes of a single element.
        /// </summary>
        public class ForeignPersonType
        {

            [System.Xml.Serialization.XmlAttributeAttribute("personIdentifier")]
            public string PersonIdentifier { get; set; }

            [System.Xml.Serialization.XmlAttributeAttribute("personFirstName")]
            public string PersonFirstName { get; set; }

            [System.Xml.Serialization.XmlAttributeAttribute("personLastName")]
            public string PersonLastName { get; set; }

            [System.Xml.Serialization.XmlAttributeAttribute("birthDate")]
            public System.DateTime BirthDate { get; set; }

            /// <summary>
            /// XmlSerializer writes birthDate only while this flag is true, and it sets the flag
            /// when the attribute is read. Assigning BirthDate alone therefore leaves it out of the
            /// output.
            /// </summary>
            [System.Xml.Serialization.XmlIgnoreAttribute()]
            public bool BirthDateSpecified { get; set; }

            [System.Xml.Serialization.XmlAttributeAttribute("countryCode")]
            public string CountryCode { get; set; }

            [System.Xml.Serialization.XmlAttributeAttribute("cardCode")]
            public string CardCode { get; set; }

            [System.Xml.Serialization.XmlAttributeAttribute("cardExpireDate")]
            public System.DateTime CardExpireDate { get; set; }

            /// <summary>
            /// Same pattern as BirthDateSpecified: cardExpireDate is omitted until this is set to
            /// true.
            /// </summary>
            [System.Xml.Serialization.XmlIgnoreAttribute()]
            public bool CardExpireDateSpecified { get; set; }

            [System.Xml.Serialization.XmlAttributeAttribute("emissiveOrgUnitCode")]
            public string EmissiveOrgUnitCode { get; set; }

            [System.Xml.Serialization.XmlAttributeAttribute("emissiveOrgUnitName")]
            public string EmissiveOrgUnitName { get; set; }

            [System.Xml.Serialization.XmlAttributeAttribute("emissiveOrgUnitAddress")]
            public string EmissiveOrgUnitAddress { get; set; }
        }
        public class JDocType
        {

            [System.Xml.Serialization.XmlAttributeAttribute("code")]
            public string Code { get; set; }

            [System.Xml.Serialization.XmlAttributeAttribute("docSeries")]
            public string DocSeries { get; set; }

            [System.Xml.Serialization.XmlAttributeAttribute("docNo")]
            public string DocNo { get; set; }

            [System.Xml.Serialization.XmlAttributeAttribute("description")]
            public string Description { get; set; }

            [System.Xml.Serialization.XmlAttributeAttribute("validFrom")]
            public System.DateTime ValidFrom { get; set; }

            [System.Xml.Serialization.XmlIgnoreAttribute()]
            public bool ValidFromSpecified { get; set; }

            [System.Xml.Serialization.XmlAttributeAttribute("validTo")]
            public System.DateTime ValidTo { get; set; }

            [System.Xml.Serialization.XmlIgnoreAttribute()]
            public bool ValidToSpecified { get; set; }

            /// <summary>
            /// Unlike validFrom and validTo, this has no Specified flag. docDate is therefore
            /// always written, as the default DateTime value if it was never assigned.
            /// </summary>
            [System.Xml.Serialization.XmlAttributeAttribute("docDate")]
            public System.DateTime DocDate { get; set; }

            [System.Xml.Serialization.XmlAttributeAttribute("issuedBy")]
            public string IssuedBy { get; set; }
        }

        /// <summary>
        /// Lets XmlSerializer write and read a RefferedClaimItemType wherever a ClaimItemType is
        /// declared, marking it with xsi:type. Without this, serializing a derived instance through
        /// the base type fails.
        /// </summary>
        [XmlInclude(typeof(RefferedClaimItemType))]
        public class ClaimItemType
        {

            [System.Xml.Serialization.XmlAttributeAttribute("AppID")]
            public string AppId { get; set; }

            [System.Xml.Serialization.XmlAttributeAttribute("deleted")]
            public bool Deleted { get; set; }

            /// <summary>
            /// deleted is emitted only when this is true, and reading a document sets it if the
            /// attribute was present.
            /// </summary>
            [System.Xml.Serialization.XmlIgnoreAttribute()]
            public bool DeletedSpecified { get; set; }
        }

        public class RefferedClaimItemType : ClaimItemType
        {

            [System.Xml.Serialization.XmlAttributeAttribute("refferedBySerialCode")]
            public string RefferedBySerialCode { get; set; }

            [System.Xml.Serialization.XmlAttributeAttribute("refferedBySerialNo")]
            public string RefferedBySerialNo { get; set; }

            [System.Xml.Serialization.XmlAttributeAttribute("refferedByStencilNo")]
            public string RefferedByStencilNo { get; set; }

            /// <summary>
            /// Kept as a string, unlike the DateTime attributes, so the date text passes through
            /// unchanged with no format check.
            /// </summary>
            [System.Xml.Serialization.XmlAttributeAttribute("refferedByDate")]
            public string RefferedByDate { get; set; }

            [System.Xml.Serialization.XmlAttributeAttribute("refferedBySpecialty")]
            public string RefferedBySpecialty { get; set; }

            [System.Xml.Serialization.XmlAttributeAttribute("refferedByContractNo")]
            public string RefferedByContractNo { get; set; }
        }


        public class FeedbackType
        {

            public FeedbackType()
            {
                // Because the list starts empty rather than null, an instance serializes an empty
                // errors wrapper instead of omitting it. Deserialized error items are added to
                // this list.
                this.Errors = new System.Collections.Generic.List<ErrorType>();
            }

            /// <summary>
            /// Each item becomes an error element, and all of them sit inside one errors wrapper
            /// element.
            /// </summary>
            [System.Xml.Serialization.XmlArrayAttribute("errors")]
            [System.Xml.Serialization.XmlArrayItemAttribute("error")]
            public System.Collections.Generic.List<ErrorType> Errors { get; set; }

            [System.Xml.Serialization.XmlAttributeAttribute("AppID")]
            public string AppId { get; set; }

            [System.Xml.Serialization.XmlAttributeAttribute("state")]
            public int State { get; set; }
        }

        /// <summary>
        /// One error: code is an attribute, and Value becomes the element's text content, so the
        /// message is the body of the error element.
        /// </summary>
        public class ErrorType
        {

            [System.Xml.Serialization.XmlAttributeAttribute("code")]
            public string Code { get; set; }

            [System.Xml.Serialization.XmlTextAttribute()]
            public string Value { get; set; }
        }

        /// <summary>
        /// Unlike FeedbackType.Errors, there is no wrapper here. XmlElement on the list puts each
        /// error element directly inside the element that holds this collection.
        /// </summary>
        public class ErrorsCollection
        {
            public ErrorsCollection()
            {
                this.Error = new System.Collections.Generic.List<ErrorType>();
            }

            [System.Xml.Serialization.XmlElementAttribute("error")]
            public System.Collections.Generic.List<ErrorType> Error { get; set; }
        }


        /// <summary>
        /// Because it is abstract, XmlSerializer can't create it directly. The XmlInclude entries
        /// let a stored request be read back as a convention or contract request through xsi:type.
        /// </summary>
        [XmlInclude(typeof(RequestConventionType))]
        [XmlInclude(typeof(RequestContractType))]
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

        /// <summary>
        /// A request tied to a convention and a reporting month and year. The ints are passed
        /// through without range checks, and correction is written only when CorrectionSpecified is
        /// true.
        /// </summary>
        public class RequestConventionType : RequestType
        {

            [System.Xml.Serialization.XmlAttributeAttribute("conventionNo")]
            public string ConventionNo { get; set; }

            [System.Xml.Serialization.XmlAttributeAttribute("reportMonth")]
            public int ReportMonth { get; set; }

            [System.Xml.Serialization.XmlAttributeAttribute("reportYear")]
            public int ReportYear { get; set; }

            [System.Xml.Serialization.XmlAttributeAttribute("correction")]
            public bool Correction { get; set; }

            [System.Xml.Serialization.XmlIgnoreAttribute()]
            public bool CorrectionSpecified { get; set; }
        }

        public class RequestContractType : RequestType
        {

            [System.Xml.Serialization.XmlAttributeAttribute("contractNo")]
            public string ContractNo { get; set; }

            [System.Xml.Serialization.XmlAttributeAttribute("contractType")]
            public string ContractType { get; set; }

            /// <summary>
            /// Hidden from XML: the reportDate attribute is produced and consumed through
            /// FormatedReportDate, which keeps the value date-only.
            /// </summary>
            [System.Xml.Serialization.XmlIgnoreAttribute()]
            public DateTime ReportDate { get; set; }

            [System.Xml.Serialization.XmlAttributeAttribute("reportDate")]
            public string FormatedReportDate
            {
                get
                {
                    // Writes the year, month and day with four, two and two digits joined by
                    // hyphens, and drops any time of day in ReportDate.
                    return ReportDate.ToString("yyyy-MM-dd");
                }
                set
                {
                    // Parsed under the current culture's rules. Text that can't be parsed throws,
                    // which XmlSerializer reports as an InvalidOperationException, and any time
                    // part in the text is kept in ReportDate.
                    ReportDate = DateTime.Parse(value);
                }
            }

            [System.Xml.Serialization.XmlAttributeAttribute("reportType")]
            public string ReportType { get; set; }
        }

        /// <summary>
        /// A response header with a validation time and a numeric state. Errors starts empty as in
        /// FeedbackType, and validationDate has no Specified flag, so it is always written.
        /// </summary>
        public class ResponseType
        {

            public ResponseType()
            {
                this.Errors = new System.Collections.Generic.List<ErrorType>();
            }

            [System.Xml.Serialization.XmlArrayAttribute("errors")]
            [System.Xml.Serialization.XmlArrayItemAttribute("error")]
            public System.Collections.Generic.List<ErrorType> Errors { get; set; }

            [System.Xml.Serialization.XmlAttributeAttribute("validationDate")]
            public System.DateTime ValidationDate { get; set; }

            [System.Xml.Serialization.XmlAttributeAttribute("state")]
            public int State { get; set; }
        }

        /// <summary>
        /// XmlEnum fixes each member's XML text to the literal shown, so renaming a member in code
        /// leaves the XML value unchanged.
        /// </summary>
        public enum PatientType
        {
            [System.Xml.Serialization.XmlEnumAttribute("ASIGURAT")]
            ASIGURAT,

            [System.Xml.Serialization.XmlEnumAttribute("ACCI_PROF")]
            ACCI_PROF,

            [System.Xml.Serialization.XmlEnumAttribute("PREJ_DAUN")]
            PREJ_DAUN,

            [System.Xml.Serialization.XmlEnumAttribute("CARD_EURO")]
            CARD_EURO,

            [System.Xml.Serialization.XmlEnumAttribute("CETA_CONV")]
            CETA_CONV,

            [System.Xml.Serialization.XmlEnumAttribute("FORM_CEE")]
            FORM_CEE,
        }

    }
}
