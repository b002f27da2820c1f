using System.IO;
using System.IO.Compression;

namespace RalroRa.Utils
{
    public static class SharpZip
    {
        /// <summary>
        /// Zips the files under sourceDir into zipFile, creating zipFile's folder when it is
        /// missing. Failures are thrown to the caller.
        /// </summary>
        public static void PackFiles(string zipFile, string sourceDir)
        {
            string zipDir = Path.GetDirectoryName(zipFile);
            if (!string.IsNullOrEmpty(zipDir) && !Directory.Exists(zipDir))
            {
                Directory.CreateDirectory(zipDir);
            }
            ZipFile.CreateFromDirectory(sourceDir, zipFile);
        }
    }
}
