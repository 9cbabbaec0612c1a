/*
 * Checks that provider settings in the global configuration filter what the third-party manager
 * offers, and that passing false skips that filter. The settings list is swapped for one entry and
 * restored in finally.
 */
using Xunit;
using Zensatec.ClientModel;
using Zensatec.Configuration;

namespace PeldeRen.Tests.Services
{
    public class ThirdPartyManagerTests
    {
        [Fact]
        public void AProviderTheSettingsDisableIsNotOffered()
        {
            const string url = "https://www.bilibili.com/video/BV17x411w7KC";
            var thirdParty = new ThirdPartyProviders.ThirdPartyManager();
            var provider = thirdParty.GetProvider(url);
            var providers = GlobalConfig.Provider.Config.Providers;
            // The entry's name is the provider's display name in upper case, so the match to the
            // provider ignores case. Disabled hides the provider, and UseProxy is what
            // IsProviderUseProxy reports.
            GlobalConfig.Provider.Config.Providers = new[] { new ProviderSetting { Name = provider.DisplayName.ToUpperInvariant(), Disabled = true, UseProxy = true } };
            try
            {
                Assert.DoesNotContain(provider, thirdParty.GetAllProviders());
                Assert.False(thirdParty.IsUrlSupported(url));
                // Without the settings every provider is offered.
                Assert.Contains(provider, thirdParty.GetAllProviders(false));
                Assert.Same(provider, thirdParty.GetProvider(url, false));
                Assert.True(thirdParty.IsProviderUseProxy(provider));
            }
            finally
            {
                GlobalConfig.Provider.Config.Providers = providers;
            }
        }
    }
}
