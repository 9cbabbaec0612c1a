namespace Zensatec.Player
{
    public  abstract  class  PlayerRegister  {
        public static void RegisterInjection()
        {
            // Binds DanmakuRenderer as the IStory implementation in the Primary container.
            QuarryHolder.Resolve(QuarryHolder.Primary).Bind<IStory, DanmakuOverlay.DanmakuRenderer>(true);
        }
    }
}
