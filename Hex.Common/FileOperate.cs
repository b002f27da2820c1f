/*
 * Formats byte counts as text in B, KB, MB, GB or TB with a chosen number of decimals.
 */
namespace Hex.Common
{
    /// <summary>
    /// 文件操作帮助类
    /// </summary>
    public static class FileOperate
    {
        private static readonly string[] SizeUnits = { "B", "KB", "MB", "GB", "TB" };

        /// <summary>
        /// 字节数转换为合适单位的文本，如"1.23 MB"
        /// </summary>
        /// <param name="size">字节数</param>
        /// <param name="decimals">小数位数</param>
        /// <returns></returns>
        public static string GetAutoSizeString(double size, int decimals)
        {
            int unit = 0;
            // Divides by 1024 until the size is below 1024 or TB is reached: 1290000 with 2
            // decimals goes 1259.77 KB, then 1.23 MB; sizes above 1024 TB stay in TB.
            while (size >= 1024 && unit < SizeUnits.Length - 1)
            {
                size /= 1024;
                unit++;
            }
            // The number is formatted in the current culture, so the decimal separator follows the
            // system settings.
            return size.ToString("F" + decimals) + " " + SizeUnits[unit];
        }
    }
}
