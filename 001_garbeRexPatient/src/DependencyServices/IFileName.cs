/*
 * Platform helper that returns a file name for a given path.
 */
namespace garbeRex.Patient.DependencyServices
{
    public interface IFileName
    {
        string Get(string path);
    }
}
