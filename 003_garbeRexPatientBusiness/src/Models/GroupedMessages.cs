/*
 * Message group holding the list, its last message and a count, each set separately.
 */
using System.Collections.Generic;

namespace garbeRex.Patient.Business.Models
{
    public class GroupedMessages
    {
        public List<Message> Messages { get; set; }
        public Message LastMessage { get; set; }
        public int Count { get; set; }
    }
}
