using System;

namespace Torlatro.EventService
{
    /// <summary>
    /// 未找到事件处理程序异常
    /// </summary>
    public class EventHandlerNotFoundException : Exception
    {
    }
}
