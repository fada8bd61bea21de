/*
 * Navigation parameter keys; each constant's value equals its own name, so the key and the member
 * name read the same.
 */
namespace garbeRex.Patient.Models
{
    public static class NavigationParametersKey
    {
        public const string PHYSICIANS_FILTER = "PHYSICIANS_FILTER";
        public const string FAVOURITE_PHYSICIAN = "FAVOURITE_PHYSICIAN";
        public const string PHYSICIAN = "PHYSICIAN";
        public const string APPOINTMENT = "APPOINTMENT";
    }
}
