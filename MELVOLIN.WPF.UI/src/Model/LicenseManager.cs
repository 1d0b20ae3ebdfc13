/*
 * Maps an InfoZoom version to its license string; the current version is fixed to InfoZoom2021,
 * and any version not listed gets the same string as 2021.
 */
namespace MELVOLIN.WPF.UI.Model;

internal static class LicenseManager
{
    internal static InfoZoomVersion GetCurrentVersion()
    {
        return InfoZoomVersion.InfoZoom2021;
    }

    internal static string GetLicenseString(InfoZoomVersion version)
    {
        switch (version)
        {
            case InfoZoomVersion.InfoZoom2015: return "<LICENSE_KEY_2015>";
            case InfoZoomVersion.InfoZoom2017: return "<LICENSE_KEY_2017>";
            case InfoZoomVersion.InfoZoom2021: return "<LICENSE_KEY_2021>";
            default: return "<LICENSE_KEY_2021>";
        }
    }
}
