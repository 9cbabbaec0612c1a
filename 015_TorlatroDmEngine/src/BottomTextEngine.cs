/*
 * A text engine whose Arrange override returns at once without reading or changing the items
 * passed in; its constructor adds nothing to the base.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Torlatro.DmEngine
{
    public class BottomTextEngine : TextEngine
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Arrange(IEnumerable<VisualDmItem> danmakuItems)
        {
            return;
            
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public BottomTextEngine()
        {
        }
    }
}
