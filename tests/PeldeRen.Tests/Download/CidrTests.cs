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

        [Fact]
        public void HelperValidatesRangesAndNormalisesCidr()
        {
            Assert.True(CidrHelper.IsValidCidr("10.0.0.0/8"));
            Assert.False(CidrHelper.IsValidCidr("10.0.0.1"));
            Assert.False(CidrHelper.IsValidCidr("10.0.0.0/33"));

            CidrHelper.GetIpRange("10.20.30.40/20", out var start, out var end);
            Assert.Equal("10.20.16.0", start);
            Assert.Equal("10.20.31.255", end);
            Assert.Equal("10.20.16.0/20", CidrHelper.ConvertToCidr("10.20.30.40", "/20"));
        }
    }
}
