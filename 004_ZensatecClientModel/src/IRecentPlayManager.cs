/*
 * Records, reads and removes the playback position of each file. Positions are added as a
 * TimeSpan, but the exit time comes back as a float.
 */
using System;
using System.Threading.Tasks;

namespace Zensatec.ClientModel
{
    public interface IRecentPlayManager
    {
        Task<float> GetExitTimeOfFile(FileInformation fileInformation);
        Task AddRecentPlay(FileInformation currentFile, TimeSpan currentTime);
        Task RemoveRecentPlay(FileInformation file);
    }
}
