using Torlatro.Injection;
using Zensatec.Player.VideoParser;

namespace Zensatec.Player
{
    public  abstract  class  PlayerRegister  {
        public static void RegisterInjection()
        {
            // Binds DanmakuRenderer as the IStory implementation and FFmpegVideoParser as the
            // IVideoParser in the default container.
            InjectionContext.Default.Bind<IStory, DanmakuOverlay.DanmakuRenderer>(true);
            InjectionContext.Default.Bind<IVideoParser, FFmpegVideoParser>(true);
        }
    }
}
