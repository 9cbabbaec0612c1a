/*
 * Holds the state of one playback session: the current match, match type, file, URI and player
 * kernel, plus a visual item collection and options that are created once and never replaced.
 * GetLoadType works out where media comes from using the URI and file path, and IsPlaying reads
 * the kernel's status.
 */
#pragma warning disable 1591

namespace PlaybackSession
{
    using System;
    using System.CodeDom.Compiler;

    using Zensatec.Entity.ServiceEntity;
    using Torlatro.Injection;
    using Zensatec.ClientModel;



internal class PlaybackContext  : GeneralInjected, IContext {
            private MatchResult _CurrentMatch;
        private MatchType _MatchType;
        private FileInformation _CurrentFile;
        private Uri _CurrentUri;
        private readonly VisualItemCollection _VisualItemCollection;
        private Zensatec.Player.IPlayerKernel _PlayerKernel;
        private readonly ContextOptions _Options;
        public MatchResult CurrentMatch { get => _CurrentMatch;set => _CurrentMatch = value; }

        public MatchType MatchType { get => _MatchType;set => _MatchType = value; }

        public FileInformation CurrentFile { get => _CurrentFile;set => _CurrentFile = value; }

        public Uri CurrentUri { get => _CurrentUri;set => _CurrentUri = value; }

        public LoadType GetLoadType(
                        )
        {
            // With a URI set, a non-blank file path still wins: URI plus path "a.mp4" gives File,
            // while URI with a blank path gives Network.
            if (CurrentUri != null)
            {
                if (CurrentFile != null && !string.IsNullOrWhiteSpace(CurrentFile.FilePath))
                {
                    return LoadType.File;
                }
                return LoadType.Network;
            }
            // Without a URI, a null CurrentFile or a blank path gives Unknown.
            if (CurrentFile == null || string.IsNullOrWhiteSpace(CurrentFile.FilePath))
            {
                return LoadType.Unknown;
            }
            return LoadType.File;
        }

        public VisualItemCollection VisualItemCollection { get => _VisualItemCollection;}

        public Zensatec.Player.IPlayerKernel PlayerKernel { get => _PlayerKernel;set => _PlayerKernel = value; }

        /// <summary>
        /// With no kernel assigned, the null-conditional comparison is false, so IsPlaying reports
        /// false.
        /// </summary>
        public bool IsPlaying { get => PlayerKernel?.Status == Zensatec.Player.MediaStatus.Playing;}

        public ContextOptions Options { get => _Options;}

        public PlaybackContext()
        {
            // CurrentFile starts as a new object rather than null.
            CurrentFile = new FileInformation();
            _VisualItemCollection = new VisualItemCollection();
            _Options = new ContextOptions();
            // Injection runs after the readonly members are created.
            this.Inject();
        }


    }



}
