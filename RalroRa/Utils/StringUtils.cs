/*
 * Network helpers: classify a string as an IPv4 address, an http or https URL or a plain host,
 * read the local gateway and subnet through WMI, ping an address, turn IPv4 text into a number and
 * test for private ranges. IsHostAddr tries IsIPv4 first and parses the input as a URL only when
 * that fails. Both write through the caller's port, which keeps its incoming value when the text
 * has no port.
 */
using System;
using System.Management;
using System.Net.NetworkInformation;
using System.Text.RegularExpressions;

namespace RalroRa.Utils
{
    class StringUtils
    {
        //判断是URL地址，还是IP。1： IP； 0：不是绝对合法IP；2: http URL; 3: https URL; -1: 非法IP
        public static int IsHostAddr(string input, ref int port, out string addr)
        {
            bool bRet = false;
            if (IsIPv4(input, ref port, ref bRet, out addr))
            {
                //如果是一个绝对的URL地址，尽管是IP地址，也是URL地址
                if (input.Contains("http://"))
                    return 2;
                if (input.Contains("https://"))
                    return 3;
                return 1;
            }
            //包含url字符
            else
            {
                if (bRet)
                    return -1;

                if (input.Contains("http://"))
                {
                    addr = "";
                    //如果是URL头，表明是完整的URL
                    Match match = Regex.Match(input, @"^(http://)?(?<addr>[^:/]+):?(?<port>\d+)?/?(.*)$");
                    if (match.Success)
                    {
                        addr = match.Groups["addr"].Value;
                        String strport = match.Result("${port}");
                        if (!String.IsNullOrEmpty(strport))
                        {
                            port = Convert.ToInt32(strport);
                        }
                    }
                    return 2;
                }

                if (input.Contains("https://"))
                {
                    addr = "";
                    //如果是URL头，表明是完整的URL
                    Match match = Regex.Match(input, @"^(https://)?(?<addr>[^:/]+):?(?<port>\d+)?/?(.*)$");
                    if (match.Success)
                    {
                        addr = match.Groups["addr"].Value;
                        String strport = match.Result("${port}");
                        if (!String.IsNullOrEmpty(strport))
                        {
                            port = Convert.ToInt32(strport);
                        }
                    }
                    return 3;
                }
                else //否则表明是内网地址
                {
                    addr = input;
                    return 0;
                }
            }
        }

        //param: invalidIP 区分是否是IP并且该IP非法
        public static bool IsIPv4(string input, ref int port, ref bool invalidIp, out string addr)
        {
            addr = "";

            //测试是否匹配IP，IP可以通过 192.168.1.3:5060 或 192.168.1.3 的形式
            Match match = Regex.Match(input, @"(?<addr>[\d\.]+):?(?<port>\d+)?");
            // The pattern is unanchored, so it takes the first run of digits and dots anywhere in
            // the input.
            if (!match.Success)
                return false;

            addr = match.Groups["addr"].Value;
            String strport = match.Result("${port}"); //默认是port

            if (!String.IsNullOrEmpty(strport))
            {
                port = Convert.ToInt32(strport);
            }

            String[] arr = addr.Split('.');	//分割成 “ 192 ”、“ 168 ”、“ 1 ”、“ 3 ”四个字符串
            if (arr.Length != 4)	//IP都是4位，验证是否为4位
            {
                return false;
            }

            for (int i = 0; i < arr.Length; i++)	//验证IP是否合法
            {
                if ((String.IsNullOrEmpty(arr[i])) || (Convert.ToUInt16(arr[i])) > 255)
                {
                    invalidIp = true;
                    return false;
                }
            }
            return true;

        }



        //获取本机的网关
        public static string GetGateway()
        {
            var gateway = "";

            try
            {
                var searcher = new ManagementObjectSearcher("SELECT * FROM Win32_NetworkAdapterConfiguration WHERE IPEnabled = 'TRUE'");
                foreach (ManagementObject mo in searcher.Get())
                {
                    var array = (string[])mo["DefaultIPGateway"];
                    if (array == null)
                        continue;

                    foreach (var element in array)
                    {
                        // The first gateway of the first adapter that IsPingIP accepts wins; an
                        // empty result means none qualified or WMI threw.
                        if (IsPingIP(element))
                        {
                            gateway = element;
                            break;
                        }
                    }

                    if (gateway.Length > 0)
                        break;
                }

                return gateway;
            }
            catch
            {
                return "";
            }

        }

        public static string GetSubnet()
        {
            var subnet = "";

            try
            {
                var searcher = new ManagementObjectSearcher("SELECT * FROM Win32_NetworkAdapterConfiguration WHERE IPEnabled = 'TRUE'");
                foreach (ManagementObject mo in searcher.Get())
                {
                    var array = (string[])mo["IPSubnet"];
                    // A null IPSubnet array throws here, and the catch then returns an empty
                    // string for the whole call rather than trying later adapters.
                    foreach (var element in array)
                    {
                        if (element.Length > 0)
                        {
                            subnet = element;
                            break;
                        }
                    }

                    if (subnet.Length > 0)
                        break;
                }

                return subnet;
            }
            catch
            {
                return "";
            }

        }

        public static bool IsPingIP(string strIP)
        {
            try
            {
                using (var myPing = new Ping())
                {
                    // Only an exception from Send, such as for an unresolvable address, gives
                    // false; the reply itself is discarded.
                    myPing.Send(strIP, 1000);    //1000 为超时时间，单位是毫秒
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        public static long IpToLong(string ip)
        {
            char[] separator = new char[] { '.' };
            string[] items = ip.Split(separator);
            return long.Parse(items[0]) << 24
                    | long.Parse(items[1]) << 16
                    | long.Parse(items[2]) << 8
                    | long.Parse(items[3]);
        }
 
        public static bool IsInnerIP(string ip)
        {
            // Anchored match for 10.x.x.x, 172.16.x.x to 172.31.x.x and 192.168.x.x, with each
            // remaining octet limited to 0 to 255.
            return Regex.IsMatch(ip, @"^((192\.168|172\.([1][6-9]|[2]\d|3[01]))(\.([2][0-4]\d|[2][5][0-5]|[01]?\d?\d)){2}|10(\.([2][0-4]\d|[2][5][0-5]|[01]?\d?\d)){3})$");
        }
    }
}
