/*
 * WebClient whose Timeout, in milliseconds, is copied onto each request when it is created, so it
 * must be set before downloading.
 */
using System;
using System.Net;

namespace RalroRa.Utils
{
    using System;
    using System.Net;

    public class WebClientEx : WebClient
    {
        public int Timeout { get; set; }
 
        protected override WebRequest GetWebRequest(Uri address)
        {
            WebRequest result = base.GetWebRequest(address);
            result.Timeout = this.Timeout;
            return result;
        }
    }

}
