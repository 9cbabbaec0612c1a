/*
 * Carries one DmItem from an event raiser to its handlers: the raiser stores the item with
 * SetDanmakuItem and handlers read it back with GetDanmakuItem.
 */
namespace DanmakuEvents
{
    using System;
    using Torlatro.DmEngine;

    internal class DanmakuItemEventArgs : System.EventArgs
    {
        /// <summary>
        /// Null until SetDanmakuItem is called, and the setter does no checks, so null may also be
        /// stored on purpose.
        /// </summary>
        private Torlatro.DmEngine.DmItem danmakuItem;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [System.Runtime.CompilerServices.SpecialName]
        public Torlatro.DmEngine.DmItem GetDanmakuItem()
        {
            return danmakuItem;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [System.Runtime.CompilerServices.SpecialName]
        public void SetDanmakuItem(Torlatro.DmEngine.DmItem item)
        {
            danmakuItem = item;
        }
    }
}
