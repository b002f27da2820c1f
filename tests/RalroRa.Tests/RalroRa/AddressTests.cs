/*
 * Table-driven checks of two address validators. IsIPAddress accepts exactly four dot-separated
 * numbers from 0 to 255 and rejects host names. IsInnerIP accepts only 10.x, 172.16–172.31 and
 * 192.168.x, and rejects bad octets and a trailing port.
 */
using RalroRa.Services;
using RalroRa.Utils;
using Xunit;

namespace RalroRa.Tests.RalroRa
{
    public class AddressTests
    {
        [Theory]
        [InlineData("192.168.1.10", true)]
        [InlineData("0.0.0.0", true)]
        [InlineData("255.255.255.255", true)]
        [InlineData("256.1.1.1", false)]
        [InlineData("1.2.3", false)]
        [InlineData("1.2.3.4.5", false)]
        [InlineData("192.168.100.1000", false)]
        [InlineData("host.example", false)]
        public void IsIPAddressAcceptsOnlyDottedQuadsInRange(string input, bool expected)
        {
            Assert.Equal(expected, AgentService.IsIPAddress(input));
        }

        [Theory]
        [InlineData("10.0.0.1", true)]
        [InlineData("10.255.255.255", true)]
        [InlineData("172.16.0.1", true)]
        [InlineData("172.31.200.9", true)]
        [InlineData("192.168.1.1", true)]
        [InlineData("172.15.0.1", false)]
        [InlineData("172.32.0.1", false)]
        [InlineData("192.169.0.1", false)]
        [InlineData("11.0.0.1", false)]
        [InlineData("8.8.8.8", false)]
        [InlineData("10.0.0.256", false)]
        [InlineData("192.168.1.1:8080", false)]
        public void IsInnerIPMatchesPrivateRangesOnly(string ip, bool expected)
        {
            Assert.Equal(expected, StringUtils.IsInnerIP(ip));
        }
    }
}
