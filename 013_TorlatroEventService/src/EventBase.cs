namespace Torlatro.EventService
{
    /// <summary>
    /// 事件对象基类
    /// </summary>
    public abstract class EventBase
    {
        /// <summary>
        /// 获得事件对象标识
        /// </summary>
        public abstract string Identify { get; }
    }
}
