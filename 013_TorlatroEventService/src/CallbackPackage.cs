/*
 * Wraps a typed async handler behind a non-generic base so handlers for any parameter type can
 * share one store, with Invoke casting the boxed argument back to T.
 */
using System;
using System.Threading.Tasks;

namespace Torlatro.EventService
{
    internal abstract class CallbackPackage
    {
        public Type TypeInfo { get; set; }

        public abstract Task Invoke(object para);
    }

    internal class CallbackPackage<T> : CallbackPackage
    {
        public Func<T, Task> Callback { get; set; }

        public override Task Invoke(object para)
        {
            if (Callback == null)
            {
                throw new Exception("Callback is empty");
            }
            return Callback((T)para);
        }
    }
}
