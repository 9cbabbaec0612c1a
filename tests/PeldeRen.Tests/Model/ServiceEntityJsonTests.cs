using System;
using Newtonsoft.Json;
using Xunit;
using Zensatec.Entity.ServiceEntity;

namespace PeldeRen.Tests.Model
{
    public class ServiceEntityJsonTests
    {
        [Fact]
        public void ResourceListReadsTheResourceServiceReply()
        {
            var json = @"{""HasMore"":true,""Resources"":[
                {""Title"":""[Group] Title 01"",""Magnet"":""magnet:?xt=urn:btih:0123"",""PublishDate"":""2024-05-01 12:30:00"",
                 ""FileSizeInMB"":350.5,""SubgroupId"":3,""SubgroupName"":""Group"",""TypeId"":2,""TypeName"":""Anime""},
                {""Title"":""no date"",""PublishDate"":""not a date""}]}";

            var list = JsonConvert.DeserializeObject<ResourceList>(json);

            Assert.True(list.HasMore);
            var first = list.Resources[0];
            Assert.Equal("magnet:?xt=urn:btih:0123", first.Magnet);
            Assert.Equal(new DateTime(2024, 5, 1, 12, 30, 0), first.PublishDateTime);
            Assert.True(first.FileSizeInMB <= 351);
            Assert.Equal(3, first.SubgroupId);
            Assert.Equal("Group", first.SubgroupName);
            Assert.Equal(2, first.TypeId);
            Assert.Equal("Anime", first.TypeName);
            // Sorting by date must not throw on a reply with an unreadable date.
            Assert.Equal(DateTime.MinValue, list.Resources[1].PublishDateTime);
            // A reply without extra resources still gives a list to append.
            Assert.Empty(list.ExtraResources);
        }
    }
}
