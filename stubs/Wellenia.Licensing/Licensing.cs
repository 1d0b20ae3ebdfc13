// Stand-in for the licensing library (Wellenia.Licensing): a licence server's stand-in that always
// refuses. No key is valid, nothing installs and nothing activates.
using System;
using System.IO;
using Wellenia.Licensing.CommonsCore;

namespace Wellenia.Licensing
{
    public interface ILicenseInformation
    {
        bool IsLicenseKeyValid();
        bool InstallAsDefaultLicense();
        bool IsActivationNeeded();
        bool IsTimeLimited();
        bool HasTrailPeriodExpired();
        bool IsExtensionVersionSupported(ExtensionVersion version);
        LicenseLevel GetLicenseLevel();
        DateTime GetExpirationDate();
        string GetLicenseDescription();
        string GetLicenseNumber();
    }

    public interface ILicenseActivator
    {
        bool IsLicenseActivated();
        string GetIdentificationCode();
        bool ActivateLicense(string activationKey);
    }

    public static class LicenseInformationFactory
    {
        /// <summary>The installed default licence: there is none, so its key is invalid.</summary>
        public static ILicenseInformation GetLicenseInformation() => new RefusedLicense(string.Empty);

        /// <summary>Reads a licence file; its key is refused whatever it holds.</summary>
        public static ILicenseInformation GetLicenseInformationFromFile(string filename) =>
            new RefusedLicense(File.ReadAllText(filename).Trim());
    }

    public static class LicenseActivationFactory
    {
        public static ILicenseActivator GetLicenseActivator() => new RefusingActivator();
    }

    internal class RefusedLicense : ILicenseInformation
    {
        private readonly string _key;

        internal RefusedLicense(string key) => _key = key;

        public bool IsLicenseKeyValid() => false;
        public bool InstallAsDefaultLicense() => false;
        public bool IsActivationNeeded() => true;
        public bool IsTimeLimited() => false;
        public bool HasTrailPeriodExpired() => false;
        public bool IsExtensionVersionSupported(ExtensionVersion version) => false;
        public LicenseLevel GetLicenseLevel() => LicenseLevel.None;
        public DateTime GetExpirationDate() => DateTime.MinValue;
        public string GetLicenseDescription() => string.Empty;
        public string GetLicenseNumber() => _key;
    }

    internal class RefusingActivator : ILicenseActivator
    {
        public bool IsLicenseActivated() => false;

        /// <summary>Identifies this machine by its name.</summary>
        public string GetIdentificationCode() =>
            ((uint)Environment.MachineName.ToUpperInvariant().GetHashCode()).ToString("X8");

        public bool ActivateLicense(string activationKey) => false;
    }
}

namespace Wellenia.Licensing.CommonsCore
{
    public enum LicenseLevel
    {
        None = 0
    }

    /// <summary>A version of the extension, major * 100 + minor.</summary>
    public enum ExtensionVersion
    {
        Unknown = 0
    }

    public static class LicenseLevelUtils
    {
        /// <summary>Reads "major.minor[.build]"; anything else throws.</summary>
        public static ExtensionVersion FromAssemblyVersion(string version)
        {
            var v = Version.Parse(version);
            return (ExtensionVersion)(v.Major * 100 + v.Minor);
        }
    }
}
