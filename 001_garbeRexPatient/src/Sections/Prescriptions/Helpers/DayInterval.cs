/*
 * Names the three day periods as public static strings, which stay assignable.
 */
namespace garbeRex.Patient.Sections.Prescriptions.Helpers
{
    public static class DayInterval
    {
        public static string Morning = "Morning";
        public static string Noon = "Noon";
        public static string Evening = "Evening";
    }
}
