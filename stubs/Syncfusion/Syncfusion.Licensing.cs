// Stand-in for Syncfusion.Licensing: the licence provider keeps the key it is given. No key is valid
// here, so the app runs unlicensed, as it does with a wrong key.
namespace Syncfusion.Licensing
{
    public static class SyncfusionLicenseProvider
    {
        static string _licenseKey;

        public static void RegisterLicense(string licenseKey) => _licenseKey = licenseKey;
    }
}
