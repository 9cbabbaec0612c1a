using System;
using OctoTorrent;
using Xunit;

namespace PeldeRen.Tests.Download
{
    public class MagnetLinkTests
    {
        [Fact]
        public void ParsesHexAndBase32HashesAndTheName()
        {
            var hex = new MagnetLink("magnet:?xt=urn:btih:c12fe1c06bba254a9dc9f519b335aa7c1367a88a&dn=Episode+01%20HD");
            Assert.Equal("C12FE1C06BBA254A9DC9F519B335AA7C1367A88A", hex.InfoHash.ToHex());
            Assert.Equal("Episode 01 HD", hex.Name);

            var base32 = new MagnetLink("magnet:?xt=urn:btih:YEX6DQDLXISUVHOJ6UM3GNNKPQJWPKEK");
            Assert.Equal(hex.InfoHash.ToHex(), base32.InfoHash.ToHex());

            Assert.Throws<FormatException>(() => new MagnetLink("magnet:?dn=no-hash"));
            Assert.Throws<FormatException>(() => new MagnetLink("C12FE1C06BBA254A9DC9F519B335AA7C1367A88A"));
        }
    }
}
