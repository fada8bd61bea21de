/*
 * Describes a payment to request for a physician: integer amount and currency code, payer contact
 * and address details, and a language that is "ro" unless set otherwise.
 */
namespace garbeRex.Patient.Business.Models.BtPayment
{
    public class PaymentRequest
    {
        public long PhysicianId { get; set; }
        public int Amount { get; set; }
        public int CurrencyCode { get; set; }
        public string Description { get; set; }
        public string Email { get; set; }
        public string PhoneNo { get; set; }
        public int CountryCode { get; set; }
        public string City { get; set; }
        public string Address { get; set; }
        public string Language { get; set; } = "ro";
    }
}
