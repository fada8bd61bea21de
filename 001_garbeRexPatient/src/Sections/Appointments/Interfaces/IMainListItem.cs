namespace garbeRex.Patient.Sections.Appointments.Interfaces
{
    /// <summary>
    /// A row of the appointments list whose card can be expanded to show its details.
    /// </summary>
    public interface IMainListItem
    {
        bool IsExpanded { get; set; }
    }
}
