/*
 * Platform hook reporting whether the device has animations enabled.
 */
namespace garbeRex.Patient.DependencyServices
{
    public interface IAnimationsChecker
    {
        bool AreAnimationsEnabled { get; }
    }
}
