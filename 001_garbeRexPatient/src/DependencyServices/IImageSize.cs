/*
 * Platform helper returning an image file's dimensions as a Size.
 */
using Xamarin.Forms;

namespace garbeRex.Patient.DependencyServices
{
    public interface IImageSize
    {
        Size Get(string filePath);
    }
}
