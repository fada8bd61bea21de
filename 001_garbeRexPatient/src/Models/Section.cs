/*
 * App areas such as appointments or messages; None is the zero default.
 */
namespace garbeRex.Patient.Models
{
    public enum Section
    {
        None,
        Appointments,
        Documents,
        Investigations,
        Prescriptions,
        Login,
        Messages
    }
}
