using Xunit;
using Zensatec.Download;

namespace PeldeRen.Tests.Download
{
    public class CidrTests
    {
        [Fact]
        public void RulesBanTheAddressesTheyName()
        {
            var filter = new CidrMultiFilter(new[] { "10.20.16.0/20", "192.168.1.7", "2001:db8::/32" });

            Assert.True(filter.IsIpBanned("10.20.31.255"));
            Assert.False(filter.IsIpBanned("10.20.32.0"));
            Assert.True(filter.IsIpBanned("192.168.1.7"));
            Assert.False(filter.IsIpBanned("192.168.1.8"));
            Assert.True(filter.IsIpBanned("2001:db8:ffff::1"));
            Assert.False(filter.IsIpBanned("2001:db9::1"));
            Assert.False(new CidrMultiFilter().IsIpBanned("not an address"));
        }
    }
}
