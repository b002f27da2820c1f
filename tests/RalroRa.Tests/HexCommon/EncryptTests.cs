using Hex.Common;
using Xunit;

namespace RalroRa.Tests.HexCommon
{
    public class EncryptTests
    {
        [Theory]
        [InlineData("agent01")]
        [InlineData("")]
        [InlineData("密码 with spaces ")]
        public void DesRoundTripsThroughBase64Text(string plain)
        {
            string cipher = Encrypt.EncryptDES(plain, "CHANGEME");

            Assert.NotEqual(plain, cipher);
            Assert.Equal(plain, Encrypt.DecryptDES(cipher, "CHANGEME"));
            // Decrypting with the wrong key must not give back the plain text.
            Assert.NotEqual(plain, Encrypt.DecryptDES(cipher, "OTHERKEY"));
        }

        [Theory]
        [InlineData("")]
        [InlineData("not base64!")]
        [InlineData("abcd")]
        public void DecryptGivesBackTextThatIsNotCipher(string text)
        {
            // Text that does not decrypt comes back as it was. "abcd" is valid base64 but decodes
            // to 3 bytes, not a whole 8-byte DES block.
            Assert.Equal(text, Encrypt.DecryptDES(text, "CHANGEME"));
        }

        [Fact]
        public void KnownAnswersMatchStandardDesCbcAndMd5()
        {
            // DES-CBC, key and IV "CHANGEME", PKCS#7 padding, as computed by another implementation
            Assert.Equal("NaNFemO52zI=", Encrypt.EncryptDES("agent01", "CHANGEME"));
            // MD5 is given as lowercase hex; the second value pins the encoding used for non-ASCII
            // text.
            Assert.Equal("900150983cd24fb0d6963f7d28e17f72", Encrypt.GetMd5Hash("abc"));
            Assert.Equal("aed1dfbc31703955e64806b799b67645", Encrypt.GetMd5Hash("\u4e2d"));
        }
    }
}
