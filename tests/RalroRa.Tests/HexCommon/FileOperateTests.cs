using Hex.Common;
using Xunit;

namespace RalroRa.Tests.HexCommon
{
    public class FileOperateTests
    {
        [Theory]
        [InlineData(512, 0, "512 B")]
        [InlineData(1536, 2, "1.50 KB")]
        [InlineData(1289748.48, 2, "1.23 MB")]
        [InlineData(5368709120, 1, "5.0 GB")]
        public void AutoSizeStringPicksTheUnit(double bytes, int decimals, string expected)
        {
            System.Globalization.CultureInfo culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            // InvariantCulture keeps the decimal point a dot. 1536 / 1024 = 1.5 gives "1.50 KB";
            // 1289748.48 / 1024² ≈ 1.23 MB; 5368709120 = 5 × 1024³.
            System.Threading.Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.InvariantCulture;
            try
            {
                Assert.Equal(expected, FileOperate.GetAutoSizeString(bytes, decimals));
            }
            finally
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = culture;
            }
        }
    }
}
