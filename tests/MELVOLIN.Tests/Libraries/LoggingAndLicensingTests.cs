using System.IO;
using Common.Logging;
using Wellenia.Desktop.InfoZoom.Licensing;
using Xunit;

namespace MELVOLIN.Tests.Libraries;

public class LoggingAndLicensingTests
{
    [Fact]
    public void LoggingLoadsAConfigFileAndRefusesAnEmptyPath()
    {
        // GetTempFileName already creates the file, so the NLog XML overwrites an existing, empty
        // file.
        var config = Path.GetTempFileName();
        File.WriteAllText(config, """
            <nlog xmlns="http://www.nlog-project.org/schemas/NLog.xsd">
              <targets><target name="memory" type="Memory" /></targets>
              <rules><logger name="*" minlevel="Debug" writeTo="memory" /></rules>
            </nlog>
            """);
        try
        {
            Assert.True(NLogLogger.LoadConfiguration(config));
            // A successful load replaces the global LogManager configuration, so the target named
            // in the file must be findable there.
            Assert.NotNull(NLog.LogManager.Configuration.FindTargetByName("memory"));
            // Empty and null paths are refused with false, not an exception.
            Assert.False(NLogLogger.LoadConfiguration(string.Empty));
            Assert.False(NLogLogger.LoadConfiguration(null));
        }
        finally
        {
            File.Delete(config);
        }
    }

    [Fact]
    public void TheLicenceManagerForwardsToALibraryThatRefuses()
    {
        var file = Path.GetTempFileName();
        File.WriteAllText(file, "AAAAA-BBBBB-CCCCC-DDDDD-EEEEE");
        try
        {
            // Every check and action returns false, even for a key in the well-formed five-block
            // pattern read from a file.
            Assert.False(LicenseManager.GetLicenseInformation().IsLicenseKeyValid());
            var fromFile = LicenseManager.GetLicenseInformationFromFile(file);
            Assert.False(fromFile.IsLicenseKeyValid());
            Assert.False(fromFile.InstallAsDefaultLicense());
            var activator = LicenseManager.GetLicenseActivator();
            Assert.False(activator.ActivateLicense(activator.GetIdentificationCode()));
            Assert.False(activator.IsLicenseActivated());
        }
        finally
        {
            File.Delete(file);
        }
    }
}
