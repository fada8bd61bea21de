/*
 * Turns the eight words Lexer recognizes into numeric flags: da, true, pozitiv and prezente give
 * 1; nu, false, negativ and absente give 0; any other word gives null. Both methods require
 * non-null text, so callers screen it with Lexer first.
 */
namespace garbeRex.Patient.Business.Helpers
{
    sealed internal class Parser
    {
        internal static float? ParseBoolean(string text)
        {
            text = text.Trim().ToLower();

            switch(text)
            {
                case "da":
                    return 1.0f;

                case "true":
                    return 1.0f;

                case "pozitiv":
                    return 1.0f;

                case "prezente":
                    return 1.0f;

                case "false":
                    return 0f;

                case "nu":
                    return 0f;

                case "negativ":
                    return 0f;

                case "absente":
                    return 0f;

                default:
                    break;
            }

            // Any unlisted word ends here, so "maybe" returns null, not 0.
            return null;
        }

        internal static string ParseBooleanText(string text)
        {
            return text.Trim().ToLower();
        }
    }
}
