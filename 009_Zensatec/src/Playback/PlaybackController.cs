/*
 * Forwards each playback command to a delegate supplied at construction, so callers can drive any
 * player through IPlaybackController. Each public method invokes exactly one stored delegate and
 * adds no checks or state of its own.
 */
using System;
using System.Windows.Media.Animation;
using Zensatec.Playback;

namespace Playback
{
    internal class PlaybackController : IPlaybackController
    {
        private readonly Action begin;
        private readonly Action pause;
        private readonly Action resume;
        private readonly Action<TimeSpan> seek;
        private readonly Action stop;

        /// <summary>
        /// No argument is checked for null, so a missing delegate fails only when its command is
        /// first called.
        /// </summary>
        public PlaybackController(Action begin, Action stop, Action resume, Action pause, Action<TimeSpan> seek)
        {
            this.begin = begin;
            this.stop = stop;
            this.resume = resume;
            this.pause = pause;
            this.seek = seek;
        }

        /// <summary>
        /// Drives an animation clock through its controller; seeks count from the clock's begin.
        /// </summary>
        public PlaybackController(Clock clock)
            : this(clock.Controller.Begin, clock.Controller.Stop, clock.Controller.Resume, clock.Controller.Pause,
                position => clock.Controller.Seek(position, TimeSeekOrigin.BeginTime))
        {
        }

        public void Begin()
        {
            begin();
        }

        public void Stop()
        {
            stop();
        }

        public void Resume()
        {
            resume();
        }

        public void Pause()
        {
            pause();
        }

        /// <summary>
        /// The position is passed unchanged; with the Clock constructor it counts from the clock's
        /// begin time.
        /// </summary>
        public void Seek(TimeSpan position)
        {
            seek(position);
        }
    }
}
