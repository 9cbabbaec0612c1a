/*
 * Records where playback of a file stopped and reads it back, keyed by the file's path. Each call
 * goes to an injected recent-play accessor, which must be set before any method runs.
 */
using Zensatec.Cache.Accessor;
using Zensatec.ClientModel;
using Torlatro.Injection;
using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Zensatec.Cache.Entity;

namespace RecentPlayClient
{
  internal class RecentPlayManager : GeneralInjected, IRecentPlayManager
  {
    private IRecentPlayAccessor _recentPlayAccessor;
    /// <summary>
    /// Set by injection. Every method dereferences it, so a missing binding fails only when a
    /// method is called.
    /// </summary>
    [Inject]
    public IRecentPlayAccessor RecentPlayAccessor
    {
      get
      {
        return this._recentPlayAccessor;
      }
      set
      {
        this._recentPlayAccessor = value;
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public Task<float> GetExitTimeOfFile(FileInformation file)
    {
      return this.RecentPlayAccessor.GetExitTimeOfFile(file.FilePath);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public Task AddRecentPlay(FileInformation file, TimeSpan position)
    {
      IRecentPlayAccessor recentPlayAccessor = this.RecentPlayAccessor;
      RecentPlayEntity entity = new RecentPlayEntity();
      entity.FilePath = file.FilePath;
      // The position is stored as float seconds, so 1 min 30.5 s becomes 90.5, the same unit
      // GetExitTimeOfFile returns.
      entity.ExitTime = (float) position.TotalSeconds;
      entity.LastPlayDateTime = DateTime.Now;
      return recentPlayAccessor.AddRecentPlay(entity);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public Task RemoveRecentPlay(FileInformation file)
    {
      return this.RecentPlayAccessor.RemoveRecentPlay(file.FilePath);
    }
  }
}
