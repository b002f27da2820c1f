/*
 * Prepares and sends a log upload. PackLogsFiles zips the logs folder into the cache folder,
 * GetUmsUploadURL builds a signed upload address from a file name, and PostFileToServer sends a
 * file as a single multipart form part. The signature hashes an account taken from the file name
 * together with the signing key and a Unix timestamp.
 */
using Hex.Common;
using System;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Security.Cryptography.X509Certificates;

namespace RalroRa.Utils
{
    public class Upload
    {
        //私钥
        private const string SignKey = "YOUR_SIGN_KEY";
        public static string UMSSite = "https://ums.vendor.example";

        public static string GetTimestamp()
        {
            TimeSpan ts = DateTime.Now.ToUniversalTime() - new DateTime(1970, 1,1);
            // Whole seconds since the Unix epoch in UTC, rounded up, so 12.3 elapsed seconds
            // becomes "13"; Ceiling returns a double, but one with no fraction prints without a
            // decimal point.
            return String.Format("{0}", Math.Ceiling(ts.TotalSeconds)); 
        }

        public static string GetUmsUploadURL(string fileName)
        {
            string appName = "neehua";
            // The account is the text before the first underscore, e.g. "1001_logs.zip" gives
            // "1001"; a name with no underscore is used whole.
            string wmpAccount = fileName.Split('_')[0];
            string time_stamp = GetTimestamp();

            string sign = Encrypt.GetMd5Hash(String.Format("{0}{1}{2}", wmpAccount, SignKey, time_stamp));

            // The same time_stamp value goes into both the hashed text and the query string.
            string URLCore = string.Format("/v1/app/{0}/upload/{1}/{2}?time_stamp={3}", appName, wmpAccount, sign, time_stamp);
            return UMSSite+URLCore;
        }

        public static string PackLogsFiles(string fileName)
        {
            string localDir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "logs");
            string toFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "cache", fileName);

            LoggingService.DebugFormatted("will pack log files {0} to {1}", localDir, toFile);
            try
            {
                SharpZip.PackFiles(toFile, localDir);
            }
            catch (Exception ex)
            {
                LoggingService.WarnFormatted("fail to pack log files for report, {0}", ex.Message);
                // An empty string tells the caller that packing failed, instead of a path.
                return "";
            }

            return toFile;
        }

        public static void PostFileToServer(string postURL, string uploadFileName)
        {
            byte[] fileContent;

            var boundary = "------WebKitFormBoundaryNKFeu63Ti4RngOdy";

            string strEnd = "\r\n" + "\r\n" + boundary + "--" + "\r\n";
            string strContentDisposition = boundary + "\r\n"
            + "Content-Disposition: form-data; name=\"filename\"; filename=\"{0}\"\r\n"
            + "Content-Type: application/octet-stream\r\n\r\n";

            try
            {
                var fileStream = new FileStream(uploadFileName, FileMode.Open);
                fileContent = new byte[fileStream.Length];
                fileStream.Read(fileContent, 0, fileContent.Length);
                fileStream.Close();
            }
            catch
            {
                // Any failure to open or read the file ends the upload silently, before any
                // request is made.
                return;
            }

            String strPostContent = String.Format(strContentDisposition, Path.GetFileName(uploadFileName));
            var bPart1 = Encoding.UTF8.GetBytes(strPostContent);
            var bPost2 = Encoding.UTF8.GetBytes(strEnd);

            HttpWebRequest webReq = HttpWebRequest.Create(postURL) as HttpWebRequest;

            webReq.Method = "POST";

            webReq.Accept = "application/xml, text/xml,*/*";
            webReq.KeepAlive = true;
            // The declared boundary drops two leading dashes, because multipart delimiter lines
            // are "--" plus the declared value; strEnd then appends the closing "--".
            webReq.ContentType = "multipart/form-data; boundary =" + boundary.Substring(2);
            // This must equal the exact byte count written to the request stream below.
            webReq.ContentLength = bPart1.Length + fileContent.Length + bPost2.Length;
            
            using (Stream stream = webReq.GetRequestStream())
            {
                stream.Write(bPart1, 0, bPart1.Length);
                stream.Write(fileContent, 0, fileContent.Length);
                stream.Write(bPost2, 0, bPost2.Length);
            }

            // The response body is read and discarded; network or HTTP errors from these calls are
            // not caught here and reach the caller.
            using (WebResponse response = webReq.GetResponse())
            {
                using (var sr = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
                {
                    var ret = sr.ReadToEnd();
                }
            }
        }
    }
}
