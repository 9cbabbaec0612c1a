using Declarations;

namespace Zensatec.Player.Kernel
{
    internal partial class PlayerHost
    {
        /// <summary>
        /// Sizes the memory-render surface to the fitted video size, so frames arrive at the size
        /// they are shown.
        /// </summary>
        private void TakeScreenShotCurrentWindow(int width, int height)
        {
            m_player!.CustomRenderer.SetFormat(new BitmapFormat(width, height, ChromaType.RV32));
        }
    }
}
