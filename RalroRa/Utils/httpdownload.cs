/*
 * HTTP helpers: DeownloadFile saves a file from a fixed download base address to a local path, and
 * GetFile checks that a URL answers a GET request.
 */
using System;
using System.Net;
using Hex.Common;

namespace RalroRa.Utils
{
    class httpdownload
    {
        public static bool DeownloadFile(string strFileName, String file)
        {
            System.Net.WebClient wd = new System.Net.WebClient();
            String httpAddr = "http://www.vendor-files.example/Files/RalroRa/" + file;

            try
            {
                // file is appended to the base address; the WebClient is disposed on both the
                // success and the failure path.
                wd.DownloadFile(new Uri(httpAddr), strFileName);
            }
            catch (Exception)
            {
                wd.Dispose();
                return false;
            }
            wd.Dispose();
            return true;
        }

        public static bool GetFile(String file)
        {
            try
            {
                LoggingService.DebugFormatted("GetFile:{0}", file);

                HttpWebRequest webReq = HttpWebRequest.Create(file) as HttpWebRequest;
                webReq.Method = "GET";

                webReq.Accept = "application/xml, text/xml,*/*";
                webReq.KeepAlive = true;
                webReq.Timeout = 30000;

                // The response is disposed without reading its body. GetResponse throws
                // WebException for error statuses such as 404 or after the 30-second timeout, and
                // that gives false.
                using (WebResponse response = webReq.GetResponse())
                {
                }
                return true;
            }
            catch (Exception ex)
            {
                LoggingService.Debug(ex.ToString());
                return false;
            }
        }
    }
}
