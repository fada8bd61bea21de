using System.Collections.Generic;

namespace garbeRex.Patient.Models
{
    /// <summary>
    /// Values handed to a view model's OnNavigatedTo, by key (see NavigationParametersKey).
    /// </summary>
    public class NavigationParameters : Dictionary<string, object>
    {
    }
}
