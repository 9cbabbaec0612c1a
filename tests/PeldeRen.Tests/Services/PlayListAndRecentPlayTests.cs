/*
 * Drives the shared play-list manager and recent-play manager through their ordering and
 * persistence rules. Each play-list test saves the current loop mode and clears the list first,
 * then clears it again and restores the mode in finally, since the manager outlives each test.
 * Next and previous are checked under every loop mode. The tests also check that a file deleted
 * from disk is skipped and removed both from the in-memory list and from the stored list read
 * through IPlayListAccessor. The recent-play test checks that each file keeps only its latest exit
 * time.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using PeldeRen.Tests.Cache;
using Xunit;
using Zensatec.Cache.Accessor;
using Zensatec.ClientModel;

namespace PeldeRen.Tests.Services
{
    [Collection(TemporaryCacheDirectory.Name)]
    public class PlayListAndRecentPlayTests
    {
        public PlayListAndRecentPlayTests() => ServiceContext.Bind();

        [Fact]
        public async Task NextAndPreviousFollowEachLoopMode()
        {
            var files = new[] { "a.mkv", "b.mkv", "c.mkv" }.Select(ServiceContext.NewVideoFile).ToArray();
            var playList = ServiceContext.Get<IPlayListManager>();
            var loopMode = playList.LoopMode;
            playList.ClearPlayList();
            try
            {
                Assert.All(files, f => Assert.True(playList.AddFile(f)));
                // The same path in upper case is refused, so duplicates are matched without regard
                // to case.
                Assert.False(playList.AddFile(files[0].ToUpperInvariant()));

                foreach (var mode in new[] { LoopMode.Sequence, LoopMode.Single, LoopMode.SingleLoop, LoopMode.ListLoop })
                {
                    playList.LoopMode = mode;
                    Assert.Equal(files[1], await playList.GetNextItem(files[0]));
                    // Only ListLoop wraps from the last file back to the first; the other three
                    // modes answer null past the end.
                    Assert.Equal(mode == LoopMode.ListLoop ? files[0] : null, await playList.GetNextItem(files[2]));
                    Assert.Equal(files[1], await playList.GetPreviousItem(files[2]));
                    // Going back from the first file answers the first file itself in all four
                    // modes.
                    Assert.Equal(files[0], await playList.GetPreviousItem(files[0]));
                }
                playList.LoopMode = LoopMode.Random;
                // Random is only checked to pick some file of the list, since which one it picks
                // is not fixed.
                Assert.Contains(await playList.GetNextItem(files[0]), files);
                Assert.Contains(await playList.GetPreviousItem(files[0]), files);

                // A file gone from disk is passed over and dropped from the list and its store.
                File.Delete(files[1]);
                playList.LoopMode = LoopMode.Sequence;
                // With b gone, next after a skips to c, and both the list in memory and the list
                // in the store shrink to a and c.
                Assert.Equal(files[2], await playList.GetNextItem(files[0]));
                Assert.Equal(new[] { files[0], files[2] }, playList.PlayList);
                Assert.Equal(new[] { files[0], files[2] }, await ServiceContext.Get<IPlayListAccessor>().ReadPlayList());
            }
            finally
            {
                playList.ClearPlayList();
                playList.LoopMode = loopMode;
            }
        }

        [Fact]
        public async Task PreviousPassesOverAFirstFileGoneFromDisk()
        {
            var files = new[] { "d.mkv", "e.mkv" }.Select(ServiceContext.NewVideoFile).ToArray();
            var playList = ServiceContext.Get<IPlayListManager>();
            var loopMode = playList.LoopMode;
            playList.ClearPlayList();
            try
            {
                Assert.All(files, f => Assert.True(playList.AddFile(f)));
                playList.LoopMode = LoopMode.Sequence;
                File.Delete(files[0]);
                // Previous from e would land on the missing d, so e itself comes back and d is
                // dropped from the list.
                Assert.Equal(files[1], await playList.GetPreviousItem(files[1]));
                Assert.Equal(new[] { files[1] }, playList.PlayList);
            }
            finally
            {
                playList.ClearPlayList();
                playList.LoopMode = loopMode;
            }
        }

        [Fact]
        public async Task TheExitTimeIsKeptPerFile()
        {
            var first = new FileInformation { FilePath = ServiceContext.NewVideoFile("ep04.mkv") };
            var second = new FileInformation { FilePath = ServiceContext.NewVideoFile("ep05.mkv") };
            var recentPlay = ServiceContext.Get<IRecentPlayManager>();
            try
            {
                await recentPlay.AddRecentPlay(first, TimeSpan.FromSeconds(90.5));
                await recentPlay.AddRecentPlay(second, TimeSpan.FromMinutes(2));
                // A second entry for first replaces its earlier 90.5 seconds rather than adding a
                // new entry. Times come back as float seconds, so two minutes reads as 120.
                await recentPlay.AddRecentPlay(first, TimeSpan.FromSeconds(30));
                Assert.Equal(30f, await recentPlay.GetExitTimeOfFile(first));
                Assert.Equal(120f, await recentPlay.GetExitTimeOfFile(second));

                await recentPlay.RemoveRecentPlay(first);
                // A file with no recent-play entry reports 0, and removing first leaves second's
                // time untouched.
                Assert.Equal(0f, await recentPlay.GetExitTimeOfFile(first));
                Assert.Equal(120f, await recentPlay.GetExitTimeOfFile(second));
            }
            finally
            {
                await recentPlay.RemoveRecentPlay(first);
                await recentPlay.RemoveRecentPlay(second);
            }
        }
    }
}
