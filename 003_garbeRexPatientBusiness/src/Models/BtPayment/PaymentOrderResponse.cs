/*
 * Holds the result of creating a payment order: either its id and form URL, or an error code and
 * message.
 */
namespace garbeRex.Patient.Business.Models.BtPayment
{
    public class PaymentOrderResponse
    {
        public string OrderId { get; set; }

        public string FormUrl { get; set; }

        public int ErrorCode { get; set; }

        public string ErrorMessage { get; set; }
    }
}
