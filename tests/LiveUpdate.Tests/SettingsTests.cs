/*
 * Checks settings that LiveUpdate keeps in the test's iMate.ini: the registration info of a
 * downloaded update and the values in the System section.
 */
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace LiveUpdate.Tests
{
    public class SettingsTests : TestSupport
    {
        [Fact]
        public void DownloadedVersionRegInfoNeedsVersionAndKeyCode()
        {
            string version = null, email = null, keyCode = null, confirmUrl = null;
            Ini.WriteValue(UpdateConsts.SDownloadedUpdateSec, UpdateConsts.SVersion, "2.0.0.0");
            // A version alone is not enough; the key code must also be present.
            Assert.False(LiveUpdate.GetDownloadedVersionRegInfo(ref version, ref email, ref keyCode, ref confirmUrl));

            Ini.WriteValue(UpdateConsts.SDownloadedUpdateSec, UpdateConsts.SRegkeyCode, "KEY");
            Assert.True(LiveUpdate.GetDownloadedVersionRegInfo(ref version, ref email, ref keyCode, ref confirmUrl));
            // The missing email and confirm URL come back as empty strings, not null.
            Assert.Equal(new[] { "2.0.0.0", "", "KEY", "" }, new[] { version, email, keyCode, confirmUrl });
            // IsRegistedUpdate also needs the email, which is added next.
            Assert.False(LiveUpdate.IsRegistedUpdate);

            Ini.WriteValue(UpdateConsts.SDownloadedUpdateSec, UpdateConsts.SEmail, "me@example.com");
            Assert.True(LiveUpdate.IsRegistedUpdate);

            LiveUpdate.ClearDownloadedVersionRegInfo();
            Assert.False(LiveUpdate.GetDownloadedVersionRegInfo(ref version, ref email, ref keyCode, ref confirmUrl));
            Assert.False(LiveUpdate.IsRegistedUpdate);
            // Clearing removes the whole section from the file, not just its values.
            Assert.DoesNotContain(UpdateConsts.SDownloadedUpdateSec, File.ReadAllText(Ini.FileName));
        }

        [Fact]
        public void SettingsAreReadFromTheSystemSection()
        {
            Ini.WriteValue(UpdateConsts.SSystemSec, UpdateConsts.SProductId, "not a number");
            // A product id that does not parse reads as 0.
            Assert.Equal(0, LiveUpdate.GetProductId());
            Ini.WriteValue(UpdateConsts.SSystemSec, UpdateConsts.SProductId, "42");
            Ini.WriteValue(UpdateConsts.SSystemSec, UpdateConsts.SAppExeName, "Host.exe");
            LiveUpdate.SetUpdatePeriod(5);

            Assert.Equal(42, LiveUpdate.GetProductId());
            Assert.Equal("Host.exe", LiveUpdate.GetAppExeName());
            Assert.Equal(5, LiveUpdate.GetUpdatePeriod());
            // SetUpdatePeriod writes through to the file at once.
            Assert.Contains("UpdatePeriod=5", File.ReadAllText(Ini.FileName));

            FileVersionInfo info = FileVersionInfo.GetVersionInfo(Application.ExecutablePath);
            // The product version is the four-part file version of the running executable.
            Assert.Equal(string.Join(".", info.FileMajorPart, info.FileMinorPart, info.FileBuildPart, info.FilePrivatePart), LiveUpdate.GetProcductVer());
        }
    }
}
