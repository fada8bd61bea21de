/*
 * Holds an order's status code together with an action code and its text description.
 */
namespace garbeRex.Patient.Business.Models.BtPayment
{
    public class OrderStatusResponse
    {
        public int ActionCode { get; set; }

        public string ActionCodeDescription { get; set; }

        public int OrderStatus { get; set; }
    }
}
