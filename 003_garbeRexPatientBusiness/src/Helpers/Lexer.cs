/*
 * Recognizes boolean-like words from three fixed vocabularies: yes/no plus true/false,
 * positive/negative, and absent/present. Each check returns false for null, empty or whitespace
 * input. Otherwise it trims and lower-cases the text and looks for an exact match, so " Da "
 * counts but "yes" does not. IsBoolean accepts a word from any of the three lists, and these are
 * the same eight words Parser.ParseBoolean turns into numbers.
 */
using System.Collections.Generic;
using System.Linq;

namespace garbeRex.Patient.Business.Helpers
{
    sealed internal class Lexer
    {
        /// <summary>
        /// Entries must stay lower-case, since input is lower-cased before the comparison.
        /// </summary>
        private static List<string> yesNoValues = new List<string>() { "da", "nu", "true", "false" };

        private static List<string> positiveNegativeValues = new List<string>() { "negativ", "pozitiv" };

        private static List<string> absentPresentValues = new List<string>() { "absente", "prezente" };

        internal static bool IsYesNo(string text)
        {
            if(string.IsNullOrWhiteSpace(text))
            {
                return false;
            }

            text = text.Trim().ToLower();

            return yesNoValues.Any(a => a == text);
        }

        internal static bool IsPositiveNegative(string text)
        {
            if(string.IsNullOrWhiteSpace(text))
            {
                return false;
            }

            text = text.Trim().ToLower();

            return positiveNegativeValues.Any(a => a == text);
        }

        internal static bool IsAbsentPresent(string text)
        {
            if(string.IsNullOrWhiteSpace(text))
            {
                return false;
            }

            text = text.Trim().ToLower();

            return absentPresentValues.Any(a => a == text);
        }

        internal static bool IsBoolean(string text)
        {
            if(string.IsNullOrWhiteSpace(text))
            {
                return false;
            }

            text = text.Trim().ToLower();

            return yesNoValues.Any(a => a == text) ||
                   positiveNegativeValues.Any(a => a == text) ||
                   absentPresentValues.Any(a => a == text);
        }
    }
}
