/*
 * Pairs an integer id with a name, as a simple lookup entry.
 */
namespace garbeRex.Patient.Business.Models
{
    public class ValueNameModel
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }
}
