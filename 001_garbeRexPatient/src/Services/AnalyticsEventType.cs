/*
 * Analytics event names; UserFeedback and Errors send display strings that differ from their
 * member names.
 */
namespace garbeRex.Patient.Services
{
    public static class AnalyticsEventType
    {
        public const string Authentication = "Authentication";
        public const string UserFeedback = "User feedback";
        public const string Errors = "Handled Exceptions";
    }
}
