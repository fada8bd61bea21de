using System.Collections.Generic;

namespace garbeRex.Patient.Sections.Appointments.Models
{
    /// <summary>
    /// Orders rows of the appointments list by their date, earliest first.
    /// </summary>
    public class DatesComparer : IComparer<MainListItem>
    {
        public int Compare(MainListItem x, MainListItem y)
        {
            return x.Date.CompareTo(y.Date);
        }
    }
}
