/*
 * Maps an order status code from 0 to 6 to localized TextResourceBT text, copying the culture
 * first just as the action code parser does.
 */
namespace garbeRex.Patient.Business.Translations.iPayBT
{
    public class BtOrderStatusTextResourceParser
    {
        public static string Parse(int statusCode)
        {
            TextResourceBT.Culture = TextResource.Culture;
            switch (statusCode)
            {
                case 0:
                    return TextResourceBT.OS0;
                case 1:
                    return TextResourceBT.OS1;
                case 2:
                    return TextResourceBT.OS2;
                case 3:
                    return TextResourceBT.OS3;
                case 4:
                    return TextResourceBT.OS4;
                case 5:
                    return TextResourceBT.OS5;
                case 6:
                    return TextResourceBT.OS6;
                // Codes outside 0–6, such as 7 or -1, fall back to the shared Default text.
                default:
                    return TextResourceBT.Default;
            }
        }
    }
}
