/*
 * A text engine that also declares an arrange-mode field and a Random. ArrangeMode reads back 0
 * whatever is assigned and leaves _arrangeMode untouched. Arrange and UpdateOrbits return without
 * doing anything.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Torlatro.DmEngine
{
    public class NormalTextEngine : TextEngine
    {
        private int _arrangeMode;
        private Random _random;

        public int ArrangeMode { [MethodImpl(MethodImplOptions.NoInlining)] get => default; [MethodImpl(MethodImplOptions.NoInlining)] set { } }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Arrange(IEnumerable<VisualDmItem> danmakuItems)
        {
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateOrbits(int[] orbits)
        {
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NormalTextEngine()
        {
        }
    }
}
