/*
 * Checks PrjUtil helpers in isolation: string encryption round trips, reading an encrypted ini
 * value, file-size text, path joining, the file version and the packing of dates into an integer.
 */
using System.IO;
using Xunit;

namespace LiveUpdate.Tests
{
    public class PrjUtilTests : TestSupport
    {
        [Theory]
        [InlineData("http://localhost:8765/update?product={0}&version={1}&email={2}", "iMate")]
        [InlineData("ab", "iMate")]
        public void EncryptedTextDecryptsWithItsKey(string text, string key)
        {
            string encrypted = PrjUtil.EncryStr(text, key);
            // The ciphertext must not simply hold the plain text, and the round trip must give it
            // back unchanged, even for two characters.
            Assert.DoesNotContain(text, encrypted);
            Assert.Equal(text, PrjUtil.DecryStr(encrypted, key));
        }

        [Fact]
        public void ReadSystemEncryptStrNeedsTheCodeKey()
        {
            // Trailing NUL characters are trimmed from the encrypted text before it is written, as
            // WriteUpdateUrl also does.
            Ini.WriteValue(UpdateConsts.SHttpSec, UpdateConsts.SUpdateUrl, PrjUtil.EncryStr("http://localhost/", "TestKey").TrimEnd('\0'));
            // Without the code key in the System section the value reads back as an empty string.
            Assert.Equal(string.Empty, PrjUtil.ReadSystemEncryptStr(UpdateConsts.SHttpSec, UpdateConsts.SUpdateUrl));

            Ini.WriteValue(UpdateConsts.SSystemSec, UpdateConsts.StrCodeKey2Ident, "TestKey");
            Assert.Equal("http://localhost/", PrjUtil.ReadSystemEncryptStr(UpdateConsts.SHttpSec, UpdateConsts.SUpdateUrl));
        }

        [Fact]
        public void FileSizesAreShownInTheirUnit()
        {
            Assert.Equal("", PrjUtil.GetFileSizeStr(0));
            // Below 1024 the bare number is shown, 1024 becomes 1KB, and 5MB plus 1000 bytes is
            // shown as 5MB with no fraction.
            Assert.Equal("1023", PrjUtil.GetFileSizeStr(1023));
            Assert.Equal("1KB", PrjUtil.GetFileSizeStr(1024));
            Assert.Equal("5MB", UpdateUtils.GetFileSizeStr(5L * 1048576 + 1000));
            // 1610612736 is 1.5 times 1073741824; the expected text is built with the current
            // culture's decimal separator.
            Assert.Equal((1.5).ToString("F1") + "GB", PrjUtil.GetFileSizeStr(1610612736));
        }

        [Fact]
        public void IncludeTrailingBackslashAddsOneOnlyWhereMissing()
        {
            Assert.Equal("C:\\App\\", PrjUtil.IncludeTrailingBackslash("C:\\App"));
            Assert.Equal("C:\\App\\", PrjUtil.IncludeTrailingBackslash("C:\\App\\"));
            Assert.Equal("C:\\App\\iMate.ini", PrjUtil.IncludeTrailingBackslash("C:\\App", "iMate.ini"));
            Assert.Equal("C:\\App\\iMate.ini", PrjUtil.IncludeTrailingBackslash("C:\\App\\", "iMate.ini"));
        }

        [Fact]
        public void FileVersionAndPackedDates()
        {
            Assert.Equal("1.0.0", PrjUtil.GetFileVersion(Path.Combine(OutputDir, "LiveUpdate.exe")));

            int year = 0, month = 0, day = 0;
            PrjUtil.GetDateFromInt(PrjUtil.GetIntOfDate(2026, 12, 14), ref year, ref month, ref day);
            Assert.Equal(new[] { 2026, 12, 14 }, new[] { year, month, day });
        }
    }
}
