using System;
using Zensatec.Entity.ServiceEntity;

namespace Zensatec.ClientModel
{
    /// <summary>
    /// What is playing now: the file or address, its match, its comments and the player.
    /// </summary>
    public interface IContext
    {
        MatchResult CurrentMatch { get; set; }

        MatchType MatchType { get; set; }

        FileInformation CurrentFile { get; set; }

        Uri CurrentUri { get; set; }

        LoadType GetLoadType();

        VisualItemCollection VisualItemCollection { get; }

        Zensatec.Player.IPlayerKernel PlayerKernel { get; set; }

        bool IsPlaying { get; }

        ContextOptions Options { get; }
    }
}
