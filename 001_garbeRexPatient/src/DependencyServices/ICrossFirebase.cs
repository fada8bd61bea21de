/*
 * Platform hook whose single method initializes Firebase on the device.
 */
namespace garbeRex.Patient.DependencyServices
{
    public interface ICrossFirebase
    {
        void Initialize();
    }
}
