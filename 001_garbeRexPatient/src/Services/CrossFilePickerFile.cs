/*
 * Holds one picked file's name and its whole content as bytes.
 */
namespace garbeRex.Patient.Services
{
    public class CrossFilePickerFile
    {
        public string FileName { get; set; }
        public byte[] FileData { get; set; }
    }
}
