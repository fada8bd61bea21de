/*
 * Platform printing of PDF or image content supplied as raw bytes.
 */
namespace garbeRex.Patient.DependencyServices
{
    public interface IPrintService
    {
        void PrintPdf(byte[] fileData);
        void PrintImage(byte[] fileData);
    }
}
