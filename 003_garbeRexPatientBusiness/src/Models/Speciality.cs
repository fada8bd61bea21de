/*
 * Holds a specialty's numeric id, its code and its name.
 */
namespace garbeRex.Patient.Business.Models
{
    public class Speciality
    {
        public long Id { get; set; }
        public string Code { get; set; }
        public string Name { get; set; }
    }
}
