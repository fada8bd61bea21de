namespace garbeRex.Patient.Models
{
    /// <summary>
    /// One card of the home feed; Section picks its colours and the page a tap opens.
    /// </summary>
    public class FeedItem
    {
        public Section Section { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }
    }
}
