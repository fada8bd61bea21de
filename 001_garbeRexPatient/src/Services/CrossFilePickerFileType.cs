/*
 * File kinds a caller can allow when picking a file.
 */
namespace garbeRex.Patient.Services
{
    public enum CrossFilePickerFileType { Image, Jpeg, Png, Pdf }
}
