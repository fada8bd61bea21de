/*
 * Holds a file name together with the file's raw bytes.
 */
namespace garbeRex.Patient.Models
{
    public class CrossShareFile
    {
        public string FileName { get; set; }

        public byte[] FileData { get; set; }
    }
}
