/*
 * Lets an event object dispatch itself through the hub under its own Identify value.
 */
using System;
using System.Threading.Tasks;

namespace Torlatro.EventService
{
    public static class EventBaseExtension
    {
        /// <summary>
        /// 触发事件
        /// </summary>
        /// <typeparam name="T">事件对象类型</typeparam>
        /// <param name="eventObject">事件对象</param>
        /// <param name="exceptionWhenHandlerNotFound">未订阅事件时抛出的异常，留空默认静默处理</param>
        public static Task Invoke<T>(this T eventObject, Exception exceptionWhenHandlerNotFound = null)
            where T : EventBase
        {
            // T is the compile-time type at the call site and EventHub requires it to match the
            // handler's type exactly, so an event held in an EventBase variable throws
            // InvalidCastException.
            return EventHub.Enqueue(eventObject.Identify, eventObject, exceptionWhenHandlerNotFound);
        }
    }
}
