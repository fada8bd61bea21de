/*
 * String keys naming a call's voip flag, session, token and caller, plus the OpenTok API key.
 */
namespace garbeRex.Patient.Configs
{
    public class VoipConfig
    {
        public static string VOIP_KEY = "voip";
        public static string SESSION_KEY = "sessionID";
        public static string TOKEN_KEY = "token";
        public static string CALL_FROM_KEY = "call_from";
        public static string OPENTOK_API_KEY = "YOUR_OPENTOK_API_KEY";
    }
}
