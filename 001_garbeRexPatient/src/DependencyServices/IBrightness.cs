/*
 * Platform hook that sets the screen brightness and resets it.
 */
namespace garbeRex.Patient.DependencyServices
{
    public interface IBrightness
    {
        void SetBrightness(float brightness);
        void ResetBrightness();
    }
}
