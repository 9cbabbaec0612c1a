/*
 * Routes events by identifier string to one registered async handler each, and keeps
 * per-identifier callbacks that run when a handler is registered. Enqueue looks up the handler,
 * requires an exact parameter-type match and awaits it. When no handler exists, Enqueue either
 * throws the caller's exception or re-enqueues the identifier under a fallback name so a catch-all
 * handler can react. Both maps are static and shared by every caller.
 */
using System;
using System.Collections.Concurrent;
using System.Reflection;
using System.Threading.Tasks;

namespace Torlatro.EventService
{
    public static class EventHub
    {
        /// <summary>
        /// Holds one handler per identifier, and registering the same identifier again replaces the
        /// previous handler.
        /// </summary>
        private static readonly ConcurrentDictionary<string, CallbackPackage> m_handlers = new ConcurrentDictionary<string, CallbackPackage>();

        /// <summary>
        /// Values are multicast delegates, so several availability callbacks can accumulate for one
        /// identifier.
        /// </summary>
        private static readonly ConcurrentDictionary<string, Action> m_callbacks = new ConcurrentDictionary<string, Action>();

        private const string HANDLER_NOT_FOUND = "HandlerNotFound";

        public static async Task Enqueue<T>(string identify, T parameter, Exception exceptionWhenHandlerNotFound = null)
        {
            Console.WriteLine("Enqueue Event: {0}: {1}", identify, parameter == null ? "" : parameter.ToString());
            if (m_handlers.ContainsKey(identify))
            {
                var callback = m_handlers[identify];
                // The comparison is exact, so a subtype of the registered parameter type is
                // rejected as well.
                if (callback.TypeInfo != typeof(T))
                {
                    throw new InvalidCastException(string.Format("Parameter type {0} expected. Actual is: {1}", callback.TypeInfo.FullName, typeof(T).FullName));
                }
                await callback.Invoke(parameter);
            }
            else
            {
                // 避免死循环
                if (identify == HANDLER_NOT_FOUND)
                {
                    return;
                }

                if (exceptionWhenHandlerNotFound == null)
                {
                    Console.WriteLine($"Handler not found: {identify}");
                    // The missing identifier becomes the parameter, so a handler registered for
                    // "HandlerNotFound" with a string argument receives it; with no such handler
                    // the recursion ends at the guard above.
                    await Enqueue(HANDLER_NOT_FOUND, identify);
                }
                else
                {
                    Console.WriteLine($"Handler not found: {identify}. Throw exception: {exceptionWhenHandlerNotFound.GetType().FullName}");
                    throw exceptionWhenHandlerNotFound;
                }
            }
        }

        public static void RegisterEventHandler<T>(string identify, Func<T, Task> callback)
        {
            if (string.IsNullOrWhiteSpace(identify) || callback == null)
            {
                throw new ArgumentNullException(nameof(callback));
            }
            Console.WriteLine($"Register EventHandler: {identify}");
            m_handlers[identify] = new CallbackPackage<T> { Callback = callback, TypeInfo = typeof(T) };
            // Callbacks are never removed, so every later registration of the same identifier
            // fires them again on a thread-pool task that is not awaited.
            if (m_callbacks.ContainsKey(identify) && m_callbacks[identify] != null)
            {
                Console.WriteLine($"Handler avaliable callback: {identify}");
                Task.Run(() => m_callbacks[identify]());
            }
        }

        public static void RegisterHandlerAvaliableCallback(string identify, Action callback)
        {
            Console.WriteLine($"Register event avaliable callback: {identify}");
            if (!m_callbacks.ContainsKey(identify))
            {
                m_callbacks[identify] = callback;
            }
            else
            {
                // Delegate combination, so adding the same callback twice makes it run twice.
                m_callbacks[identify] += callback;
            }
        }

        public static bool UnregisterHandler(string identify)
        {
            Console.WriteLine("Unregister event handler: " + identify);
            return m_handlers.ContainsKey(identify) && m_handlers.TryRemove(identify, out var _);
        }
    }
}
