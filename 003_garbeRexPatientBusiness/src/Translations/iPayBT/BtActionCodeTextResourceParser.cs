/*
 * Turns a numeric action code into display text from TextResourceBT, in the culture currently set
 * on TextResource; only the shared static Culture is written.
 */
namespace garbeRex.Patient.Business.Translations.iPayBT
{
    public class BtActionCodeTextResourceParser
    {
        public static string Parse(int actionCode)
        {
            // Must run before the switch, because each resource property reads its text in
            // whatever Culture holds at that moment.
            TextResourceBT.Culture = TextResource.Culture;
            switch (actionCode)
            {
                case 0:
                    return TextResourceBT.E0;
                case 320:
                    return TextResourceBT.E320;
                case 801:
                    return TextResourceBT.E801;
                case 803:
                    return TextResourceBT.E803;
                case 805:
                    return TextResourceBT.E805;
                case 861:
                    return TextResourceBT.E861;
                case 871:
                    return TextResourceBT.E871;
                case 905:
                    return TextResourceBT.E905;
                case 906:
                    return TextResourceBT.E906;
                case 914:
                    return TextResourceBT.E914;
                case 915:
                    return TextResourceBT.E915;
                case 917:
                    return TextResourceBT.E917;
                case 998:
                    return TextResourceBT.E998;
                // Any unlisted code, such as 999 or -1, gets the generic Default text instead of
                // an error.
                default:
                    return TextResourceBT.Default;
            }
        }
    }
}
