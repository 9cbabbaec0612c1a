/*
 * Checks that LiveAddressResolver passes a plain address through as a stream with the same
 * address, no processing options and no label, and that a null address resolves to null.
 */
using System.Threading.Tasks;
using LiveResolver;
using ProcessingOptions;
using Xunit;

namespace PeldeRen.Tests.Client
{
    public class LiveAddressTests
    {
        [Fact]
        public async Task AnOrdinaryAddressComesBackUnchangedAndAFailureGivesNull()
        {
            var stream = await LiveAddressResolver.ResolveAsync("http://127.0.0.1/video.flv");
            Assert.Equal("http://127.0.0.1/video.flv", stream.GetUrl());
            Assert.Equal(ProcessOptions.None, stream.Source);
            Assert.Null(stream.GetLabel());

            Assert.Null(await LiveAddressResolver.ResolveAsync(null));
        }
    }
}
