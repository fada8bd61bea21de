/*
 * Declares the enumerations used by the business models. Each one numbers its members from zero in
 * declaration order, so an unset value of any of them reads as its first member.
 */
namespace garbeRex.Patient.Business.Models
{
	public enum AppointmentType
    {
        InOffice,
        Remote
    }
    public enum AppointmentStatus
    {
        Unconfirmed, Confirmed, Requested, NoShow, Rejected
    }
    /// <summary>
    /// Members take the values 0 through 9 in the order listed, so inserting a new member shifts
    /// every later value.
    /// </summary>
    public enum LoginHttpError
    { 
		None,
		UnregisteredDevice,
		WrongCode,
        ReusedCode,
        ExpiredCode,
        MultipleWrongCode,
        MultipleCodeRequests,
        BlockedDevice,
        FutureError1,
        FutureError2
    }
    public enum FeedType
    { 
        Null,
        Investigation,
        Prescription,
        Appointment,
        Document
    }
	public enum PhysicianCriteria
    { 
        All,
        FamilyPhysician,
        AllVisited, 
        GarbeRex
    }
    public enum RuntimePlatform
    { 
        Android,
        iOS
    }
    public enum MessageStatus
    {
        Unread,
        Read
    }
}
