/*
 * Offers static access to licensing: it returns a fixed license string, and passes
 * license-information and activator requests straight to factories in Wellenia.Licensing.
 */
using Wellenia.Licensing;

namespace Wellenia.Desktop.InfoZoom.Licensing
{
    public static class LicenseManager
    {
        public static string GetInfoZoomLicense()
        {
            return "XXXXX-XXXXX-XXXXX-XXXXX-XXXXX";
        }

        public static ILicenseInformation GetLicenseInformation()
        {
            return LicenseInformationFactory.GetLicenseInformation();
        }

        /// <summary>
        /// The filename goes to the factory unchanged, with no check here.
        /// </summary>
        public static ILicenseInformation GetLicenseInformationFromFile(string filename)
        {
            return LicenseInformationFactory.GetLicenseInformationFromFile(filename);
        }

        public static ILicenseActivator GetLicenseActivator()
        {
            return LicenseActivationFactory.GetLicenseActivator();
        }
    }
}
