namespace garbeRex.Patient.Sections.Appointments.Models
{
    /// <summary>
    /// Values of PhysicianFilter.Criteria. The default 0 asks for the physicians matching the
    /// filter's fields; Favourite asks for the patient's favourite physicians instead.
    /// </summary>
    public static class FilterCriteria
    {
        public const int Favourite = 1;
    }
}
