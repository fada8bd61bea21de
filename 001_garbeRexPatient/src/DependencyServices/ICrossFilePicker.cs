/*
 * Platform file picker that returns the chosen file; the allowed-types list is optional and
 * defaults to null.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using garbeRex.Patient.Services;

namespace garbeRex.Patient.DependencyServices
{
    public interface ICrossFilePicker
    {
        Task<CrossFilePickerFile> PickFile(List<CrossFilePickerFileType> allowedTypes = null);
    }
}
