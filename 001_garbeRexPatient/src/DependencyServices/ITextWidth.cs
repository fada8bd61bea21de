/*
 * Platform helper measuring the rendered width of a text string.
 */
namespace garbeRex.Patient.DependencyServices
{
    public interface ITextWidth
    {
        double Measure(string text);
    }
}
