/*
 * Abstract base for engines that lay out visual danmaku items. Each subclass supplies Arrange, and
 * the base only stores WindowWidth and Duration as settable values with no checks.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Torlatro.DmEngine
{
    public abstract class DmEngine
    {
        private double _windowWidth;
        private double _duration;

        public abstract void Arrange(IEnumerable<VisualDmItem> danmakuItems);
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected DmEngine()
        {
        }
        public double WindowWidth { get => _windowWidth; set => _windowWidth = value; }
        public double Duration { get => _duration; set => _duration = value; }
    }
}
