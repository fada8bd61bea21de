/*
 * Platform helper returning the device's culture code as a string.
 */
namespace garbeRex.Patient.DependencyServices
{
    public interface ILocale
    {
        string GetCultureInfoCode();
    }
}
