/*
 * Feed item pairing a name, description and FeedType with an untyped Payload.
 */
using System;

namespace garbeRex.Patient.Business.Models
{
    public class FeedModel
    {
        public string Description { get; set; }
        public string Name { get; set; }
        public object Payload { get; set; }
        public FeedType Type { get; set; }
    }
}
